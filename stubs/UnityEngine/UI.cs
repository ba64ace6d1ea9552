// Stand-in for Unity's UI, scene management, event system and analytics modules (engine not rebuilt):
// UI components hold their state; scene loads go through Host; analytics events go to the log.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
	/// <summary>
	/// These UI classes only hold fields, scene queries go through Host, and a custom analytics
	/// event is only written to the log.
	/// </summary>
	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public RectTransform rectTransform => transform as RectTransform;
	}
	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1;
	}
	public class Text : Graphic
	{
		public string text = "";
	}

	public struct ColorBlock
	{
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public float colorMultiplier, fadeDuration;
		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = Color.white,
			highlightedColor = new Color(0.96f, 0.96f, 0.96f),
			pressedColor = new Color(0.78f, 0.78f, 0.78f),
			disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f),
			colorMultiplier = 1,
			fadeDuration = 0.1f,
		};
	}
	public class Selectable : Behaviour
	{
		public bool interactable = true;
		public ColorBlock colors = ColorBlock.defaultColorBlock;
	}
	public class Button : Selectable { }

	public class ScrollRect : Behaviour
	{
		public RectTransform content;
		public bool horizontal = true, vertical = true;
	}
}

namespace UnityEngine
{
	public class CanvasGroup : Component
	{
		public float alpha = 1;
		public bool interactable = true;
	}
}

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}
	public static class SceneManager
	{
		public static void LoadScene(int sceneBuildIndex) => Host.RequestScene(sceneBuildIndex);
		public static Scene GetActiveScene() => new Scene { name = Host.SceneName(Host.sceneIndex), buildIndex = Host.sceneIndex };
	}
}

namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		public Vector2 position;
	}
	public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled, TooManyItems, SizeLimitReached, TooManyRequests, InvalidData, UnsupportedPlatform }
	public static class Analytics
	{
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			Host.Log?.Invoke($"Analytics: {customEventName} {{{string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(kv => $"{kv.Key}={kv.Value}"))}}}");
			// Ok is returned every time and nothing is sent, unlike Unity Analytics.
			return AnalyticsResult.Ok;
		}
	}
}
