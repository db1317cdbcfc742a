using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面遷移用のトランジション（アルファのフェード）
/// FadeIn : 0→1（トランジションで画面を覆う）、FadeOut : 1→0（画面を表示する）
/// </summary>
public class Fade : MonoBehaviour
{
	[SerializeField]
	private UIWidget _fadeWidget;		// 覆うもの（あればアルファを反映）

	private float _range = 0.0f;
	private Coroutine _crFade;

	/// <summary>現在のアルファ</summary>
	public float Range {
		get { return _range; }
	}

	public void FadeIn(float time, Action action = null)
	{
		StartFade(1.0f, time, action);
	}

	public void FadeOut(float time, Action action = null)
	{
		StartFade(0.0f, time, action);
	}

	private void StartFade(float to, float time, Action action)
	{
		if (_crFade != null) {
			StopCoroutine(_crFade);
		}
		_crFade = StartCoroutine(CrFade(to, time, action));
	}

	private IEnumerator CrFade(float to, float time, Action action)
	{
		float from = _range;
		float t = 0.0f;
		while (t < time) {
			t += Time.deltaTime;
			SetRange(Mathf.Lerp(from, to, Mathf.Clamp01(t / time)));
			yield return null;
		}
		SetRange(to);
		_crFade = null;
		if (action != null) {
			action();
		}
	}

	private void SetRange(float range)
	{
		_range = range;
		if (_fadeWidget != null) {
			_fadeWidget.alpha = range;
		}
	}
}
