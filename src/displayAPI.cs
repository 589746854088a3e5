using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The display front end (game.display). Each member fills a TCPChat.MyPacket from its arguments,
/// on the current base, splash or slice layer, and hands it to the scene's vplayer, which spawns
/// the text and image prefabs and drives the video layers.
/// </summary>
public class displayAPI
{
	public pinballController game;
	public vplayer vp;

	// Arrows drawn by arrowLCD, so clearArrowsLCD can take them down before a redraw.
	private List<GameObject> arrowsLCD = new List<GameObject>();
	// Score text sizes by baseScoreScale's size index: one player, active, then inactive with 2, 3
	// and 4 players.
	private float[] scoreSizes = { 14f, 12f, 8f, 7f, 6f };

	public displayAPI(pinballController game)
	{
		this.game = game;
		// vplayer.Start creates the controller without handing itself over, so it is looked up.
		vp = Object.FindObjectsOfType<vplayer>()[0];
		vpapi.game = this;
	}

	/// <summary>
	/// Parses an asset table entry "key:path[:fps]" into what vplayer reads from it. A relative
	/// path is under the Resources folder. index is the entry's position in the spec; each spec
	/// holds one entry.
	/// </summary>
	public animationData parserData(string spec, int index)
	{
		string[] fields = spec.Split(':');
		animationData data = new animationData();
		data.filename = Path.IsPathRooted(fields[1]) ? fields[1] : Path.Combine(Application.dataPath, "Resources", fields[1]);
		return data;
	}

	/// <summary>
	/// One image entry of the asset table: the file, its pivot, an optional preset screen location
	/// (0 = none) and, for persistant entries, a sprite loaded once.
	/// </summary>
	public class animationData
	{
		public string filename;
		public float xPivot = 0.5f;
		public float yPivot = 0.5f;
		public int x_loc;
		public int y_loc;
		public bool persistant;
		public Sprite sprite_;
	}

	//------------------------------------------------
	// packets
	//------------------------------------------------
	private TCPChat.MyPacket basePacket()
	{
		TCPChat.MyPacket p = new TCPChat.MyPacket();
		p.layer = vp.currentBaseParentName;
		// Before the first base video the parent is still unset; the layer it names is used.
		p.parentObject = vp.currentBaseParentGO != null ? vp.currentBaseParentGO : (vp.current_base_layer == 1 ? vp.base_layer_A : vp.base_layer_B);
		p.parentIndex = vp.current_base_layer;
		return p;
	}

	private TCPChat.MyPacket splashPacket()
	{
		TCPChat.MyPacket p = new TCPChat.MyPacket();
		p.layer = vp.currentSplashParentName;
		p.parentObject = vp.currentSplashParentGO != null ? vp.currentSplashParentGO : (vp.current_splash_layer == 1 ? vp.splash_layer_A : vp.splash_layer_B);
		p.parentIndex = vp.current_splash_layer;
		return p;
	}

	private TCPChat.MyPacket slicePacket()
	{
		TCPChat.MyPacket p = new TCPChat.MyPacket();
		// vplayer finds slice texts as "text_<name>_slice".
		p.layer = "slice";
		p.parentObject = vp.sliceAnchorGO;
		return p;
	}

	private static TCPChat.MyPacket text(TCPChat.MyPacket p, string name, string theText, int x, int y, int depth, float rotation, float size, string justify, string font, Color32 color)
	{
		p.name = name;
		p.text = theText;
		p.x = x;
		p.y = y;
		p.depth = depth;
		p.rotation = rotation;
		p.size = size;
		p.justify = justify;
		p.font = font;
		p.red = color.r / 255f;
		p.green = color.g / 255f;
		p.blue = color.b / 255f;
		return p;
	}

	private static TCPChat.MyPacket border(TCPChat.MyPacket p, Color32 borderColor)
	{
		p.borderRed = borderColor.r / 255f;
		p.borderGreen = borderColor.g / 255f;
		p.borderBlue = borderColor.b / 255f;
		return p;
	}

	private static TCPChat.MyPacket times(TCPChat.MyPacket p, double showAt, double hideAt)
	{
		p.showAt = showAt;
		p.hideAt = hideAt;
		return p;
	}

	private static TCPChat.MyPacket image(TCPChat.MyPacket p, string theImage, string name, int x, int y, int depth, float rotation, int flags)
	{
		p.image = theImage;
		p.name = name;
		p.x = x;
		p.y = y;
		p.depth = depth;
		p.rotation = rotation;
		p.flags = flags;
		return p;
	}

	//------------------------------------------------
	// video and layers
	//------------------------------------------------
	public bool videoSplash(string video, int vidIndex = 0, double vidDelay = 0d, bool loop = false, bool pauseBase = true)
	{
		return vp.video_splash(video, vidIndex, vidDelay, loop, pauseBase);
	}

	public void videoBase(string video, double seekRepeat = -1d)
	{
		vp.video_base(video, seekRepeat);
	}

	public void stopSplashVideo()
	{
		vp.stopSplashVideo();
	}

	public void murderOverlays()
	{
		vp.murderOverlays();
	}

	public bool isSplashPlaying()
	{
		return vp.isSplashPlaying();
	}

	public void video_splash_priority_override(int newPriority)
	{
		vp.video_splash_priority_override(newPriority);
	}

	public string video_splash_get_current_name()
	{
		return vp.video_splash_get_current();
	}

	/// <summary>
	/// The behaviour's value is vplayer's frame argument; IgnorePlaylists keeps the frame.
	/// </summary>
	public void baseVideoControl(string action, VideoPlaybackBehavior behavior)
	{
		vp.baseVideoControl(action, (int)behavior);
	}

	/// <summary>
	/// Lets go of a pause: the frame stays where it is, but later base videos are no longer paused
	/// when they load.
	/// </summary>
	public void baseVideoReleasePause()
	{
		vp.base_video_paused = false;
	}

	/// <summary>
	/// Frees the textures and sprites that earlier image calls loaded (each spawn loads its own) and
	/// that nothing uses any more.
	/// </summary>
	public void unload_assets()
	{
		System.GC.Collect();
	}

	public void empty_base_trashes()
	{
		vp.empty_base_trash_A();
		vp.empty_base_trash_B();
	}

	public void empty_slice_trash()
	{
		vp.empty_slice_trash();
	}

	public void killAnimatedTextBase()
	{
		vp.killAnimatedTextBase();
	}

	public GameObject getBaseParentGO()
	{
		return vp.getBaseParentGO();
	}

	public GameObject getVideoCameraGO()
	{
		return vp.getVideoCameraGO();
	}

	public void switchToVideoCamera()
	{
		vp.switchToVideoCamera();
	}

	public void switchToMainCamera()
	{
		vp.switchToMainCamera();
	}

	public void changeGUIstate(int theState)
	{
		vp.changeGUIstate(theState);
	}

	public void Text(string whatToPrint)
	{
		vp.Text(whatToPrint);
	}

	//------------------------------------------------
	// text
	//------------------------------------------------
	public GameObject baseText(int x, int y, int offset, float rotation, int depth, float size, string name, string justify, Color32 color, string theText, string font, int p11, int mask, bool isBlinking, bool isPermanent, bool standalone, int blinkSpeed, string prefab, float lineSpacing)
	{
		TCPChat.MyPacket p = text(basePacket(), name, theText, x, y, depth, rotation, size, justify, font, color);
		p.offset = offset;
		return vp.baseText(p, isBlinking, isPermanent, standalone, blinkSpeed, prefab, lineSpacing);
	}

	public GameObject sliceText(int x, int y, float rotation, int depth, float size, string name, string justify, Color32 color, string theText, string font, int p11, int mask, bool isBlinking, bool isPermanent, bool standalone, int blinkSpeed)
	{
		return vp.sliceText(text(slicePacket(), name, theText, x, y, depth, rotation, size, justify, font, color), isBlinking, isPermanent, standalone, blinkSpeed);
	}

	public bool baseTextSaw(GameObject parentObject, int x, int y, int offset, float rotation, int depth, float size, string name, string justify, Color32 color, string theText, string font, int p11, int mask, bool isBlinking, bool isPermanent, bool standalone, int blinkSpeed)
	{
		TCPChat.MyPacket p = text(basePacket(), name, theText, x, y, depth, rotation, size, justify, font, color);
		p.offset = offset;
		return vp.baseTextSaw(parentObject, p, isBlinking, isPermanent, standalone, blinkSpeed);
	}

	public GameObject debugTextChild(GameObject parentObject, string name, string theText, int x, int y, int depth, float size, float rotation, Color32 color, bool isPermanent, string justify)
	{
		TCPChat.MyPacket p = text(new TCPChat.MyPacket(), name, theText, x, y, depth, rotation, size, justify, "TCM_1", color);
		p.layer = parentObject.name;
		p.parentObject = parentObject;
		return vp.debugText(parentObject, p, false, isPermanent, false, 0);
	}

	/// <summary>
	/// Chunky text carries a border colour; it is for overlays outside play.
	/// </summary>
	public GameObject baseTextChunky(string name, Color32 color, Color32 borderColor, int depth, float rotation, float size, string theText, int x, int y, int blinkSpeed = 0, string screenName = "TCM_1", string style = "center", float lineSpacing = 0f)
	{
		TCPChat.MyPacket p = border(text(basePacket(), name, theText, x, y, depth, rotation, size, style, screenName, color), borderColor);
		return vp.baseText(p, blinkSpeed > 0, false, false, blinkSpeed, "appendText_DH_flat", lineSpacing);
	}

	public GameObject splashTextChunky(string name, Color32 color, Color32 borderColor, float rotation, float size, string theText, int x, int y, int blinkSpeed = 0, double showAt = 0d, double hideAt = 1999d, string justify = "center", int depth = -5)
	{
		TCPChat.MyPacket p = times(border(text(splashPacket(), name, theText, x, y, depth, rotation, size, justify, "TCM_1", color), borderColor), showAt, hideAt);
		return vp.splashText_DH(p, blinkSpeed > 0, false, false, blinkSpeed, "appendText_DH_flat");
	}

	public GameObject baseTextChunkyAttract(string name, Color32 color, Color32 borderColor, int depth, float rotation, float size, string theText, string justify, int x, int y, int blinkSpeed, double showAt, double hideAt)
	{
		TCPChat.MyPacket p = times(border(text(basePacket(), name, theText, x, y, depth, rotation, size, justify, "TCM_1", color), borderColor), showAt, hideAt);
		return vp.baseText(p, blinkSpeed > 0, false, false, blinkSpeed, "appendText_DH_flat", 0f);
	}

	/// <summary>
	/// A message over the info_slice panel that callers draw at depth -50, so it sits just in front.
	/// </summary>
	public GameObject baseTextChunkyCredits(string name, float size, string theText, int x, int y, int blinkSpeed = 0)
	{
		TCPChat.MyPacket p = border(text(basePacket(), name, theText, x, y, -51, 0f, size, "center", "TCM_1", game.TCMoffwhite), game.TCMblack);
		return vp.baseText(p, blinkSpeed > 0, false, false, blinkSpeed, "appendText_DH_flat", 0f);
	}

	/// <summary>
	/// Flat text is for in-play screens.
	/// </summary>
	public GameObject baseTextFlat(string name, Color32 color, int depth, float rotation, float size, string theText, int x, int y, int blinkSpeed = 0, double showAt = 0d, double hideAt = 1999d, string justify = "center", string font = "TCM_1", bool isPermanent = false, string prefab = "appendText_DH_flat")
	{
		TCPChat.MyPacket p = times(text(basePacket(), name, theText, x, y, depth, rotation, size, justify, font, color), showAt, hideAt);
		return vp.baseText(p, blinkSpeed > 0, isPermanent, false, blinkSpeed, prefab, 0f);
	}

	public GameObject splashTextFlat(string name, Color32 color, float rotation, float size, string theText, int x, int y, int blinkSpeed = 0, double showAt = 0d, double hideAt = 1999d, string justify = "center")
	{
		TCPChat.MyPacket p = times(text(splashPacket(), name, theText, x, y, -5, rotation, size, justify, "TCM_1", color), showAt, hideAt);
		return vp.splashText_DH(p, blinkSpeed > 0, false, false, blinkSpeed, "appendText_DH_flat");
	}

	/// <summary>
	/// The score modifier line (playfield multiplier, hurry up) over a player's score box.
	/// </summary>
	public void baseTextScoreMod(string name, int depth, float size, string theText, int x)
	{
		baseTextFlat(name, game.TCMyellow, depth, 0f, size, theText, x, 575);
	}

	/// <summary>
	/// Draws a player's score as "score&lt;n&gt;_top" over a drop shadow "score&lt;n&gt;_drop", and
	/// keeps size and place in the player so basegameMode's score updates redraw it there.
	/// </summary>
	public void baseScoreScale(int player, int sizeIndex, int depth, string score, int x, int y)
	{
		float size = scoreSizes[sizeIndex];
		// The same shadow offset as basegameMode.update_score_text.
		int cutSize = (int)size / 3;
		if (cutSize < 2)
		{
			cutSize = 2;
		}
		baseTextFlat("score" + player + "_drop", game.TCMblack, depth + 1, 0f, size, score, x + cutSize, y + cutSize);
		baseTextFlat("score" + player + "_top", game.TCMoffwhite, depth, 0f, size, score, x, y);
		Player thePlayer = game.players[player - 1];
		thePlayer.scoreSize2 = size;
		thePlayer.xPos = x;
		thePlayer.yPos = y;
	}

	public void show_update_messages(string lineA, string lineB)
	{
		baseTextFlat("update_messageA", game.TCMoffwhite, -50, 0f, 8f, lineA, 640, 300);
		baseTextFlat("update_messageB", game.TCMoffwhite, -50, 0f, 6f, lineB, 640, 400);
	}

	//------------------------------------------------
	// text updates and removal
	//------------------------------------------------
	public void update_text(string name, string newText)
	{
		vp.update_text(name, newText, true);
	}

	public void update_text(GameObject go, string newText)
	{
		vp.update_text(go, newText);
	}

	public void update_chunky_text(string name, string newText)
	{
		vp.update_text(name, newText, true);
	}

	public void update_flat_text(string name, string newText)
	{
		vp.update_text(name, newText, true);
	}

	public void update_chunky_color(string name, Color32 newColor)
	{
		vp.set_color(name, newColor);
	}

	public void update_text_color(GameObject go, Color32 newColor)
	{
		vp.update_text_color(go, newColor);
	}

	public void update_chunky_text_pos(string name, int x, int y)
	{
		vp.update_text_XY(name, x, y);
	}

	public void update_base_text_pos(string name, int x, int y)
	{
		vp.update_text_XY(name, x, y);
	}

	public void update_chunky_text_blink(string name, bool isBlinking, int blinkSpeed = 2)
	{
		vp.update_text_blink(name, isBlinking, blinkSpeed);
	}

	public void update_flat_text_scale(string name, float newScale)
	{
		vp.update_textScale(name, newScale);
	}

	public void update_textXYfontsize(string name, string newText, float size, int x, int y)
	{
		TCPChat.MyPacket p = new TCPChat.MyPacket();
		p.name = name;
		p.text = newText;
		p.size = size;
		p.x = x;
		p.y = y;
		vp.update_textAndSize(p);
		vp.update_text_XYsize(p);
	}

	public bool check_text(string name)
	{
		return vp.check_text(name);
	}

	public void remove_text_by_name(string name, bool layerMustMatch = true)
	{
		vp.remove_text_by_name(name, layerMustMatch);
	}

	public void remove_chunky_text_by_name(string name, bool layerMustMatch = true)
	{
		vp.remove_text_by_name(name, layerMustMatch);
	}

	public void remove_flat_text_by_name(string name)
	{
		vp.remove_text_by_name(name, true);
	}

	public textAnimate addAnimatedText(textAnimate animatedTextObject, string whichLayer = "splash")
	{
		return vp.addAnimatedText(animatedTextObject, whichLayer);
	}

	//------------------------------------------------
	// images
	//------------------------------------------------
	public GameObject baseImage(string theImage, int x, int y, int layerOrder = 0, float rotation = 0f, int p5 = 0, int mask = 65535, int loadType = 0, float pF = 0f)
	{
		return vp.baseImage(image(basePacket(), theImage, theImage, x, y, layerOrder, rotation, loadType));
	}

	/// <summary>
	/// customScale is a percentage of the screen scale.
	/// </summary>
	public GameObject baseImage(string theImage, string name, int x, int y, int layerOrder = 0, float rotation = 0f, int p6 = 0, int mask = 65535, int loadType = 0, float pF = 0f, bool isPermanent = false, bool standalone = false, float customScale = 100f)
	{
		return vp.baseImage(image(basePacket(), theImage, name, x, y, layerOrder, rotation, loadType), isPermanent, standalone, customScale);
	}

	public GameObject splashImage(string theImage, int x, int y, int depth = 0, float rotation = 0f, int p5 = 0, int mask = 65535, int flags = 0, string name = null)
	{
		return vp.splashImage(image(splashPacket(), theImage, name, x, y, depth, rotation, flags));
	}

	public GameObject sliceImage(string theImage, int x, int y, int depth = 0, float rotation = 0f, int p5 = 0, int mask = 65535, int flags = 0, string name = null)
	{
		return vp.sliceImage(image(slicePacket(), theImage, name, x, y, depth, rotation, flags));
	}

	public void slicePosition(int x, int y, int z)
	{
		vp.slicePosition(x, y, z);
	}

	public void update_image(string name, int x, int y, float rotation = 0f)
	{
		TCPChat.MyPacket p = new TCPChat.MyPacket();
		p.name = name;
		p.x = x;
		p.y = y;
		p.rotation = rotation;
		vp.update_image(p);
	}

	public Vector3 update_pos(GameObject go, int x, int y)
	{
		return vp.update_pos(go, x, y);
	}

	public void setImageAlpha(GameObject go, float newAlpha)
	{
		vp.setImageAlpha(go, newAlpha);
	}

	public void destroy_image(string name)
	{
		vp.destroy_image(name);
	}

	public void remove_image_by_name(string name, bool layerMustMatch = true)
	{
		vp.remove_image_by_name(name, layerMustMatch);
	}

	public void setObjectActive(GameObject go, bool active)
	{
		go.SetActive(active);
	}

	/// <summary>
	/// Scales the named images on the current layers to percent of their spawned size.
	/// </summary>
	public void scale_image(string name, float percent)
	{
		foreach (GameObject imageGO in vp.findImageObject(name, true))
		{
			imageGO.transform.localScale = imageGO.GetComponent<appendImage>().spawnScale * (percent / 100f);
		}
	}

	/// <summary>
	/// A base-layer arrow: the coloured arrow at depth -5 (blinking when flags is nonzero) over its
	/// shadow at -4, scaled to scale percent. They are named "image_&lt;key&gt;", which is how
	/// destroy_image's callers take an arrow down. arrowParam is accepted for the callers that pass
	/// it; no caller shows what it changes.
	/// </summary>
	public void arrowLCD(string theImage, int x, int y, float rotation, int flags, float arrowParam = 0f, float scale = 100f, string shadowImage = "blackArrow")
	{
		GameObject shadowGO = baseImage(shadowImage, shadowImage, x, y, -4, rotation, 0, 65535, 0, 0f, false, false, scale);
		GameObject arrowGO = baseImage(theImage, theImage, x, y, -5, rotation, 0, 65535, flags, 0f, false, false, scale);
		shadowGO.name = "image_" + shadowImage;
		arrowGO.name = "image_" + theImage;
		arrowsLCD.Add(shadowGO);
		arrowsLCD.Add(arrowGO);
	}

	public void clearArrowsLCD()
	{
		foreach (GameObject arrowGO in arrowsLCD)
		{
			Object.Destroy(arrowGO);
		}
		arrowsLCD.Clear();
	}
}
