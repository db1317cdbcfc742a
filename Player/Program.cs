// The start: loads the first scene, runs frames, and reads typed commands as the touch screen and display
// (DESIGN.md): look, tap NAME, press COMPONENT.METHOD [ARGS], type NAME TEXT, wait N, quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		string script = null, scene = null;
		bool log = false;
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--scene") scene = args[++i];
			else if (args[i] == "--server") InterfaceNetwork.ApiSvrAddr = args[++i];
			else if (args[i] == "--log") log = true;
			else script = args[i];
		}
		if (!log) Debug.unityLogger.filterLogType = LogType.Warning;
		Start(scene);
		TextReader input = script != null ? new StreamReader(script) : Console.In;
		string line;
		while (!Application.QuitRequested && (line = input.ReadLine()) != null)
		{
			if (script != null) Console.WriteLine("> " + line);
			if (!Run(line, Console.Out)) break;
		}
		Engine.Quit();	// the app closes (quit, or the end of the commands)
		return 0;
	}

	/// <summary>Starts the player: the scenes, then the first frames of the boot; scene is the game state the boot goes to
	/// instead of Title (e.g. SampleSceneSelect), as the editor's state table would be set to open it.</summary>
	public static void Start(string scene = null)
	{
		Application.streamingAssetsPath = System.IO.Path.Combine(AppContext.BaseDirectory, "data", "StreamingAssets");
		Scenes.Start(scene);
		Engine.Run(1);
	}

	/// <summary>Runs one command; false for quit.</summary>
	public static bool Run(string line, TextWriter output)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		string arg = words.Length > 1 ? line.Trim().Substring(words[0].Length).Trim() : "";
		switch (words[0])
		{
			case "quit": return false;
			case "wait":
				int frames = 30;
				if (words.Length > 1 && !int.TryParse(words[1], out frames)) { output.WriteLine("wait N"); break; }
				Engine.Run(frames); break;
			case "look": output.Write(Look()); break;
			case "tap":
				GameObject go = FindObject(arg);
				if (go == null) output.WriteLine("nothing named " + arg);
				else
				{
					// a touch is also the mouse's press and release for one frame (Unity simulates the mouse with touches)
					Input.SetMouseButton(0, true);
					UICamera.Tap(go);
					Input.SetMouseButton(0, false);
				}
				Engine.Run(1);
				Input.EndFrame();
				break;
			case "type":
				if (words.Length < 2) { output.WriteLine("type NAME TEXT"); break; }
				GameObject field = FindObject(words[1]);
				UIInput input = field?.GetComponentInChildren<UIInput>(true);
				if (input == null) output.WriteLine("no input field named " + words[1]);
				else input.value = words.Length > 2 ? words[2] : "";
				Engine.Run(1);
				break;
			case "press": output.Write(Press(arg)); Engine.Run(1); break;
			default: output.WriteLine("commands: look, tap NAME, press COMPONENT.METHOD [ARGS], type NAME TEXT, wait N, quit"); break;
		}
		return true;
	}

	/// <summary>An active object of a loaded scene, by path from a root or by name (the nearest match to the end of its path).</summary>
	public static GameObject FindObject(string name)
	{
		int n = Index(ref name);
		if (n > 0) return Shown().Where(g => Path(g) == name || Path(g).EndsWith("/" + name)).ElementAtOrDefault(n - 1);
		GameObject go = GameObject.Find(name);
		if (go != null) return go;
		return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
			.FirstOrDefault(g => Path(g) == name || Path(g).EndsWith("/" + name));
	}
	static string Path(GameObject g) { return g.transform.parent == null ? g.name : Path(g.transform.parent.gameObject) + "/" + g.name; }
	/// <summary>NAME#N (N from 1): the name, and N; 0 without an index.</summary>
	static int Index(ref string name)
	{
		int hash = name.LastIndexOf('#');
		if (hash <= 0 || !int.TryParse(name.Substring(hash + 1), out int n)) return 0;
		name = name.Substring(0, hash);
		return n;
	}
	/// <summary>The active objects of the loaded scenes in look's order: each root, then its children depth first.</summary>
	static IEnumerable<GameObject> Shown() { return Roots().SelectMany(Shown); }
	static IEnumerable<GameObject> Shown(GameObject go) { return new[] { go }.Concat(go.transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).SelectMany(t => Shown(t.gameObject))); }
	static IEnumerable<GameObject> Roots() { return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).Select(t => t.gameObject); }

	static string Press(string arg)
	{
		string[] parts = arg.Split(new[] { ' ' }, 2);
		int dot = parts[0].LastIndexOf('.');
		if (dot < 0) return "press COMPONENT.METHOD [ARGS]\n";
		string type = parts[0].Substring(0, dot), method = parts[0].Substring(dot + 1), name = type;
		int n = Index(ref name);
		MonoBehaviour target = n > 0 ? Shown().SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(m => m.GetType().Name == name && m.enabled).ElementAtOrDefault(n - 1)
			: UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().FirstOrDefault(m => m.GetType().Name == type);
		if (target == null) return "no active " + type + "\n";
		string[] values = parts.Length > 1 ? parts[1].Split(' ') : new string[0];
		MethodInfo m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
			.FirstOrDefault(x => x.Name == method && x.GetParameters().Length == values.Length);
		if (m == null) return type + " has no public " + method + " taking " + values.Length + " arguments\n";
		object[] a;
		try { a = m.GetParameters().Select((p, i) => Convert(values[i], p.ParameterType)).ToArray(); }
		catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is InvalidCastException || ex is OverflowException)
		{ return type + "." + method + " cannot take " + (parts.Length > 1 ? parts[1] : "") + "\n"; }
		object r;
		try { r = m.Invoke(target, a); }
		catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException, target); return ""; }	// as Unity logs a script's exception and goes on
		if (r is IEnumerator e) target.StartCoroutine(e);
		return "";
	}
	static object Convert(string v, Type t)
	{
		if (t.IsEnum) return Enum.Parse(t, v);
		if (t == typeof(GameObject)) return FindObject(v);
		if (typeof(Component).IsAssignableFrom(t)) return FindObject(v)?.GetComponent(t);
		return System.Convert.ChangeType(v, t, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>What a player would see: the game state, the loaded scenes, and their active objects with label texts.</summary>
	public static string Look()
	{
		var sb = new StringBuilder();
		sb.Append("state ").Append(GameManager.Instance != null ? GameManager.Instance.GetNowState().ToString() : "-").Append("  scenes");
		for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++) sb.Append(' ').Append(UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name);
		sb.AppendLine();
		lock (Application.OpenedUrls)	// the browser that a link opened since the last look
		{
			foreach (string url in Application.OpenedUrls.Skip(_urlsSeen)) sb.Append("browser ").AppendLine(url);
			_urlsSeen = Application.OpenedUrls.Count;
		}
		// the page that an open in-app web view shows (LanritecWebView, a device feature that a window's script holds)
		foreach (MonoBehaviour m in Shown().SelectMany(g => g.GetComponents<MonoBehaviour>()))
			foreach (FieldInfo f in m.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(LanritecWebView)))
				if (f.GetValue(m) is LanritecWebView web && web.IsVisible) sb.Append("webview ").AppendLine(web.CurrentUrl);
		foreach (GameObject root in Roots())
			Describe(root, 0, sb);
		return sb.ToString();
	}
	static int _urlsSeen;
	static bool Describe(GameObject go, int depth, StringBuilder sb)
	{
		var own = new StringBuilder();
		UILabel label = go.GetComponents<UILabel>().FirstOrDefault();
		if (label != null && label.enabled && !string.IsNullOrEmpty(label.printedText)) own.Append(": ").Append(label.printedText.Replace("\n", " / "));
		if (go.GetComponents<Component>().Any(c => c is UIButton || c is UIEventTrigger || c is UIEventListener || c is UIToggle || c is UIInput || c is Collider) && UICamera.Hit(go) == go) own.Append(" [tap]");	// what a touch reaches
		var children = new StringBuilder();
		foreach (Transform ch in go.transform)
			if (ch.gameObject.activeInHierarchy) Describe(ch.gameObject, depth + 1, children);
		if (own.Length == 0 && children.Length == 0 && depth > 0) return false;
		sb.Append(new string(' ', depth * 2)).Append(go.name).Append(own).AppendLine();
		sb.Append(children);
		return true;
	}
}
