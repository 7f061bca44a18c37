using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A short play-through: the splash hands over to Build, a craft is built and saved, and then it
/// flies with the throttle open until the game quits.
/// </summary>
public static class Program {

	public static int Main() {
		Player.Start("Splash");
		while (Application.loadedLevelName != "Build") {
			Player.Frames(1);
		}
		System.Console.WriteLine("Scene: Build (after " + Time.time.ToString("0.0") + " s of splash)");

		Transform pig = GameObject.Find("Pig").transform;
		Toggle symmetry = GameObject.Find("Symmetry Toggle").GetComponent<Toggle>();
		symmetry.isOn = true;

		// A wing on the pig's right side, tipped up 10 degrees along its span; symmetry mirrors it.
		GameObject.Find("Wing Button").GetComponent<PartsMenuItem>().ButtonPressed();
		Player.Frames(2);
		Player.PointAt(pig.position + new Vector3(1f, 0.3f, 0));
		Player.Frames(2);
		Input.SetKey(KeyCode.LeftShift, true);
		Player.Press(KeyCode.E);
		Input.SetKey(KeyCode.LeftShift, false);
		Player.Click();
		Player.PointAtNothing();
		Player.Click();

		// An engine on the pig's nose, without a partner.
		symmetry.isOn = false;
		GameObject.Find("Engine Button").GetComponent<PartsMenuItem>().ButtonPressed();
		Player.Frames(2);
		Player.PointAt(pig.position + new Vector3(0, 0, 1.5f));
		Player.Frames(2);
		Player.Click();
		Player.PointAtNothing();
		Player.Click();
		Player.Frames(2);
		System.Console.WriteLine("Placed: " + Parts(pig));

		// A short right-click on the engine opens its control response menu; full throttle response.
		Thrust engine = pig.GetComponentInChildren<Thrust>();
		ContextMenuController menu = Object.FindObjectOfType<ContextMenuController>();
		Player.PointAt(engine.transform.position + new Vector3(0, 0, 0.8f));
		Player.RightClick();
		Player.Frames(1);
		System.Console.WriteLine("Engine menu open: " + (menu.axisGroup.alpha == 1) + ", throttle response " + engine.GetComponent<AxisResponse>().throttleResponse);
		menu.throttleSlider.value = 1f;
		System.Console.WriteLine("Throttle response set to " + engine.GetComponent<AxisResponse>().throttleResponse);

		SaveBuildMenuController save = Object.FindObjectOfType<SaveBuildMenuController>();
		save.ShowMenu();
		save.nameField.text = "Pigplane";
		save.SaveButtonPressed();
		System.Console.WriteLine("Saved builds: " + string.Join(", ", BuildsDirectory.Instance.builds.ToArray()));

		GameObject.Find("Fly Button").GetComponent<LoadScene>().LoadSceneByName("Fly");
		Player.Frames(2);
		System.Console.WriteLine("Scene: " + Application.loadedLevelName);

		AchievementMessage message = Object.FindObjectOfType<AchievementMessage>();
		Text panel = GameObject.Find("InstrumentPanel").GetComponent<Text>();
		string shown = "";
		Input.SetAxis("Throttle", 1f);
		for (int second = 1; second <= 10; second++) {
			for (int frame = 0; frame < 50; frame++) {
				Player.Frames(1);
				if (message.group.alpha == 1 && message.title.text != shown) {
					shown = message.title.text;
					System.Console.WriteLine("Achievement: " + message.title.text + " - " + message.description.text);
				}
			}
			System.Console.WriteLine("[" + second + " s] " + panel.text.Replace("\n", ", "));
		}
		Application.Quit();
		return PlayerLoop.quitRequested && PlayerLoop.exceptionCount == 0 ? 0 : 1;
	}

	static string Parts(Transform pig) {
		System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
		foreach (SerializablePart part in pig.GetComponentsInChildren<SerializablePart>()) {
			names.Add(part.nameString);
		}
		return string.Join(", ", names.ToArray());
	}
}
