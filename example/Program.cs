// The host program: does Unity's part for the game's scripts (scene building, frames, input) on a console.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public static class Program
{
	public const float FrameTime = 1f / 60f;

	public static int Main(string[] args)
	{
		// The data directory is the first argument, then the LVL_DATA environment variable, then
		// "lvl-data".
		Start(args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("LVL_DATA") ?? "lvl-data");
		string line;
		// Each standard-input line is one command; the loop ends at end of input or once the host
		// asks to quit.
		while(!Host.QuitRequested && (line = Console.ReadLine()) != null)
		{
			Run(line);
		}
		return 0;
	}

	// Android phone of 1080x1920, saves under dataPath, intro scene loaded
	public static void Start(string dataPath)
	{
		Directory.CreateDirectory(dataPath);
		Application.platform = RuntimePlatform.Android;
		Application.persistentDataPath = Path.GetFullPath(dataPath);
		Screen.width = 1080;
		Screen.height = 1920;
		Host.SceneNames = Scenes.Names;
		Host.SceneBuilder = Scenes.Build;
		Host.LoadScene(0);
	}

	public static void Frames(int count)
	{
		for(int i = 0; i < count; i++)
		{
			Host.Frame(FrameTime);
		}
	}

	// One command of the README's list
	public static void Run(string line)
	{
		// Split is capped at three parts, so a click's argument keeps any spaces it contains.
		string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0 || words[0].StartsWith("#"))
		{
			return;
		}
		switch(words[0])
		{
			// The host touch goes first, then the UI pointer handling, then one frame, so the
			// frame's updates see both.
			case "down": Host.TouchDown(Point(words)); Pointer(0, Point(words)); Frames(1); break;
			case "move": Host.TouchMove(Point(words)); Pointer(1, Point(words)); Frames(1); break;
			case "up": Host.TouchUp(); Pointer(2, default(Vector2)); Frames(1); break;
			case "key": Host.KeyUp(Enum.Parse<KeyCode>(words[1])); Frames(1); break;
			case "click": Click(words[1], words.Length > 2 ? words[2] : null); Frames(1); break;
			// Seconds become a whole number of 1/60 s frames; for example, "wait 0.5" runs 30
			// frames.
			case "wait": Frames((int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / FrameTime)); break;
			case "show": Show(); break;
			default: Host.Log("Unknown command: " + line); break;
		}
	}

	static Vector2 Point(string[] words)
	{
		// Words one and two are joined and split again, so "down 100 200" yields (100, 200).
		string[] xy = (words[1] + " " + (words.Length > 2 ? words[2] : "")).Split(' ', StringSplitOptions.RemoveEmptyEntries);
		return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
	}

	// A UI button press: a public method of the scene's component of that type
	static void Click(string target, string argument)
	{
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		// The first active object's component whose type name matches is used; two components of
		// that type cannot be told apart.
		MonoBehaviour component = Host.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).FirstOrDefault(c => c.GetType().Name == typeName);
		// The method must be public, take an instance, and have no parameters, or one parameter
		// when an argument is given.
		MethodInfo method = component?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length == (argument == null ? 0 : 1));
		if(method == null)
		{
			Host.Log("No button for " + target);
			return;
		}
		object[] values = new object[0];
		Button button;
		// The registry key is "Type.Method" plus " argument" when there is one, the same form
		// Scenes.Press registers.
		Scenes.Buttons.TryGetValue(target + (argument == null ? "" : " " + argument), out button);
		if(argument != null)
		{
			Type type = method.GetParameters()[0].ParameterType;
			// A component-typed argument names an active object, and that object's own Button is
			// checked when no registered one exists.
			if(typeof(Component).IsAssignableFrom(type))
			{
				GameObject argumentObject = Host.Objects.FirstOrDefault(o => o.name == argument && o.activeInHierarchy);
				values = new object[] { argumentObject?.GetComponent(type) };
				button = button ?? argumentObject?.GetComponent<Button>();
			}
			else
			{
				// Other arguments are converted from text; for example, "LoadWithFade 4" passes 4
				// when the parameter is an int.
				values = new object[] { Convert.ChangeType(argument, type, CultureInfo.InvariantCulture) };
			}
		}
		// A press with no known button goes straight to the method; a known one must be
		// interactable and active.
		if(button != null && (!button.interactable || !button.gameObject.activeInHierarchy))
		{
			Host.Log("Button " + button.name + " is not interactable");
			return;
		}
		Host.Log("Click: " + target + (argument == null ? "" : " " + argument));
		method.Invoke(component, values);
	}

	// What a renderer would show, in text
	public static void Show()
	{
		Host.Log("== " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + " ==");
		foreach(GameObject o in Host.Objects.Where(o => o.activeInHierarchy))
		{
			string line = o.name + " " + o.transform.position;
			if(o.GetComponent<Collider>() != null && Camera.main != null)
			{
				// Screen coordinates are only printed for objects with a collider, and only while
				// a main camera exists.
				Vector3 screen = Camera.main.WorldToScreenPoint(o.transform.position);
				line += string.Format(CultureInfo.InvariantCulture, " screen ({0:0}, {1:0})", screen.x, screen.y);
			}
			Text text = o.GetComponent<Text>();
			if(text != null)
			{
				line += " \"" + text.text + "\"";
			}
			Image image = o.GetComponent<Image>();
			if(image != null)
			{
				line += (image.sprite != null ? " sprite " + image.sprite.name : "") + " " + image.color;
			}
			CanvasGroup group = o.GetComponent<CanvasGroup>();
			if(group != null)
			{
				line += string.Format(CultureInfo.InvariantCulture, " alpha {0:0.##}", group.alpha);
			}
			Host.Log(line);
		}
	}

	// ---- UI pointer and drags (Unity's EventSystem part, for the menu's bars), before the frame's updates ----
	// Down: pointer-enter handlers under the finger hear it; inside an enabled ScrollRect of Scenes.Drags a drag begins
	// (its EventTrigger callback hears true). Move: the content follows the finger horizontally. Up: exit, drag ends (false).
	static ScrollRect dragView;
	static float dragOffset;
	static IPointerExitHandler[] entered = new IPointerExitHandler[0];

	static bool Inside(RectTransform r, Vector2 p)
	{
		Rect rect = r.rect;
		Vector2 d = p - (Vector2)r.position;
		// The rect is relative to the pivot, so the point is taken relative to the element's
		// position; the right and top edges are excluded.
		return d.x >= rect.x && d.x < rect.x + rect.width && d.y >= rect.y && d.y < rect.y + rect.height;
	}

	static void Pointer(int phase, Vector2 p)
	{
		if(phase == 0)
		{
			GameObject[] under = Host.Objects.Where(o => o.activeInHierarchy && o.transform is RectTransform r && Inside(r, p)).ToArray();
			foreach(IPointerEnterHandler handler in under.SelectMany(o => o.GetComponents<IPointerEnterHandler>()))
			{
				handler.OnPointerEnter(new PointerEventData());
			}
			entered = under.SelectMany(o => o.GetComponents<IPointerExitHandler>()).ToArray();
			// Only the first enabled registered scroll view under the finger takes the drag.
			dragView = Scenes.Drags.Keys.FirstOrDefault(v => v.isActiveAndEnabled && under.Contains(v.gameObject));
			if(dragView != null)
			{
				// The offset keeps the content's x fixed relative to the finger, so it does not
				// jump to the touch point.
				dragOffset = dragView.content.localPosition.x - p.x;
				Scenes.Drags[dragView](true);
			}
		}
		else if(phase == 1 && dragView && dragView.isActiveAndEnabled)
		{
			dragView.content.localPosition = new Vector3(p.x + dragOffset, dragView.content.localPosition.y, 0);
		}
		else if(phase == 2)
		{
			// Handlers whose component no longer tests true are skipped.
			foreach(IPointerExitHandler handler in entered.Where(h => (Component)h))
			{
				handler.OnPointerExit(new PointerEventData());
			}
			entered = new IPointerExitHandler[0];
			if(dragView)
			{
				Scenes.Drags[dragView](false);
			}
			dragView = null;
		}
	}
}
