/*
 * Shows a short text balloon: Init sets the text, alignment and fade duration, and the balloon
 * destroys itself when notified.
 */
using UnityEngine;

public class CommonBalloonPopup : MonoBehaviour {
	[SerializeField]
	private UILabel _text;

	public void Init(string text, float duration=2.0f, NGUIText.Alignment alignment=NGUIText.Alignment.Center) {
		_text.text = text;
		_text.alignment = alignment;
		gameObject.GetComponent<TweenAlpha>().duration = duration;
	}

	public void OnFinishedBalloon() {
		Destroy(gameObject);
	}
}
