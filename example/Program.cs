// The start: does the engine's part for VehicleUI and rotateSteer, building the scene and feeding it
// frames, taps and touches read from standard input.
using System;
using UnityEngine;

public static class Program {
	/// <summary>
	/// Seconds per simulated frame; the tests use it as their default step too.
	/// </summary>
	public const float FrameTime = 1f / 60;
	
	/// <summary>
	/// Objects join the stub scene in creation order, the order Find searches; inactive ones, or
	/// ones under an inactive parent, are skipped by Find and the frame loop.
	/// </summary>
	static GameObject Make (string name, GameObject parent = null, bool active = true) {
		GameObject go = new GameObject (name);
		if (parent != null) {
			go.transform.parent = parent.transform;
		}
		go.SetActive (active);
		return go;
	}
	
	static GameObject Sound (string name) {
		GameObject go = Make (name);
		go.AddComponent<AudioSource> ();
		return go;
	}
	
	static UILabel Label (string name) {
		return Make (name).AddComponent<UILabel> ();
	}
	
	/// <summary>Begins a fresh scene holding what VehicleUI and the steering wheel expect.</summary>
	public static VehicleUI BuildScene (out rotateSteer wheel) {
		// Clears any earlier build's objects and coroutines and resets timeScale, so tests can
		// rebuild many times.
		Engine.NewScene ();
		VehicleUI ui = Make ("UI Root").AddComponent<VehicleUI> ();
		
		ui.currentvehicle = Make ("vehicle");
		ui.currentvehicle.AddComponent<Rigidbody> ();
		VehicleController vehicle = ui.currentvehicle.AddComponent<VehicleController> ();
		// Status names the camera by whether backCam is found, which needs it active.
		Make ("frontCam", ui.currentvehicle);
		Make ("backCam");
		
		ui.gearBtn = Make ("garebase");
		ui.front = Make ("front", ui.gearBtn);
		ui.backBtn = Make ("backBtn", ui.gearBtn, false);
		ui.camChangeBtn = Make ("cameraBtn");
		ui.playBtn = Make ("playBtn", null, false);
		ui.pauseBtn = Make ("pauseBtn");
		ui.pauseCollider = Make ("pauseCollider");
		ui.loading = Make ("loading", null, false);
		ui.openDoorBtn = Make ("openDoorBtn");
		ui.sndOnBtn = Make ("sndOn");
		ui.sndOffBtn = Make ("sndOff");
		ui.moreGameBtn = Make ("moregame");
		// Shares the name moregame with moreGameBtn, so Click ("moregame") reaches moreGameBtn,
		// made first, while both are active.
		ui.topleftMoregame = Make ("moregame");
		ui.leftPivat = Make ("leftPivat").transform;
		ui.leftPivat.localPosition = new Vector3 (-400, -300, 0);
		ui.rightPivat = Make ("rightPivat").transform;
		ui.rightPivat.localPosition = new Vector3 (400, -300, 0);
		
		// timerTxt holds the GameObject, not the label, so its text is read through GetComponent.
		ui.timerTxt = Make ("timerTxt");
		ui.timerTxt.AddComponent<UILabel> ();
		ui.lvlTxt = Label ("lvlTxt");
		ui.popUpLvlTxt = Label ("popUpLvlTxt");
		ui.arrowObj = Make ("arrow").AddComponent<ArrowDirection> ();
		
		ui.music = Sound ("music");
		ui.soundAcc = Sound ("soundAcc");
		ui.breaksnd = Sound ("breaksnd");
		ui.engineSnd = Sound ("engineSnd");
		ui.crashSnd = Sound ("crashSnd");
		ui.timeOutSnd = Sound ("timeOutSnd");
		ui.levelUpSnd = Sound ("levelUpSnd");
		ui.gameFinishSnd = Sound ("gameFinishSnd");
		
		ui.scrPanel = Make ("scrPanel", null, false);
		ui.winnerScr = Make ("winnerScr", ui.scrPanel, false);
		ui.timeOutScr = Make ("timeOutScr", ui.scrPanel, false);
		ui.crashScr = Make ("crashScr", ui.scrPanel, false);
		ui.NextLvlBtn = Make ("nextBtn", ui.scrPanel);
		ui.tryAgainBtn = Make ("tryAgain", ui.scrPanel);
		ui.homeBtn = Make ("mainMenu", ui.scrPanel);
		ui.closeBtn = Make ("close", ui.scrPanel);
		
		ui.obsArr = new GameObject[9];
		// obsArr [i] is the inactive root named level i + 1.
		for (int i = 0; i < 9; i++) {
			ui.obsArr [i] = Make ("level" + (i + 1), null, false);
			Make ("start", ui.obsArr [i]).transform.localPosition = new Vector3 (0, 0, 10);
			Make ("stop", ui.obsArr [i]).transform.localPosition = new Vector3 (0, 0, 90);
			Make ("startPark", ui.obsArr [i]).transform.localPosition = new Vector3 (30, 0, 40);
			// Same offsets in every level; from the arrow at the origin, pointing at endPark gives
			// atan2 (-30, 80) = -20.556 degrees about y.
			Make ("endPark", ui.obsArr [i]).transform.localPosition = new Vector3 (-30, 0, 80);
			for (int p = 1; p <= 3; p++) {
				GameObject passenger = Make ("passenger" + p, ui.obsArr [i]);
				passenger.tag = "passenger";
				passenger.AddComponent<Animator> ();
			}
		}
		
		GameObject steer = Make ("steerWheel");
		// The stub camera returns positions unchanged, so (200, 150) is also the wheel's screen
		// point, in the coordinates given to Finger.
		steer.transform.position = new Vector3 (200, 150, 0);
		wheel = steer.AddComponent<rotateSteer> ();
		wheel.camera = Make ("uiCamera").AddComponent<Camera> ();
		wheel.vhCont = vehicle;
		
		Make ("AdmobMIRETRAObject").AddComponent<AdmobMIRETRA> ();
		return ui;
	}
	
	/// <summary>Taps the active object of that name, as NGUI does.</summary>
	public static void Click (string name) {
		// Find matches only objects active in their hierarchy, so a hidden button just prints a
		// message.
		GameObject button = GameObject.Find (name);
		if (button == null) {
			Console.WriteLine ("no such button: " + name);
		} else {
			UICamera.Notify (button, "OnClick", null);
		}
	}
	
	/// <summary>Puts a finger on the wheel at x,y ("touch"), moves it there ("drag") or lifts it ("release"), as NGUI does.</summary>
	public static void Finger (rotateSteer wheel, string command, float x, float y) {
		// Release ignores x and y and leaves lastTouchPosition unchanged.
		if (command == "release") {
			UICamera.Notify (wheel.gameObject, "OnPress", false);
			return;
		}
		// The old position is kept so a drag sends the difference: touch at (300, 150), drag to
		// (300, 100) sends (0, -50).
		Vector2 last = UICamera.lastTouchPosition;
		UICamera.lastTouchPosition = new Vector2 (x, y);
		if (command == "drag") {
			UICamera.Notify (wheel.gameObject, "OnDrag", new Vector2 (x - last.x, y - last.y));
		} else {
			// Touch presses here, and since it moved lastTouchPosition, the next drag's difference
			// starts from this point.
			UICamera.Notify (wheel.gameObject, "OnPress", true);
		}
	}
	
	static string Status (VehicleUI ui, rotateSteer wheel) {
		VehicleController vehicle = wheel.vhCont;
		return ui.lvlTxt.text + " | timer " + ui.timerTxt.GetComponent<UILabel> ().text
			+ " | gear " + (ui.front.activeSelf ? "front" : "back")
			+ " | camera " + (GameObject.Find ("backCam") != null ? "backCam" : "frontCam")
			+ (Time.timeScale == 0 ? " | paused" : " | running")
			+ " | steer " + vehicle.steer.ToString ("0.###") + " throttle " + vehicle.throttle + " brake " + vehicle.brake
			+ " | wheel z " + wheel.transform.rotation.eulerAngles.z.ToString ("0.##")
			+ " | arrow " + ui.arrowObj.target.name + " y " + ui.arrowObj.transform.rotation.eulerAngles.y.ToString ("0.##")
			+ " | screen " + (ui.winnerScr.activeSelf ? "winner" : ui.timeOutScr.activeSelf ? "time-out" : "none")
			+ " | sound " + (ui.sndOnBtn.activeSelf ? "sndOn" : "sndOff");
	}
	
	public static void Main (string[] args) {
		// A non-integer first argument makes int.Parse throw; with none, level 1.
		GameConstant.levelNo = args.Length > 0 ? int.Parse (args [0]) : 1;
		// Saved settings go in before the first Frame, in which each behaviour's Start runs.
		PlayerPrefs.SetInt ("level", 1);
		PlayerPrefs.SetInt ("snd", 1);
		PlayerPrefs.SetInt ("music", 1);
		rotateSteer wheel;
		VehicleUI ui = BuildScene (out wheel);
		Engine.Frame (FrameTime);
		Console.WriteLine (Status (ui, wheel));
		
		string line;
		while ((line = Console.ReadLine ()) != null && line.Trim () != "quit") {
			// The two padded zeros make word [1] and word [2] always exist: frames alone runs
			// none, touch 300 uses y 0, and an empty line is the unknown command 0.
			string[] word = (line + " 0 0").Split (' ', StringSplitOptions.RemoveEmptyEntries);
			switch (word [0]) {
			case "frames":
				// Zero or less runs no frames.
				for (int i = int.Parse (word [1]); i > 0; i--) {
					Engine.Frame (FrameTime);
				}
				break;
			case "click":
				Click (word [1]);
				break;
			case "touch":
			case "drag":
			case "release":
				Finger (wheel, word [0], float.Parse (word [1]), float.Parse (word [2]));
				break;
			case "park":
				ui.updatePark ();
				break;
			case "door":
				// Only sets the flag; any reaction waits for a later frames command.
				GameConstant.doorOpen = true;
				break;
			case "win":
				GameConstant.winner = true;
				break;
			case "pause":
			case "resume":
				// Sends OnApplicationPause to UI Root's components, true for pause and false for
				// resume.
				ui.gameObject.SendMessage ("OnApplicationPause", word [0] == "pause");
				break;
			default:
				Console.WriteLine ("unknown command: " + line);
				break;
			}
			Console.WriteLine (Status (ui, wheel));
		}
	}
}
