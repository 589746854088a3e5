// Stand-in for the Unity engine: the frame loop (Engine, driven by the host), time, input, logging,
// application and Resources. Message methods are found by reflection, private ones included.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// The engine's main loop, for the host and tests: Frame / Ticks step it, Run runs it in real
	/// time, PressKey / SetKey feed Input, Shutdown runs the quit sequence and clears the scene.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal static readonly List<Object> pendingDestroy = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static bool buildingAsset;
		internal static int mainThreadId = Thread.CurrentThread.ManagedThreadId;
		static readonly ConcurrentQueue<(KeyCode key, bool down)> keyEvents = new ConcurrentQueue<(KeyCode, bool)>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>Echo every Debug.Log line to standard output (default true).</summary>
		public static bool consoleLog = true;

		/// <summary>Length of one frame when stepping with Frame() and Ticks(): 1/30 s.</summary>
		public const float frameTime = 1f / 30f;

		/// <summary>True once Application.Quit() has been called.</summary>
		public static bool quitRequested { get; internal set; }

		/// <summary>Queues a key change; it shows in Input from the next frame, one change per key a frame.</summary>
		public static void SetKey(KeyCode key, bool down) => keyEvents.Enqueue((key, down));

		/// <summary>Queues a press and a release: down in the next frame, up in the one after.</summary>
		public static void PressKey(KeyCode key) { SetKey(key, true); SetKey(key, false); }

		/// <summary>Runs one frame of dt seconds (capped at Time.maximumDeltaTime).</summary>
		public static void Frame(float dt = frameTime)
		{
			mainThreadId = Thread.CurrentThread.ManagedThreadId;
			dt = Math.Min(Math.Max(dt, 0f), Time.maximumDeltaTime);
			Input.BeginFrame(keyEvents);
			Debug.Deliver();
			RunStarts();
			double target = Time.timeD + dt;
			while (Time.fixedTimeD + Time.fixedDeltaTime <= target + 1e-9)
			{
				Time.fixedTimeD += Time.fixedDeltaTime;
				Time.timeD = Time.fixedTimeD;
				Time.deltaTime = Time.fixedDeltaTime;
				RunStarts();
				Broadcast("FixedUpdate");
			}
			Time.timeD = target;
			Time.deltaTime = dt;
			RunStarts();
			Broadcast("Update");
			foreach (var go in scene.ToArray())
				if (go.alive && go.activeInHierarchy)
					foreach (var c in go.components.ToArray())
						if (c.alive && (!(c is Behaviour b) || b.enabled))
						{
							try { c.Tick(dt); }
							catch (Exception e) { Debug.LogException(e); }
						}
			ResumeCoroutines();
			Broadcast("OnGUI");
			DestroyPending();
			Time.frameCount++;
		}

		/// <summary>Runs 1/30 s frames until n more fixed ticks (FixedUpdates, 50 a second) have run.</summary>
		public static void Ticks(int n)
		{
			double end = Time.fixedTimeD + n * (double)Time.fixedDeltaTime;
			while (Time.fixedTimeD + 1e-9 < end && !quitRequested)
				Frame((float)Math.Min(frameTime, end - Time.timeD));
		}

		/// <summary>
		/// Runs frames in real time at Application.targetFrameRate (30 if unset) until Application.Quit()
		/// or the time limit, then runs the quit sequence (OnApplicationQuit, OnDisable, OnDestroy).
		/// </summary>
		public static void Run(double seconds = double.PositiveInfinity)
		{
			var clock = System.Diagnostics.Stopwatch.StartNew();
			double last = 0;
			while (!quitRequested && clock.Elapsed.TotalSeconds < seconds)
			{
				double now = clock.Elapsed.TotalSeconds;
				Frame((float)(now - last));
				last = now;
				double period = 1.0 / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
				double wait = last + period - clock.Elapsed.TotalSeconds;
				if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
			}
			Shutdown();
		}

		/// <summary>
		/// Calls OnApplicationQuit, then OnDisable and OnDestroy, on every behaviour, destroys the scene
		/// and resets the clocks, input and quit flag, so a new scene can be built.
		/// </summary>
		public static void Shutdown()
		{
			Broadcast("OnApplicationQuit", started: false);
			foreach (var go in scene.ToArray()) go.SendDisable();
			foreach (var go in scene.ToArray()) go.SendDestroy();
			foreach (var go in scene.ToArray()) { go.destroyed = true; go.transform.Detach(); }
			scene.Clear();
			pendingDestroy.Clear();
			coroutines.Clear();
			Debug.Deliver();
			Time.timeD = Time.fixedTimeD = 0;
			Time.deltaTime = 0;
			Time.frameCount = 0;
			Input.Clear();
			while (keyEvents.TryDequeue(out _)) { }
			quitRequested = false;
		}

		/// <summary>Calls a message method (any visibility) if the behaviour's class declares it.</summary>
		internal static object Send(MonoBehaviour mb, string message)
		{
			var m = Message(mb.GetType(), message);
			if (m == null) return null;
			try { return m.Invoke(mb, null); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			return null;
		}

		static MethodInfo Message(Type t, string name)
		{
			lock (messages)
			{
				if (messages.TryGetValue((t, name), out var found)) return found;
				MethodInfo m = null;
				for (var k = t; m == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
					m = k.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				return messages[(t, name)] = m;
			}
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			foreach (var go in scene.ToArray())
			{
				if (!go.alive || !go.activeInHierarchy) continue;
				foreach (var c in go.components.ToArray())
					if (c is MonoBehaviour mb && mb.alive && mb.enabled && go.activeInHierarchy) yield return mb;
			}
		}

		static void Broadcast(string message, bool started = true)
		{
			foreach (var mb in Live()) if (mb.started || !started) Send(mb, message);
		}

		static void RunStarts()
		{
			foreach (var mb in Live())
			{
				if (mb.started || !mb.awoken) continue;
				mb.started = true;
				if (Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
			}
		}

		static void ResumeCoroutines()
		{
			foreach (var co in coroutines.ToArray())
			{
				if (!co.done && (!co.owner.alive || !co.owner.gameObject.activeInHierarchy)) co.done = true;
				if (!co.done && co.Ready()) co.Advance();
			}
			coroutines.RemoveAll(c => c.done);
		}

		internal static List<GameObject> Subtree(GameObject root)
		{
			var list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
				foreach (var c in list[i].transform.children) list.Add(c.gameObject);
			return list;
		}

		static void DestroyPending()
		{
			var batch = pendingDestroy.ToArray();
			pendingDestroy.Clear();
			foreach (var obj in batch)
			{
				if (!obj.alive) continue;
				if (obj is GameObject go)
				{
					var all = Subtree(go);
					foreach (var g in all) if (g.activeInHierarchy) g.SendDisable();
					foreach (var g in all) g.SendDestroy();
					go.transform.Detach();
					foreach (var g in all) { g.destroyed = true; scene.Remove(g); }
				}
				else if (obj is Component c && !(c is Transform))
				{
					if (c is MonoBehaviour mb) { mb.Disable(); if (mb.awoken) Send(mb, "OnDestroy"); }
					c.destroyed = true;
					c.owner.components.Remove(c);
				}
				else if (!(obj is Component)) obj.destroyed = true;
			}
		}

		/// <summary>
		/// Instantiate: deep-clones a GameObject (or the GameObject of a component) into the scene root,
		/// named "name(Clone)"; serialized fields (public or [SerializeField]) are copied and references
		/// into the cloned hierarchy are re-pointed at the clones. Awake/OnEnable run before it returns.
		/// </summary>
		internal static Object Clone(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcRoot = original as GameObject ?? (original as Component)?.gameObject
				?? throw new NotSupportedException("Instantiate of " + original.GetType().Name);
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			bool wasBuilding = buildingAsset;
			buildingAsset = false;
			var root = CloneTree(srcRoot, null, map);
			buildingAsset = wasBuilding;
			root.name = srcRoot.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
			foreach (var g in Subtree(root).Where(g => g.activeInHierarchy).ToList()) g.SendEnable();
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(src.name) { tag = src.tag };
			map[src] = copy;
			map[src.transform] = copy.transform;
			if (!src.activeSelf) copy.SetActive(false);
			if (parent is not null) copy.transform.SetParent(parent, false);
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.owner = copy;
				copy.components.Add(nc);
				map[c] = nc;
			}
			foreach (var child in src.transform.children.ToArray()) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (var t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
					if (CopyValue(f.GetValue(from), f.FieldType, map, out var v)) f.SetValue(to, v);
				}
		}

		/// <summary>Copies what Unity serializes: values, strings, object references (re-pointed), arrays and lists.</summary>
		static bool CopyValue(object value, Type type, Dictionary<Object, Object> map, out object result)
		{
			result = value;
			if (value == null || type.IsValueType || value is string) return true;
			if (value is Object o) { if (map.TryGetValue(o, out var m)) result = m; return true; }
			if (value is Array arr)
			{
				var na = Array.CreateInstance(arr.GetType().GetElementType(), arr.Length);
				for (int i = 0; i < arr.Length; i++) { CopyValue(arr.GetValue(i), na.GetType().GetElementType(), map, out var e); na.SetValue(e, i); }
				result = na;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) { CopyValue(item, type.GetGenericArguments()[0], map, out var e); nl.Add(e); }
				result = nl;
				return true;
			}
			return false;
		}
	}

	/// <summary>Engine time. The game's own global Time class shadows this name in its files.</summary>
	public static class Time
	{
		internal static double timeD, fixedTimeD;
		public static float time => (float)timeD;
		public static float fixedTime => (float)fixedTimeD;
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float maximumDeltaTime { get; set; } = 1f / 3f;
		public static int frameCount { get; internal set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), downs = new HashSet<KeyCode>(), ups = new HashSet<KeyCode>();
		static readonly List<(KeyCode key, bool down)> deferred = new List<(KeyCode, bool)>();

		internal static void BeginFrame(ConcurrentQueue<(KeyCode key, bool down)> queue)
		{
			downs.Clear();
			ups.Clear();
			while (queue.TryDequeue(out var e)) deferred.Add(e);
			var changed = new HashSet<KeyCode>();
			var later = new List<(KeyCode, bool)>();
			foreach (var (key, down) in deferred)
			{
				if (changed.Contains(key)) { later.Add((key, down)); continue; }
				if (down == held.Contains(key)) continue;
				changed.Add(key);
				if (down) { held.Add(key); downs.Add(key); } else { held.Remove(key); ups.Add(key); }
			}
			deferred.Clear();
			deferred.AddRange(later);
		}

		internal static void Clear() { held.Clear(); downs.Clear(); ups.Clear(); deferred.Clear(); }

		public static bool GetKeyDown(KeyCode key) => downs.Contains(key);
		public static bool GetKeyUp(KeyCode key) => ups.Contains(key);
		public static bool GetKey(KeyCode key) => held.Contains(key);
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
	}

	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Debug
	{
		static readonly ConcurrentQueue<(string msg, string stack, LogType type)> queued = new ConcurrentQueue<(string, string, LogType)>();
		static bool delivering;

		public static void Log(object message) => Write(message, LogType.Log);
		public static void LogWarning(object message) => Write(message, LogType.Warning);
		public static void LogError(object message) => Write(message, LogType.Error);

		public static void LogException(Exception exception)
		{
			Emit(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);
		}

		static void Write(object message, LogType type)
		{
			string stack = type == LogType.Log ? "" : new System.Diagnostics.StackTrace(2, true).ToString();
			Emit(message == null ? "Null" : message.ToString(), stack, type);
		}

		/// <summary>
		/// Prints the line, then raises Application.logMessageReceived at once when on the main thread
		/// and not already inside a handler; otherwise the message waits for the next frame.
		/// </summary>
		static void Emit(string msg, string stack, LogType type)
		{
			if (Engine.consoleLog)
				Console.Out.WriteLine(type == LogType.Exception ? msg + "\n" + stack : msg);
			queued.Enqueue((msg, stack, type));
			if (Thread.CurrentThread.ManagedThreadId == Engine.mainThreadId && !delivering) Deliver();
		}

		internal static void Deliver()
		{
			if (delivering) return;
			delivering = true;
			try
			{
				int n = queued.Count;
				while (n-- > 0 && queued.TryDequeue(out var e)) Application.Raise(e.msg, e.stack, e.type);
			}
			finally { delivering = false; }
		}
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		/// <summary>The folder holding Resources/; by default the src/ folder found above the working or program directory.</summary>
		public static string dataPath { get; set; } = FindSrc();

		public static int targetFrameRate { get; set; } = -1;

		public static void Quit() => Engine.quitRequested = true;

		internal static void Raise(string msg, string stack, LogType type)
		{
			var handlers = logMessageReceived;
			if (handlers == null) return;
			foreach (LogCallback h in handlers.GetInvocationList())
			{
				try { h(msg, stack, type); }
				catch (Exception e) { Console.Error.WriteLine(e); }
			}
		}

		static string FindSrc()
		{
			foreach (var start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
				for (var d = new DirectoryInfo(start); d != null; d = d.Parent)
				{
					if (File.Exists(Path.Combine(d.FullName, "Game.csproj"))) return d.FullName;
					if (File.Exists(Path.Combine(d.FullName, "src", "Game.csproj"))) return Path.Combine(d.FullName, "src");
				}
			return Directory.GetCurrentDirectory();
		}
	}

	/// <summary>
	/// Loads from Application.dataPath/Resources by path without extension (a rooted path is read as it is).
	/// A ".prefab" file is a plain-text prefab description: one entry a line, children indented by two
	/// spaces under their "child" line; "component TypeName" adds a component (type found by name in the
	/// loaded assemblies), "child name" adds a child object, "position x y z" sets the local position,
	/// "active false" deactivates; '#' starts a comment. Sound files (.ogg, .wav, .mp3) load as AudioClip.
	/// </summary>
	public static class Resources
	{
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object => Load(path) as T;

		public static Object Load(string path)
		{
			lock (cache)
			{
				if (cache.TryGetValue(path, out var hit) && hit.alive) return hit;
				string file = Locate(path);
				if (file == null) return null;
				string ext = Path.GetExtension(file).ToLowerInvariant();
				Object asset = ext == ".prefab" ? ReadPrefab(file)
					: ext == ".ogg" || ext == ".wav" || ext == ".mp3" ? AudioClip.Create(Path.GetFileNameWithoutExtension(file), (int)(AudioClip.defaultLength * 44100), 2, 44100, false)
					: null;
				if (asset != null) cache[path] = asset;
				return asset;
			}
		}

		static string Locate(string path)
		{
			string full = Path.IsPathRooted(path) ? path : Path.Combine(Application.dataPath, "Resources", path);
			if (File.Exists(full) && Path.HasExtension(full)) return full;
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f).FirstOrDefault(f => !f.EndsWith(".meta"));
		}

		static GameObject ReadPrefab(string file)
		{
			bool was = Engine.buildingAsset;
			Engine.buildingAsset = true;
			try
			{
				var root = new GameObject(Path.GetFileNameWithoutExtension(file));
				var stack = new List<(int indent, GameObject go)> { (-1, root) };
				foreach (var raw in File.ReadAllLines(file))
				{
					string line = raw.Split('#')[0];
					if (line.Trim().Length == 0) continue;
					int indent = line.Length - line.TrimStart().Length;
					while (stack.Count > 1 && stack[stack.Count - 1].indent >= indent) stack.RemoveAt(stack.Count - 1);
					var go = stack[stack.Count - 1].go;
					var words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					string arg = line.Trim().Substring(words[0].Length).Trim();
					switch (words[0])
					{
						case "component": go.AddComponent(FindType(arg) ?? throw new InvalidDataException(file + ": no component type " + arg)); break;
						case "child":
							var child = new GameObject(arg);
							child.transform.SetParent(go.transform, false);
							stack.Add((indent, child));
							break;
						case "position": go.transform.localPosition = new Vector3(F(words[1]), F(words[2]), F(words[3])); break;
						case "active": go.SetActive(bool.Parse(words[1])); break;
						default: throw new InvalidDataException(file + ": cannot read '" + raw + "'");
					}
				}
				return root;
			}
			finally { Engine.buildingAsset = was; }
		}

		static float F(string s) => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);

		static Type FindType(string name)
		{
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
				foreach (var t in types)
					if ((t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}
	}

	public static class Screen
	{
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}
}
