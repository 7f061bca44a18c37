/*
 * Checks the Fly scene's world: bombs, grabbers, floats on the sea, the fly camera, instruments,
 * achievements and clouds. Tests place the pig and its parts by moving their Rigidbodies directly
 * with Shift, then step frames so the scene reacts. Heights are measured against the sea at y -71
 * and the runway at y 0, whose edge is at x -20, as the tests' comments give them.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FlyWorldTests : Play {

	static Rigidbody Rb(string name) { return Find<Rigidbody>(name); }

	/// <summary>Moves the named bodies by d and sets their velocity to v.</summary>
	static void Shift(Vector3 d, Vector3 v, params string[] bodies) {
		// Every listed body gets the same offset and velocity, so a jointed craft moves as one
		// piece.
		foreach (string n in bodies) { Rigidbody rb = Rb(n); rb.position += d; rb.velocity = v; }
	}

	/// <summary>Moves the pig so that the camera following it ends at p.</summary>
	static void CamTo(Vector3 p) {
		// The camera follows the pig, so moving the pig by the camera's remaining offset and
		// waiting two frames brings the camera to p.
		Shift(p - GameObject.Find("Main Camera").transform.position, Vector3.zero, "Pig");
		Player.Frames(2);
	}

	[Fact]
	public void BombHitFasterThanItsLimitExplodesAndPushesTheCraft() {
		Load("Build");
		PlacePart("Bomb", new Vector3(1, 0, 0));
		PlacePart("Float", new Vector3(0, 0, 1.5f));
		Find<LoadScene>("Fly Button").LoadSceneByName("Fly");
		// Twenty frames let the launched craft settle before it is moved.
		Player.Frames(20);
		string[] craft = { "Pig", "Bomb(Clone)", "Float(Clone)" };
		Collider bomb = Find<Collider>("Bomb(Clone)");
		ParticleSystem fx = Find<ParticleSystem>("Explosion(Clone)");
		// Only the bomb is over the runway's edge (x -20); dropped 0.5 it lands at about 3 m/s.
		Bounds b = bomb.bounds;
		// The offset comes from the bomb's bounds: its lowest point ends 0.5 up and its left side
		// 0.4 past x -20, and the whole craft moves with it.
		Shift(new Vector3(-20.4f - b.min.x, 0.5f - b.min.y, 0), Vector3.zero, craft);
		Player.Frames(30);
		Vector3 rest = bomb.transform.position;
		// The bomb survives a landing at about 3 m/s but not one at about 12, so its limit lies
		// between the two.
		Assert.True(bomb != null && !fx.isPlaying);
		// From 3 above at 10 m/s it hits at about 12 m/s.
		Shift(Vector3.up * 3, Vector3.down * 10, craft);
		Player.Frames(30);
		Assert.True(bomb == null);
		Assert.True(fx.isPlaying);
		Assert.True(Vector3.Distance(rest, fx.transform.position) < 0.5f);
		Vector3 v = Rb("Pig").velocity;
		// The explosion plays where the bomb rested, and the blast gives the pig a horizontal
		// speed above 1.
		Assert.True(new Vector2(v.x, v.z).magnitude > 1);
	}

	[Fact]
	public void GrabberSticksToTheFirstBodyItHits() {
		FlyWith("Grabber", new Vector3(1, 0, 0));
		Player.Frames(20);
		Rigidbody grabber = Rb("Grabber(Clone)"), cam = Rb("Main Camera");
		ConfigurableJoint joint = grabber.GetComponent<ConfigurableJoint>();
		// The runway has no body: the grabber stays on the pig.
		grabber.position = new Vector3(5, 0, 20);
		Player.Frames(2);
		Assert.Same(Rb("Pig"), joint.connectedBody);
		grabber.position = cam.position;
		Player.Frames(2);
		// Once moved onto the camera's body, the grabber's joint connects to that body.
		Assert.Same(cam, joint.connectedBody);
	}

	[Fact]
	public void FloatUnderTheSeaRisesAndSplashesAsTheWavesMove() {
		FlyWith("Float", new Vector3(1, 0, 0));
		Player.Frames(20);
		string[] craft = { "Pig", "Float(Clone)" };
		ParticleSystem splash = Find<ParticleSystem>("Splash");
		Mesh sea = Find<MeshFilter>("Ocean").sharedMesh;
		Vector3[] waves = sea.vertices;
		// FloatPoint ends at -72, one below the sea at -71.
		Shift(Vector3.up * (-72 - GameObject.Find("FloatPoint").transform.position.y), Vector3.zero, craft);
		Player.Frames(1);
		Assert.True(Rb("Pig").velocity.y > 0);
		Assert.Equal(1, splash.particleCount);
		// Underwater and at rest, the float pushes the pig up and makes one splash particle of
		// size 1.
		Assert.Equal(1, splash.startSize, 3);
		// At 30 m/s: the biggest splash.
		Shift(Vector3.zero, Vector3.down * 30, craft);
		Player.Frames(1);
		Assert.Equal(21, splash.particleCount);
		Assert.Equal(4, splash.startSize, 3);
		// The sea mesh's vertices differ from frame to frame, so the waves move.
		Assert.NotEqual(waves, sea.vertices);
		waves = sea.vertices;
		Player.Frames(1);
		Assert.NotEqual(waves, sea.vertices);
	}

	[Fact]
	public void FloatAboveSeaLevelNeitherLiftsNorSplashes() {
		FlyWith("Float", new Vector3(1, 0, 0));
		Player.Frames(20);
		Shift(Vector3.up * (-70.9f - GameObject.Find("FloatPoint").transform.position.y), Vector3.zero, "Pig", "Float(Clone)");
		Player.Frames(1);
		// With FloatPoint 0.1 above the sea, one 0.02 s frame of gravity alone gives -9.81 × 0.02
		// = -0.196 m/s, and there is no splash.
		Assert.Equal(-9.81f * 0.02f, Rb("Pig").velocity.y, 3);
		Assert.Equal(0, Find<ParticleSystem>("Splash").particleCount);
	}

	[Fact]
	public void FlyCameraFollowsTheClickedBodyOrbitsAndZooms() {
		FlyWith("Float", new Vector3(1, 0, 0));
		Player.Frames(20);
		Transform rig = GameObject.Find("FlyCameraRig").transform, cam = Camera.main.transform;
		Transform floater = GameObject.Find("Float(Clone)").transform, pig = GameObject.Find("Pig").transform;
		Player.PointAt(floater.collider.bounds.center);
		Player.Click();
		// A click on a body's collider makes the rig follow that body. A click on a surface with
		// no body, or on nothing, returns the rig to the pig.
		Assert.Equal(floater.position, rig.position);
		// A click on the runway, which has no body, goes back to the pig.
		Player.PointAt(new Vector3(0, 0, 30));
		Player.Click();
		Assert.Equal(pig.position, rig.position);
		Player.PointAt(floater.collider.bounds.center);
		Player.Click();
		Player.PointAtNothing();
		Player.Click();
		Assert.Equal(pig.position, rig.position);

		Quaternion start = rig.rotation;
		Input.SetAxis("Mouse X", 1);
		Player.Frames(5);
		// Mouse X with no button held does not orbit.
		Assert.Equal(start, rig.rotation);
		Player.Hold(1, 5);
		// Holding the button for five 0.02 s frames turns the rig by rotationSpeed × 0.1 degrees.
		Assert.Equal(rig.GetComponent<FlyCameraController>().rotationSpeed * 0.1f, Quaternion.Angle(start, rig.rotation), 1);
		Input.SetAxis("Mouse X", 0);
		Input.SetAxis("Mouse ScrollWheel", 1000);
		Player.Frames(1);
		// Huge scroll values are clamped to the -5 and -150 limits.
		Assert.Equal(-5, cam.localPosition.z, 3);
		Input.SetAxis("Mouse ScrollWheel", -1000);
		Player.Frames(1);
		Assert.Equal(-150, cam.localPosition.z, 3);
	}

	[Fact]
	public void InstrumentsShowScaledAirspeedAndAltitude() {
		Load("Fly");
		// 100 above the sea (-71) at 30 m/s.
		Shift(new Vector3(0, 29, 0) - Rb("Pig").position, new Vector3(0, 0, 30), "Pig");
		Player.Frames(1);
		// The expected text fixes whole-number rounding and a newline between the two readings.
		Assert.Equal("Airspeed: 22 mph\nAltitude: 66 ft", Find<Text>("InstrumentPanel").text);
	}

	[Fact]
	public void AchievementShowsOnceForEightSecondsWithASound() {
		Load("Fly");
		CanvasGroup shown = Find<CanvasGroup>("AchievementMessage");
		Text title = Find<Text>("AchievementTitle");
		Shift(Vector3.up * 20, Vector3.zero, "Pig");
		Player.Frames(1);
		Assert.Equal(1, shown.alpha);
		Assert.Equal("Piggyhawk", title.text);
		Assert.True(Find<AudioSource>("AchievementMessage").isPlaying);
		Player.Seconds(7.9f);
		Assert.Equal(1, shown.alpha);
		Player.Seconds(0.2f);
		// The message shows for 8 seconds: it is still up at 7.9 and gone by 8.1.
		Assert.Equal(0, shown.alpha);
		Shift(Vector3.up * 20, Vector3.zero, "Pig");
		Player.Frames(1);
		// A second climb does not show Piggyhawk again.
		Assert.Equal(0, shown.alpha);
		// Stopped on the barn roof (top at y 8).
		Shift(new Vector3(60, 9.1f, 0) - Rb("Pig").position, Vector3.zero, "Pig");
		Player.Frames(10);
		Assert.Equal(1, shown.alpha);
		Assert.Equal("How Do I Get Down?", title.text);
	}

	[Fact]
	public void EachAchievementNeedsItsOwnPlace() {
		Load("Fly");
		var a = Find<AchievementSystem>("Pig").achievements;
		Rigidbody pig = Rb("Pig");
		// Through the barn roof's trigger at speed: not landed there.
		Shift(new Vector3(60, 9.1f, -4) - pig.position, new Vector3(0, 0, 20), "Pig");
		Player.Frames(40);
		// Passing through the roof's trigger at speed does not earn the roof achievement.
		Assert.False(a["roofOfBarn"].earned);
		// Far out and high, but less than 100000 out horizontally.
		Shift(new Vector3(70000, 20000, 70000) - pig.position, Vector3.zero, "Pig");
		Player.Frames(1);
		// At x 70000, z 70000 the horizontal distance is about 98995, under 100000, so only
		// highHam is earned.
		Assert.True(a["highHam"].earned);
		Assert.False(a["endsOfTheEarth"].earned || a["groundHog"].earned);
		Shift(new Vector3(80000, 0, 70000) - pig.position, Vector3.zero, "Pig");
		Player.Frames(1);
		// At x 80000, z 70000 the distance is about 106301, past 100000.
		Assert.True(a["endsOfTheEarth"].earned);
		Shift(new Vector3(0, -250, 0) - pig.position, Vector3.zero, "Pig");
		Player.Frames(1);
		Assert.True(a["groundHog"].earned);
	}

	[Fact]
	public void CloudsAreScatteredAndCoverTheViewInsideThem() {
		Load("Fly");
		Transform clouds = GameObject.Find("Clouds").transform;
		Assert.Equal(20, clouds.childCount);
		foreach (Transform c in clouds) {
			Vector3 p = c.localPosition;
			Assert.InRange(p.y, 150, 400);
			// Each of the 20 clouds is 150 to 400 up and within 1000 of the centre on x and z.
			Assert.InRange(Mathf.Max(Mathf.Abs(p.x), Mathf.Abs(p.z)), 0, 1000);
		}
		CanvasGroup cover = Find<CanvasGroup>("CloudCover");
		CamTo(clouds.GetChild(0).position);
		Assert.Equal(1, cover.alpha);
		CamTo(new Vector3(0, 50, 0));
		Player.Frames(10);
		// Inside a cloud the cover is full at once. Leaving fades it to about half after 10 frames
		// and to nothing 0.3 s later.
		Assert.InRange(cover.alpha, 0.4f, 0.6f);
		Player.Seconds(0.3f);
		Assert.Equal(0, cover.alpha);
	}

	[Fact]
	public void OverlappingCloudsKeepTheViewCoveredUntilTheLastIsLeft() {
		Load("Fly");
		Transform clouds = GameObject.Find("Clouds").transform;
		Vector3 a = clouds.GetChild(0).position;
		// Cloud 1 is set 20 along x from cloud 0, so the camera can pass from one cloud into the
		// other.
		clouds.GetChild(1).position = a + new Vector3(20, 0, 0);
		CanvasGroup cover = Find<CanvasGroup>("CloudCover");
		CamTo(a + new Vector3(10, 0, 0));
		CamTo(a + new Vector3(30, 0, 0));
		Player.Frames(10);
		// Cloud 0 has been left, but the cover stays full while the camera is inside cloud 1.
		Assert.Equal(1, cover.alpha);
		CamTo(a + new Vector3(60, 0, 0));
		Player.Frames(5);
		Assert.InRange(cover.alpha, 0.1f, 0.9f);
		// Back inside during the fade: covered at once.
		CamTo(a + new Vector3(30, 0, 0));
		Assert.Equal(1, cover.alpha);
	}
}
