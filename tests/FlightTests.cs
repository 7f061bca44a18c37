/*
 * Flies crafts in the Fly scene and checks their physics and controls. A craft comes either from
 * Build through the Fly button, or from a currentCraft string that P assembles and Fly then loads
 * directly. Helpers set input axes and keys, step frames or seconds through Player, and read back
 * joints, bodies and part components. The raised counter counts calls from the event handlers a
 * test subscribes.
 */
using UnityEngine;
using Xunit;

public class FlightTests : Play {

	/// <summary>
	/// xUnit creates a new instance for each test, so this counter starts at zero in every test.
	/// </summary>
	int raised;
	void Raised() { raised++; }

	static Transform Pig { get { return GameObject.Find("Pig").transform; } }
	/// <summary>
	/// GameObject.Find returns one match, so tests with two parts of the same kind rename the first
	/// one before finding the second.
	/// </summary>
	static Transform Part(string name) { return GameObject.Find(name + "(Clone)").transform; }
	/// <summary>
	/// Maps an angle in degrees into -180..180 so that a negative tilt compares as negative: 350
	/// gives 890 % 360 - 180 = -10.
	/// </summary>
	static float Deg(float a) { return (a + 540) % 360 - 180; }

	// A part beside the pig as CraftSerializer saves it (Build's pig is at y 2), data after "/".
	static string P(string name, int id, float x, float z, string data = null, float rx = 0, float rz = 0) {
		Quaternion q = Quaternion.Euler(rx, 0, rz);
		// The rotation is written as its quaternion's x, y, z and w. Any data follows a slash, and
		// a semicolon ends the record, so concatenated records form a whole craft.
		return $"{name},{id},0,9,{x},2,{z},{q.x},{q.y},{q.z},{q.w},1,1,1,0,0:" + (data == null ? "" : "/" + data) + ";";
	}

	static void Fly(params string[] parts) {
		PlayerPrefs.SetString("currentCraft", string.Concat(parts));
		Load("Fly");
	}

	static void PressFly() {
		Find<LoadScene>("Fly Button").LoadSceneByName("Fly");
		// Two frames are stepped so the scene change completes before the caller looks up parts.
		Player.Frames(2);
	}

	[Fact]
	public void LaunchRebuildsTheCraftOnTheSpawnJointedToThePig() {
		Load("Build");
		PlacePart("Engine", Vector3.right);
		Vector3 offset = Part("Engine").position - Pig.position;
		// The handler is subscribed only around the launch, so the count covers only the launch.
		CraftSerializer.OnCraftHasBecomeNonKinematic += Raised;
		PressFly();
		CraftSerializer.OnCraftHasBecomeNonKinematic -= Raised;
		Transform e = Part("Engine");
		Assert.Equal(1, raised);
		// The pig's model is lowest: its bottom (1 below the pig) starts one unit up.
		Assert.True((Pig.position - new Vector3(0, 2, 0)).magnitude < 0.01f);
		// Launched parts have no parent, are no longer kinematic and are jointed to the pig's
		// body, and the attachment blockers are gone.
		Assert.Null(e.parent);
		Assert.Empty(GameObject.FindGameObjectsWithTag("AttachmentBlocker"));
		Assert.False(e.rigidbody.isKinematic);
		Assert.Same(Pig.rigidbody, e.GetComponent<ConfigurableJoint>().connectedBody);
		Player.Seconds(1);
		// After a second the pig has dropped from y 2 to 1, and the engine has kept its build-time
		// offset.
		Assert.Equal(1, Pig.position.y, 2);
		Assert.True((e.position - Pig.position - offset).magnitude < 0.01f);
	}

	[Fact]
	public void LoadSkipsUnknownPartsAndMakesStrutsRigid() {
		Fly(P("Rocket", 1, 0, 3), P("Wing", 2, 1.5f, 0), P("Wing", 3, -3.5f, 0), "Strut,4,0,10,0,2,0,0,0,0,1,1,1,1,0,0:/1,2,0,-1,2,0,2,3;");
		// Rocket is not a known part and is skipped without an exception, and the strut makes the
		// two wings rigid with a FixedJoint between them.
		FixedJoint rigid = Object.FindObjectOfType<FixedJoint>();
		Assert.Equal("Wing(Clone)", rigid.name);
		Assert.Equal("Wing(Clone)", rigid.connectedBody.name);
		Assert.NotSame(rigid.rigidbody, rigid.connectedBody);
		Transform strut = Part("Strut");
		// The strut itself is jointed to one of the two wing bodies.
		Assert.Same(rigid.rigidbody, strut.GetComponent<ConfigurableJoint>().connectedBody);
		Assert.False(strut.rigidbody.isKinematic);
		Assert.Equal(0, PlayerLoop.exceptionCount);
	}

	[Fact]
	public void EnginesPushAndSoundOnlyInFlight() {
		Load("Build");
		PlacePart("Engine", Vector3.right);
		Input.SetAxis("Throttle", 1);
		Player.Frames(1);
		Transform e = Part("Engine");
		// In Build the throttle axis does nothing: the local throttle stays 0, there is no
		// AudioController, and the exhaust is not playing.
		Assert.Equal(0, e.GetComponent<Thrust>().localThrottle);
		Assert.Null(e.GetComponentInChildren<AudioController>());
		Assert.False(e.GetComponentInChildren<ParticleSystem>().isPlaying);
		PressFly();
		e = Part("Engine");
		Player.Seconds(1);
		Assert.Equal(0.5f, e.GetComponent<Thrust>().localThrottle);
		// 60 x 0.5 on the pig (1) and engine (0.3) for 51 frames.
		Assert.Equal(30 / 1.3f * 1.02f, Vector3.Dot(Pig.rigidbody.velocity, e.forward), 1);
		AudioController a = e.GetComponentInChildren<AudioController>();
		Assert.Equal(new[] { 0.5f, 1.5f, 0.5f, 0.9f }, new[] { a.idle.volume, a.idle.pitch, a.fullThrottle.volume, a.fullThrottle.pitch });
		ParticleSystem exhaust = e.GetComponentInChildren<ParticleSystem>();
		Assert.True(exhaust.isPlaying);
		Assert.Equal(0.55f, exhaust.startLifetime, 3);
	}

	float Throttle(Thrust t, params float[] axes) {
		string[] names = { "Throttle", "Roll", "Pitch", "Yaw" };
		// All four axes are set before the frame, so each call replaces every axis value from the
		// previous call.
		for (int i = 0; i < 4; i++) Input.SetAxis(names[i], axes[i]);
		Player.Frames(1);
		return t.localThrottle;
	}

	[Fact]
	public void ThrottleIsTheAxesWeightedByTheResponseClamped() {
		Fly(P("Engine", 1, 0, -2.5f, "0.5,1,-1,0.25"));
		Thrust t = Part("Engine").GetComponent<Thrust>();
		// The expected values are the axes weighted by the data 0.5, 1, -1, 0.25: 1×0.5 + 0.5×1 +
		// 0.2×-1 + 0.4×0.25 = 0.9. The next call sums to 2 and gives 1, and the last sums to -2
		// and gives -1, so the sum is clamped to -1..1.
		Assert.Equal(0.9f, Throttle(t, 1, 0.5f, 0.2f, 0.4f), 4);
		Assert.Equal(1, Throttle(t, 1, 1, 0, 2));
		Assert.Equal(-1, Throttle(t, 0, 0, 2, 0));
	}

	float Climb(float topOfAtmosphere) {
		// The engine sits behind the pig and the wing is tilted -20 degrees about x, so after 3.5
		// seconds at full throttle the pig's height shows whether lift was made.
		Fly(P("Engine", 1, 0, -2.5f), P("Wing", 2, 1.5f, -1, null, -20));
		Find<AirPressure>("AirPressure").topOfAtmosphere = topOfAtmosphere;
		Input.SetAxis("Throttle", 1);
		Player.Seconds(3.5f);
		return Pig.position.y;
	}

	[Fact]
	public void WingsLiftAFastCraftUnlessTheAirIsThin() {
		Assert.True(Climb(20000) > 2);
		// With the top of the atmosphere at 0.5, the craft stays at the pig's resting height of 1.
		Assert.Equal(1, Climb(0.5f), 2);
	}

	[Fact]
	public void ControlSurfacesDeflectBySideAndFineMode() {
		Fly(P("Aileron", 1, 2, 0, "20,4"), P("Aileron", 2, -2, 0, "20,4"));
		Transform a = Part("Aileron");
		// Renaming the first aileron found lets the next Find return the other one.
		a.name = "A";
		Transform b = Part("Aileron");
		Input.SetAxis("Roll", 1);
		// Z pressed after each check switches fine mode, so the limit goes 20, 4, 20. Each surface
		// tilts by minus the sign of its x times the limit, so the one at +2 goes to -20 and the
		// one at -2 to +20.
		foreach (float limit in new[] { 20f, 4, 20 }) {
			Player.Frames(1);
			foreach (Transform s in new[] { a, b })
				Assert.Equal(-Mathf.Sign(s.position.x) * limit, Deg(s.GetComponentInChildren<ControlSurface>().transform.localEulerAngles.x), 2);
			Player.Press(KeyCode.Z);
		}
	}

	[Fact]
	public void WheelsTurnWithTheirRpmAndBrakeWithB() {
		// The second wheel is rolled 180 degrees, yet both colliders must point up.
		Fly(P("Engine", 1, 0, -2.5f), P("Wheel", 2, 1.5f, 0), P("Wheel", 3, -1.5f, 0, null, 0, 180));
		Transform w = Part("Wheel");
		w.name = "W";
		foreach (Transform p in new[] { w, Part("Wheel") })
			Assert.True(p.GetComponentInChildren<WheelCollider>().transform.up.y > 0.99f);
		Input.SetAxis("Throttle", 1);
		Player.Seconds(1);
		WheelAnimator tyre = w.GetComponentInChildren<WheelAnimator>();
		Quaternion before = tyre.transform.rotation;
		Player.Frames(1);
		Assert.True(tyre.col.rpm > 100);
		// rpm × 360 / 60 = rpm × 6 degrees a second, and one 0.02 s frame of that is the angle the
		// tyre turned.
		Assert.Equal(tyre.col.rpm * 6 * 0.02f, Quaternion.Angle(before, tyre.transform.rotation), 1);
		Input.SetKey(KeyCode.B, true);
		Player.Seconds(0.5f);
		// Holding B ramps the torque to about 500 after half a second and caps it at 1000.
		// Releasing B drops it to 0 on the next frame.
		Assert.InRange(tyre.col.brakeTorque, 480, 520);
		Player.Seconds(1);
		Assert.Equal(1000, tyre.col.brakeTorque);
		Input.SetKey(KeyCode.B, false);
		Player.Frames(1);
		Assert.Equal(0, tyre.col.brakeTorque);
	}

	[Fact]
	public void DetacherLetsGoOnlyOnItsKeyInFlight() {
		Load("Build");
		PlacePart("Detacher", Vector3.right);
		Part("Detacher").GetComponent<DetachOnKeyPress>().keyCodes[1] = true;
		// Index 1 of keyCodes is set, but in Build its key leaves the joint in place.
		Player.Press(KeyCode.Alpha1);
		Assert.NotNull(Part("Detacher").GetComponent<ConfigurableJoint>());
		PressFly();
		DetachOnKeyPress d = Part("Detacher").GetComponent<DetachOnKeyPress>();
		d.OnDetached += Raised;
		Player.Press(KeyCode.Alpha2);
		Assert.NotNull(d.GetComponent<ConfigurableJoint>());
		Assert.Equal(0, raised);
		// Alpha2 leaves the joint, but Keypad1 detaches the part, so index 1 answers to both the
		// top-row key and the keypad key.
		Player.Press(KeyCode.Keypad1);
		Assert.Null(d.GetComponent<ConfigurableJoint>());
		Assert.Equal(1, raised);
		// a part detaches once: its key pressed again tells no one
		Player.Press(KeyCode.Alpha1);
		Assert.Equal(1, raised);
	}

	[Fact]
	public void ParachuteOpensAfterItsDelayAndClosesWhenStopped() {
		Fly(P("Engine", 1, 0, -2.5f), P("Parachute", 2, 1.5f, 0, "False,True"));
		Parachute p = Part("Parachute").GetComponent<Parachute>();
		GameObject canopy = p.parachuteModel.gameObject;
		Input.SetAxis("Throttle", 1);
		// Throttle is held for 0.3 s and then cut, so the craft moves briefly before key 1 arms
		// the chute.
		Player.Seconds(0.3f);
		Input.SetAxis("Throttle", 0);
		Player.Press(KeyCode.Alpha1);
		Player.Seconds(0.4f);
		Assert.False(canopy.activeSelf);
		Player.Seconds(0.6f);
		Assert.True(canopy.activeSelf);
		// The canopy is hidden 0.4 s after the key and shown by 1 s. Partway through opening, drag
		// and scale are about half of their full 3 and 4.
		Assert.InRange(p.rigidbody.drag, 1.2f, 1.8f);
		Assert.InRange(canopy.transform.localScale.x, 1.6f, 2.4f);
		Player.Seconds(1);
		Assert.True(canopy.activeSelf);
		Assert.Equal(3, p.rigidbody.drag);
		Assert.Equal(4, canopy.transform.localScale.x);
		// Seven more seconds end with the canopy closed and the component disabled, while the part
		// stays jointed.
		Player.Seconds(7);
		Assert.False(canopy.activeSelf);
		Assert.False(p.enabled);
		Assert.NotNull(p.GetComponent<ConfigurableJoint>());
	}

	float Hold(ConfigurableJoint j, float seconds, params KeyCode[] keys) {
		foreach (KeyCode k in keys) Input.SetKey(k, true);
		Player.Seconds(seconds);
		foreach (KeyCode k in keys) Input.SetKey(k, false);
		// One frame after the release lets the release register before the target angle is read.
		Player.Frames(1);
		return Deg(j.targetRotation.eulerAngles.x);
	}

	[Fact]
	public void HingeTurnsWithHeldKeysWithinNinetyDegrees() {
		Fly(P("Hinge", 1, 1.5f, 0, "0,1,-1"));
		ConfigurableJoint j = Part("Hinge").GetComponent<ConfigurableJoint>();
		// Half a second of Alpha1 gives 50 degrees, and another second stops at 90. Alpha1 with
		// Keypad2 leaves the angle at 90, and two seconds of Keypad2 alone reach -90.
		Assert.Equal(50, Hold(j, 0.5f, KeyCode.Alpha1), 0);
		Assert.Equal(90, Hold(j, 1, KeyCode.Alpha1), 0);
		Assert.Equal(90, Hold(j, 1, KeyCode.Alpha1, KeyCode.Keypad2), 0);
		Assert.Equal(-90, Hold(j, 2, KeyCode.Keypad2), 0);
	}
}
