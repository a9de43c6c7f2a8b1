/*
 * xUnit tests that drive VehicleUI and rotateSteer through the stub engine the way Program does.
 * Level builds a fresh scene, seeds the saved settings and runs one frame; each test then taps
 * buttons, moves the finger or steps frames and asserts on scene objects, PlayerPrefs and
 * GameConstant. Scene, PlayerPrefs, Time and GameConstant are static, so the assembly attribute
 * turns off parallel runs, and state Level does not reset carries between tests. Output captures
 * console text to check calls that only log.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

public class VehicleUITests {
	rotateSteer wheel;
	VehicleController car;
	
	VehicleUI Level (int levelNo, int snd = 1, int gameMode = 0) {
		GameConstant.levelNo = levelNo;
		// Besides levelNo, only doorOpen and animationProcess are reset; winner, wl4 and the other
		// flags keep what earlier tests left.
		GameConstant.doorOpen = false;
		GameConstant.animationProcess = false;
		PlayerPrefs.SetInt ("level", 1);
		PlayerPrefs.SetInt ("snd", snd);
		PlayerPrefs.SetInt ("music", snd);
		PlayerPrefs.SetInt ("gameMode", gameMode);
		PlayerPrefs.SetString ("starData", "");
		// Pause and sound-off leave volume at 0, and NewScene does not restore it.
		AudioListener.volume = 1;
		VehicleUI ui = Program.BuildScene (out wheel);
		car = wheel.vhCont;
		Engine.Frame (Program.FrameTime);
		return ui;
	}
	
	static void Frames (int count, float dt = Program.FrameTime) {
		for (int i = 0; i < count; i++) {
			Engine.Frame (dt);
		}
	}
	
	static string Output (Action action) {
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter ();
		Console.SetOut (output);
		try {
			action ();
		} finally {
			Console.SetOut (console);
		}
		return output.ToString ();
	}
	
	static string Timer (VehicleUI ui) {
		return ui.timerTxt.GetComponent<UILabel> ().text;
	}
	
	static AudioSource[] Sounds (VehicleUI ui) {
		return new[] { ui.soundAcc, ui.breaksnd, ui.engineSnd, ui.crashSnd, ui.timeOutSnd, ui.levelUpSnd, ui.gameFinishSnd }
			.Select (s => s.GetComponent<AudioSource> ()).ToArray ();
	}
	
	static bool[] Walking (int levelNo) {
		// Find needs the level root active, so this works only for the level in play.
		return new[] { 1, 2, 3 }.Select (p => GameObject.Find ("level" + levelNo + "/passenger" + p).GetComponent<Animator> ().GetBool ("walk")).ToArray ();
	}
	
	float WheelZ () {
		return wheel.transform.rotation.eulerAngles.z;
	}
	
	[Fact]
	public void TouchAndDragTurnTheWheelAndSteerTheVehicle () {
		Level (1);
		Program.Finger (wheel, "touch", 300, 150);
		Program.Finger (wheel, "drag", 300, 100);
		Assert.Equal (-26.565f, WheelZ (), 3);
		Assert.Equal (26.565f / 500, car.steer, 4);
		
		// This drag ends about 3.16 pixels from the centre, and the angle is expected to stay put.
		Program.Finger (wheel, "drag", 203, 151);
		Assert.Equal (-26.565f, WheelZ (), 3);
		
		// With the limit at 20 the same drag stops at -20 and steer reaches 1.
		wheel.wheelAngleMax = 20;
		Program.Finger (wheel, "drag", 300, 100);
		Assert.Equal (-20f, WheelZ ());
		Assert.Equal (1f, car.steer);
		
		Program.Finger (wheel, "touch", 100, 150);
		Program.Finger (wheel, "drag", 100, 100);
		Assert.True (WheelZ () > 0 && car.steer < 0);
	}
	
	[Fact]
	public void ReleasedWheelAndVehicleSteerComeBackToZero () {
		Level (1);
		Program.Finger (wheel, "touch", 300, 150);
		Program.Finger (wheel, "drag", 300, 50);
		Program.Finger (wheel, "release", 300, 50);
		// After release the steer is still off zero three frames on and back at zero on the
		// fourth; reset takes one frame.
		Frames (3);
		Assert.NotEqual (0f, car.steer);
		Frames (1);
		Assert.Equal (0f, WheelZ ());
		Assert.Equal (0f, car.steer);
		
		Program.Finger (wheel, "touch", 300, 150);
		Program.Finger (wheel, "drag", 300, 50);
		wheel.reset ();
		Frames (1);
		Assert.Equal (0f, WheelZ ());
		Assert.Equal (0f, car.steer);
	}
	
	[Fact]
	public void LevelStartsWithItsLabelTimerMarkersCamerasAndSound () {
		VehicleUI ui = Level (3);
		Assert.Equal ("Level  3", ui.lvlTxt.text);
		Assert.Equal ("179", Timer (ui));
		Assert.True (ui.obsArr [2].activeSelf);
		Assert.Equal ("startPark", ui.arrowObj.target.name);
		Assert.Null (GameObject.Find ("vehicle/frontCam"));
		Assert.Equal (new Vector3 (350, 900, 0), ui.gearBtn.transform.localPosition);
		Assert.True (ui.sndOnBtn.activeSelf);
		Assert.True (ui.engineSnd.GetComponent<AudioSource> ().isPlaying);
		
		// Android is set only around this build, expecting a banner request in the log, then set
		// back for later tests.
		Application.platform = RuntimePlatform.Android;
		string log = Output (() => ui = Level (1, 0, 1));
		Application.platform = RuntimePlatform.LinuxPlayer;
		Assert.Contains ("banner", log);
		Assert.Equal (new Vector3 (-100, -1300, 0), ui.gearBtn.transform.localPosition);
		Assert.False (ui.sndOnBtn.activeSelf);
		Assert.True (ui.sndOffBtn.activeSelf);
		Assert.False (ui.music.GetComponent<AudioSource> ().enabled);
		Assert.All (Sounds (ui), s => Assert.False (s.enabled || s.isPlaying));
	}
	
	[Fact]
	public void ReachingTheStartParkPointsTheArrowAtTheEndPark () {
		VehicleUI ui = Level (1);
		ui.updatePark ();
		Frames (1);
		Assert.Equal ("endPark", ui.arrowObj.target.name);
		// endPark at (-30, 0, 80) seen from the origin: atan2 (-30, 80) = -20.556 degrees,
		// negative because the stub keeps Euler angles as given.
		Assert.Equal (-20.556f, ui.arrowObj.transform.rotation.eulerAngles.y, 3);
		Assert.False (ui.pauseCollider.activeSelf);
	}
	
	[Fact]
	public void GearButtonTogglesFrontAndBack () {
		VehicleUI ui = Level (1);
		Program.Click ("garebase");
		Assert.False (ui.front.activeSelf);
		Assert.True (ui.backBtn.activeSelf);
		Assert.Equal (-1, GameConstant.moveDic);
		Program.Click ("garebase");
		Assert.True (ui.front.activeSelf);
		Assert.False (ui.backBtn.activeSelf);
		Assert.Equal (1, GameConstant.moveDic);
	}
	
	[Fact]
	public void CameraButtonSwapsTheCameras () {
		Level (1);
		Program.Click ("cameraBtn");
		Assert.Null (GameObject.Find ("backCam"));
		Assert.NotNull (GameObject.Find ("vehicle/frontCam"));
		Program.Click ("cameraBtn");
		Assert.NotNull (GameObject.Find ("backCam"));
		Assert.Null (GameObject.Find ("vehicle/frontCam"));
	}
	
	[Fact]
	public void PauseStopsTimeAndTheTimerAndPlayResumesThem () {
		VehicleUI ui = Level (1);
		Program.Click ("pauseBtn");
		Assert.Equal (0f, Time.timeScale);
		Assert.Equal (0f, AudioListener.volume);
		Assert.True (ui.playBtn.activeSelf && ui.pauseCollider.activeSelf);
		// Frames at timeScale 0 add no game time, so the timer stays at 199; 60 frames after play
		// make one second, giving 198.
		Frames (120);
		Assert.Equal ("199", Timer (ui));
		
		Program.Click ("playBtn");
		Assert.Equal (1f, Time.timeScale);
		Assert.Equal (1f, AudioListener.volume);
		Assert.True (ui.pauseBtn.activeSelf && !ui.pauseCollider.activeSelf);
		Frames (60);
		Assert.Equal ("198", Timer (ui));
		
		Level (1, 0);
		Program.Click ("pauseBtn");
		Assert.Equal (1f, AudioListener.volume);
	}
	
	[Fact]
	public void EndPanelButtonsLoadTheirScenesAndMoreGamesOpensTheStore () {
		VehicleUI ui = Level (1);
		ui.scrPanel.SetActive (true);
		string[] buttonScene = { "tryAgain", "loadingPage", "nextBtn", "loadingPage", "close", "loadingPage", "mainMenu", "menuPage" };
		for (int i = 0; i < buttonScene.Length; i += 2) {
			// Cleared first so a button that loads nothing fails the assert.
			Application.loadedLevelName = "";
			Program.Click (buttonScene [i]);
			Assert.Equal (buttonScene [i + 1], Application.loadedLevelName);
		}
		Assert.Contains ("OpenURL market://search", Output (() => Program.Click ("moregame")));
	}
	
	[Fact]
	public void DoorButtonWalksThePassengersOnce () {
		VehicleUI ui = Level (1);
		// The door button starts hidden, so it is clicked only after doorOpen and a frame.
		Assert.False (ui.openDoorBtn.activeSelf);
		GameConstant.doorOpen = true;
		Frames (1);
		Program.Click ("openDoorBtn");
		Assert.True (ui.pauseCollider.activeSelf);
		Assert.Equal (new[] { true, false, false }, Walking (1));
		// Passengers are expected to start walking one by one: the first at once, the second
		// within 120 frames (2 s), the third within 60 more.
		Frames (120);
		Assert.Equal (new[] { true, true, false }, Walking (1));
		Frames (60);
		Assert.Equal (new[] { true, true, true }, Walking (1));
		
		Level (2);
		GameConstant.animationProcess = true;
		GameConstant.doorOpen = true;
		Frames (1);
		Program.Click ("openDoorBtn");
		Frames (200);
		Assert.Equal (new[] { false, false, false }, Walking (2));
	}
	
	[Fact]
	public void SoundButtonsTurnTheSoundsOffAndOn () {
		VehicleUI ui = Level (1);
		Program.Click ("sndOn");
		Assert.True (ui.sndOffBtn.activeSelf && !ui.sndOnBtn.activeSelf);
		Assert.Equal (0f, AudioListener.volume);
		Assert.Equal (0, PlayerPrefs.GetInt ("snd"));
		Assert.All (Sounds (ui), s => Assert.False (s.enabled));
		Program.Click ("sndOff");
		Assert.True (ui.sndOnBtn.activeSelf && !ui.sndOffBtn.activeSelf);
		Assert.Equal (1f, AudioListener.volume);
		Assert.Equal (1, PlayerPrefs.GetInt ("snd"));
		Assert.All (Sounds (ui), s => Assert.True (s.enabled));
	}
	
	[Fact]
	public void WinSavesTheStarUnlocksTheNextLevelAndStopsTheVehicle () {
		VehicleUI ui = Level (2);
		PlayerPrefs.SetInt ("level", 2);
		PlayerPrefs.SetString ("starData", "1|2|3||||||");
		GameConstant.wl4 = true;
		GameConstant.winner = true;
		Frames (1);
		// The level 2 slot, second in the list, goes from 2 to 3 stars with nearly all the time
		// left.
		Assert.Equal ("1|3|3||||||", PlayerPrefs.GetString ("starData"));
		Assert.Equal (3, PlayerPrefs.GetInt ("level"));
		Assert.Equal (3, GameConstant.levelNo);
		Assert.False (GameConstant.wl4);
		Assert.Equal ("Level 2 Complete", ui.popUpLvlTxt.text);
		Assert.True (ui.winnerScr.activeSelf && ui.scrPanel.activeSelf && ui.NextLvlBtn.activeSelf);
		Assert.True (ui.currentvehicle.rigidbody.isKinematic);
		Assert.True (ui.levelUpSnd.GetComponent<AudioSource> ().isPlaying);
		
		ui = Level (1);
		// A saved level above the won one is kept, and no level-up sound plays.
		PlayerPrefs.SetInt ("level", 5);
		GameConstant.winner = true;
		Frames (1);
		Assert.Equal (5, PlayerPrefs.GetInt ("level"));
		Assert.Equal (2, GameConstant.levelNo);
		Assert.False (ui.levelUpSnd.GetComponent<AudioSource> ().isPlaying);
		
		ui = Level (9);
		GameConstant.winner = true;
		Frames (1);
		Assert.True (ui.gameFinishSnd.GetComponent<AudioSource> ().isPlaying);
		Assert.Equal (1, GameConstant.levelNo);
	}
	
	[Fact]
	public void WinStarsFollowTheTimeLeft () {
		// Pairs of seconds left and stars expected: 199 - left one-second frames run before the
		// win, putting the steps between 67 and 68 and between 134 and 135.
		foreach (int[] left in new[] { new[] { 67, 1 }, new[] { 68, 2 }, new[] { 134, 2 }, new[] { 135, 3 }, new[] { 199, 3 } }) {
			Level (1);
			Frames (199 - left [0], 1);
			GameConstant.winner = true;
			Frames (1);
			Assert.Equal (left [1].ToString (), PlayerPrefs.GetString ("starData").Split ('|') [0]);
		}
	}
	
	[Fact]
	public void TimeOutShowsItsScreenAndStopsTheVehicle () {
		VehicleUI ui = Level (9);
		// 119 one-second frames bring level 9's timer to 0 with no screen yet; one more shows
		// time-out.
		Frames (119, 1);
		Assert.Equal ("0", Timer (ui));
		Assert.False (ui.timeOutScr.activeSelf);
		Frames (1, 1);
		Assert.True (ui.timeOutScr.activeSelf && ui.scrPanel.activeSelf);
		Assert.True (ui.currentvehicle.rigidbody.isKinematic);
		Assert.True (ui.timeOutSnd.GetComponent<AudioSource> ().isPlaying);
	}
	
	[Fact]
	public void AppPauseDropsThrottleAndBrakes () {
		VehicleUI ui = Level (1);
		car.updateVert (1);
		ui.gameObject.SendMessage ("OnApplicationPause", true);
		Assert.Equal (0f, car.throttle);
		Assert.Equal (1f, car.brake);
	}
}
