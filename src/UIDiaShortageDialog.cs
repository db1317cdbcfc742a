/*
 * Shows a shortage dialog. SetParam records the caller and computes how many are missing, and
 * InitWindow writes the current holding and that shortfall. The buttons either open the shop flow
 * or close the window.
 */
using UnityEngine;

/// <summary>
/// 元素足りません共通窓
/// </summary>
public class UIDiaShortageDialog : SnkpPopWindow
{

	[SerializeField]
	private UILabel _hasNum;
	[SerializeField]
	private UILabel _desc;

	private GameObject _parentObj;
	private int _shortNum;

	private System.Action _onClosed;

	protected override void InitWindow()
	{
		_hasNum.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopStaminaText5, DataUserInfo.Data.GetDiaNum().ToString("#,0"));
		_desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText19, _shortNum.ToString("#,0"));

	}

	protected override void SetDepth(int addDepth)
	{
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
	}


	/// <summary>
	/// 初期化
	/// </summary>
	public void SetParam(GameObject parentObj, int useNum, System.Action onClosed = null)
	{
		_parentObj = parentObj;
		_onClosed = onClosed;
		// Shortfall is the cost minus what is held; for example, a cost of 500 with 320 held gives
		// 180.
		_shortNum = useNum - DataUserInfo.Data.GetDiaNum();
	}

	/// <summary>
	/// 右ボタンクリック
	/// </summary>
	public void PushRight()
	{

		CommonDialogManager.Instance.DiaShopFlow(_parentObj,
			() =>
			{
				CloseWindow();
			});

	}

	/// <summary>
	/// 左ボタンクリック
	/// </summary>
	public void PushLeft()
	{
		CloseWindow();
	}

	public void PushClose()
	{
		// Only this close path runs the callback; PushLeft and the shop route close without it.
		if(_onClosed != null) _onClosed();
		CloseWindow();
	}

	public void OnFinishedPopup()
	{
	}

	public void OnFinishedPopdown()
	{
	}

}
