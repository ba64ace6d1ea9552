// Stand-in for Unity's built-in components and assets (engine not rebuilt): camera projection, box colliders
// with ray casts, renderers and materials, sounds (logged) and text resources read from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f, fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f;
		public float aspect => (float)Screen.width / Screen.height;

		public static Camera main
		{
			get
			{
				var cams = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
				// With no enabled camera tagged MainCamera, this falls back to the first enabled
				// camera; Unity's Camera.main returns null then.
				return cams.FirstOrDefault(c => c.tag == "MainCamera") ?? cams.FirstOrDefault();
			}
		}

		// Half extents of the view at one unit of depth (perspective) or in world units (orthographic).
		Vector2 Half() => orthographic
			? new Vector2(orthographicSize * aspect, orthographicSize)
			: new Vector2(MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2) * aspect, MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2));

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			Vector2 h = Half();
			float d = orthographic ? 1 : l.z;
			return new Vector3((l.x / (d * h.x) + 1) / 2 * Screen.width, (l.y / (d * h.y) + 1) / 2 * Screen.height, l.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			Vector2 h = Half();
			float nx = 2 * s.x / Screen.width - 1, ny = 2 * s.y / Screen.height - 1, d = orthographic ? 1 : s.z;
			return transform.position + transform.rotation * new Vector3(nx * h.x * d, ny * h.y * d, s.z);
		}
		public Ray ScreenPointToRay(Vector3 s)
		{
			Vector3 o = ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero, size = Vector3.one;

		// Slab test in the box's local frame; the ray parameter is the same there as in the world.
		internal bool Intersect(Ray ray, out float distance)
		{
			distance = 0;
			Vector3 o = transform.InverseTransformPoint(ray.origin), d = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float lo = center[i] - size[i] / 2, hi = center[i] + size[i] / 2;
				if (MathF.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < lo || o[i] > hi) return false;
					continue;
				}
				float t1 = (lo - o[i]) / d[i], t2 = (hi - o[i]) / d[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = MathF.Max(tmin, t1);
				tmax = MathF.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmin < 0) return false;
			distance = tmin;
			return true;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform => collider ? collider.transform : null;
	}

	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit) => Raycast(ray, out hit, float.PositiveInfinity);
		/// <summary>
		/// Only enabled BoxColliders on active objects are tested, so other collider kinds are
		/// never hit, whereas Unity casts against every enabled collider type.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
		{
			hit = default;
			float best = maxDistance;
			bool found = false;
			foreach (var g in Host.Objects)
				if (g.activeInHierarchy)
					foreach (var b in g.components.OfType<BoxCollider>())
						if (b.enabled && b.Intersect(ray, out float t) && t <= best)
						{
							best = t;
							found = true;
							hit = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = b };
						}
			return found;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { name = "Material"; color = Color.white; }
		public Material(Color c) : this() { color = c; }
		public Material(Material source) { name = source.name; foreach (var kv in source.colors) colors[kv.Key] = kv.Value; }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetColor(string property, Color c) => colors[property] = c;
		public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : Color.clear;
		internal override Object CloneObject() => new Material(this);
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material shared;
		bool instanced;
		// As in Unity, reading material gives this renderer its own copy of the shared one.
		public Material material
		{
			get { if (shared != null && !instanced) { shared = new Material(shared); instanced = true; } return shared; }
			set { shared = value; instanced = true; }
		}
		public Material sharedMaterial { get => shared; set { shared = value; instanced = false; } }
		internal override void OnCloned() { base.OnCloned(); instanced = false; }
	}
	public class MeshRenderer : Renderer { }

	public class Sprite : Object { }
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public void Play() { if (clip) Host.Log?.Invoke($"Sound: {clip.name}"); }
		public void PlayOneShot(AudioClip c) { if (c) Host.Log?.Invoke($"Sound: {c.name}"); }
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string text) { this.text = text; }
	}

	public static class Resources
	{
		public static T Load<T>(string path) where T : Object
		{
			// Any type other than TextAsset or Object gives null here, while Unity's
			// Resources.Load returns assets of any type found in a Resources folder.
			if (typeof(T) != typeof(TextAsset) && typeof(T) != typeof(Object)) return null;
			string full = Path.Combine(AppContext.BaseDirectory, "Resources", path), dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir)) return null;
			string file = Directory.GetFiles(dir, Path.GetFileName(full) + ".*").OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
			return file == null ? null : (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
		}
	}

	public enum CubemapFace { Unknown = -1, PositiveX = 0, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }
}
