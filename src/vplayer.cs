/*
 * Unity component that boots the game controller, turns keyboard keys into switch events, and
 * draws video, text and images for it on a 1280x720 layout scaled to the camera. Base and splash
 * video each use an A/B pair of players: a clip loads on the idle player, parked behind, and
 * serviceVideo brings it forward by z position on its first frame and stops the partner. Spawned
 * objects go into per-layer trash lists that are destroyed when that layer reloads or stops, and
 * lookups find them by text_ or image_ names ending in a layer name. After
 * WaitForGameInitialization, FixedUpdate runs the game loop, serviceVideo and text animation,
 * catching any exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using UnityEngine.Video;

public class vplayer : MonoBehaviour
{
	/// <summary>
	/// Left edge and top edge of the camera view in world units, set once in Start. screenToWorld
	/// measures every position from this corner, with x growing to the right and y growing
	/// downward.
	/// </summary>
	private float minX;
	private float maxY;
	/// <summary>
	/// Camera size in pixels and view size in world units, the two scales that screenToWorld,
	/// worldToScreen and pixelsToWorld convert between.
	/// </summary>
	private float pixelHeight;
	private float pixelWidth;
	private float worldHeight;
	private float worldWidth;
	private Vector2 edgeVector;
	/// <summary>
	/// Camera pixels per world unit, measured vertically: 720 pixels over a view 10 units high
	/// gives 72. Every sprite is created with this value, so one texture pixel spans one camera
	/// pixel in height.
	/// </summary>
	private float pixPerUnitWindow;

	public Camera MainCamera;
	public Camera VideoCamera;
	public GameObject base_layer_B;
	public VideoPlayer base_layer_B_vid;
	public GameObject base_layer_A;
	public VideoPlayer base_layer_A_vid;
	public GameObject splash_layer_A;
	public VideoPlayer splash_layer_A_vid;
	public GameObject splash_layer_B;
	public VideoPlayer splash_layer_B_vid;
	public bool ignoreMove;
	public pinballController game;
	public GameObject currentSplashParentGO;
	/// <summary>
	/// Which splash player is current: 0 means splash_layer_B and 1 means splash_layer_A, as the
	/// switches in video_splash read it.
	/// </summary>
	public ushort current_splash_layer;
	public int which_overlay_current;
	/// <summary>
	/// Priority of the splash now playing or loading. video_splash refuses any lower value, and the
	/// stop_overlay methods reset it to 0 once neither splash is playing.
	/// </summary>
	public int splashPriority;
	/// <summary>
	/// Loading flags are set when a URL is assigned and cleared by serviceVideo when that player
	/// reports its first frame. Playing flags then stay true until the layer is stopped.
	/// </summary>
	public bool splash_B_loading;
	public bool splash_A_loading;
	public bool splash_B_playing;
	public bool splash_A_playing;
	/// <summary>
	/// True from the moment either splash shows a frame until both splashes have stopped.
	/// </summary>
	public bool splashPlaying;
	public double splash_A_length;
	public double splash_B_length;
	/// <summary>
	/// Written by baseVideoControl. While it is true, serviceVideo pauses again any base layer that
	/// has just come up.
	/// </summary>
	public bool base_video_paused;
	public GameObject currentBaseParentGO;
	/// <summary>
	/// Which base player is current: 0 is base_layer_B and 1 is base_layer_A. It starts at 0, so
	/// the first video_base call, with nothing loading, switches to A.
	/// </summary>
	public ushort current_base_layer;
	public bool base_B_loading;
	public bool base_A_loading;
	/// <summary>
	/// Set by the prepareCompleted handlers added in video_base; get_video_base_length reports 0
	/// until the current player's flag is true.
	/// </summary>
	public bool base_B_prepared;
	public bool base_A_prepared;
	/// <summary>
	/// One-shot request stored by video_splash. The next splash to show its first frame consumes it
	/// and sits at z -40 over its partner for splashOverlapTime before the partner is stopped.
	/// </summary>
	public bool splashOverlap;
	public double splashOverlapTime;
	public bool updateUnderA;
	public bool updateUnderB;
	public GameObject sliceAnchorGO;
	/// <summary>
	/// When true, FixedUpdate quits the application after it has logged a caught exception.
	/// </summary>
	public bool abortOnError_DEV;
	public logoutput logLink;
	/// <summary>
	/// Count how often a request landed on a player that was still loading, which restarts that
	/// load instead of switching players.
	/// </summary>
	private int splashCount;
	private int baseCount;
	/// <summary>
	/// Set at the end of WaitForGameInitialization. Until then Update and FixedUpdate return at
	/// once, so no input handling or game loop runs before the controller's display exists.
	/// </summary>
	private bool gameInitialized;

	/// <summary>
	/// Shared packet instance that connection_animation fills in place.
	/// </summary>
	public TCPChat.MyPacket packet = new TCPChat.MyPacket();
	/// <summary>
	/// Ratio of the real camera size to the 1280x720 layout. It stays 1 unless Start finds another
	/// width; at 1920x1080 both values become 1.5.
	/// </summary>
	private float xScale = 1f;
	private float yScale = 1f;
	public List<textObject> textObjects = new List<textObject>();
	/// <summary>
	/// Trash lists hold spawned objects per layer so that stopping or reloading the layer can
	/// destroy them together. baseText, splashText_DH and baseImage do not add objects spawned as
	/// permanent, so those outlive the clears.
	/// </summary>
	public List<GameObject> slice_trashList = new List<GameObject>();
	public List<GameObject> base_trashList_A = new List<GameObject>();
	public List<GameObject> base_trashList_B = new List<GameObject>();
	/// <summary>
	/// Animated text entries per player, ticked on each FixedUpdate by serviceTextAnimate and
	/// dropped when their player is cleared.
	/// </summary>
	public List<textAnimate> textMove_base_A = new List<textAnimate>();
	public List<textAnimate> textMove_base_B = new List<textAnimate>();
	public List<GameObject> splash_trashList_A = new List<GameObject>();
	public List<GameObject> splash_trashList_B = new List<GameObject>();
	public List<textAnimate> textMove_splash_A = new List<textAnimate>();
	public List<textAnimate> textMove_splash_B = new List<textAnimate>();
	/// <summary>
	/// Names of the current splash and base parents. findTextObject and findImageObject match them
	/// as name suffixes, and addAnimatedText and video_splash_get_current branch on the splash
	/// name.
	/// </summary>
	public string currentSplashParentName = "splash_layer_B";
	public bool splash_B_pauses_base = true;
	public bool splash_A_pauses_base = true;
	/// <summary>
	/// Video key for each splash player, index 0 for A and 1 for B, or off once that player is
	/// stopped.
	/// </summary>
	private string[] whatSplashVideoPlaying = new string[] { "off", "off" };
	public string currentBaseParentName = "base_layer_B";
	public double seekRepeatA = -1d;
	public double seekRepeatB = -1d;
	/// <summary>
	/// When true, Text mirrors each message over TCP; Start turns it off on Linux.
	/// </summary>
	public bool sendTCPdebug = true;

	private void Start()
	{
		// Keeps the display from sleeping and selects the main camera before any layout values are
		// read.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		switchToMainCamera();
		if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
		{
			sendTCPdebug = false;
		}
		// vSync is turned off because Unity ignores targetFrameRate while vSyncCount is nonzero,
		// so rendering is capped near 30 frames per second. FixedUpdate, where the game runs,
		// follows the physics timestep instead.
		QualitySettings.vSyncCount = 0;
		Application.targetFrameRate = 30;

		Vector2 viewportCorner = new Vector2(1f, 1f);
		// Viewport (1,1) is the top-right corner of the view. Doubling its absolute x and y gives
		// the full width and height only when the camera is centred on the world origin, which
		// every conversion in this class takes as given.
		edgeVector = Camera.main.ViewportToWorldPoint(viewportCorner);
		worldWidth = Math.Abs(edgeVector.x) * 2f;
		worldHeight = Math.Abs(edgeVector.y) * 2f;
		pixelWidth = Camera.main.pixelWidth;
		pixelHeight = Camera.main.pixelHeight;
		Debug.Log("___________(world units)___WORLD EDGE X: " + edgeVector.x + " WORLD EDGE Y: " + edgeVector.y);
		Debug.Log("___________(world units)___WORLD WIDTH: " + worldWidth + " WORLD HEIGHT: " + worldHeight);
		Debug.Log("___________(pixels)________CAMERA WIDTH: " + pixelWidth + " CAMERA HEIGHT: " + pixelHeight + " pixels");
		// Worked example: a corner at (8.89, 5) gives width 17.78, height 10, minX -8.89 and maxY
		// 5, so layout pixel (0,0) lands on the top-left corner.
		minX = edgeVector.x - worldWidth;
		maxY = edgeVector.y;
		// For example, 720 / 10 = 72 pixels per unit.
		pixPerUnitWindow = pixelHeight / worldHeight;
		Debug.Log("___________________PIXELS PER UNIT GLOBAL: " + pixPerUnitWindow);
		// Only the width is tested. At 1920x1080 both scales become 1.5, but a camera 1280 pixels
		// wide keeps yScale at 1 whatever its height.
		if (pixelWidth != 1280f)
		{
			xScale = pixelWidth / 1280f;
			yScale = pixelHeight / 720f;
			Debug.Log("___________________SCREEN IS NOT 1280x720, CHANGING SCALE FACTOR TO: xScale = " + xScale + " yScale = " + yScale);
		}

		// The players are read from the four layer objects, replacing any inspector assignment;
		// those objects must be assigned or these calls throw.
		base_layer_A_vid = base_layer_A.GetComponent<VideoPlayer>();
		base_layer_B_vid = base_layer_B.GetComponent<VideoPlayer>();
		splash_layer_A_vid = splash_layer_A.GetComponent<VideoPlayer>();
		splash_layer_B_vid = splash_layer_B.GetComponent<VideoPlayer>();

		// A scene object named loggerX must exist; otherwise GameObject.Find returns null and the
		// GetComponent call throws.
		GameObject logger = GameObject.Find("loggerX");
		logLink = logger.GetComponent<logoutput>();
		// The controller is created here, but only the coroutine checks that its display is ready.
		// It yields one frame at a time until display is non-null, and only then enables Update
		// and FixedUpdate.
		game = new pinballController();
		StartCoroutine(WaitForGameInitialization());
	}

	private void Update()
	{
		if (!gameInitialized)
		{
			return;
		}
		// Each key sends _active on press and _inactive on release for one switch name. LeftArrow
		// and UpArrow both drive leftFlipper, RightArrow and DownArrow drive rightFlipper, and
		// Return and KeypadEnter drive menuButton.
		if (Input.GetKeyDown(KeyCode.LeftArrow))
		{
			game.key2Switch("leftFlipper", "_active");
		}
		if (Input.GetKeyUp(KeyCode.LeftArrow))
		{
			game.key2Switch("leftFlipper", "_inactive");
		}
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			game.key2Switch("leftFlipper", "_active");
		}
		if (Input.GetKeyUp(KeyCode.UpArrow))
		{
			game.key2Switch("leftFlipper", "_inactive");
		}
		if (Input.GetKeyDown(KeyCode.RightArrow))
		{
			game.key2Switch("rightFlipper", "_active");
		}
		if (Input.GetKeyUp(KeyCode.RightArrow))
		{
			game.key2Switch("rightFlipper", "_inactive");
		}
		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			game.key2Switch("rightFlipper", "_active");
		}
		if (Input.GetKeyUp(KeyCode.DownArrow))
		{
			game.key2Switch("rightFlipper", "_inactive");
		}
		if (Input.GetKeyDown(KeyCode.Return))
		{
			game.key2Switch("menuButton", "_active");
		}
		if (Input.GetKeyUp(KeyCode.Return))
		{
			game.key2Switch("menuButton", "_inactive");
		}
		if (Input.GetKeyDown(KeyCode.KeypadEnter))
		{
			game.key2Switch("menuButton", "_active");
		}
		if (Input.GetKeyUp(KeyCode.KeypadEnter))
		{
			game.key2Switch("menuButton", "_inactive");
		}
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			game.key2Switch("backButton", "_active");
		}
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			game.key2Switch("backButton", "_inactive");
		}
		if (Input.GetKeyDown(KeyCode.S))
		{
			game.key2Switch("startButton", "_active");
		}
		if (Input.GetKeyUp(KeyCode.S))
		{
			game.key2Switch("startButton", "_inactive");
		}
		// UpArrow is checked a second time here, so one press also sends launchbutton events in
		// the same frame as its leftFlipper events.
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			game.key2Switch("launchbutton", "_active");
		}
		if (Input.GetKeyUp(KeyCode.UpArrow))
		{
			game.key2Switch("launchbutton", "_inactive");
		}
		// W and T only toggle hex tracing and report the new state to the Unity log; T also sets
		// the log GUI to state 4.
		if (Input.GetKeyDown(KeyCode.W))
		{
			bool wardenHex = Warden.wardenHexDebugToggle();
			Debug.Log("WARDEN->PC: Hex debug = " + wardenHex.ToString());
		}
		if (Input.GetKeyDown(KeyCode.T))
		{
			game.logScript.guiState(4);
			bool threadHex = Warden.threadHexDebugToggle();
			Debug.Log("THREAD->UNITY: Hex debug = " + threadHex.ToString());
		}
		// D acts on release and toggles the controller's debug mode.
		if (Input.GetKeyUp(KeyCode.D))
		{
			game.debugmode.toggleDebug();
		}
	}

	/// <summary>
	/// On release, B gives the current player a bonus ball and A sends only an _active event for
	/// actionButton, with no _inactive event. Q quits on press, and T on release updates the
	/// display twice. debugKeyTests runs on every call, whatever was pressed.
	/// </summary>
	public void testKeys()
	{
		if (Input.GetKeyUp(KeyCode.B))
		{
			game.setCurrentPlayerHaveBonusBall();
		}
		if (Input.GetKeyDown(KeyCode.Q))
		{
			Application.Quit();
		}
		if (Input.GetKeyUp(KeyCode.A))
		{
			game.key2Switch("actionButton", "_active");
		}
		if (Input.GetKeyUp(KeyCode.T))
		{
			game.basegamemode.evt_update_display();
			game.basegamemode.evt_update_display();
		}
		game.debugKeyTests();
	}

	private IEnumerator WaitForGameInitialization()
	{
		// Polls once per frame until game.display is non-null.
		while (game == null || game.display == null)
		{
			Debug.Log("Waiting for game initialization...");
			yield return null;
		}
		Debug.Log("Game initialized successfully");
		// With hardware connected the screen shows audio-loading labels, each with a blank count
		// field beside it; otherwise it shows connection hints.
		if (game.hardware_connected)
		{
			game.display.baseText(640, 360, 0, 0f, -50, 8f, "boot_statusA", "center", game.TCMoffwhite, "LOADING AUDIO", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
			game.display.baseText(440, 460, 0, 0f, -50, 5f, "sfx_text", "center", game.TCMoffwhite, "SFX:", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
			game.display.baseText(440, 530, 0, 0f, -50, 5f, "sfx_count", "center", game.TCMoffwhite, " ", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
			game.display.baseText(640, 460, 0, 0f, -50, 5f, "voice_text", "center", game.TCMoffwhite, "VOICE:", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
			game.display.baseText(640, 530, 0, 0f, -50, 5f, "voice_count", "center", game.TCMoffwhite, " ", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
			game.display.baseText(840, 460, 0, 0f, -50, 5f, "music_text", "center", game.TCMoffwhite, "MUSIC:", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
			game.display.baseText(840, 530, 0, 0f, -50, 5f, "music_count", "center", game.TCMoffwhite, " ", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
		}
		else
		{
			game.display.baseText(640, 360, 5, 0f, -50, 8f, "boot_statusA", "center", game.TCMoffwhite, "HARDWARE CONNECTION ISSUE", "TCM_1", 0, 65535, false, false, false, 5, "appendText_DH_flat", 0f);
			game.display.baseText(640, 460, 0, 0f, -50, 6f, "boot_statusB", "center", game.TCMoffwhite, "CHECK WARDEN POWER", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
			game.display.baseText(640, 530, 0, 0f, -50, 6f, "boot_statusC", "center", game.TCMoffwhite, "CHECK COMPUTER->USB CABLE->WARDEN", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
			game.display.baseText(640, 630, 0, 0f, -50, 4f, "boot_statusD", "center", game.TCMoffwhite, "LOADING A/V ASSETS, PLEASE WAIT", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
			game.display.baseText(640, 670, 0, 0f, -50, 4f, "boot_statusE", "center", game.TCMoffwhite, " ", "TCM_1", 0, 65535, false, false, false, 0, "appendText_DH_flat", 0f);
		}
		// Set last, so the game loop first runs on the fixed step after these labels exist.
		gameInitialized = true;
	}

	private void FixedUpdate()
	{
		if (!gameInitialized)
		{
			return;
		}
		bool quitAfterError = false;
		// Order matters: the game loop runs first, so video and text servicing see the requests
		// made in this step. An exception anywhere skips the remaining calls for this step, and
		// the next step runs all three again.
		try
		{
			game.gameLoop();
			serviceVideo();
			serviceTextAnimate();
		}
		catch (Exception ex)
		{
			// Logs a summary through the controller, prints the full exception to the Unity log,
			// and stores the recent game log as the critical record.
			game.errorLogger("<CRITCAL ERROR>: Export error log to USB to view full list", true);
			Debug.Log(ex.ToString());
			game.criticalErrorLogger(game.gameLogGetRecent());
			if (game.showErrorLogGUI)
			{
				logLink.guiState(1);
			}
			// pinAPI.disable_48Vcoil is called only when the controller's disable48VonError flag
			// is set.
			if (game.disable48VonError)
			{
				pinAPI.disable_48Vcoil();
			}
			if (abortOnError_DEV)
			{
				quitAfterError = true;
			}
			// On Linux, sync flushes the filesystem so the logs just written reach the disk. A
			// failure of that call is swallowed, so it cannot raise a second exception inside this
			// handler.
			if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
			{
				try
				{
					pinAPI.game.Bash("sync");
				}
				catch
				{
				}
			}
		}
		// Quitting happens outside the catch, so all of the logging above completes first.
		if (quitAfterError)
		{
			Application.Quit();
		}
	}

	public void changeGUIstate(int theState)
	{
		logLink.guiState(theState);
	}

	private void OnDisable()
	{
		// Turns off servos 0 to 5, six in all, before disconnecting the hardware link. Unity calls
		// OnApplicationQuit before OnDisable on exit, so the TCP link is already closed by the
		// time this runs.
		for (byte servo = 0; servo < 6; servo++)
		{
			pinAPI.disableServo(servo);
		}
		pinAPI.disconnect();
		Debug.Log("ENDING_PROGRAM");
	}

	public void OnApplicationQuit()
	{
		messageTCP.disconnectTCP();
	}

	public void printLists()
	{
		foreach (GameObject item in base_trashList_A)
		{
			// Unity's overloaded equality reports destroyed objects as null, so entries that were
			// destroyed but are still listed get skipped.
			if (item != null)
			{
				Text("Trashlist A: " + item.name);
			}
		}
		foreach (GameObject item in base_trashList_B)
		{
			if (item != null)
			{
				Text("Trashlist B: " + item.name);
			}
		}
	}

	public void Text(string whatToPrint)
	{
		// print writes to the Unity log; the TCP copy depends on sendTCPdebug.
		print(whatToPrint);
		if (sendTCPdebug)
		{
			messageTCP.sendTCP(whatToPrint);
		}
	}

	public string getURL(string key)
	{
		// Returns the string that video_base and video_splash assign to VideoPlayer.url, which is
		// off for unknown keys.
		return staticVars.getVideoURL(key);
	}

	public dynamic Animations(string key)
	{
		// Each call parses again through staticVars and parserData. The image methods below call
		// it once per field they read.
		return staticVars.Animations(key);
	}

	public void connection_animation()
	{
		// Fields are assigned in two passes and the second overwrites the first, so afterwards the
		// packet carries the loadingassets values at y 375, with video still set to connecting.
		packet.video = "connecting";
		packet.layer = "base_layer_B";
		packet.depth = -100;
		packet.x = 10;
		packet.y = 360;
		packet.size = 2f;
		packet.name = "gameversion";
		packet.justify = "left";
		packet.red = 1f;
		packet.green = 1f;
		packet.blue = 1f;
		packet.font = "spooky";
		packet.text = " ";
		packet.layer = "base_layer_B";
		packet.depth = -100;
		packet.x = 10;
		packet.y = 375;
		packet.size = 2f;
		packet.name = "loadingassets";
		packet.justify = "left";
		packet.red = 1f;
		packet.green = 1f;
		packet.blue = 1f;
		packet.font = "spooky";
		packet.text = " ";
	}

	public GameObject append_unity_animation(GameObject which, int x, int y, int z, string layer = "base_layer_B")
	{
		GameObject spawned = Instantiate<GameObject>(which);
		// With layer none the copy is left unparented and untracked. base_layer_B parents it to
		// baseAnchor and records it in base_trashList_A; any other name parents it to vidAnchor
		// and records it in splash_trashList_B. These are the two lists kill_all_objects empties.
		if (layer != "none")
		{
			GameObject anchor;
			if (layer == "base_layer_B")
			{
				anchor = GameObject.Find("baseAnchor");
				base_trashList_A.Add(spawned);
			}
			else
			{
				anchor = GameObject.Find("vidAnchor");
				splash_trashList_B.Add(spawned);
			}
			// worldPositionStays is true and the world position is set afterwards anyway, so z is
			// an absolute world depth, not an offset from the anchor.
			spawned.transform.SetParent(anchor.transform, true);
		}
		Vector3 position = default(Vector3);
		(position.x, position.y) = screenToWorld(x, y);
		position.z = z;
		spawned.transform.position = position;
		return spawned;
	}

	public void set_unity_animation_frame(GameObject go, string animation_name, int frame, int maxFrames = 0)
	{
		Animator animator = go.GetComponent<Animator>();
		if (animator != null)
		{
			// When maxFrames is 0, GetCurrentAnimatorClipInfo(0) must return at least one clip, or
			// clipInfo[0] throws.
			AnimatorClipInfo[] clipInfo = animator.GetCurrentAnimatorClipInfo(0);
			if (maxFrames == 0)
			{
				// Assumes 12 frames per second of clip. The multiply happens before the cast, so a
				// 2.9 s clip gives (int)34.8 = 34. The result is at least 1, so the division below
				// stays finite.
				maxFrames = Mathf.Max(1, (int)(clipInfo[0].clip.length * 12f));
			}
			// Speed 0 holds the pose, and the frame becomes a normalized time on layer 0: frame 17
			// of 34 plays from 0.5, and a frame equal to maxFrames gives 1.0, the clip end.
			animator.speed = 0f;
			float normalizedTime = (float)frame / (float)maxFrames;
			animator.Play(animation_name, 0, normalizedTime);
		}
	}

	public void set_unity_animation_speed(GameObject go, string animation_name, float speed = 1f)
	{
		// Only the speed changes, so a clip frozen by set_unity_animation_frame resumes from its
		// held point at the given rate.
		Animator animator = go.GetComponent<Animator>();
		if (animator != null)
		{
			animator.speed = speed;
		}
	}

	public void kill_all_objects()
	{
		// Removes from the front and destroys one object at a time until the list is empty.
		// Destroy takes effect at the end of the frame, so the objects still exist until then.
		while (base_trashList_A.Count() > 0)
		{
			GameObject item = base_trashList_A[0];
			base_trashList_A.RemoveAt(0);
			Destroy(item);
		}
		while (splash_trashList_B.Count() > 0)
		{
			GameObject item = splash_trashList_B[0];
			splash_trashList_B.RemoveAt(0);
			Destroy(item);
		}
	}

	public textAnimate addAnimatedText(textAnimate animatedTextObject, string whichLayer)
	{
		// base goes to the list of the current base player (0 for B, 1 for A), and splash follows
		// currentSplashParentName. Any other layer string registers nothing, but the object is
		// still returned.
		switch (whichLayer)
		{
			case "base":
				if (current_base_layer == 0)
				{
					textMove_base_B.Add(animatedTextObject);
				}
				else if (current_base_layer == 1)
				{
					textMove_base_A.Add(animatedTextObject);
				}
				break;
			case "splash":
				if (currentSplashParentName == "splash_layer_B")
				{
					textMove_splash_B.Add(animatedTextObject);
				}
				else
				{
					textMove_splash_A.Add(animatedTextObject);
				}
				break;
		}
		return animatedTextObject;
	}

	public GameObject getBaseParentGO()
	{
		return currentBaseParentGO;
	}

	public void video_base(string video, double seekRepeat = -1d)
	{
		// Picks the player. If the current one is still loading, it is reused and its load
		// restarts, counted in baseCount; otherwise the partner takes the clip. From 0 with
		// base_B_loading false, the choice is 1, base_layer_A.
		switch (current_base_layer)
		{
			case 0:
				if (base_B_loading)
				{
					current_base_layer = 0;
					baseCount++;
				}
				else
				{
					current_base_layer = 1;
				}
				break;
			case 1:
				if (base_A_loading)
				{
					current_base_layer = 1;
					baseCount++;
				}
				else
				{
					current_base_layer = 0;
				}
				break;
		}

		switch (current_base_layer)
		{
			case 0:
				currentBaseParentName = "base_layer_B";
				currentBaseParentGO = base_layer_B;
				// The loading player is parked behind the one showing, B at z 42 and A at z 40,
				// until serviceVideo moves it to z 0 on its first frame. Stopping it and emptying
				// its text and trash first keeps leftovers from its previous clip off the screen.
				base_layer_B.transform.position = new Vector3(0f, 0f, 42f);
				base_layer_B_vid.Stop();
				textMove_base_B.Clear();
				empty_base_trash_B();
				// Audio track 0 is disabled and the clip loops, so base video repeats and plays
				// silently.
				base_layer_B_vid.EnableAudioTrack(0, false);
				base_layer_B_vid.url = getURL(video);
				base_layer_B_vid.isLooping = true;
				base_B_loading = true;
				base_B_prepared = false;
				base_layer_B_vid.prepareCompleted += source => { base_B_prepared = true; };
				break;
			case 1:
				currentBaseParentName = "base_layer_A";
				currentBaseParentGO = base_layer_A;
				base_layer_A.transform.position = new Vector3(0f, 0f, 40f);
				base_layer_A_vid.Stop();
				textMove_base_A.Clear();
				empty_base_trash_A();
				base_layer_A_vid.EnableAudioTrack(0, false);
				base_layer_A_vid.url = getURL(video);
				base_layer_A_vid.isLooping = true;
				base_A_loading = true;
				base_A_prepared = false;
				base_layer_A_vid.prepareCompleted += source => { base_A_prepared = true; };
				break;
		}
	}

	public double get_video_base_length()
	{
		// Length in seconds of the current base clip, or 0 until prepareCompleted has fired for
		// it, so a call made right after video_base gets 0.
		switch (current_base_layer)
		{
			case 0:
				if (base_B_prepared)
				{
					return base_layer_B_vid.length;
				}
				break;
			case 1:
				if (base_A_prepared)
				{
					return base_layer_A_vid.length;
				}
				break;
		}
		return 0d;
	}

	public void resetBaseVideo()
	{
		// play ignores the frame argument, so the base resumes where it stopped and the display
		// list timer restarts with it.
		baseVideoControl("play", 65535);
		game.displaylist.resetTimer();
	}

	public void add_score_under(int theScore)
	{
	}

	public bool video_splash(string video, int priority = 0, double overlapTime = 0d, bool loop = false, bool pauseBase = true)
	{
		// Equal priority passes. With splashPriority at 5, a request at 3 returns false and
		// changes nothing, while a request at 5 or more goes ahead and sets the stored priority to
		// its own value.
		if (priority < splashPriority)
		{
			return false;
		}
		splashPriority = priority;

		// Same choice as in video_base: a player still loading is restarted in place, counted and
		// logged; otherwise the partner takes the new clip.
		switch (current_splash_layer)
		{
			case 0:
				if (splash_B_loading)
				{
					current_splash_layer = 0;
					splashCount++;
					Text("---------------------RESTARTING VIDEO LOAD on SPLASH LAYER B count: " + splashCount);
				}
				else
				{
					current_splash_layer = 1;
				}
				break;
			case 1:
				if (splash_A_loading)
				{
					current_splash_layer = 1;
					splashCount++;
					Text("---------------------RESTARTING VIDEO LOAD on SPLASH LAYER A count: " + splashCount);
				}
				else
				{
					current_splash_layer = 0;
				}
				break;
		}

		switch (current_splash_layer)
		{
			case 0:
				currentSplashParentName = "splash_layer_B";
				currentSplashParentGO = splash_layer_B;
				// Parked at z 22, with A at z 20, until serviceVideo brings it to the front.
				splash_layer_B.transform.position = new Vector3(0f, 0f, 22f);
				splash_layer_B_vid.Stop();
				textMove_splash_B.Clear();
				empty_splash_trash_B();
				// pauseBase is kept per player and used when the first frame arrives; serviceVideo
				// then resets it to true.
				splash_B_pauses_base = pauseBase;
				splash_layer_B_vid.url = getURL(video);
				splash_B_loading = true;
				// The end handler is always removed first, so it is attached at most once. A
				// looping clip gets no handler and keeps playing until a stop call.
				splash_layer_B_vid.loopPointReached -= EndReached_Splash_B;
				if (loop)
				{
					splash_layer_B_vid.isLooping = true;
				}
				else
				{
					splash_layer_B_vid.loopPointReached += EndReached_Splash_B;
					splash_layer_B_vid.isLooping = false;
				}
				// Index 1 holds splash B's key. video_splash_get_current reports the key, not the
				// URL, and does so even while the clip is still loading.
				whatSplashVideoPlaying[1] = video;
				// Cancels any pending splashKillerB left by an overlap from splash A, which would
				// otherwise stop this player just after it restarted.
				delaySystem.cancel_delayed("splashKillerB", "vplayer");
				break;
			case 1:
				currentSplashParentName = "splash_layer_A";
				currentSplashParentGO = splash_layer_A;
				splash_layer_A.transform.position = new Vector3(0f, 0f, 20f);
				splash_layer_A_vid.Stop();
				textMove_splash_A.Clear();
				empty_splash_trash_A();
				splash_A_pauses_base = pauseBase;
				splash_layer_A_vid.url = getURL(video);
				splash_A_loading = true;
				splash_layer_A_vid.loopPointReached -= EndReached_Splash_A;
				if (loop)
				{
					splash_layer_A_vid.isLooping = true;
				}
				else
				{
					splash_layer_A_vid.loopPointReached += EndReached_Splash_A;
					splash_layer_A_vid.isLooping = false;
				}
				whatSplashVideoPlaying[0] = video;
				delaySystem.cancel_delayed("splashKillerA", "vplayer");
				break;
		}

		// The overlap request is shared by both players: it applies to whichever splash shows a
		// frame first, and a call with overlapTime 0 clears a request that is still pending.
		if (overlapTime > 0d)
		{
			splashOverlap = true;
			splashOverlapTime = overlapTime;
		}
		else
		{
			splashOverlap = false;
		}
		return true;
	}

	public void video_splash_priority_override(int newPriority)
	{
		// Sets the gate directly. 0 lets the next request through, and a high value blocks all
		// lower requests until both splashes stop.
		splashPriority = newPriority;
	}

	public bool isSplashPlaying()
	{
		return splashPlaying;
	}

	public string video_splash_get_current()
	{
		if (currentSplashParentName == "splash_layer_A")
		{
			return whatSplashVideoPlaying[0];
		}
		if (currentSplashParentName == "splash_layer_B")
		{
			return whatSplashVideoPlaying[1];
		}
		return "off";
	}

	public void serviceVideo()
	{
		// frame stays negative until a player has a frame, so each block runs once per load, on
		// the first fixed step after the clip actually shows.
		if (base_A_loading && base_layer_A_vid.frame > -1L)
		{
			// The pause goes to the current base player, which after video_base is this one.
			// Pausing with frame 0 also rewinds it to its first frame.
			if (base_video_paused)
			{
				baseVideoControl("pause", 0);
			}
			base_A_loading = false;
			// Stopping the partner fires bases_loaded and starts the display list frame counter,
			// so those follow the switch.
			stop_base_layer_B();
			base_layer_A.transform.position = new Vector3(0f, 0f, 0f);
		}
		if (base_B_loading && base_layer_B_vid.frame > -1L)
		{
			if (base_video_paused)
			{
				baseVideoControl("pause", 0);
			}
			base_B_loading = false;
			stop_base_layer_A();
			base_layer_B.transform.position = new Vector3(0f, 0f, 0f);
		}
		if (splash_A_loading && splash_layer_A_vid.frame > -1L)
		{
			// Pauses the base under the splash and rewinds it to frame 0; the flag then returns to
			// true for the next request.
			if (splash_A_pauses_base)
			{
				baseVideoControl("pause", 0);
			}
			splash_A_pauses_base = true;
			splash_A_length = splash_layer_A_vid.length;
			splash_A_loading = false;
			// splash_A_playing is set before the partner is stopped, so stop_overlay_layer_B sees
			// A playing and neither clears splashPriority nor resumes the base.
			splash_A_playing = true;
			// With an overlap, A sits at z -40 in front of the still-running B for
			// splashOverlapTime, then drops to -20 and B is stopped. The delay is named
			// splashKillerB so a new request on B can cancel it. Without an overlap, B is stopped
			// at once.
			if (splashOverlap)
			{
				splashOverlap = false;
				splash_layer_A.transform.position = new Vector3(0f, 0f, -40f);
				delaySystem.delay("splashKillerB", "vplayer", splashOverlapTime, new AnonDelayedHandler(() =>
				{
					splash_layer_A.transform.position = new Vector3(0f, 0f, -20f);
					stop_overlay_layer_B();
				}), null);
			}
			else
			{
				splash_layer_A.transform.position = new Vector3(0f, 0f, -20f);
				stop_overlay_layer_B();
			}
			splashPlaying = true;
		}
		// Mirror of the block above with the players swapped; the delay it schedules is
		// splashKillerA.
		if (splash_B_loading && splash_layer_B_vid.frame > -1L)
		{
			if (splash_B_pauses_base)
			{
				baseVideoControl("pause", 0);
			}
			splash_B_pauses_base = true;
			splash_B_length = splash_layer_B_vid.length;
			splash_B_loading = false;
			splash_B_playing = true;
			if (splashOverlap)
			{
				splashOverlap = false;
				splash_layer_B.transform.position = new Vector3(0f, 0f, -40f);
				delaySystem.delay("splashKillerA", "vplayer", splashOverlapTime, new AnonDelayedHandler(() =>
				{
					splash_layer_B.transform.position = new Vector3(0f, 0f, -20f);
					stop_overlay_layer_A();
				}), null);
			}
			else
			{
				splash_layer_B.transform.position = new Vector3(0f, 0f, -20f);
				stop_overlay_layer_A();
			}
			splashPlaying = true;
		}
	}

	public void serviceTextAnimate()
	{
		// Base entries are ticked and kept whatever textTick returns. They leave only when their
		// player is cleared or killAnimatedTextBase runs.
		for (int i = 0; i < textMove_base_A.Count(); i++)
		{
			textMove_base_A[i].textTick();
		}
		for (int i = 0; i < textMove_base_B.Count(); i++)
		{
			textMove_base_B[i].textTick();
		}
		for (int i = 0; i < textMove_splash_A.Count(); i++)
		{
			// For splash entries a true result means finished, and the entry is removed. If it was
			// chained, the next entry in the list is activated first, so chained texts run one
			// after another in insertion order.
			if (textMove_splash_A[i].textTick())
			{
				if (textMove_splash_A[i].chain && i + 1 < textMove_splash_A.Count())
				{
					textMove_splash_A[i + 1].active = true;
				}
				textMove_splash_A.RemoveAt(i);
			}
		}
		for (int i = 0; i < textMove_splash_B.Count(); i++)
		{
			if (textMove_splash_B[i].textTick())
			{
				if (textMove_splash_B[i].chain && i + 1 < textMove_splash_B.Count())
				{
					textMove_splash_B[i + 1].active = true;
				}
				textMove_splash_B.RemoveAt(i);
			}
		}
	}

	public void baseVideoControl(string action, int atWhichFrame = 65535)
	{
		// Acts on the current base player only. Any action other than pause plays. For a pause,
		// 65535 keeps the current position and any other value seeks to that frame, so 0 rewinds
		// to the start.
		switch (current_base_layer)
		{
			case 0:
				if (action == "pause")
				{
					base_video_paused = true;
					base_layer_B_vid.Pause();
					if (atWhichFrame != 65535)
					{
						base_layer_B_vid.frame = atWhichFrame;
					}
				}
				else
				{
					base_video_paused = false;
					base_layer_B_vid.Play();
				}
				break;
			case 1:
				if (action == "pause")
				{
					base_video_paused = true;
					base_layer_A_vid.Pause();
					if (atWhichFrame != 65535)
					{
						base_layer_A_vid.frame = atWhichFrame;
					}
				}
				else
				{
					base_video_paused = false;
					base_layer_A_vid.Play();
				}
				break;
		}
	}

	public bool getBasePauseState()
	{
		return base_video_paused;
	}

	private void EndReached_Base_A(VideoPlayer vp)
	{
		stop_base_layer_A();
	}

	private void EndReached_Base_B(VideoPlayer vp)
	{
		stop_base_layer_B();
	}

	public void stop_base_layer_A()
	{
		// Parks the player back at z 40 and clears its text and objects. bases_loaded and the
		// frame counter restart follow every stop, including the one serviceVideo makes when the
		// partner takes over.
		base_layer_A.transform.position = new Vector3(0f, 0f, 40f);
		base_layer_A_vid.Stop();
		textMove_base_A.Clear();
		empty_base_trash_A();
		game.callEvent("bases_loaded", 0d, null);
		game.displaylist.startFrameCounter();
	}

	public void stop_base_layer_B()
	{
		base_layer_B.transform.position = new Vector3(0f, 0f, 42f);
		base_layer_B_vid.Stop();
		textMove_base_B.Clear();
		empty_base_trash_B();
		game.callEvent("bases_loaded", 0d, null);
		game.displaylist.startFrameCounter();
	}

	private void EndReached_Splash_A(VideoPlayer vp)
	{
		// Runs only for non-looping splashes, from loopPointReached. After the stop, a pending
		// runNextLit request from showTotalsMode is honoured only if splash B is not playing, and
		// the flag is cleared first so the request runs once. splashVideoEnded is raised in either
		// case.
		stop_overlay_layer_A();
		if (game.showTotalsMode.runNextLitAfterVideo && !splash_B_playing)
		{
			game.showTotalsMode.runNextLitAfterVideo = false;
			game.showTotalsMode.runNextLit();
		}
		game.callEvent("splashVideoEnded", 0d, null);
	}

	private void EndReached_Splash_B(VideoPlayer vp)
	{
		stop_overlay_layer_B();
		if (game.showTotalsMode.runNextLitAfterVideo && !splash_A_playing)
		{
			game.showTotalsMode.runNextLitAfterVideo = false;
			game.showTotalsMode.runNextLit();
		}
		game.callEvent("splashVideoEnded", 0d, null);
	}

	public void killAnimatedTextBase()
	{
		// Stops the animation for both base players; the text objects themselves stay in place.
		textMove_base_B.Clear();
		textMove_base_A.Clear();
	}

	public void killAnimatedTextSplash()
	{
		textMove_splash_B.Clear();
		textMove_splash_A.Clear();
	}

	public void stop_overlay_layer_B()
	{
		// The playing flag and key are cleared first so the check below sees the current state.
		// When A is idle too, the priority gate reopens, splashPlaying drops and the base resumes,
		// even if this splash never paused it or was not playing at all.
		splash_B_playing = false;
		whatSplashVideoPlaying[1] = "off";
		if (!splash_A_playing)
		{
			splashPriority = 0;
			splashPlaying = false;
			resetBaseVideo();
		}
		// Parks the player back at z 22 and empties its text and trash list.
		splash_layer_B.transform.position = new Vector3(0f, 0f, 22f);
		splash_layer_B_vid.Stop();
		textMove_splash_B.Clear();
		empty_splash_trash_B();
	}

	public void stop_overlay_layer_A()
	{
		splash_A_playing = false;
		whatSplashVideoPlaying[0] = "off";
		if (!splash_B_playing)
		{
			splashPriority = 0;
			splashPlaying = false;
			resetBaseVideo();
		}
		splash_layer_A.transform.position = new Vector3(0f, 0f, 20f);
		splash_layer_A_vid.Stop();
		textMove_splash_A.Clear();
		empty_splash_trash_A();
	}

	public void stopBothSplashes()
	{
		// Stops A, then B; murderOverlays stops them in the other order. Both end with
		// splashPriority at 0 and the base resumed.
		stop_overlay_layer_A();
		stop_overlay_layer_B();
	}

	public void stopSplashVideo()
	{
		// Does nothing unless a splash has shown a frame. Only the current player is touched: it
		// is stopped if playing, and its loading flag is cleared so that a clip still loading
		// there is not brought forward by serviceVideo. The partner keeps playing.
		if (!splashPlaying)
		{
			return;
		}
		switch (currentSplashParentName)
		{
			case "splash_layer_B":
				if (splash_B_playing)
				{
					stop_overlay_layer_B();
				}
				splash_B_loading = false;
				break;
			case "splash_layer_A":
				if (splash_A_playing)
				{
					stop_overlay_layer_A();
				}
				splash_A_loading = false;
				break;
		}
	}

	public void murderOverlays()
	{
		stop_overlay_layer_B();
		stop_overlay_layer_A();
	}

	public bool overlaysActive()
	{
		// A splash that is still loading does not count; only a player that has shown a frame
		// does.
		if (splash_B_playing || splash_A_playing)
		{
			return true;
		}
		return false;
	}

	public void empty_base_trash_B()
	{
		// Destroys every tracked object, then empties the list. video_base and stop_base_layer_B
		// call it on each reload and stop of this player.
		foreach (GameObject item in base_trashList_B)
		{
			Destroy(item);
		}
		base_trashList_B.Clear();
	}

	public void empty_base_trash_A()
	{
		foreach (GameObject item in base_trashList_A)
		{
			Destroy(item);
		}
		base_trashList_A.Clear();
	}

	public void empty_slice_trash()
	{
		foreach (GameObject item in slice_trashList)
		{
			Destroy(item);
		}
		slice_trashList.Clear();
	}

	public void empty_splash_trash_B()
	{
		foreach (GameObject item in splash_trashList_B)
		{
			Destroy(item);
		}
		splash_trashList_B.Clear();
	}

	public void empty_splash_trash_A()
	{
		foreach (GameObject item in splash_trashList_A)
		{
			Destroy(item);
		}
		splash_trashList_A.Clear();
	}

	public void remove_image_by_name(string name, bool layerMustMatch = true)
	{
		// Each match is taken out of the trash list named by its appendImage.imageWhichLayer, with
		// an unknown layer falling back to splash_trashList_A, and then destroyed. Every match
		// must carry appendImage, or GetComponent returns null and the switch throws.
		foreach (GameObject imageGO in findImageObject(name, layerMustMatch))
		{
			int index;
			switch (imageGO.GetComponent<appendImage>().imageWhichLayer)
			{
				case "base_layer_A":
					index = base_trashList_A.IndexOf(imageGO);
					if (index > -1)
					{
						base_trashList_A.RemoveAt(index);
					}
					break;
				case "base_layer_B":
					index = base_trashList_B.IndexOf(imageGO);
					if (index > -1)
					{
						base_trashList_B.RemoveAt(index);
					}
					break;
				case "splash_layer_A":
					index = splash_trashList_A.IndexOf(imageGO);
					if (index > -1)
					{
						splash_trashList_A.RemoveAt(index);
					}
					break;
				case "splash_layer_B":
					index = splash_trashList_B.IndexOf(imageGO);
					if (index > -1)
					{
						splash_trashList_B.RemoveAt(index);
					}
					break;
				default:
					index = splash_trashList_A.IndexOf(imageGO);
					if (index > -1)
					{
						splash_trashList_A.RemoveAt(index);
					}
					break;
			}
			Destroy(imageGO);
		}
	}

	public GameObject baseText(TCPChat.MyPacket p, bool isBlinking = false, bool isPermanent = false, bool standalone = false, int blinkSpeed = 2, string prefab = "appendText_DH_flat", float lineSpacing = 0f)
	{
		// Destroys the first active object named text_, then the packet name, then an underscore
		// and the layer. An earlier object spawned under that name is therefore replaced rather
		// than duplicated.
		remove_duplicate_text("text_" + p.name + "_" + p.layer);
		GameObject textGO = (GameObject)Instantiate(Resources.Load("text_prefabs/" + prefab));
		appendTextX textScript = textGO.GetComponent<appendTextX>();
		textScript.isPermanent = isPermanent;
		// parentIndex 0 tracks the object for base_layer_B and 1 for base_layer_A. Permanent text
		// and any other index stay untracked, so no layer clear destroys them.
		switch (p.parentIndex)
		{
			case 0:
				if (!isPermanent)
				{
					base_trashList_B.Add(textGO);
				}
				break;
			case 1:
				if (!isPermanent)
				{
					base_trashList_A.Add(textGO);
				}
				break;
		}
		if (!standalone)
		{
			textGO.transform.SetParent(p.parentObject.transform, true);
		}
		// A positive offset in layout pixels is converted separately on each axis: 4 pixels on a
		// 1280x720 camera over a 17.78 by 10 view is about 0.056 units each way. Zero or a
		// negative offset disables it.
		if (p.offset > 0)
		{
			(p.offsetX, p.offsetY) = pixelsToWorld(p.offset);
			p.offsetEnable = true;
		}
		else
		{
			p.offsetX = 0f;
			p.offsetY = 0f;
			p.offsetEnable = false;
		}
		Vector3 position = default(Vector3);
		(position.x, position.y) = screenToWorld(p.x, p.y);
		// Depth is added to the parent's world z, so a parent at 0 and a depth of -50 give -50. A
		// standalone object is not parented but is still placed from the parent's z, so
		// p.parentObject must be set either way.
		position.z = p.parentObject.transform.position.z + p.depth;
		Quaternion rotation = default(Quaternion);
		rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
		textGO.transform.rotation = rotation;
		textScript.append_text_spawn(p, blinkSpeed, isBlinking, isPermanent, position, lineSpacing);
		return textGO;
	}

	public GameObject debugText(GameObject parentObject, TCPChat.MyPacket p, bool isBlinking = false, bool isPermanent = false, bool standalone = false, int blinkSpeed = 2, string prefab = "appendText_DH_flat")
	{
		// Always uses the flat prefab and a line spacing of -25. The object is parented but not
		// tracked in any trash list, and the packet's offset is cleared.
		GameObject textGO = (GameObject)Instantiate(Resources.Load("text_prefabs/appendText_DH_flat"));
		appendTextX textScript = textGO.GetComponent<appendTextX>();
		textGO.transform.SetParent(parentObject.transform, true);
		p.offsetX = 0f;
		p.offsetY = 0f;
		p.offsetEnable = false;
		Vector3 position = default(Vector3);
		(position.x, position.y) = screenToWorld(p.x, p.y);
		position.z = parentObject.transform.position.z + p.depth;
		Quaternion rotation = default(Quaternion);
		rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
		textGO.transform.rotation = rotation;
		textScript.append_text_spawn(p, blinkSpeed, isBlinking, isPermanent, position, -25f);
		return textGO;
	}

	public GameObject splashText_DH(TCPChat.MyPacket p, bool isBlinking = false, bool isPermanent = false, bool standalone = false, int blinkSpeed = 2, string prefab = "appendText_DH_flat")
	{
		// Same steps as baseText, but the object is tracked in the splash trash lists and spawned
		// with line spacing 0.
		remove_duplicate_text("text_" + p.name + "_" + p.layer);
		GameObject textGO = (GameObject)Instantiate(Resources.Load("text_prefabs/" + prefab));
		appendTextX textScript = textGO.GetComponent<appendTextX>();
		textScript.isPermanent = isPermanent;
		switch (p.parentIndex)
		{
			case 0:
				if (!isPermanent)
				{
					splash_trashList_B.Add(textGO);
				}
				break;
			case 1:
				if (!isPermanent)
				{
					splash_trashList_A.Add(textGO);
				}
				break;
		}
		if (!standalone)
		{
			textGO.transform.SetParent(p.parentObject.transform, true);
		}
		if (p.offset > 0)
		{
			(p.offsetX, p.offsetY) = pixelsToWorld(p.offset);
			p.offsetEnable = true;
		}
		else
		{
			p.offsetX = 0f;
			p.offsetY = 0f;
			p.offsetEnable = false;
		}
		Vector3 position = default(Vector3);
		(position.x, position.y) = screenToWorld(p.x, p.y);
		position.z = p.parentObject.transform.position.z + p.depth;
		Quaternion rotation = default(Quaternion);
		rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
		textGO.transform.rotation = rotation;
		textScript.append_text_spawn(p, blinkSpeed, isBlinking, isPermanent, position, 0f);
		return textGO;
	}

	public bool baseTextSaw(GameObject parentObject, TCPChat.MyPacket p, bool isBlinking = false, bool isPermanent = false, bool standalone = false, int blinkSpeed = 2)
	{
		// Returns false without spawning when there is no parent.
		if (parentObject == null)
		{
			return false;
		}
		GameObject textGO = (GameObject)Instantiate(Resources.Load("text_prefabs/appendText_DH_flat"));
		appendTextX textScript = textGO.GetComponent<appendTextX>();
		textScript.isPermanent = isPermanent;
		// Tracked by layer name rather than by parentIndex, even when permanent: base_layer_B goes
		// to its own list and every other name goes to base_trashList_A.
		if (p.layer == "base_layer_B")
		{
			base_trashList_B.Add(textGO);
		}
		else
		{
			base_trashList_A.Add(textGO);
		}
		// worldPositionStays is false here, unlike the other text spawners, so the new object
		// keeps its local values under the parent.
		textGO.transform.SetParent(parentObject.transform, false);
		if (p.offset > 0)
		{
			(p.offsetX, p.offsetY) = pixelsToWorld(p.offset);
			p.offsetEnable = true;
		}
		else
		{
			p.offsetX = 0f;
			p.offsetY = 0f;
			p.offsetEnable = false;
		}
		Vector3 position = default(Vector3);
		(position.x, position.y) = screenToWorld(p.x, p.y);
		position.z = parentObject.transform.position.z + p.depth;
		Quaternion rotation = default(Quaternion);
		rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
		textGO.transform.rotation = rotation;
		textScript.append_text_spawn(p, blinkSpeed, isBlinking, isPermanent, position, -35f);
		return true;
	}

	public GameObject sliceText(TCPChat.MyPacket p, bool isBlinking = false, bool isPermanent = false, bool standalone = false, int blinkSpeed = 2)
	{
		// Slice text is tracked in slice_trashList and parented to sliceAnchorGO, so slicePosition
		// moves it and empty_slice_trash removes it. No duplicate check is made.
		GameObject textGO = (GameObject)Instantiate(Resources.Load("text_prefabs/appendText_DH_flat"));
		appendTextX textScript = textGO.GetComponent<appendTextX>();
		slice_trashList.Add(textGO);
		textGO.transform.SetParent(sliceAnchorGO.transform, true);
		Vector3 position = default(Vector3);
		(position.x, position.y) = screenToWorld(p.x, p.y);
		position.z = sliceAnchorGO.transform.position.z + p.depth;
		Quaternion rotation = default(Quaternion);
		rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
		textGO.transform.rotation = rotation;
		textScript.append_text_spawn(p, blinkSpeed, isBlinking, isPermanent, position, 0f);
		return textGO;
	}

	public GameObject debugText(TCPChat.MyPacket p)
	{
		// Unparented, drawn at world z -100, always permanent and never blinking, yet listed in
		// slice_trashList, so empty_slice_trash clears it.
		GameObject textGO = (GameObject)Instantiate(Resources.Load("text_prefabs/appendText_DH_flat"));
		appendTextX textScript = textGO.GetComponent<appendTextX>();
		slice_trashList.Add(textGO);
		Vector3 position = default(Vector3);
		(position.x, position.y) = screenToWorld(p.x, p.y);
		position.z = -100f;
		Quaternion rotation = default(Quaternion);
		rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
		textGO.transform.rotation = rotation;
		textScript.append_text_spawn(p, 0, false, true, position, -25f);
		return textGO;
	}

	public GameObject findTextObject(string name, bool layerMustMatch = true)
	{
		// Scans every active GameObject on each call, so inactive objects are never found. With
		// layerMustMatch, a name must start with text_ plus the name and end with the current base
		// or splash parent name; otherwise only the prefix counts, and an empty name then matches
		// any text object.
		string startsWith = "text_" + name;
		GameObject[] found;
		if (layerMustMatch)
		{
			found = FindObjectsOfType<GameObject>()
				.Where(go => go.name.StartsWith(startsWith) && (go.name.EndsWith(currentBaseParentName) || go.name.EndsWith(currentSplashParentName)))
				.ToArray();
		}
		else
		{
			found = FindObjectsOfType<GameObject>()
				.Where(go => go.name.StartsWith(startsWith))
				.ToArray();
		}
		// Worked case: with base_layer_A current, the name score finds both
		// text_score_base_layer_A and text_scoreX_base_layer_A, and the rule below returns the
		// first of them.
		switch (found.Length)
		{
			case 0:
				return null;
			case 1:
				return found[0];
			default:
				// A longer name that starts the same (holdTimerZ for holdTimer) is found too; the exact name wins.
				GameObject exact = found.FirstOrDefault(go => go.name == startsWith + "_" + currentBaseParentName || go.name == startsWith + "_" + currentSplashParentName);
				if (exact != null)
				{
					return exact;
				}
				if (found[0] == null)
				{
					Text("Could not find text object: " + name + " active base layer: " + currentBaseParentName);
				}
				return found[0];
		}
	}

	public void remove_duplicate_text(string name)
	{
		Destroy(GameObject.Find(name));
	}

	public void remove_text_by_name(string name, bool layerMustMatch = true)
	{
		GameObject textGO = findTextObject(name, layerMustMatch);
		if (textGO == null)
		{
			return;
		}
		Destroy(textGO);
	}

	/// <summary>
	/// This lookup and the name-based ones after it require a layer match, so they reach only text
	/// on the currently selected base or splash player; a missing name is silently ignored.
	/// </summary>
	public void update_text(string name, string newText, bool layersMustMatch = true)
	{
		GameObject textGO = findTextObject(name, layersMustMatch);
		if (textGO == null)
		{
			return;
		}
		textGO.GetComponent<appendTextX>().update_(newText);
	}

	public void update_text(GameObject go, string newText)
	{
		if (go != null)
		{
			go.GetComponent<appendTextX>().update_(newText);
		}
	}

	public void update_text_blink(string name, bool isBlinking, int blinkSpeed)
	{
		GameObject textGO = findTextObject(name, true);
		if (textGO == null)
		{
			return;
		}
		textGO.GetComponent<appendTextX>().update_blink(isBlinking, blinkSpeed);
	}

	public void text_temp_blink(string name, int blinkSpeed, int blinkTime)
	{
		GameObject textGO = findTextObject(name, true);
		if (textGO == null)
		{
			return;
		}
		textGO.GetComponent<appendTextX>().temp_blink(blinkSpeed, blinkTime);
	}

	public void update_textAndSize(TCPChat.MyPacket p)
	{
		GameObject textGO = findTextObject(p.name, true);
		if (textGO == null)
		{
			return;
		}
		textGO.GetComponent<appendTextX>().update_textAndSize(p);
	}

	public void update_textScale(string name, float newScale)
	{
		GameObject textGO = findTextObject(name, true);
		if (textGO != null)
		{
			textGO.GetComponent<appendTextX>().update_scale(newScale);
		}
	}

	public Vector3 update_pos(GameObject go, int x, int y)
	{
		// Computes a position without applying it. z comes from the object's local position, while
		// x and y are world values.
		Vector3 position = default(Vector3);
		(position.x, position.y) = screenToWorld(x, y);
		position.z = go.transform.localPosition.z;
		return position;
	}

	public void update_text_XY(TCPChat.MyPacket p, string whichLayer)
	{
		// Moves the transform directly and keeps its world z; the overloads taking a name or an
		// object go through appendTextX.setPosition instead.
		GameObject textGO = findTextObject(p.name, true);
		if (textGO == null)
		{
			return;
		}
		(float worldX, float worldY) = screenToWorld(p.x, p.y);
		Vector3 position = default(Vector3);
		position.x = worldX;
		position.y = worldY;
		position.z = textGO.transform.position.z;
		textGO.transform.position = position;
	}

	public void update_text_XY(GameObject go, int x, int y)
	{
		if (go == null)
		{
			return;
		}
		Vector3 position = default(Vector3);
		(position.x, position.y) = screenToWorld(x, y);
		position.z = go.transform.position.z;
		go.GetComponent<appendTextX>().setPosition(position);
	}

	public void update_text_XY(string name, int x, int y)
	{
		GameObject textGO = findTextObject(name, true);
		if (textGO == null)
		{
			return;
		}
		Vector3 position = default(Vector3);
		(position.x, position.y) = screenToWorld(x, y);
		position.z = textGO.transform.position.z;
		textGO.GetComponent<appendTextX>().setPosition(position);
	}

	public void update_text_XYsize(TCPChat.MyPacket p)
	{
		// Applies only the position from the packet, exactly like the packet overload of
		// update_text_XY.
		GameObject textGO = findTextObject(p.name, true);
		if (textGO == null)
		{
			return;
		}
		(float worldX, float worldY) = screenToWorld(p.x, p.y);
		Vector3 position = default(Vector3);
		position.x = worldX;
		position.y = worldY;
		position.z = textGO.transform.position.z;
		textGO.transform.position = position;
	}

	public bool check_text(string name)
	{
		if (findTextObject(name, true) == null)
		{
			return false;
		}
		return true;
	}

	public GameObject get_font_gameobject(string name)
	{
		return findTextObject(name, true);
	}

	public void set_color(string textObject, Color32 newColor)
	{
		GameObject textGO = findTextObject(textObject, true);
		if (textGO == null)
		{
			return;
		}
		textGO.GetComponent<appendTextX>().set_color(newColor);
	}

	public void update_text_color(GameObject go, Color32 newColor)
	{
		if (go != null)
		{
			go.GetComponent<appendTextX>().set_color(newColor);
		}
	}

	public void update_text_slice(string name, string newText)
	{
		// Slice text is looked up by the exact active name text_, then the name, then _slice,
		// rather than through findTextObject.
		GameObject textGO = GameObject.Find("text_" + name + "_slice");
		if (textGO == null)
		{
			return;
		}
		textGO.GetComponent<appendTextX>().update_(newText);
	}

	public void destroy_image(string name)
	{
		GameObject imageGO = GameObject.Find(name);
		if (imageGO != null)
		{
			Destroy(imageGO);
		}
	}

	public void timed_image(TCPChat.MyPacket p)
	{
		// Any existing object named after the image key is destroyed first, so only one instance
		// per key is active.
		GameObject existing = GameObject.Find(p.image);
		if (existing != null)
		{
			Destroy(existing);
		}
		Sprite sprite = LoadNewSprite(p.image, pixPerUnitWindow, 0.5f, 0.5f);
		GameObject imageGO = (GameObject)Instantiate(Resources.Load("fadeImage"));
		imageGO.name = p.image;
		GameObject anchor = GameObject.Find("imageBaseAnchor_A");
		imageGO.transform.parent = anchor.transform;
		fadeImage fader = imageGO.GetComponent<fadeImage>();
		// A positive x_loc or y_loc in the animation record always overrides the packet position
		// here; splashImage and baseImage apply it only when the packet coordinate is 0.
		if (Animations(p.image).x_loc > 0)
		{
			p.x = (int)Animations(p.image).x_loc;
		}
		if (Animations(p.image).y_loc > 0)
		{
			p.y = (int)Animations(p.image).y_loc;
		}
		// Scaled by the layout ratio, 1.5 at 1920x1080, so image size follows the camera the same
		// way positions do.
		Vector3 scale = default(Vector3);
		scale.x = xScale;
		scale.y = yScale;
		scale.z = 1f;
		imageGO.transform.localScale = scale;
		int depth = p.z;
		(float worldX, float worldY) = screenToWorld(p.x, p.y);
		fader.spawnTime_(sprite, worldX, worldY, p.duration, p.fadeType, depth);
	}

	public void fade_image(TCPChat.MyPacket p)
	{
		GameObject existing = GameObject.Find(p.image);
		if (existing != null)
		{
			Destroy(existing);
		}
		Sprite sprite = LoadNewSprite(p.image, pixPerUnitWindow, 0.5f, 0.5f);
		GameObject imageGO = (GameObject)Instantiate(Resources.Load("fadeImage"));
		imageGO.name = p.image;
		GameObject anchor = GameObject.Find("imageBaseAnchor_A");
		imageGO.transform.parent = anchor.transform;
		fadeImage fader = imageGO.GetComponent<fadeImage>();
		if (Animations(p.image).x_loc > 0)
		{
			p.x = (int)Animations(p.image).x_loc;
		}
		if (Animations(p.image).y_loc > 0)
		{
			p.y = (int)Animations(p.image).y_loc;
		}
		Vector3 scale = default(Vector3);
		scale.x = xScale;
		scale.y = yScale;
		scale.z = 1f;
		imageGO.transform.localScale = scale;
		int depth = p.z;
		(float worldX, float worldY) = screenToWorld(p.x, p.y);
		// Same setup as timed_image, except that spawn_ takes no fade type.
		fader.spawn_(sprite, worldX, worldY, p.duration, depth);
	}

	public void slicePosition(int px, int py, int pz)
	{
		(float worldX, float worldY) = screenToWorld(px, py);
		Vector3 position = default(Vector3);
		position.x = worldX;
		position.y = worldY;
		position.z = pz;
		// Everything parented to the slice anchor moves with it.
		sliceAnchorGO.transform.position = position;
	}

	public GameObject freeImage(TCPChat.MyPacket p)
	{
		Sprite sprite;
		// A persistant record supplies a ready-made sprite; any other key is loaded from disk on
		// every call.
		if (Animations(p.image).persistant == true)
		{
			sprite = (Sprite)Animations(p.image).sprite_;
		}
		else
		{
			sprite = LoadNewSprite(p.image, pixPerUnitWindow, 0.5f, 0.5f);
		}
		string imageName;
		if (p.name == null)
		{
			imageName = p.image;
		}
		else
		{
			imageName = p.name;
		}
		// Not parented or tracked, so the caller owns the returned object; its z is still measured
		// from the slice anchor.
		GameObject imageGO = (GameObject)Instantiate(Resources.Load("appendImage"));
		appendImage imageScript = imageGO.GetComponent<appendImage>();
		(float worldX, float worldY) = screenToWorld(p.x, p.y);
		Vector3 position = default(Vector3);
		position.x = worldX;
		position.y = worldY;
		position.z = sliceAnchorGO.transform.position.z + p.depth;
		Vector3 scale = default(Vector3);
		scale.x = xScale;
		scale.y = yScale;
		scale.z = 1f;
		Quaternion rotation = default(Quaternion);
		rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
		imageGO.transform.rotation = rotation;
		imageGO.transform.position = position;
		imageGO.transform.localScale = scale;
		imageScript.spawn_X(p, sprite, imageName);
		return imageGO;
	}

	public GameObject sliceImage(TCPChat.MyPacket p)
	{
		Sprite sprite;
		if (Animations(p.image).persistant == true)
		{
			sprite = (Sprite)Animations(p.image).sprite_;
		}
		else
		{
			sprite = LoadNewSprite(p.image, pixPerUnitWindow, 0.5f, 0.5f);
		}
		string imageName;
		if (p.name == null)
		{
			imageName = p.image;
		}
		else
		{
			imageName = p.name;
		}
		GameObject imageGO = (GameObject)Instantiate(Resources.Load("appendImage"));
		// Tracked in slice_trashList and parented to the slice anchor, so slicePosition moves it
		// and empty_slice_trash removes it.
		slice_trashList.Add(imageGO);
		imageGO.transform.SetParent(sliceAnchorGO.transform, true);
		appendImage imageScript = imageGO.GetComponent<appendImage>();
		(float worldX, float worldY) = screenToWorld(p.x, p.y);
		Vector3 position = default(Vector3);
		position.x = worldX;
		position.y = worldY;
		position.z = sliceAnchorGO.transform.position.z + p.depth;
		Vector3 scale = default(Vector3);
		scale.x = xScale;
		scale.y = yScale;
		scale.z = 1f;
		Quaternion rotation = default(Quaternion);
		rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
		imageGO.transform.rotation = rotation;
		imageGO.transform.position = position;
		imageGO.transform.localScale = scale;
		imageScript.spawn_X(p, sprite, imageName);
		return imageGO;
	}

	public GameObject splashImage(TCPChat.MyPacket p)
	{
		Sprite sprite;
		if (Animations(p.image).persistant == true)
		{
			sprite = (Sprite)Animations(p.image).sprite_;
		}
		else
		{
			sprite = LoadNewSprite(p.image, pixPerUnitWindow, 0.5f, 0.5f);
		}
		string imageName;
		if (p.name == null)
		{
			imageName = p.image;
		}
		else
		{
			imageName = p.name;
		}
		GameObject imageGO = (GameObject)Instantiate(Resources.Load("appendImage"));
		// Tracked for splash B with parentIndex 0 and for splash A with 1; any other index leaves
		// the image untracked.
		switch (p.parentIndex)
		{
			case 0:
				splash_trashList_B.Add(imageGO);
				break;
			case 1:
				splash_trashList_A.Add(imageGO);
				break;
		}
		imageGO.transform.SetParent(p.parentObject.transform, true);
		appendImage imageScript = imageGO.GetComponent<appendImage>();
		if (Animations(p.image).x_loc > 0 && p.x == 0)
		{
			p.x = (int)Animations(p.image).x_loc;
		}
		if (Animations(p.image).y_loc > 0 && p.y == 0)
		{
			p.y = (int)Animations(p.image).y_loc;
		}
		(float worldX, float worldY) = screenToWorld(p.x, p.y);
		Vector3 position = default(Vector3);
		position.x = worldX;
		position.y = worldY;
		position.z = p.parentObject.transform.position.z + p.depth;
		Vector3 scale = default(Vector3);
		scale.x = xScale;
		scale.y = yScale;
		scale.z = 1f;
		Quaternion rotation = default(Quaternion);
		rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
		imageGO.transform.rotation = rotation;
		imageGO.transform.position = position;
		imageGO.transform.localScale = scale;
		isPNGSequence(p.image);
		imageScript.spawn_X(p, sprite, imageName);
		return imageGO;
	}

	public GameObject baseImage(TCPChat.MyPacket p, bool isPermanent = false, bool standalone = false, float customScale = 100f)
	{
		Sprite sprite;
		if (Animations(p.image).persistant == true)
		{
			sprite = (Sprite)Animations(p.image).sprite_;
		}
		else
		{
			sprite = LoadNewSprite(p.image, pixPerUnitWindow, 0.5f, 0.5f);
		}
		GameObject imageGO = (GameObject)Instantiate(Resources.Load("appendImage"));
		switch (p.parentIndex)
		{
			case 0:
				if (!isPermanent)
				{
					base_trashList_B.Add(imageGO);
				}
				break;
			case 1:
				if (!isPermanent)
				{
					base_trashList_A.Add(imageGO);
				}
				break;
		}
		if (!standalone)
		{
			imageGO.transform.SetParent(p.parentObject.transform, true);
		}
		appendImage imageScript = imageGO.GetComponent<appendImage>();
		// Records the layer so remove_image_by_name can pick the matching trash list later.
		imageScript.imageWhichLayer = p.layer;
		if (Animations(p.image).x_loc > 0 && p.x == 0)
		{
			p.x = (int)Animations(p.image).x_loc;
		}
		if (Animations(p.image).y_loc > 0 && p.y == 0)
		{
			p.y = (int)Animations(p.image).y_loc;
		}
		(float worldX, float worldY) = screenToWorld(p.x, p.y);
		Vector3 position = default(Vector3);
		position.x = worldX;
		position.y = worldY;
		position.z = p.parentObject.transform.position.z + p.depth;
		Vector3 scale = default(Vector3);
		// customScale is a percentage: 100 keeps the layout scale, and 50 at 1920x1080 gives 0.75
		// on each axis.
		customScale /= 100f;
		scale.x = xScale * customScale;
		scale.y = yScale * customScale;
		scale.z = 1f;
		Quaternion rotation = default(Quaternion);
		rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
		imageGO.transform.rotation = rotation;
		imageGO.transform.position = position;
		imageGO.transform.localScale = scale;
		isPNGSequence(p.image);
		// p.name is passed as given, without the fallback to the image key that the other image
		// spawners apply.
		imageScript.spawn_X(p, sprite, p.name);
		return imageGO;
	}

	public GameObject[] findImageObject(string name, bool layerMustMatch = true)
	{
		string startsWith = "image_" + name;
		char delimiter = ':';
		GameObject[] found;
		if (layerMustMatch)
		{
			found = FindObjectsOfType<GameObject>()
				.Where(go =>
				{
					// A name must split on ':' into exactly two parts, the first equal to image_
					// plus the name and the second a layer name, such as
					// image_skull_on:base_layer_A. A name containing a second colon never matches.
					// The result may be empty but is never null.
					string[] parts = go.name.Split(new char[] { delimiter });
					return parts.Length == 2 && parts[0] == startsWith && (parts[1] == currentBaseParentName || parts[1] == currentSplashParentName);
				})
				.ToArray();
		}
		else
		{
			found = FindObjectsOfType<GameObject>()
				.Where(go =>
				{
					string[] parts = go.name.Split(new char[] { delimiter });
					return parts.Length == 2 && parts[0] == startsWith;
				})
				.ToArray();
		}
		return found;
	}

	public void update_image(TCPChat.MyPacket p)
	{
		foreach (GameObject imageGO in findImageObject(p.name, true))
		{
			if (imageGO != null)
			{
				(float worldX, float worldY) = screenToWorld(p.x, p.y);
				Vector3 position = default(Vector3);
				position.x = worldX;
				position.y = worldY;
				// Every match is moved and rotated, and each keeps its own world z.
				position.z = imageGO.transform.position.z;
				imageGO.transform.position = position;
				Quaternion rotation = default(Quaternion);
				rotation.eulerAngles = new Vector3(0f, 0f, p.rotation);
				imageGO.transform.rotation = rotation;
			}
		}
	}

	public void update_image(GameObject go, int x, int y, float rotation)
	{
		if (go == null)
		{
			return;
		}
		(float worldX, float worldY) = screenToWorld(x, y);
		Vector3 position = default(Vector3);
		position.x = worldX;
		position.y = worldY;
		position.z = go.transform.position.z;
		go.transform.position = position;
		Quaternion newRotation = default(Quaternion);
		newRotation.eulerAngles = new Vector3(0f, 0f, rotation);
		go.transform.rotation = newRotation;
	}

	public void setImageAlpha(GameObject go, float newAlpha)
	{
		if (go == null)
		{
			return;
		}
		go.GetComponent<appendImage>().setAlpha(newAlpha);
	}

	public void update_GO(GameObject go, int x, int y)
	{
		if (go == null)
		{
			return;
		}
		(float worldX, float worldY) = screenToWorld(x, y);
		Vector3 position = default(Vector3);
		position.x = worldX;
		position.y = worldY;
		position.z = go.transform.position.z;
		go.transform.position = position;
	}

	public float getPixelsPerUnit()
	{
		return pixPerUnitWindow;
	}

	public Sprite LoadNewSprite(string key, float PixelsPerUnit = 1f, float x = 0.5f, float y = 0.5f)
	{
		// The filename and pivot come from the Animations record for the key; the x and y
		// parameters are not read.
		string fileName = (string)Animations(key).filename;
		float pivotX = (float)Animations(key).xPivot;
		float pivotY = (float)Animations(key).yPivot;
		// A % in the name marks a frame sequence. Everything from the % onward is replaced with
		// 00000.png, so folder/frame_% followed by anything loads folder/frame_00000.png.
		if (fileName.Contains("%"))
		{
			int percentIndex = fileName.IndexOf('%');
			StringBuilder firstFrame = new StringBuilder(fileName.Substring(0, percentIndex));
			firstFrame.Append("00000.png");
			fileName = firstFrame.ToString();
		}
		// The pixels-per-unit argument is overwritten, so every sprite uses the window value.
		PixelsPerUnit = pixPerUnitWindow;
		// LoadTexture returns null for a missing or undecodable file, and texture.width then
		// throws.
		Texture2D texture = LoadTexture(fileName);
		return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(pivotX, pivotY), PixelsPerUnit);
	}

	public Texture2D LoadTexture(string FilePath)
	{
		// Relative paths resolve against the process working directory. The 2x2 texture is only a
		// starting size; LoadImage resizes it to the decoded image.
		if (File.Exists(FilePath))
		{
			byte[] fileData = File.ReadAllBytes(FilePath);
			Texture2D texture = new Texture2D(2, 2);
			if (ImageConversion.LoadImage(texture, fileData))
			{
				return texture;
			}
		}
		return null;
	}

	public bool isPNGSequence(string key)
	{
		if (((string)Animations(key).filename).Contains("%"))
		{
			return true;
		}
		return false;
	}

	public (float, float) worldToScreen(float x, float y)
	{
		// Measures from the view centre, so it takes the camera as centred on the origin. y grows
		// upward here, unlike the layout y that screenToWorld takes, which grows downward. World x
		// 0 gives pixelWidth / 2.
		float halfWidth = worldWidth / 2f;
		float xFraction = (x + halfWidth) / worldWidth;
		float screenX = pixelWidth * xFraction;
		float halfHeight = worldHeight / 2f;
		float yFraction = (y + halfHeight) / worldHeight;
		float screenY = pixelHeight * yFraction;
		return (screenX, screenY);
	}

	public (float, float) screenToWorld(int x, int y)
	{
		// Layout coordinates are scaled to camera pixels and truncated to int, so x 641 at xScale
		// 1.5 becomes 961.
		x = (int)(x * xScale);
		y = (int)(y * yScale);
		float worldX;
		// The zero branches give the same result as the formulas, and x / pixelWidth is float
		// division because pixelWidth is a float. At 1280x720 over a 17.78 by 10 view, (640, 360)
		// maps to (0, 0) and (0, 0) maps to (-8.89, 5).
		if (x != 0)
		{
			worldX = minX + worldWidth * (x / pixelWidth);
		}
		else
		{
			worldX = minX;
		}
		float worldY;
		if (y != 0)
		{
			worldY = maxY - worldHeight * (y / pixelHeight);
		}
		else
		{
			worldY = maxY;
		}
		return (worldX, worldY);
	}

	public (float, float) pixelsToWorld(int pixels)
	{
		// The same pixel count is converted on each axis separately and is not scaled by xScale or
		// yScale first: 4 pixels at 1280x720 over a 17.78 by 10 view give about (0.056, 0.056).
		return (worldWidth * (pixels / pixelWidth), worldHeight * (pixels / pixelHeight));
	}

	public void switchToVideoCamera()
	{
		// Exactly one of the two cameras renders at a time; Start selects the main one.
		MainCamera.enabled = false;
		VideoCamera.enabled = true;
	}

	public void switchToMainCamera()
	{
		MainCamera.enabled = true;
		VideoCamera.enabled = false;
	}

	public GameObject getVideoCameraGO()
	{
		return VideoCamera.gameObject;
	}
}
