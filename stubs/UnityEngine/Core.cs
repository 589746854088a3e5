// Stand-in for the Unity engine: objects, components, the GameObject hierarchy and coroutines.
// Only what the game's code calls, doing plain real work; the frame loop lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's object model: a destroyed flag, and for components a live owner, make ==
	/// treat dead objects as null; game objects join Engine.scene unless built as assets;
	/// SetActive, SetParent and enabled send Awake, OnEnable and OnDisable through Engine.Send; and
	/// each Coroutine keeps a stack of nested IEnumerators that StartCoroutine runs to its first
	/// yield before the engine resumes it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	public class Object
	{
		internal bool destroyed;
		string objName = "";

		public virtual string name { get => objName; set => objName = value ?? ""; }

		internal virtual bool alive => !destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool aNull = a is null || !a.alive, bNull = b is null || !b.alive;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => o != null;
		public override bool Equals(object other) => other is Object o ? this == o : other is null && !alive;
		public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// <summary>Marks the object for destruction at the end of the current frame; null is ignored.</summary>
		public static void Destroy(Object obj)
		{
			if (obj == null) return;
			Engine.pendingDestroy.Add(obj);
		}

		/// <summary>
		/// Empty in this stub, unlike Unity, which keeps the object alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		/// <summary>
		/// Engine.Clone throws NotSupportedException for anything but a GameObject or Component in
		/// this stub, unlike Unity, which also clones objects such as a ScriptableObject.
		/// </summary>
		public static Object Instantiate(Object original) => Engine.Clone(original);
		public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original);

		/// <summary>Every live object of the type on active scene objects (prefab assets excluded).</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = new List<T>();
			foreach (var go in Engine.scene.ToArray())
			{
				if (!go.alive || !go.activeInHierarchy) continue;
				if (go is T t) found.Add(t);
				else foreach (var c in go.components) if (c is T ct && c.alive) found.Add(ct);
			}
			return found.ToArray();
		}
	}

	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject => owner;
		public Transform transform => owner?.transform;
		public override string name { get => owner?.name; set { if (owner != null) owner.name = value; } }
		internal override bool alive => !destroyed && owner != null && owner.alive;

		public T GetComponent<T>() => owner.GetComponent<T>();

		/// <summary>Advances engine components (video, audio) once a frame.</summary>
		internal virtual void Tick(float dt) { }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool isEnabled = true;

		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb && owner != null && owner.activeInHierarchy && !owner.isAsset)
				{
					if (value) mb.Enable(); else mb.Disable();
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledCalled;

		internal void Enable()
		{
			if (!awoken) { awoken = true; Engine.Send(this, "Awake"); }
			if (enabled && !enabledCalled && alive && owner.activeInHierarchy)
			{
				enabledCalled = true;
				Engine.Send(this, "OnEnable");
			}
		}

		internal void Disable()
		{
			if (!enabledCalled) return;
			enabledCalled = false;
			Engine.Send(this, "OnDisable");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var co = new Coroutine(this, routine);
			co.Advance();
			if (!co.done) Engine.coroutines.Add(co);
			return co;
		}

		public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }

		public static void print(object message) => Debug.Log(message);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		bool selfActive = true;

		public Transform transform { get; }
		/// <summary>
		/// Any string is accepted in this stub, unlike Unity, which throws for a tag not defined in
		/// the project.
		/// </summary>
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			isAsset = Engine.buildingAsset;
			transform = new Transform { owner = this };
			components.Add(transform);
			if (!isAsset) Engine.scene.Add(this);
		}

		public bool activeSelf => selfActive;
		public bool activeInHierarchy => selfActive && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			bool before = activeInHierarchy;
			var affected = before ? Engine.Subtree(this).Where(g => g.activeInHierarchy).ToList() : null;
			selfActive = value;
			if (isAsset) return;
			if (before && !activeInHierarchy)
				foreach (var g in affected) g.SendDisable();
			else if (!before && activeInHierarchy)
				foreach (var g in Engine.Subtree(this).Where(g => g.activeInHierarchy).ToList()) g.SendEnable();
		}

		internal void SendEnable()
		{
			foreach (var c in components.ToArray()) if (c is MonoBehaviour mb && mb.alive) mb.Enable();
		}

		internal void SendDisable()
		{
			foreach (var c in components.ToArray()) if (c is MonoBehaviour mb) mb.Disable();
		}

		internal void SendDestroy()
		{
			foreach (var c in components.ToArray()) if (c is MonoBehaviour mb && mb.awoken) Engine.Send(mb, "OnDestroy");
		}

		/// <summary>The first component of the type, or null; works on inactive objects too.</summary>
		public T GetComponent<T>()
		{
			foreach (var c in components) if (c is T t && c.alive) return t;
			return default(T);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			if (!isAsset && activeInHierarchy && c is MonoBehaviour mb) mb.Enable();
			return c;
		}

		/// <summary>The first active scene object with exactly this name, or null.</summary>
		public static GameObject Find(string name)
		{
			// The name is compared whole here, unlike Unity, which reads a name containing '/' as
			// a path through the hierarchy.
			foreach (var go in Engine.scene)
				if (go.alive && go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public class Transform : Component
	{
		[SerializeField] Vector3 localPos;
		[SerializeField] Quaternion localRot = Quaternion.identity;
		[SerializeField] Vector3 localScl = Vector3.one;
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value.Normalized(); }
		public Vector3 localScale { get => localScl; set => localScl = value; }

		Vector3 eulerHint;
		Quaternion eulerHintRot;

		/// <summary>Returns the angles last set (normalised to 0..360) while the rotation is unchanged, as Unity does.</summary>
		public Vector3 localEulerAngles
		{
			get => localRot.Equals(eulerHintRot) ? new Vector3(Wrap(eulerHint.x), Wrap(eulerHint.y), Wrap(eulerHint.z)) : localRot.eulerAngles;
			set { localRot = Quaternion.Euler(value).Normalized(); eulerHint = value; eulerHintRot = localRot; }
		}

		static float Wrap(float a) { a %= 360f; return a < 0f ? a + 360f : a + 0f; }
		public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

		public Vector3 position
		{
			get => parentT is null ? localPos : parentT.TransformPoint(localPos);
			set => localPos = parentT is null ? value : parentT.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentT is null ? localRot : parentT.rotation * localRot;
			set => localRot = (parentT is null ? value : Quaternion.Inverse(parentT.rotation) * value).Normalized();
		}

		public Vector3 lossyScale
		{
			get
			{
				var s = localScl;
				for (var p = parentT; p is not null; p = p.parentT) s = Vector3.Scale(s, p.localScl);
				return s;
			}
		}

		public Transform parent { get => parentT; set => SetParent(value, true); }

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(newParent, parentT)) return;
			Vector3 pos = position, scl = lossyScale;
			Quaternion rot = rotation;
			bool wasActive = owner.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = newParent;
			newParent?.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = newParent is null ? Vector3.one : newParent.lossyScale;
				localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
			}
			if (owner.isAsset) return;
			bool nowActive = owner.activeInHierarchy;
			if (wasActive != nowActive)
				foreach (var g in Engine.Subtree(owner).Where(g => g.activeInHierarchy == nowActive).ToList())
					if (nowActive) g.SendEnable(); else g.SendDisable();
		}

		static float Div(float a, float b) => b == 0f ? a : a / b;

		public Vector3 TransformPoint(Vector3 p)
		{
			var v = localPos + localRot * Vector3.Scale(p, localScl);
			return parentT is null ? v : parentT.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentT is not null) p = parentT.InverseTransformPoint(p);
			var v = Quaternion.Inverse(localRot) * (p - localPos);
			return new Vector3(Div(v.x, localScl.x), Div(v.y, localScl.y), Div(v.z, localScl.z));
		}

		/// <summary>A direct child with this name, active or not, or null.</summary>
		public Transform Find(string n)
		{
			// The name is compared whole here, unlike Unity, which follows a name containing '/'
			// as a path down the hierarchy.
			foreach (var c in children) if (c.alive && c.name == n) return c;
			return null;
		}

		internal void Detach()
		{
			parentT?.children.Remove(this);
			parentT = null;
		}
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		object waitingFor;
		double resumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			if (routine == null) done = true; else stack.Push(routine);
		}

		internal bool Ready()
		{
			if (waitingFor is WaitForSeconds) return Time.time >= resumeAt;
			if (waitingFor is Coroutine c) return c.done;
			return true;
		}

		/// <summary>Runs the routine up to its next yield, descending into yielded IEnumerators.</summary>
		internal void Advance()
		{
			while (!done)
			{
				var top = stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { done = true; Debug.LogException(e); return; }
				if (!moved)
				{
					stack.Pop();
					if (stack.Count == 0) done = true;
					continue;
				}
				var cur = top.Current;
				if (cur is IEnumerator inner) { stack.Push(inner); continue; }
				waitingFor = cur;
				if (cur is WaitForSeconds w) resumeAt = Time.time + w.seconds;
				return;
			}
		}
	}
}
