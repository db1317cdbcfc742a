// Stand-in for NGUI's helpers NGUITools (children, widgets, colliders, activation, destruction on the hierarchy),
// NGUIText (text alignment, markup stripping), RealTime (the unscaled clock) and the AnimationOrTween enums.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUITools
{
	/// <summary>A new empty child of parent, at the parent's origin and on its layer.</summary>
	public static GameObject AddChild(GameObject parent)
	{
		var go = new GameObject();
		Attach(go, parent);
		return go;
	}
	/// <summary>A copy of prefab made a child of parent, at the parent's origin and on its layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		if (prefab == null) return null;
		GameObject go = Object.Instantiate(prefab, parent != null ? parent.transform : null, false);
		Attach(go, parent);
		return go;
	}
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		go.name = typeof(T).Name;
		return go.AddComponent<T>();
	}
	static void Attach(GameObject go, GameObject parent)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>A new child holding a widget of type T, drawn above the widgets already under go.</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget { return AddWidget<T>(go, CalculateNextDepth(go)); }
	public static T AddWidget<T>(GameObject go, int depth) where T : UIWidget
	{
		T w = AddChild<T>(go);
		w.width = 100;
		w.height = 100;
		w.depth = depth;
		return w;
	}
	/// <summary>A box collider the size of the widget on go (NGUI's touch area).</summary>
	public static BoxCollider AddWidgetCollider(GameObject go) { return AddWidgetCollider(go, false); }
	public static BoxCollider AddWidgetCollider(GameObject go, bool considerInactive)
	{
		if (go == null) return null;
		BoxCollider box = Find<BoxCollider>(go) ?? go.AddComponent<BoxCollider>();
		UpdateWidgetCollider(box, Find<UIWidget>(go));
		return box;
	}
	static void UpdateWidgetCollider(BoxCollider box, UIWidget w)
	{
		if (w == null) { box.center = Vector3.zero; box.size = Vector3.zero; return; }
		box.center = Vector3.zero;
		box.size = new Vector3(w.width, w.height, 0f);
	}
	public static T AddMissingComponent<T>(GameObject go) where T : Component
	{
		T c = Find<T>(go);
		return c != null ? c : go.AddComponent<T>();
	}
	/// <summary>The first component of type T that go already has (never grows one on a placeholder).</summary>
	public static T Find<T>(GameObject go) where T : class
	{
		if (go == null) return null;
		T[] all = go.GetComponents<T>();
		return all.Length > 0 ? all[0] : null;
	}
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T c = Find<T>(t.gameObject);
			if (c != null) return c;
		}
		return null;
	}
	public static T FindInParents<T>(Transform trans) where T : Component { return trans != null ? FindInParents<T>(trans.gameObject) : null; }
	/// <summary>One more than the highest depth of the widgets under go.</summary>
	public static int CalculateNextDepth(GameObject go)
	{
		if (go == null) return 0;
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) if (w.depth > depth) depth = w.depth;
		return depth + 1;
	}
	public static void SetActive(GameObject go, bool state) { SetActive(go, state, true); }
	public static void SetActive(GameObject go, bool state, bool compatibilityMode) { if (go != null) go.SetActive(state); }
	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }
	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }
	/// <summary>Destroys obj at the end of the frame; a GameObject is hidden and leaves its parent at once, so grids no longer count it.</summary>
	public static void Destroy(Object obj)
	{
		if (obj == null) return;
		if (obj is GameObject go) { go.SetActive(false); go.transform.SetParent(null); }
		Object.Destroy(obj);
	}
}

public static class NGUIText
{
	public enum Alignment { Automatic, Left, Center, Right, Justified }

	/// <summary>The text as printed: NGUI's markup ([RRGGBB], [RRGGBBAA], [-], [b], [/b], [i], [u], [s], [sub], [sup], [c], [url=..]) removed.</summary>
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text)) return text ?? "";
		var sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '[')
			{
				int end = text.IndexOf(']', i + 1);
				if (end > i && IsSymbol(text.Substring(i + 1, end - i - 1))) { i = end; continue; }
			}
			sb.Append(text[i]);
		}
		return sb.ToString();
	}
	static bool IsSymbol(string s)
	{
		switch (s.ToLowerInvariant())
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "sub": case "/sub": case "sup": case "/sup": case "c": case "/c": case "/url": return true;
		}
		if (s.StartsWith("url=")) return true;
		if (s.Length != 6 && s.Length != 8) return false;
		foreach (char c in s) if (!System.Uri.IsHexDigit(c)) return false;
		return true;
	}
}

/// <summary>NGUI's clock that ignores the time scale.</summary>
public static class RealTime
{
	public static float time { get { return Time.unscaledTime; } }
	public static float deltaTime { get { return Time.unscaledDeltaTime; } }
}

namespace AnimationOrTween
{
	public enum Trigger { OnClick, OnHover, OnPress, OnHoverTrue, OnHoverFalse, OnPressTrue, OnPressFalse, OnActivate, OnActivateTrue, OnActivateFalse, OnDoubleClick, OnSelect, OnSelectTrue, OnSelectFalse }
	public enum Direction { Reverse = -1, Toggle = 0, Forward = 1 }
	public enum EnableCondition { DoNothing = 0, EnableThenPlay, IgnoreDisabledState }
	public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1 }
}
