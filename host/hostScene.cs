// The start (not the game's code): the scene that the Unity editor would hold, built in code for the
// engine stand-in. It makes only the objects that the game's scripts find by name or have wired in the
// Inspector, and it reads back what the screen shows.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;

public static class hostScene
{
	// The four video layers, in the order vplayer's fields name them.
	static readonly string[] layerNames = { "base_layer_A", "base_layer_B", "splash_layer_A", "splash_layer_B" };

	/// <summary>
	/// Builds the scene and returns the object carrying vplayer; the engine loop calls its Start.
	/// </summary>
	public static vplayer build()
	{
		// Main camera: orthographic, centred on the origin, 1280x720 at size 5 (72 pixels per unit).
		GameObject mainCamGO = new GameObject("Main Camera");
		mainCamGO.tag = "MainCamera";
		mainCamGO.transform.position = new Vector3(0f, 0f, -1000f);
		Camera mainCam = mainCamGO.AddComponent<Camera>();
		mainCam.orthographic = true;
		mainCam.orthographicSize = 5f;
		mainCam.pixelWidth = 1280;
		mainCam.pixelHeight = 720;

		// The video-mode cabinet: the video camera looks at it; videoMode moves the camera in.
		GameObject box = new GameObject("videoModeBox");
		box.transform.position = new Vector3(0f, 0f, 1000f);
		GameObject videoCamGO = child(box, "Video Camera", new Vector3(0f, -3.5f, -75f));
		Camera videoCam = videoCamGO.AddComponent<Camera>();
		child(box, "videoCabLight");
		GameObject scroller = child(box, "scroller");
		scroller.AddComponent<Renderer>().material = new Material();
		child(box, "needle_time").transform.localEulerAngles = new Vector3(180f, 0f, 0f);
		for (int i = 0; i < 4; i++)
		{
			child(box, "reel_" + i);
			child(box, "paper_gear_" + i);
		}
		for (int i = 0; i < 6; i++)
		{
			child(box, "miss_" + i);
		}
		mech(box, "leather_mech", false);
		mech(box, "sally_mech", true);

		// The screen: the layers start parked behind the visible base layer B (vplayer's first
		// base layer), the debug curtain hidden behind everything.
		Dictionary<string, GameObject> layers = new Dictionary<string, GameObject>();
		float[] layerZ = { 40f, 0f, 20f, 22f };
		for (int i = 0; i < layerNames.Length; i++)
		{
			GameObject layer = new GameObject(layerNames[i]);
			layer.transform.position = new Vector3(0f, 0f, layerZ[i]);
			layer.AddComponent<VideoPlayer>().playOnAwake = true;
			layers[layerNames[i]] = layer;
		}
		new GameObject("loggerX").AddComponent<logoutput>();
		new GameObject("baseAnchor");
		new GameObject("vidAnchor");
		new GameObject("imageBaseAnchor_A");
		GameObject slice = new GameObject("sliceAnchor");
		new GameObject("debug_curtain").transform.position = new Vector3(0f, 0f, 150f);

		GameObject vpGO = new GameObject("vplayer");
		vplayer vp = vpGO.AddComponent<vplayer>();
		vp.MainCamera = mainCam;
		vp.VideoCamera = videoCam;
		vp.base_layer_A = layers["base_layer_A"];
		vp.base_layer_B = layers["base_layer_B"];
		vp.splash_layer_A = layers["splash_layer_A"];
		vp.splash_layer_B = layers["splash_layer_B"];
		vp.sliceAnchorGO = slice;
		return vp;
	}

	static GameObject child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = localPosition;
		return go;
	}

	// A mech: the character (animated) with its light and shutter; one that can jump also has the
	// jumping figure and a second shutter carrying its own light.
	static void mech(GameObject parent, string name, bool canJump)
	{
		GameObject mechGO = child(parent, name);
		child(mechGO, "character").AddComponent<Animator>();
		child(mechGO, "bulb_0");
		child(mechGO, "shutter_0");
		if (canJump)
		{
			child(mechGO, "jump");
			child(child(mechGO, "shutter_1"), "bulb_1");
		}
	}

	/// <summary>
	/// Every text now shown, as "text name: value" (a line break written \n), and every image, as
	/// "image name", sorted. Shown means active and not on a parked layer or the hidden debug
	/// curtain (those sit at z above 0, behind the visible base layer); a blinking text counts as
	/// shown.
	/// </summary>
	public static List<string> screen()
	{
		List<string> shown = new List<string>();
		foreach (appendTextX text in Object.FindObjectsOfType<appendTextX>())
		{
			if (showing(text))
			{
				shown.Add("text " + text.gameObject.name + ": " + textOf(text).Replace("\n", "\\n"));
			}
		}
		foreach (GameObject go in Object.FindObjectsOfType<GameObject>())
		{
			if (!hidden(go) && (go.GetComponent<appendImage>() != null || go.GetComponent<fadeImage>() != null))
			{
				shown.Add("image " + go.name);
			}
		}
		shown.Sort(System.StringComparer.Ordinal);
		return shown;
	}

	/// <summary>The texts now shown, without their names.</summary>
	public static List<string> texts()
	{
		return Object.FindObjectsOfType<appendTextX>().Where(showing).Select(textOf).ToList();
	}

	static string textOf(appendTextX text)
	{
		return text.text ?? "";
	}

	static bool showing(appendTextX text)
	{
		return !hidden(text.gameObject);
	}

	static bool hidden(GameObject go)
	{
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			string n = t.gameObject.name;
			if ((layerNames.Contains(n) || n == "debug_curtain") && t.position.z > 0f)
			{
				return true;
			}
		}
		return false;
	}
}
