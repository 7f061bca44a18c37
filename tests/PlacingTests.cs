/*
 * Covers placing parts on the pig in Build: picking a part, following the pointer, turning it with
 * keys, attaching it, mirroring it with symmetry, moving placed parts, struts and the right-click
 * menus. Build fills the fields the tests share. Point aims at a spot relative to the pig, and
 * Held returns the part the placer keeps under tempParent. EndPlacing both cancels a placement and
 * asserts that it ended.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlacingTests : Play {

	Transform pig, model;
	PartPlacer placer;
	ContextMenuController menu;

	void Build() {
		Load("Build");
		pig = GameObject.Find("Pig").transform;
		model = GameObject.Find("PigModel").transform;
		placer = Find<PartPlacer>("PartPlacer");
		menu = Find<ContextMenuController>("ContextMenu");
	}

	/// <summary>
	/// Offsets are taken from the pig's position, so they hit the same spot wherever the pig
	/// stands.
	/// </summary>
	void Point(float x, float y, float z) { Player.PointAt(pig.position + new Vector3(x, y, z)); }

	/// <summary>
	/// The part being placed is tempParent's first child, and after each attach a new copy takes
	/// its place.
	/// </summary>
	static Transform Held() { return GameObject.Find("tempParent").transform.GetChild(0); }

	static void Near(Vector3 expected, Vector3 actual) {
		Assert.True((expected - actual).magnitude < 0.02f, expected + " != " + actual);
	}

	static void Select(string part) {
		Find<PartsMenuItem>(part + " Button").ButtonPressed();
		// Two frames let the new part reach tempParent before it is looked up.
		Player.Frames(2);
	}

	static void EndPlacing() {
		Player.PointAtNothing();
		Player.Click();
		Assert.False(PartPlacer.IsPlacingObject);
	}

	/// <summary>
	/// The shading colour is red while the held part is off every surface and green while it is on
	/// one.
	/// </summary>
	Color Shading() { return placer.placingMaterial.GetColor("_ShadingColor"); }

	[Fact]
	public void PlacePartFollowsThePointerTurnsCyclesAndAttaches() {
		Build();
		Select("Wing");
		Player.PointAtNothing();
		Player.Frames(1);
		Assert.Equal(Color.red, Shading());
		Transform held = Held();
		// A held part uses the placer's shared placing material, and attaching switches it to the
		// default one.
		Assert.Same(placer.placingMaterial, held.renderer.sharedMaterial);
		Point(1, 0.3f, 0);
		Player.Frames(1);
		Assert.Equal(Color.green, Shading());
		Near(pig.position + new Vector3(1, 0.3f, 0), held.position);
		// On the pig's right side the wing faces outward along +x.
		Near(Vector3.right, held.forward);

		// W and S turn about x, A and D about y, and Q and E about z, each by 90 degrees. The last
		// W is pressed with LeftShift held and turns 90 / 9 = 10 degrees.
		KeyCode[] keys = { KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.Q, KeyCode.E, KeyCode.W };
		Vector3[] turns = { Vector3.right, Vector3.left, Vector3.up, Vector3.down, Vector3.forward, Vector3.back, Vector3.right / 9 };
		for (int i = 0; i < keys.Length; i++) {
			Quaternion before = held.rotation;
			Input.SetKey(KeyCode.LeftShift, i == 6);
			Player.Press(keys[i]);
			// Multiplying before by the Euler turn measures each turn in the part's own frame, so
			// the turns stack.
			Assert.True(Quaternion.Angle(before * Quaternion.Euler(turns[i] * 90), held.rotation) < 0.5f, keys[i] + " " + i);
		}
		Input.SetKey(KeyCode.LeftShift, false);

		// R moves the part so its next point sits on the surface, and wraps to the first.
		SerializablePart part = held.GetComponent<SerializablePart>();
		Player.Press(KeyCode.R);
		Assert.Equal(1, part.selectedAttachmentPointIndex);
		// With point 1 selected, that point's world position lies on the aimed spot. A second R
		// wraps back to index 0, and the part's origin sits there again.
		Near(pig.position + new Vector3(1, 0.3f, 0), held.TransformPoint(part.attachmentPoints[1]));
		Player.Press(KeyCode.R);
		Assert.Equal(0, part.selectedAttachmentPointIndex);
		Near(pig.position + new Vector3(1, 0.3f, 0), held.position);

		Player.Click();
		// The click parents the part to PigModel, puts it on the PlacedPart layer, restores the
		// default material and places a fresh Wing copy in the hand.
		Assert.Same(model, held.parent);
		Assert.Equal(LayerMask.NameToLayer("PlacedPart"), held.gameObject.layer);
		Assert.Same(placer.defaultMaterial, held.renderer.sharedMaterial);
		Transform copy = Held();
		Assert.NotSame(held, copy);
		Assert.Equal("Wing", copy.GetComponent<SerializablePart>().nameString);
		Point(0, 0, 1.5f);
		Player.Click();
		Assert.Same(model, copy.parent);
		Near(pig.position + new Vector3(0, 0, 1.5f), copy.position);
		Transform last = Held();
		EndPlacing();
		// Cancelling destroys the copy still held, which leaves tempParent empty.
		Assert.True(last == null);
		Assert.Equal(0, GameObject.Find("tempParent").transform.childCount);
	}

	[Fact]
	public void SymmetryMirrorsAcrossTheHitObjectOrOntoTheParentsPartner() {
		Build();
		// The toggle raises onValueChanged only when its state changes.
		Find<Toggle>("Symmetry Toggle").isOn = true;
		PlacePart("Wing", new Vector3(1, 0.3f, 0));
		SerializablePart[] wings = model.GetComponentsInChildren<SerializablePart>();
		Assert.Equal(2, wings.Length);
		Transform a = wings[0].transform, b = a.GetComponent<SerializablePart>().symmetryPartner;
		Assert.Same(model, b.parent);
		Assert.Same(a, b.GetComponent<SerializablePart>().symmetryPartner);
		Near(pig.position + new Vector3(1, 0.3f, 0), a.position);
		Near(pig.position + new Vector3(-1, 0.3f, 0), b.position);
		// The partners reference each other, and the mirrored wing sits at -x and faces -x.
		Near(Vector3.left, b.forward);

		// On a part with a partner, the partner goes onto that partner.
		PlacePart("Engine", new Vector3(4, 0.3f, 0));
		Transform engine = a.GetComponentInChildren<Thrust>().transform;
		Transform other = engine.GetComponent<SerializablePart>().symmetryPartner;
		Assert.Same(b, other.parent);
		Assert.Same(engine, other.GetComponent<SerializablePart>().symmetryPartner);
		Vector3 mirrored = engine.position;
		mirrored.x = -mirrored.x;
		// The engine's partner mirrors its world position across x = 0 and hangs from the other
		// wing.
		Near(mirrored, other.position);

		// symmetry turned on partway through a placement gets the part a partner of its own
		Toggle symmetry = Find<Toggle>("Symmetry Toggle");
		symmetry.isOn = false;
		Select("Wing");
		// Symmetry is turned on only after the wing has been selected.
		symmetry.isOn = true;
		Point(0, 1, 0);
		Player.Frames(1);
		SerializablePart top = Held().GetComponent<SerializablePart>();
		Player.Click();
		EndPlacing();
		Assert.Same(model, top.symmetryPartner.parent);
		Assert.Same(top.transform, top.symmetryPartner.GetComponent<SerializablePart>().symmetryPartner);
		// The earlier engine pair is unchanged by the new placement.
		Near(mirrored, other.position);
	}

	[Fact]
	public void ClickOffAnySurfaceDestroysTheHeldPartAndItsPartner() {
		Build();
		Find<Toggle>("Symmetry Toggle").isOn = true;
		Select("Wing");
		Point(1, 0.3f, 0);
		Player.Frames(1);
		Transform held = Held();
		// The partner's name has a doubled suffix because it is a clone of the held clone, and it
		// appears mirrored before any click.
		GameObject partner = GameObject.Find("Wing(Clone)(Clone)");
		Near(pig.position + new Vector3(-1, 0.3f, 0), partner.transform.position);
		EndPlacing();
		Assert.True(held == null);
		Assert.True(partner == null);

		// choosing another part, or the strut, drops the held part and its partner as well
		Select("Wing");
		held = Held();
		partner = GameObject.Find("Wing(Clone)(Clone)");
		Select("Engine");
		// Choosing another part destroys both the held wing and its partner.
		Assert.True(held == null && partner == null);
		Point(1, 0.3f, 0);
		Player.Frames(1);
		Player.Click();
		held = Held();
		Find<StrutButton>("Strut Button").ButtonPressed();
		Player.Frames(1);
		// The strut button drops the held engine copy a frame later.
		Assert.True(held == null);
		EndPlacing();
		// Two engines remain, the placed one and its mirror. No Lift exists, so no wing was
		// placed, and nothing threw along the way.
		Assert.Equal(2, model.GetComponentsInChildren<Thrust>().Length);
		Assert.Empty(model.GetComponentsInChildren<Lift>());
		Assert.Equal(0, PlayerLoop.exceptionCount);
	}

	[Fact]
	public void MoveAPlacedPartPicksItUpAndPlacesItOnce() {
		Build();
		PlacePart("Engine", new Vector3(0, 0, 1.5f));
		Transform engine = pig.GetComponentInChildren<Thrust>().transform;
		Point(0, 0, 2);
		// Clicking a placed part with no part selected picks that part up.
		Player.Click();
		Assert.True(PartPlacer.IsPlacingObject);
		Point(0, 1, 0);
		Player.Click();
		Assert.False(PartPlacer.IsPlacingObject);
		Assert.Same(model, engine.parent);
		Near(pig.position + Vector3.up, engine.position);
		Near(Vector3.up, engine.forward);
		Assert.Equal(LayerMask.NameToLayer("PlacedPart"), engine.gameObject.layer);
		// A single Thrust shows the engine was moved rather than copied, and after placing on top
		// it faces up.
		Assert.Single(pig.GetComponentsInChildren<Thrust>());
	}

	[Fact]
	public void MovingAPartDropsItsPartnerOrTurnsSymmetryOff() {
		Build();
		Toggle symmetry = Find<Toggle>("Symmetry Toggle");
		symmetry.isOn = true;
		PlacePart("Wing", new Vector3(1, 0.3f, 0));
		SerializablePart wing = model.GetComponentsInChildren<SerializablePart>()[0];
		Transform partner = wing.symmetryPartner;
		Point(4, 0.3f, 0);

		// Symmetry off: moving a part destroys its partner.
		symmetry.isOn = false;
		// With symmetry off, picking up the wing and placing it on top destroys its partner and
		// clears the reference.
		Player.Click();
		Point(0, 1, 0);
		Player.Click();
		Assert.True(partner == null);
		Assert.Null(wing.symmetryPartner);
		Assert.Same(model, wing.transform.parent);

		// Symmetry on and no partner: symmetry turns off and the toggle is cleared.
		symmetry.isOn = true;
		Point(0, 4, 0);
		Player.Click();
		// Picking up a part that has no partner while symmetry is on turns the placer's symmetry
		// off and clears the toggle, so no partner is made.
		Assert.True(PartPlacer.IsPlacingObject);
		Assert.False(placer.symmetryMode);
		Assert.False(symmetry.isOn);
		Point(0, 0, 1.5f);
		Player.Click();
		Assert.Null(wing.symmetryPartner);
		Assert.Single(model.GetComponentsInChildren<SerializablePart>());
	}

	[Fact]
	public void StrutJoinsTwoAnchorsUnderTheRootAndAClickDeletesIt() {
		Build();
		PlacePart("Wing", new Vector3(1, 0.3f, 0));
		Rigidbody wing = model.GetComponentInChildren<SerializablePart>().rigidbody;
		Find<StrutButton>("Strut Button").ButtonPressed();
		Player.Frames(1);
		Point(1, 0.9f, 0);
		Player.Click();
		Point(5, 0.3f, 0);
		// The first click sets anchor1 on the pig at the pointer. The second, out on the wing,
		// sets anchor2 and makes the wing's body body2.
		Player.Click();
		Assert.False(PartPlacer.IsPlacingObject);
		Strut strut = pig.GetComponentInChildren<Strut>();
		Assert.Same(pig, strut.transform.parent);
		Assert.Same(wing, strut.body2);
		Near(pig.position + new Vector3(1, 0.9f, 0), strut.anchor1);
		Assert.True(strut.anchor2.x > 4.9f && strut.anchor2.y > 2.3f);
		Near((strut.anchor1 + strut.anchor2) / 2, strut.transform.position);
		// The strut sits at the anchors' midpoint and is scaled on z to their distance.
		Assert.Equal((strut.anchor2 - strut.anchor1).magnitude, strut.transform.localScale.z, 3);

		Player.PointAt(strut.transform.position);
		Player.Frames(1);
		Player.Click();
		Assert.True(strut == null);
		// Clicking the strut deletes only the strut, and the wing stays.
		Assert.True(wing != null);
	}

	[Fact]
	public void StrutCancelledByAClickOnEmptySpaceLeavesNothing() {
		Build();
		// With 0 anchors the strut is cancelled before any click, and with 1 it is cancelled after
		// the first anchor; either way no strut remains.
		for (int anchors = 0; anchors < 2; anchors++) {
			Find<StrutButton>("Strut Button").ButtonPressed();
			Player.Frames(1);
			if (anchors == 1) {
				Point(1, 0.9f, 0);
				Player.Click();
			}
			EndPlacing();
			Assert.Null(GameObject.Find("Strut(Clone)"));
		}
	}

	[Fact]
	public void ShortRightClickOpensThePartsMenuAndEditsReachThePart() {
		Build();
		PlacePart("Engine", new Vector3(0, 0, 1.5f));
		AxisResponse response = pig.GetComponentInChildren<AxisResponse>();
		Point(0, 0, 2);
		Player.RightClick();
		Assert.Equal(1f, menu.axisGroup.alpha);
		Assert.Equal(0.5f, menu.throttleSlider.value);
		menu.throttleSlider.value = 1f;
		// The axis menu opens with the engine's throttle response of 0.5, and moving the slider
		// writes straight back to the part.
		Assert.Equal(1f, response.throttleResponse);
		Player.PointAtNothing();
		Player.Click();
		Assert.Equal(0f, menu.axisGroup.alpha);
		// the slider takes the part's range before its value
		response.min = 0;
		response.max = 2;
		response.throttleResponse = 1.5f;
		Point(0, 0, 2);
		Player.RightClick();
		// Slider.Set clamps to the current range, so 1.5 set while maxValue was still 1 would read
		// 1; the slider reads 1.5 here.
		Assert.Equal(1.5f, menu.throttleSlider.value);
		// only the clickable layers are hit
		Player.PointAtNothing();
		Player.Click();
		menu.clickableLayers = LayerMask.GetMask("Root");
		Point(0, 0, 2);
		Player.RightClick();
		// With only Root clickable, the ray misses the placed engine and no menu opens.
		Assert.Equal(0f, menu.axisGroup.alpha);
	}

	void RightClickOpens(CanvasGroup open) {
		Player.RightClick();
		// Checks that exactly the given group is visible and the other three are hidden; null
		// means all four are hidden.
		foreach (CanvasGroup g in new[] { menu.hingeKeyGroup, menu.axisGroup, menu.detachGroup, menu.controlDeflectionGroup })
			Assert.Equal(g == open ? 1f : 0f, g.alpha);
	}

	[Fact]
	public void MenuPriorityIsHingeThenAxisThenDetachThenControlSurface() {
		Build();
		PlacePart("Aileron", new Vector3(0, 0, 1.5f));
		// Components are added to the same aileron one at a time, and each right-click opens the
		// group of the highest-ranked component present.
		GameObject part = pig.GetComponentInChildren<ControlSurfaceSerializer>().gameObject;
		Point(0, 0, 1.75f);
		RightClickOpens(menu.controlDeflectionGroup);
		menu.maxDeflectionSlider.value = 20;
		Assert.Equal(20, part.GetComponentInChildren<ControlSurface>().maxControlDeflection);

		DetachOnKeyPress detach = part.AddComponent<DetachOnKeyPress>();
		RightClickOpens(menu.detachGroup);
		menu.detachKeyToggles[3].isOn = true;
		Assert.True(detach.keyCodes[3]);

		AxisResponse response = part.AddComponent<AxisResponse>();
		response.min = -1;
		response.max = 1;
		RightClickOpens(menu.axisGroup);

		HingedPart hinge = part.AddComponent<HingedPart>();
		RightClickOpens(menu.hingeKeyGroup);
		menu.positiveKeyToggles[2].isOn = true;
		menu.negativeKeyToggles[4].isOn = true;
		// Positive toggle 2 writes 1 and negative toggle 4 writes -1 into hinge.keys, and the
		// other entries stay 0.
		Assert.Equal(new[] { 0, 0, 1, 0, -1, 0, 0, 0, 0, 0 }, hinge.keys);
	}

	[Fact]
	public void LongRightPressOrRightClickWhilePlacingOnlyHidesMenus() {
		Build();
		PlacePart("Engine", new Vector3(0, 0, 1.5f));
		Point(0, 0, 2);
		RightClickOpens(menu.axisGroup);
		Player.Hold(1, 20);
		// A 20-frame hold of button 1 hides the open menu instead of opening it.
		Assert.Equal(0f, menu.axisGroup.alpha);

		RightClickOpens(menu.axisGroup);
		Select("Wing");
		// While a part is held, a right click opens no menu.
		RightClickOpens(null);
		Player.Frames(2);
		Assert.Equal(0f, menu.axisGroup.alpha);
		// Cancels the wing picked up by Select.
		EndPlacing();
	}
}
