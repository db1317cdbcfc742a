using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// 画面全体のフェード（マスクのアルファ）
/// FadeAlpha : 0 = 画面が見えている、1 = マスクで覆われている
/// StartFadeAnimation(true) / FadeOutAnimation : マスクを出す(0→1)
/// StartFadeAnimation(false) / FadeInAnimation : マスクを消す(1→0)
/// </summary>
public class LanritecFadeAnimationScript : MonoBehaviour
{
	private static LanritecFadeAnimationScript _instance;

	public static LanritecFadeAnimationScript Instance {
		get {
			if (_instance == null) {
				GameObject go = new GameObject("LanritecFadeAnimationScript");
				DontDestroyOnLoad(go);
				_instance = go.AddComponent<LanritecFadeAnimationScript>();
			}
			return _instance;
		}
	}

	[SerializeField]
	private UIWidget _fadeMask;			// マスク（あればアルファを反映）

	private float _fadeAlpha = 0.0f;
	private bool _isFade = false;
	private Coroutine _crFade;

	/// <summary>マスクのアルファ</summary>
	public float FadeAlpha {
		get { return _fadeAlpha; }
	}

	/// <summary>フェード中か</summary>
	public bool isFade {
		get { return _isFade; }
	}

	void Awake()
	{
		if (_instance != null && _instance != this) {
			Destroy(this);
			return;
		}
		_instance = this;
	}

	/// <summary>
	/// フェードを開始し、終わったらcallbackを呼ぶ
	/// </summary>
	/// <param name="maskIn">true:マスクを出す false:マスクを消す</param>
	/// <param name="fadeTime">フェード時間</param>
	/// <param name="delay">開始までの待ち時間</param>
	/// <param name="callback">完了時</param>
	public void StartFadeAnimation(bool maskIn, float fadeTime, float delay, Action callback = null)
	{
		if (_crFade != null) {
			StopCoroutine(_crFade);
		}
		_crFade = StartCoroutine(CrFade(maskIn ? 1.0f : 0.0f, fadeTime, delay, callback));
	}

	/// <summary>
	/// マスクを消す(画面を表示する)
	/// </summary>
	public IEnumerator FadeInAnimation(float fadeTime, float delay, Action callback = null)
	{
		return CrFade(0.0f, fadeTime, delay, callback);
	}

	/// <summary>
	/// マスクを出す(画面を隠す)
	/// </summary>
	public IEnumerator FadeOutAnimation(float fadeTime, float delay, Action callback = null)
	{
		return CrFade(1.0f, fadeTime, delay, callback);
	}

	private IEnumerator CrFade(float to, float fadeTime, float delay, Action callback)
	{
		_isFade = true;
		if (delay > 0.0f) {
			yield return new WaitForSeconds(delay);
		}
		float from = _fadeAlpha;
		float t = 0.0f;
		while (t < fadeTime) {
			t += Time.deltaTime;
			SetAlpha(Mathf.Lerp(from, to, Mathf.Clamp01(t / fadeTime)));
			yield return null;
		}
		SetAlpha(to);
		_isFade = false;
		_crFade = null;
		if (callback != null) {
			callback();
		}
	}

	private void SetAlpha(float alpha)
	{
		_fadeAlpha = alpha;
		if (_fadeMask != null) {
			_fadeMask.alpha = alpha;
		}
	}
}
