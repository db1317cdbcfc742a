using UnityEngine;

/// <summary>
/// フレームワークのNGUIボタン
/// EnableDark : 押せるが暗く表示する（押すと理由を出すボタンなど）。呼び出し側はEnableDarkを見て処理を分ける
/// isHold : 押されている間true（長押しでの連続操作に使う）
/// </summary>
public class LanritecUIButton : UIButton
{
	private static readonly Color _darkColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);

	[SerializeField]
	private bool _enableDark = false;

	/// <summary>押されている間true</summary>
	public bool isHold { get; private set; }

	void OnPress(bool isPressed)
	{
		isHold = isPressed && isEnabled;
	}

	void OnDisable()
	{
		isHold = false;
	}

	public bool EnableDark {
		get { return _enableDark; }
		set {
			_enableDark = value;
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null) {
				widget.color = value ? _darkColor : Color.white;
			}
		}
	}
}
