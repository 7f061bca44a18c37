/*
 * Checks that Splash is still showing at 2.5 seconds and has become Build by 3.5.
 */
using UnityEngine;
using Xunit;

public class SceneTests : Play {

	[Fact]
	public void SplashHandsOverToBuildWhenItsSoundEnds() {
		Load("Splash");
		Player.Seconds(2.5f);
		Assert.Equal("Splash", Application.loadedLevelName);
		Player.Seconds(1f);
		Assert.Equal("Build", Application.loadedLevelName);
	}
}
