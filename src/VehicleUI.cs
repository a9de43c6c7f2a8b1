/*
 * Runs the in-level HUD for a driving game. Start resets shared GameConstant state, applies saved
 * sound and layout settings, activates the current level's obstacle set and starts a one-second
 * countdown coroutine. Button clicks arrive through UI event listeners and are routed by object
 * name in OnBtnClick. LateUpdate watches GameConstant.winner to show the win screen once, save
 * stars and advance the level, while the countdown ends the run on timeout; both paths set
 * gameFinish and make the vehicle kinematic. The level number picks the obstacle set and the time
 * limit, 10 seconds less per level.
 */
using UnityEngine;
using System.Collections;

public class VehicleUI : MonoBehaviour {
	public GameObject currentvehicle;
	public GameObject gearBtn;
	public GameObject front;
	public GameObject backBtn;
	public GameObject playBtn;
	public GameObject pauseBtn;
	public GameObject camChangeBtn;
	public GameObject pauseCollider;
	public GameObject timerTxt;
	private RaycastHit hit;
	public Camera cm;
	private VehicleController vhCtr;
	public UILabel dlog;
	private GameObject firstCam;
	private GameObject secondCam;
	public GameObject music;
	public GameObject soundAcc;
	public GameObject breaksnd;
	public GameObject engineSnd;
	public GameObject crashSnd;
	public GameObject timeOutSnd;
	public GameObject levelUpSnd;
	public GameObject gameFinishSnd;
	public GameObject scrPanel;
	public GameObject crashScr;
	public GameObject winnerScr;
	public GameObject timeOutScr;
	public GameObject loading;
	private GameObject girlobj;
	public GameObject homeBtn;
	public GameObject moreGameBtn;
	public GameObject closeBtn;
	public GameObject tryAgainBtn;
	public GameObject NextLvlBtn;
	private AdmobMIRETRA admob;
	public GameObject[] obsArr;
	public UILabel lvlTxt;
	public UILabel popUpLvlTxt;
	public ArrowDirection arrowObj;
	public GameObject[] lightArr;
	public GameObject openDoorBtn;
	public Transform rightPivat;
	public Transform leftPivat;
	public GameObject sndOffBtn;
	public GameObject sndOnBtn;
	public GameObject topleftMoregame;
	
	private float angle;
	
	private bool mouseIsUp = true;
	/// <summary>
	/// Touch finger ids, where -1 means no finger is tracked; OnApplicationPause restores that
	/// state.
	/// </summary>
	private int acciFingId = -1;
	private int steerFingId = -1;
	private int brkFingId = -1;
	/// <summary>
	/// Time limit in seconds before Start subtracts 10 per level above 1; it then counts down to 0,
	/// and whatever is left on a win is what postStarData rates.
	/// </summary>
	private int baseTime = 200;
	private GameObject[] nextParkArr = new GameObject[5];
	
	/// <summary>
	/// Saves a star rating for the current level into the "starData" preference, a '|'-joined list
	/// with one slot per level; only slot levelNo-1 is replaced, and the other slots are written
	/// back as they were read.
	/// </summary>
	private void postStarData (int remTime) {
		
		string gameData = string.Empty;
		// With nothing saved yet, this nine-element array of nulls is kept, so the result has nine
		// slots with only the star filled in; for example, level 2 rated 3 gives "|3|||||||". The
		// loop covers only as many slots as the saved string has, so a level beyond that count is
		// not stored.
		string[] arrDat = new string[9];
		
		gameData = PlayerPrefs.GetString ("starData");
		
		if (gameData!=string.Empty) {
			arrDat = gameData.Split ("|".ToCharArray ());
			Debug.Log (arrDat.Length);
		}
		
		// Same limit Start gives baseTime: level 1 gives 200, level 2 gives 190.
		int timeCount = 200-(GameConstant.levelNo-1)*10;
		
		// Divides as a float before rounding, so 190 gives 63 and 200 gives 66.67 rounded to 67.
		int oneStar =	Mathf.RoundToInt (timeCount/3f);
		
		string star = string.Empty;
		
		// With oneStar 63: remTime up to 63 gives "1", 64 to 126 gives "2", 127 to 189 gives "3".
		// Three times oneStar is never below the time left, so every win gets a star.
		if (oneStar>=remTime) {
			star = "1";
		} else if ( (oneStar*2)>= remTime && oneStar<remTime ) {
			star = "2"; 
		} else if ((oneStar*3)>=remTime && (oneStar*2)<remTime) {
			star = "3";
		}
		
		string result = string.Empty;
		
		for (int i=0;i<arrDat.Length;i++) {
			
			if (i==GameConstant.levelNo-1) {
				result+=star;
			} else {
			    result+=arrDat[i];
			}
			
			if (i<arrDat.Length-1) {
			    result+="|";
			}
		}
		
		Debug.Log ("result"+result);
		
		PlayerPrefs.SetString ("starData", result);
	}
	
	void Start () {
		
		// GameConstant fields are static, so each is reset here; otherwise they would carry over
		// from the previous level's scene.
		GameConstant.moveDic = 1;
		GameConstant.pasengerCount = 0;
		
		if (Application.platform == RuntimePlatform.Android) {
			
			admob = (AdmobMIRETRA)GameObject.Find("AdmobMIRETRAObject").GetComponent("AdmobMIRETRA");
			admob.showBanner ();
		}	  
		
		// gameMode 1 places the gear button relative to the left pivot, and any other value places
		// it relative to the right pivot.
		if (PlayerPrefs.GetInt ("gameMode")==1) {
			gearBtn.transform.localPosition = new Vector3 (leftPivat.transform.localPosition.x+300,leftPivat.transform.localPosition.y-1000,leftPivat.transform.localPosition.z);
		} else {
			gearBtn.transform.localPosition = new Vector3 (rightPivat.transform.localPosition.x-50,rightPivat.transform.localPosition.y+1200,rightPivat.transform.localPosition.z);
		}
		
		GameConstant.winner = false;
		GameConstant.wl1 = false;
		GameConstant.wl2 = false;
		GameConstant.wl3 = false;
		GameConstant.wl4 = false;
		GameConstant.gameFinish = false;
		
		UIEventListener.Get(topleftMoregame).onClick+=OnBtnClick;
		
		UIEventListener.Get(openDoorBtn).onClick+=OnBtnClick;
		UIEventListener.Get(playBtn).onClick+=OnBtnClick;
		UIEventListener.Get(pauseBtn).onClick+=OnBtnClick;
		UIEventListener.Get(camChangeBtn).onClick+=OnBtnClick;
		UIEventListener.Get(gearBtn).onClick+=OnBtnClick;
		UIEventListener.Get(homeBtn).onClick+=OnBtnClick;
		UIEventListener.Get(NextLvlBtn).onClick+=OnBtnClick;
		UIEventListener.Get(tryAgainBtn).onClick+=OnBtnClick;
		UIEventListener.Get(moreGameBtn).onClick+=OnBtnClick;
		UIEventListener.Get(closeBtn).onClick+=OnBtnClick;
		UIEventListener.Get(sndOnBtn).onClick+=OnBtnClick;
		UIEventListener.Get(sndOffBtn).onClick+=OnBtnClick;
		
		// A saved flag of 0 turns music or effects off and any other value turns them on; the
		// sound toggle buttons are shown to match.
		if (PlayerPrefs.GetInt ("music")==0) {
			music.GetComponent<AudioSource> ().enabled = false;
		} else {
			music.GetComponent<AudioSource> ().enabled = true;
		}
		if (PlayerPrefs.GetInt ("snd")==0) {
			sndOnBtn.SetActive (false);
			sndOffBtn.SetActive (true);
			
			soundAcc.GetComponent<AudioSource> ().enabled = false;
			breaksnd.GetComponent<AudioSource> ().enabled = false;
			engineSnd.GetComponent<AudioSource> ().enabled = false;
			crashSnd.GetComponent<AudioSource> ().enabled = false;
			timeOutSnd.GetComponent<AudioSource> ().enabled = false;
			levelUpSnd.GetComponent<AudioSource> ().enabled = false;
			gameFinishSnd.GetComponent<AudioSource> ().enabled = false;
		} else {
			sndOnBtn.SetActive (true);
			sndOffBtn.SetActive (false);
			
			soundAcc.GetComponent<AudioSource> ().enabled = true;
			breaksnd.GetComponent<AudioSource> ().enabled = true;
			engineSnd.GetComponent<AudioSource> ().enabled = true;
			crashSnd.GetComponent<AudioSource> ().enabled = true;
			timeOutSnd.GetComponent<AudioSource> ().enabled = true;
			levelUpSnd.GetComponent<AudioSource> ().enabled = true;
			gameFinishSnd.GetComponent<AudioSource> ().enabled = true;
		}
		// Play is called even when the engine source was just disabled, in which case it stays
		// silent.
		engineSnd.GetComponent<AudioSource> ().Play();
		
		GameConstant.finishType = 0;
		firstCam = GameObject.Find ("backCam");
		// The front camera is looked up by path under the vehicle before it is disabled, because
		// GameObject.Find skips inactive objects; the camera toggle later uses the stored
		// reference.
		secondCam = GameObject.Find (currentvehicle.name+"/frontCam");
		secondCam.SetActive (false);
		vhCtr = currentvehicle.gameObject.GetComponent<VehicleController> ();
		GameConstant.currentStatus = 1;
		
		
		// levelNo is 1-based and must lie within obsArr; level 3 gives 200 - 20 = 180 seconds.
		baseTime = baseTime-(GameConstant.levelNo-1)*10;
		// Activated before the Find calls below, which only see active objects.
		obsArr [GameConstant.levelNo - 1].SetActive (true);
		
		GameObject start = GameObject.Find(obsArr [GameConstant.levelNo - 1].gameObject.name+"/start");
		GameObject stop = GameObject.Find (obsArr [GameConstant.levelNo - 1].gameObject.name+"/stop");
		GameObject startPark = GameObject.Find (obsArr [GameConstant.levelNo - 1].gameObject.name+"/startPark");
		GameObject endPark = GameObject.Find (obsArr [GameConstant.levelNo - 1].gameObject.name+"/endPark");
		
		// Slots 2 and 3 feed the guide arrow: startPark first, then endPark once updatePark is
		// called.
		nextParkArr [0] = start;
		nextParkArr [1] = stop;
		nextParkArr [2] = startPark;
		nextParkArr [3] = endPark;
		
		lvlTxt.text="Level  "+GameConstant.levelNo.ToString();
		
		// Started by name so that the coroutine can restart itself each second.
		StartCoroutine ("timeIEnum");
		
		Debug.Log (nextParkArr[2]);
		
		arrowObj.currentPark(nextParkArr[2].gameObject);
	}
	/// <summary>
	/// Switches the guide arrow to the level's endPark and hides pauseCollider, which the door
	/// button shows.
	/// </summary>
	public void updatePark () {
		arrowObj.currentPark (nextParkArr [3]);
		pauseCollider.SetActive (false);
	}
	/// <summary>
	/// Dispatches by GameObject name, so each case string must equal the clicked object's name in
	/// the scene; names with no matching case are ignored.
	/// </summary>
	void OnBtnClick(GameObject obj){
		
		Debug.Log (obj.gameObject.name);
		switch (obj.gameObject.name) {
			
		case "moregame" :
			Application.OpenURL ("market://search?q=pub:LanroRex");
			break;
		
		// Flips between forward and reverse: moveDic becomes -1 with the back indicator shown, or
		// 1 with the front one shown.
		case "garebase":
			if (front.activeSelf) {
				front.SetActive (false);
				GameConstant.moveDic = -1;
				backBtn.SetActive (true);
			} else {
				front.SetActive (true);
				GameConstant.moveDic = 1;
				backBtn.SetActive (false);
			}
		break;
		case "cameraBtn":
			// Exactly one of the two cameras is active at a time, and Start leaves the back camera
			// on.
			if (firstCam.activeSelf) {
				firstCam.SetActive (false);
				secondCam.SetActive (true);
			} else {
				firstCam.SetActive (true);
				secondCam.SetActive (false);
			}
			break;
		case "playBtn":
			playBtn.SetActive (false);
			pauseBtn.SetActive (true);
			Time.timeScale = 1;
			pauseCollider.SetActive (false);
			if (PlayerPrefs.GetInt("snd") == 1) {
				AudioListener.volume = 1;
			}
		break;
		case "pauseBtn":
			playBtn.SetActive (true);
			pauseCollider.SetActive (true);
			pauseBtn.SetActive (false);
			// A time scale of 0 also freezes the countdown, because WaitForSeconds runs on scaled
			// time.
			Time.timeScale = 0;
			// Volume changes only when sound is enabled, so a muted setting is not undone by
			// pausing or resuming.
			if (PlayerPrefs.GetInt("snd") == 1) {
				AudioListener.volume = 0;
			}
		break;
		// tryAgain, nextBtn and close all load the same scene; after a win, LateUpdate has already
		// advanced GameConstant.levelNo.
		case "tryAgain" :
			Application.LoadLevel ("loadingPage");
		break;
		case "nextBtn" :
			Application.LoadLevel ("loadingPage");
		break;
		case "mainMenu" :
			Application.LoadLevel ("menuPage");
		break;
		case "close" :
			Application.LoadLevel ("loadingPage");
		break;
	    case "openDoorBtn":
			
			// animationProcess blocks repeat presses until something clears it, and passengers
			// only start walking while currentStatus is 1.
			if (!GameConstant.animationProcess) {
				pauseCollider.SetActive (true);
				GameConstant.animationProcess = true;
				if (GameConstant.currentStatus == 1) {
					StartCoroutine ("getPassenger");
				}
			}
		break;
		// sndOn is the button shown while sound is on, so pressing it mutes: volume 0, saved flag
		// 0 and every effect source disabled. sndOff does the reverse.
		case "sndOn":
			sndOnBtn.SetActive (false);
			sndOffBtn.SetActive (true);
			AudioListener.volume = 0;
			PlayerPrefs.SetInt ("snd", 0);
			
			soundAcc.GetComponent<AudioSource> ().enabled = false;
			breaksnd.GetComponent<AudioSource> ().enabled = false;
			engineSnd.GetComponent<AudioSource> ().enabled = false;
			crashSnd.GetComponent<AudioSource> ().enabled = false;
			timeOutSnd.GetComponent<AudioSource> ().enabled = false;
			levelUpSnd.GetComponent<AudioSource> ().enabled = false;
			gameFinishSnd.GetComponent<AudioSource> ().enabled = false;
			
		break;
		case "sndOff":
			sndOnBtn.SetActive (true);
			sndOffBtn.SetActive (false);
			AudioListener.volume = 1;
			PlayerPrefs.SetInt ("snd", 1);
			
			soundAcc.GetComponent<AudioSource> ().enabled = true;
			breaksnd.GetComponent<AudioSource> ().enabled = true;
			engineSnd.GetComponent<AudioSource> ().enabled = true;
			crashSnd.GetComponent<AudioSource> ().enabled = true;
			timeOutSnd.GetComponent<AudioSource> ().enabled = true;
			levelUpSnd.GetComponent<AudioSource> ().enabled = true;
			gameFinishSnd.GetComponent<AudioSource> ().enabled = true;
			
		break;
		}
	}
	
	/// <summary>
	/// Gathers the direct children tagged passenger of the active level object and starts their
	/// walk animations at 0, 2 and 3 seconds; the level needs exactly three such children, each
	/// with an Animator below it.
	/// </summary>
	IEnumerator getPassenger () {
		GameObject[] obj = new GameObject[3];
		int countObj = 0;
		foreach (Transform child in obsArr[GameConstant.levelNo - 1].gameObject.transform) {
			if (child.transform.gameObject.tag == "passenger") {
				obj [countObj] = child.transform.gameObject;
				Debug.Log (obj [countObj].gameObject.name);
				countObj++;
			}
		}
		obj [0].gameObject.GetComponentInChildren<Animator> ().SetBool ("walk", true);
		yield return new WaitForSeconds (2);
		obj [1].gameObject.GetComponentInChildren<Animator> ().SetBool ("walk", true);
		yield return new WaitForSeconds (1);
		obj [2].gameObject.GetComponentInChildren<Animator> ().SetBool ("walk", true);
	}
	/// <summary>
	/// Latch so the win handling in LateUpdate runs once, even though GameConstant.winner stays
	/// true.
	/// </summary>
	bool winSt;
	
	void LateUpdate () {
		
		if (GameConstant.winner) {
			if (!winSt) {
				winSt = true;
				
				currentvehicle.rigidbody.isKinematic = true;
				GameConstant.gameFinish = true;
				GameConstant.finishType = 2;
				
				GameConstant.wl1 = false;
				GameConstant.wl2 = false;
				GameConstant.wl3 = false;
				GameConstant.wl4 = false;
				
				// Called before levelNo is advanced below, so the stars go to the level just
				// finished, rated by the seconds left.
				postStarData(baseTime);
				
				popUpLvlTxt.text = "Level "+GameConstant.levelNo+" Complete";
				
				soundAcc.GetComponent<AudioSource> ().enabled = false;
				breaksnd.GetComponent<AudioSource> ().enabled = false;
				engineSnd.GetComponent<AudioSource> ().enabled = false;
				
				// Levels 1 to 8 unlock the next level only when this was the highest unlocked one,
				// and then advance levelNo; level 9 wraps levelNo back to 1.
				if (GameConstant.levelNo<9) {
					if (PlayerPrefs.GetInt("level")==GameConstant.levelNo) {
						levelUpSnd.GetComponent<AudioSource> ().Play();
				        PlayerPrefs.SetInt("level",GameConstant.levelNo+1);
					} 
				    GameConstant.levelNo++;
					NextLvlBtn.SetActive (true);
					tryAgainBtn.SetActive (false);
				} else if (GameConstant.levelNo==9) {
					gameFinishSnd.GetComponent<AudioSource> ().Play();
					GameConstant.levelNo = 1;
				} else {
					levelUpSnd.GetComponent<AudioSource> ().Play();
				}
				scrPanel.SetActive (true);
				winnerScr.SetActive (true);
			} 
		}

		// Door button visibility follows GameConstant.doorOpen every frame.
		if (GameConstant.doorOpen) {
			openDoorBtn.SetActive (true);
		}
		
		if (!GameConstant.doorOpen) {
			openDoorBtn.SetActive (false);
		}
	}
	
	/// <summary>
	/// Decrements and shows the time, waits one second, then restarts itself unless the game has
	/// finished. With a limit of 200 the label shows 199 at once and reaches 0 after 199 waits, and
	/// the timeout with finishType 3 fires after the 200th wait.
	/// </summary>
	IEnumerator timeIEnum () {
		baseTime--;
		timerTxt.GetComponent<UILabel> ().text = baseTime.ToString ();
		yield return new WaitForSeconds (1);
		
		if (!GameConstant.gameFinish) {
			
			if (baseTime==0) {
				soundAcc.GetComponent<AudioSource> ().enabled = false;
				breaksnd.GetComponent<AudioSource> ().enabled = false;
				engineSnd.GetComponent<AudioSource> ().enabled = false;
				timeOutSnd.GetComponent<AudioSource> ().Play ();
				currentvehicle.rigidbody.isKinematic = true;
				GameConstant.gameFinish = true;
				GameConstant.finishType = 3;
				
				scrPanel.SetActive (true);
				timeOutScr.SetActive (true);
			} else {
				StartCoroutine ("timeIEnum");
			}
		}
	}
	/// <summary>
	/// Shows the loading overlay, forces a garbage collection, then waits for the asynchronous
	/// scene load to finish before hiding the overlay.
	/// </summary>
	IEnumerator loadScene(string loadscene) {
		
		loading.SetActive (true);
		System.GC.Collect ();
		AsyncOperation async = Application.LoadLevelAsync (loadscene);
		yield return async;
		
		loading.SetActive (false);
	}
	
	/// <summary>
	/// On suspend, cuts throttle to 0, applies full brake, stops the acceleration sound and clears
	/// the tracked fingers, so no touch stays held on resume.
	/// </summary>
	void OnApplicationPause (bool pause) {
		if (pause) {
			vhCtr.updateVert (0);
			soundAcc.GetComponent<AudioSource> ().Stop ();
			acciFingId = -1;
			vhCtr.updateBrake (1);
			soundAcc.GetComponent<AudioSource> ().Stop ();
			brkFingId = -1;
		} else {
			
		}
	}
}
