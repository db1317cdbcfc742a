using UnityEngine;

/// <summary>
/// 合体攻撃（CB）演出の黒背景
/// FadeOut：画面を黒くする　FadeIn：黒を消して画面を戻す
/// </summary>
public class UICBScript : MonoBehaviour
{
	[SerializeField] private float _fadeOutTime = 0.2f;	// 暗転にかける時間
	[SerializeField] private float _fadeInTime = 0.5f;	// 明転にかける時間

	/// <summary>
	/// 暗転（透明→黒）
	/// </summary>
	public void StartBlackFadeOut()
	{
		gameObject.SetActive(true);
		UIWidget widget = GetComponent<UIWidget>();
		if (widget != null)
			widget.alpha = 0f;
		TweenAlpha tw = TweenAlpha.Begin(gameObject, _fadeOutTime, 1f);
		// 明転の終了処理（非表示）が残っていれば外す
		tw.onFinished.Clear();
	}

	/// <summary>
	/// 明転（黒→透明）。終わったら非表示にする
	/// </summary>
	public void StartBlackFadeIn()
	{
		TweenAlpha tw = TweenAlpha.Begin(gameObject, _fadeInTime, 0f);
		tw.SetOnFinished(new EventDelegate(OnFinishedFadeIn));
	}

	private void OnFinishedFadeIn()
	{
		gameObject.SetActive(false);
	}
}
