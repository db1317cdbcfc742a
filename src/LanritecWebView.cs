using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アプリ内Webビュー
/// 端末の機能なので表示はせず、開くよう求められたページ(履歴)と表示状態を記録する。
/// ページ内リンクは OnLinkClicked で受け取り、TAG_BROWSWEROPEN で始まるものは外部ブラウザ、
/// AddEventで登録した名前のものはそのイベントを呼ぶ
/// </summary>
public class LanritecWebView
{
	private const string _tagLog = "LanritecWebView";

	/// <summary>この文字列で始まるリンクは外部ブラウザで開く</summary>
	public string TAG_BROWSWEROPEN = string.Empty;

	private GameObject _owner;
	private readonly List<string> _history = new List<string>();
	private int _current = -1;
	private bool _visible = false;
	private Rect _margin;
	private readonly Dictionary<string, Action> _events = new Dictionary<string, Action>();

	/// <summary>表示中のページ（無ければ空文字）</summary>
	public string CurrentUrl {
		get { return (_current >= 0 && _current < _history.Count) ? _history[_current] : string.Empty; }
	}

	/// <summary>表示中か</summary>
	public bool IsVisible {
		get { return _visible; }
	}

	/// <summary>
	/// Webビューを作ってページを開く
	/// </summary>
	public bool MakeObject(GameObject owner, string url)
	{
		if (owner == null || string.IsNullOrEmpty(url)) {
			return false;
		}
		_owner = owner;
		_history.Clear();
		_current = -1;
		_events.Clear();
		WebOpenLink(url);
		return true;
	}

	/// <summary>
	/// NGUIのウィジェットの範囲に合わせて表示位置を決める
	/// </summary>
	public void SetMarginAtNgui(UIWidget widget, Camera cam)
	{
		if (widget == null) {
			return;
		}
		Vector3 pos = widget.transform.position;
		_margin = new Rect(pos.x - widget.width * 0.5f, pos.y - widget.height * 0.5f, widget.width, widget.height);
	}

	/// <summary>
	/// ページ内のリンク名に対するイベントを登録する
	/// </summary>
	public void AddEvent(string name, Action action)
	{
		_events[name] = action;
	}

	/// <summary>
	/// ページを開く（以降の進む履歴は消える）
	/// </summary>
	public void WebOpenLink(string url)
	{
		if (_current < _history.Count - 1) {
			_history.RemoveRange(_current + 1, _history.Count - _current - 1);
		}
		_history.Add(url);
		_current = _history.Count - 1;
		_visible = true;
		LanritecDebug.Log("WebView表示: " + url, _tagLog);
	}

	public void WebForward()
	{
		if (_current < _history.Count - 1) {
			_current++;
		}
	}

	public void WebBack()
	{
		if (_current > 0) {
			_current--;
		}
	}

	public void WebShow()
	{
		_visible = (_owner != null);
	}

	public void WebHide()
	{
		_visible = false;
	}

	public void WebClose()
	{
		_visible = false;
		_owner = null;
		_history.Clear();
		_current = -1;
	}

	/// <summary>
	/// ページ内のリンクが押された（端末から呼ばれる）
	/// </summary>
	public void OnLinkClicked(string link)
	{
		if (!string.IsNullOrEmpty(TAG_BROWSWEROPEN) && link.StartsWith(TAG_BROWSWEROPEN)) {
			Application.OpenURL(link);
			return;
		}
		Action action;
		if (_events.TryGetValue(link, out action)) {
			action();
			return;
		}
		WebOpenLink(link);
	}
}
