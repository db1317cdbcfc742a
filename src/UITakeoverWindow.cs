/*
 * Popup for entering a take-over code and password. The send button stays disabled until CheckPass
 * accepts the input, and it is checked again on every input change. Pressing the button runs Req,
 * which sends both values to the take-over API with UI events blocked. On success a dialog is
 * shown, and either of its callbacks restarts the app. Otherwise an error message chosen by the
 * response code is shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 引継ぎ送信ウインドウ
/// </summary>
public class UITakeoverWindow : SnkpPopWindow
{
	[SerializeField]
	private UIInput _codeInput;
	[SerializeField]
	private UILabel _codeLbl;
	[SerializeField]
	private UIInput _passInput;
	[SerializeField]
	private UILabel _passLbl;
	[SerializeField]
	private UILabel _descLbl;
	[SerializeField]
	private UILabel _btnLbl;
	[SerializeField]
	private LanritecUIButton _btn;
	
	
	protected override void InitWindow()
	{
		//ローカライズ反映
		_codeLbl.text = LocalizeText.GetLocalizeErrTextFormat(29);
		_passLbl.text = LocalizeText.GetLocalizeErrTextFormat(30);
		_descLbl.text = LocalizeText.GetLocalizeErrTextFormat(31);
		_btnLbl.text = LocalizeText.GetLocalizeErrTextFormat(19);
		
		// Starts disabled because both inputs are empty when the window opens.
		SetBtnEnabled(false);
	}
	
	protected override void SetDepth(int addDepth)
	{
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
	}
	
	public void OnPushTakeover()
	{
		if (!_syvoraUIEventMgr.IsUIEventAcceptable())
			return;
		
		StartCoroutine(Req());
	}
	
	private IEnumerator Req()
	{
		Loading.StartConnecting();
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		
		// Code and password are sent exactly as typed.
		var cr = Api_03002_Take_overAuth.CrApiComm(_codeInput.value, _passInput.value);
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		
		Loading.FinishConnecting();
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		
		// Message 33 is the fallback for codes with no case below; 3002003 and 3002004 also map to
		// it.
		int textNum = 33;
		switch (res.HandlingCode)
		{
		case 0:
			// Both the OK and the close callbacks close the window and restart the app; the dialog
			// is started without waiting, and the coroutine ends.
			GameManager.Instance.StartCoroutine
			(
				CommonDialogManager.Instance.CrMessageDialog_OK
				(
					null
					,CommonDialogManager.eTitleKind.Title_TakeOver
					,LocalizeText.GetLocalizeErrTextFormat(32)
					,true
					, () =>
					{
						CloseWindow();
						LanritecSceneManager.Instance.RestartApp();
					}
					, () =>
					{
						CloseWindow();
						LanritecSceneManager.Instance.RestartApp();
					}
				)
			);
			yield break;
			
		case 3002001:
			textNum = 35;
			break;
			
		case 3002002:
			textNum = 36;
			break;
			
		case 3002003:
			textNum = 33;
			break;
			
		case 3002004:
			textNum = 33;
			break;
		}
		
		// Shown for every result other than success, including unlisted codes.
		yield return GameManager.Instance.StartCoroutine
			(
				CommonDialogManager.Instance.CrMessageDialog_OK
				(
					null
					,CommonDialogManager.eTitleKind.Title_TakeOver
					,LocalizeText.GetLocalizeErrTextFormat(textNum)
					,true
				)
			);
	}
	
	public void OnChangeInput()
	{
		SetBtnEnabled(CheckPass());
	}
	
	private void SetBtnEnabled(bool isEnabled)
	{
		_btn.isEnabled = isEnabled;
		if (isEnabled)
		{
			_btnLbl.color = Color.white;
		}
		else
		{
			// A disabled button gets the grey label colour.
			_btnLbl.color = Define.COLOR_ENABLE_GLAY;
		}
	}
	
	private bool CheckPass()
	{
		if (_codeInput.value.Length == 0)
			return false;
		
		// The password must be 8 to 12 characters: 7 fails, 8 and 12 pass, 13 fails.
		if (_passInput.value.Length < 8 || _passInput.value.Length > 12)
			return false;
		
		return true;
	}
	
	public void PushOK()
	{
		CloseWindow();
	}
	
	public void PushCancel()
	{
		CloseWindow();
	}
	
	public void OnFinishedPopup()
	{
	}
	
	public void OnFinishedPopdown()
	{
	}
}
