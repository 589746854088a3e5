// Stand-in for the Unity engine: camera, renderers, textures, sprites, animator, audio and video.
// Nothing is drawn and no media is decoded; each component keeps the state the game sets and reads.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		/// <summary>The camera's pixel size (the screen); settable here, read-only in Unity.</summary>
		public int pixelWidth = 1280;
		public int pixelHeight = 720;

		public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

		/// <summary>The first enabled, active camera whose GameObject is tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (var cam in FindObjectsOfType<Camera>())
					if (cam.enabled && cam.gameObject.tag == "MainCamera") return cam;
				return null;
			}
		}

		/// <summary>Viewport (0..1, 0..1, distance along the view) to world.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			float halfH = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
			var offset = new Vector3((p.x * 2f - 1f) * halfH * aspect, (p.y * 2f - 1f) * halfH, p.z);
			return transform.position + transform.rotation * offset;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Color color = Color.white;

		public Material() { }
		public Material(Material source) { color = source.color; foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value; }

		public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
		public Vector2 GetTextureOffset(string name) => offsets.TryGetValue(name, out var v) ? v : Vector2.zero;
	}

	public class Renderer : Component
	{
		public Material sharedMaterial = new Material();
		Material instance;

		/// <summary>This renderer's own copy of the shared material, made on first use.</summary>
		public Material material
		{
			get => instance ??= new Material(sharedMaterial);
			set => instance = value;
		}
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite spriteValue;
		public Sprite sprite { get => spriteValue; set => spriteValue = value; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height) { Resize(width, height); }

		internal void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }

		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
		public Color GetPixel(int x, int y) => pixels[Math.Clamp(y, 0, height - 1) * width + Math.Clamp(x, 0, width - 1)];
		public void SetPixels(Color[] colors) => Array.Copy(colors, pixels, Math.Min(colors.Length, pixels.Length));
		public void Apply() { }
	}

	public static class ImageConversion
	{
		/// <summary>Reads the size of a PNG (no decoding: pixels stay blank) and resizes the texture; false for anything else.</summary>
		public static bool LoadImage(Texture2D tex, byte[] data)
		{
			byte[] sig = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (tex == null || data == null || data.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (data[i] != sig[i]) return false;
			int w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			int h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			if (w <= 0 || h <= 0) return false;
			tex.Resize(w, h);
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if (texture == null) throw new ArgumentNullException(nameof(texture));
			return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit, name = texture.name };
		}
	}

	public class AnimationClip : Object
	{
		/// <summary>Length in seconds (read-only in Unity; set by the scene here).</summary>
		public float length = 1f;
	}

	public struct AnimatorClipInfo
	{
		public AnimationClip clip { get; internal set; }
		public float weight { get; internal set; }
	}

	public class Animator : Behaviour
	{
		/// <summary>The clip the current state plays.</summary>
		public AnimationClip clip = new AnimationClip();
		public float speed = 1f;
		public string stateName { get; private set; }
		public float normalizedTime { get; private set; }

		public void Play(string stateName, int layer, float normalizedTime)
		{
			this.stateName = stateName;
			this.normalizedTime = normalizedTime;
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
			clip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = clip, weight = 1f } };

		internal override void Tick(float dt)
		{
			if (clip != null && clip.length > 0f) normalizedTime += dt * speed / clip.length;
		}
	}

	public class AudioClip : Object
	{
		/// <summary>Length given to clips loaded from files, which are not decoded.</summary>
		public static float defaultLength = 3f;

		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency == 0 ? 0f : (float)samples / frequency;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float pitch = 1f;
		public float panStereo;
		[SerializeField] float vol = 1f;

		public float volume { get => vol; set => vol = Mathf.Clamp01(value); }
		public bool isPlaying { get; private set; }
		/// <summary>Playback position in seconds.</summary>
		public float time { get; set; }

		public void Play() { time = 0f; isPlaying = clip != null; }
		public void Stop() { time = 0f; isPlaying = false; }

		internal override void Tick(float dt)
		{
			if (!isPlaying || clip == null) return;
			time += dt;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length; else Stop();
		}
	}
}

namespace UnityEngine.Video
{
	/// <summary>
	/// Plays a url without decoding it: every url but "" and "off" counts as a clip of defaultLength
	/// seconds. Setting url (playOnAwake on) prepares during the next frame: prepareCompleted fires,
	/// frame turns 0 and time runs; at the end loopPointReached fires (a looping clip wraps).
	/// </summary>
	public class VideoPlayer : Behaviour
	{
		public delegate void EventHandler(VideoPlayer source);

		/// <summary>Length of every playable url, in seconds.</summary>
		public static double defaultLength = 5.0;

		public event EventHandler prepareCompleted;
		public event EventHandler loopPointReached;

		[SerializeField] string urlValue = "";
		public bool isLooping;
		public bool playOnAwake = true;
		public double frameRate = 30.0;
		readonly HashSet<ushort> mutedTracks = new HashSet<ushort>();
		bool preparing, prepared, playAfterPrepare;

		public bool isPlaying { get; private set; }
		public bool isPrepared => prepared;
		public double time { get; private set; }
		public double length => prepared ? defaultLength : 0.0;
		public long frame
		{
			get => prepared ? Math.Min((long)(time * frameRate), (long)(length * frameRate) - 1) : -1L;
			set { if (prepared) time = Math.Clamp(value, 0L, (long)(length * frameRate)) / frameRate; }
		}

		public string url
		{
			get => urlValue;
			set
			{
				Stop();
				urlValue = value ?? "";
				if (playOnAwake) Play();
			}
		}

		bool playable => urlValue != "" && urlValue != "off";

		public void Play()
		{
			if (prepared) { isPlaying = true; return; }
			if (!playable) return;
			preparing = true;
			playAfterPrepare = true;
		}

		public void Pause() => isPlaying = false;

		public void Stop()
		{
			isPlaying = preparing = prepared = playAfterPrepare = false;
			time = 0;
		}

		public void EnableAudioTrack(ushort trackIndex, bool enabled)
		{
			if (enabled) mutedTracks.Remove(trackIndex); else mutedTracks.Add(trackIndex);
		}

		public bool IsAudioTrackEnabled(ushort trackIndex) => !mutedTracks.Contains(trackIndex);

		internal override void Tick(float dt)
		{
			if (preparing)
			{
				preparing = false;
				prepared = true;
				time = 0;
				isPlaying = playAfterPrepare;
				prepareCompleted?.Invoke(this);
				return;
			}
			if (!isPlaying) return;
			time += dt;
			if (time < length) return;
			if (isLooping) time %= length;
			else { time = length; isPlaying = false; }
			loopPointReached?.Invoke(this);
		}
	}
}
