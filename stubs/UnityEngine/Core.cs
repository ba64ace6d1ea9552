// Stand-in for Unity's object model (engine not rebuilt): objects, game objects, components, behaviours,
// coroutines and messages, driven by Host (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;
		public virtual string name { get => objectName; set => objectName = value; }

		public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
		public static bool operator ==(Object a, Object b)
		{
			bool an = !a, bn = !b;
			return an || bn ? an && bn : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o is null && !this;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => $"{name} ({GetType().FullName})";
		internal virtual Object CloneObject() => (Object)MemberwiseClone();

		public static T Instantiate<T>(T original) where T : Object => Host.Clone(original, null, false);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Host.Clone(original, parent, true);
		public static void Destroy(Object obj) => Host.Destroy(obj);

		public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			if (typeof(T) == typeof(GameObject)) return Host.Objects.Where(g => g.activeInHierarchy).Cast<T>().ToArray();
			return Host.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().Where(c => c).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal long seq;
		internal bool active = true;
		public string tag = "Untagged";
		public Transform transform { get; private set; }

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Type tt = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
			transform = (Transform)Activator.CreateInstance(tt, true);
			transform.gameObject = this;
			this.components.Add(transform);
			Host.Register(this);
			foreach (var t in components) if (t != tt) AddComponent(t);
		}
		internal GameObject(bool clone) { }
		internal void SetTransform(Transform t) => transform = t;

		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Switching active state here only wakes behaviours that have not yet had Awake, or stops
		/// coroutines of objects that are now inactive; unlike Unity, OnEnable and OnDisable are
		/// never sent on either change.
		/// </summary>
		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			if (value) Host.AwakeTree(this);
			else Host.StopInactiveCoroutines();
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type.IsInstanceOfType(transform)) return transform;
				var nt = (Transform)Activator.CreateInstance(type, true);
				nt.TakeOver(transform);
				return nt;
			}
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			c.seq = Host.NextSeq();
			components.Add(c);
			if (c is MonoBehaviour mb) Host.AwakeIfReady(mb);
			return c;
		}
		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && c);
		public T[] GetComponents<T>() => components.Where(c => c).OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			if (!includeInactive && !activeInHierarchy) return default;
			var c = GetComponent<T>();
			if (c != null) return c;
			foreach (var ch in transform.children)
			{
				c = ch.gameObject.GetComponentInChildren<T>(includeInactive);
				if (c != null) return c;
			}
			return default;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null);
		public void SendMessage(string methodName, object value)
		{
			bool received = false;
			if (activeInHierarchy)
				foreach (var mb in components.OfType<MonoBehaviour>().ToArray())
				{
					if (!mb) continue;
					MethodInfo m = MonoBehaviour.FindMessage(mb.GetType(), methodName, value);
					if (m == null) continue;
					received = true;
					object[] args = null;
					if (m.GetParameters().Length == 1)
					{
						Type pt = m.GetParameters()[0].ParameterType;
						args = new[] { value == null || pt.IsInstanceOfType(value) ? value : pt.IsEnum ? Enum.ToObject(pt, value) : Convert.ChangeType(value, pt) };
					}
					mb.Call(m, args);
				}
			if (!received) Debug.LogError($"SendMessage {methodName} has no receiver!");
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) => Host.Objects.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
	}

	public class Component : Object
	{
		internal long seq;
		public GameObject gameObject { get; internal set; }
		internal virtual void OnCloned() { }
		public Transform transform => gameObject.transform;
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName, null);
		public void SendMessage(string methodName, object value) => gameObject.SendMessage(methodName, value);
	}

	public class Behaviour : Component
	{
		/// <summary>
		/// Setting this sends no OnEnable or OnDisable in this stub, unlike Unity, which sends them
		/// when a behaviour is enabled or disabled.
		/// </summary>
		public bool enabled { get; set; } = true;
		public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
	}

	public sealed class Coroutine
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal bool done;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal override void OnCloned() => awoken = started = false;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
				return null;
			}
			var co = new Coroutine { routine = routine, owner = this };
			Host.coroutines.Add(co);
			Host.StepCoroutine(co);
			return co;
		}
		public void StopCoroutine(Coroutine co) { if (co != null && co.owner == this) co.done = true; }
		public void StopAllCoroutines() { foreach (var co in Host.coroutines) if (co.owner == this) co.done = true; }

		static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		// The most derived methods of that name with at most one parameter.
		static MethodInfo[] Methods(Type type, string name)
		{
			if (methods.TryGetValue((type, name), out var found)) return found;
			var list = new List<MethodInfo>();
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(Any))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition
						&& !list.Any(o => o.GetParameters().Select(p => p.ParameterType).SequenceEqual(m.GetParameters().Select(p => p.ParameterType))))
						list.Add(m);
			return methods[(type, name)] = list.ToArray();
		}
		internal static MethodInfo FindMessage(Type type, string name, object value)
		{
			var ms = Methods(type, name);
			if (value != null)
				return ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
					?? ms.FirstOrDefault(m => m.GetParameters().Length == 1 && value is IConvertible && typeof(IConvertible).IsAssignableFrom(m.GetParameters()[0].ParameterType))
					?? ms.FirstOrDefault(m => m.GetParameters().Length == 0)
					?? ms.FirstOrDefault();
			return ms.FirstOrDefault(m => m.GetParameters().Length == 0) ?? ms.FirstOrDefault(m => !m.GetParameters()[0].ParameterType.IsValueType);
		}

		// Calls a message; an IEnumerator result runs as a coroutine, as in Unity.
		internal void Call(MethodInfo m, object[] args)
		{
			try { if (m.Invoke(this, args) is IEnumerator e) StartCoroutine(e); }
			catch (TargetInvocationException e) { Debug.LogError(e.InnerException.ToString()); }
		}
		internal void CallEvent(string name)
		{
			var m = Methods(GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m != null) Call(m, null);
		}
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }

	public static class Debug
	{
		public static void Log(object message) => Host.Log?.Invoke(message?.ToString() ?? "Null");
		/// <summary>
		/// Warnings go out as plain text exactly like Log, with nothing marking them, whereas Unity
		/// records them at warning level.
		/// </summary>
		public static void LogWarning(object message) => Host.Log?.Invoke(message?.ToString() ?? "Null");
		public static void LogError(object message) => Host.Log?.Invoke("Error: " + (message?.ToString() ?? "Null"));
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
	}
}
