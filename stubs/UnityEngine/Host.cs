// Stand-in for the Unity player loop (engine not rebuilt): the host that keeps the scene's objects, loads
// scenes through a builder the example provides, runs frames (Start, Update, coroutines) and feeds input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		public static Action<string> Log = Console.WriteLine;
		public static Action<int> SceneBuilder;
		public static string[] SceneNames = new string[0];
		public static bool QuitRequested;

		static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<(float due, long seq, Action action)> timers = new List<(float, long, Action)>();
		static long seqCounter;
		static bool deferAwake, inFrame;
		static int loading;
		static int? pendingScene;
		internal static int sceneIndex = -1;

		internal static long NextSeq() => ++seqCounter;
		internal static void Register(GameObject g) { g.seq = NextSeq(); all.Add(g); }
		internal static bool Busy => inFrame || loading > 0;
		/// <summary>
		/// When no frame or load is under way, the scene is replaced at once within this call;
		/// Unity's LoadScene instead finishes the load in the next frame.
		/// </summary>
		internal static void RequestScene(int index) { if (Busy) pendingScene = index; else LoadScene(index); }
		internal static string SceneName(int index) => index >= 0 && index < SceneNames.Length ? SceneNames[index] : "";

		public static IEnumerable<GameObject> Objects => all.Where(g => !g.destroyed && !g.isAsset).ToArray();

		public static void MakeAsset(GameObject go)
		{
			Transform p = go.transform.parentT;
			if (p != null && !p.gameObject.isAsset) { p.children.Remove(go.transform); go.transform.parentT = null; }
			go.isAsset = true;
			foreach (Transform t in go.transform) MakeAsset(t.gameObject);
		}

		public static void Invoke(float delay, Action a) => timers.Add((Time.time + delay, NextSeq(), a));

		public static void LoadScene(int index)
		{
			loading++;
			try
			{
				// the scene's objects and its prefabs: each scene's builder makes its own
				foreach (var g in all)
				{
					g.destroyed = true;
					foreach (var c in g.components) c.destroyed = true;
				}
				all.RemoveAll(g => g.destroyed);
				coroutines.RemoveAll(c => c.done || !c.owner);
				pendingDestroy.RemoveAll(o => !o);
				sceneIndex = index;
				Log?.Invoke($"Scene loaded: {index} {SceneName(index)}");
				deferAwake = true;
				try { SceneBuilder?.Invoke(index); }
				finally { deferAwake = false; }
				foreach (var mb in all.Where(g => !g.isAsset).SelectMany(g => g.components).OfType<MonoBehaviour>().OrderBy(m => m.seq).ToArray())
					AwakeIfReady(mb);
			}
			finally { loading--; }
		}

		public static void Frame(float deltaTime)
		{
			inFrame = true;
			try
			{
				Time.deltaTime = deltaTime;
				Time.time += deltaTime;
				Input.Advance();
				foreach (var t in timers.Where(t => t.due <= Time.time).OrderBy(t => t.due).ThenBy(t => t.seq).ToArray())
				{
					timers.Remove(t);
					try { t.action(); }
					catch (Exception e) { Debug.LogError(e.ToString()); }
				}
				var behaviours = all.Where(g => !g.isAsset && !g.destroyed).SelectMany(g => g.components).OfType<MonoBehaviour>().ToArray();
				foreach (var mb in behaviours)
					if (Runs(mb) && !mb.started) { mb.started = true; mb.CallEvent("Start"); }
				// Only Start and Update are sent each frame; Unity's loop also calls FixedUpdate
				// and LateUpdate, which behaviours here never receive.
				foreach (var mb in behaviours)
					if (Runs(mb) && mb.started) mb.CallEvent("Update");
				foreach (var co in coroutines.ToArray())
				{
					if (co.done) continue;
					if (!co.owner || !co.owner.gameObject.activeInHierarchy || co.owner.gameObject.isAsset) co.done = true;
					else StepCoroutine(co);
				}
				coroutines.RemoveAll(c => c.done);
				var dead = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (var o in dead) DestroyNow(o);
			}
			finally { inFrame = false; }
			if (pendingScene is int s) { pendingScene = null; LoadScene(s); }
		}
		static bool Runs(MonoBehaviour mb) => mb && mb.enabled && mb.awoken && !mb.gameObject.isAsset && mb.gameObject.activeInHierarchy;

		public static void TouchDown(Vector2 p) => Input.events.Enqueue((TouchPhase.Began, p));
		public static void TouchMove(Vector2 p) => Input.events.Enqueue((TouchPhase.Moved, p));
		public static void TouchUp() => Input.events.Enqueue((TouchPhase.Ended, default));
		public static void KeyUp(KeyCode k) => Input.pendingKeys.Add(k);

		internal static void AwakeIfReady(MonoBehaviour mb)
		{
			if (deferAwake || mb.awoken || !mb || mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
			mb.awoken = true;
			mb.CallEvent("Awake");
		}
		internal static void AwakeTree(GameObject g)
		{
			if (deferAwake || g.isAsset || !g.activeInHierarchy) return;
			foreach (var mb in g.components.OfType<MonoBehaviour>().ToArray()) AwakeIfReady(mb);
			foreach (Transform t in g.transform) AwakeTree(t.gameObject);
		}
		internal static void StopInactiveCoroutines()
		{
			foreach (var co in coroutines)
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
		}
		internal static void StepCoroutine(Coroutine co)
		{
			// Only a yielded Coroutine makes the routine wait; any other yielded value resumes it
			// on the next frame, whereas Unity honours yield instructions such as waiting a number
			// of seconds or until the end of the frame.
			if (co.routine.Current is Coroutine wait && !wait.done) return;
			try { if (!co.routine.MoveNext()) co.done = true; }
			catch (Exception e) { co.done = true; Debug.LogError(e.ToString()); }
		}

		internal static void Destroy(Object obj)
		{
			if (!obj) return;
			// Outside a frame the object is destroyed at once, so it already reads as destroyed
			// right after the call; Unity always defers Destroy to the end of the current frame.
			if (inFrame) pendingDestroy.Add(obj);
			else DestroyNow(obj);
		}
		static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject g)
			{
				g.transform.parentT?.children.Remove(g.transform);
				Kill(g);
				all.RemoveAll(x => x.destroyed);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted.");
			else if (obj is Component c) { c.gameObject.components.Remove(c); c.destroyed = true; }
			else obj.destroyed = true;
		}
		static void Kill(GameObject g)
		{
			g.destroyed = true;
			foreach (var c in g.components) c.destroyed = true;
			foreach (var t in g.transform.children) Kill(t.gameObject);
		}

		// Instantiate: clones the hierarchy with all its components, then points references into it at the clones.
		internal static T Clone<T>(T original, Transform parent, bool hasParent) where T : Object
		{
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				var o = original.CloneObject();
				o.name = original.name + "(Clone)";
				return (T)o;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var clones = new List<Component>();
			GameObject Copy(GameObject g, Transform p)
			{
				var n = new GameObject(true) { name = g.name, tag = g.tag, active = g.active };
				Register(n);
				map[g] = n;
				foreach (var c in g.components)
				{
					// CloneObject on Object is a memberwise copy, so a clone keeps every field,
					// private and unserialized ones included, and the remapping below visits them
					// all; Unity's Instantiate carries over only serialized fields.
					var d = (Component)c.CloneObject();
					d.gameObject = n;
					d.seq = NextSeq();
					d.OnCloned();
					if (d is Transform t)
					{
						t.children = new List<Transform>();
						t.parentT = p;
						p?.children.Add(t);
						n.SetTransform(t);
					}
					n.components.Add(d);
					map[c] = d;
					clones.Add(d);
				}
				foreach (var t in g.transform.children) Copy(t.gameObject, n.transform);
				return n;
			}
			var root = Copy(src, null);
			root.name = src.name + "(Clone)";
			foreach (var d in clones)
				for (Type t = d.GetType(); t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.FieldType.IsPrimitive && f.FieldType != typeof(string))
						{
							object v = f.GetValue(d), r = Remap(v, map);
							if (!ReferenceEquals(v, r)) f.SetValue(d, r);
						}
			Transform rt = root.transform;
			if (hasParent) rt.SetParent(parent, false);
			else { rt.localPosition = src.transform.position; rt.localRotation = src.transform.rotation; }
			AwakeTree(root);
			return original is GameObject ? (T)(Object)root : (T)map[original];
		}
		static object Remap(object v, Dictionary<object, object> map)
		{
			switch (v)
			{
				case Object o: return map.TryGetValue(o, out var r) ? r : o;
				case Array a when a.Rank == 1:
					var na = (Array)a.Clone();
					if (!a.GetType().GetElementType().IsValueType)
						for (int i = 0; i < na.Length; i++) na.SetValue(Remap(na.GetValue(i), map), i);
					return na;
				case Array a: return a.Clone();
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var nl = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) nl.Add(Remap(e, map));
					return nl;
				default: return v;
			}
		}
	}
}
