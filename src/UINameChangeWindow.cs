/*
 * Name-change popup. Init stores the default text, description, length limit and callbacks, and
 * InitWindow copies them into the input field and labels. PushOK requires at least 300 diamonds,
 * then rejects empty, whitespace-only or unchanged names with a balloon message and restores the
 * default text. Only a name that passes reaches OnPushOk. PushCancel runs OnPushCancel and then
 * closes the window; PushOK does not close it.
 */
using UnityEngine;
using UnityEngine.Events;

public class UINameChangeWindow : SnkpPopWindow {
	/// <summary>
	/// 入力エリア
	/// </summary>
	[HideInInspector] public UIInput Input;
	/// <summary>
	/// 入力された名前
	/// </summary>
	public static string InputValue = string.Empty;

	private string _defaultValue = string.Empty;		//初期値
	private string _descriptionText = string.Empty;		//説明文
	/// <summary>
	/// Used as the field's character limit unless Init supplies another value.
	/// </summary>
	private int _inputLimit = 80;				//文字数制限

	/// <summary>
	/// OKボタンを押した時に呼ばれるイベントハンドラ
	/// </summary>
	public UnityAction OnPushOk;
	/// <summary>
	/// CANCELボタンを押した時に呼ばれるイベントハンドラ
	/// </summary>
	public UnityAction OnPushCancel;


	/// <summary>
	/// 初期化関数
	/// </summary>
	public void Init(string inputDefault, string description ,int inputLimit, UnityAction onPushOk = null, UnityAction onPushCancel = null) {
		_defaultValue = inputDefault;
		_descriptionText = description;
		_inputLimit = inputLimit;
		OnPushOk = onPushOk;
		OnPushCancel = onPushCancel;
	}


	/// <summary>
	/// 共通関数.
	/// 初期化
	/// </summary>
	protected override void InitWindow() {
		_transformPopwindow.gameObject.SetActive(true);
		Input = _transformPopwindow.Find("Contents/Input").GetComponent<UIInput>();
		Input.value = _defaultValue;
		Input.characterLimit = _inputLimit;
		// InputValue is static and shared by every instance, so it must be cleared on each open.
		InputValue = string.Empty;	//終了した入力値はクリアしておく

		_transformPopwindow.Find("Contents/Description").GetComponent<UILabel>().text = _descriptionText;
		
		// The OK label shows the same 300 cost that PushOK checks against the diamond count.
		_transformPopwindow.Find("Contents/ButtonOK/Label").GetComponent<UILabel>().text
			= LocalizeText.GetLocalizeTextFormat(eLocTextNum.DiamondUseText3, 300);
	}

	/// <summary>
	/// Randomボタンを押下された際の処理
	/// </summary>
	public void OnPushRandom() {
		// When the event manager rejects UI input, the click has no effect at all.
		if(!_syvoraUIEventMgr.IsUIEventAcceptable(true)){return;}
		string tName = string.Empty;

		//ランダムな名前を1個取る
		tName = GetRandomName();

		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
		Input.value = tName;		
	}

	/// <summary>
	/// ランダムな名前をもってくる
	/// </summary>
	/// <returns>The random name.</returns>
	private string GetRandomName() {
		// Random.Range with ints excludes the upper bound, so the index runs from 1 to the count;
		// with 5 names it picks 1–5.
		return LocalizeText.GetLocalizeText(eLocalizeText.LocRandomName,Random.Range(1,LocalizeText.GetLocalizeTextCount(eLocalizeText.LocRandomName) + 1));
	}


	/// <summary>
	/// デプスの変更
	/// </summary>
	protected override void SetDepth(int addDepth) {
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
	}

	/// <summary>
	/// OKボタンを押下された際の処理
	/// </summary>
	public void PushOK() {
		if(!_syvoraUIEventMgr.IsUIEventAcceptable(true)) {return;}

		//ダイヤ足りるかチェック
		if(DataUserInfo.Data.GetDiaNum() < 300) {
			// The cost is checked before the input is read, so with too few diamonds none of the
			// name checks run.
			CommonDialogManager.Instance.ShowShortageDialog(transform.parent.gameObject, 300);
			return;
		}

		// InputValue is assigned before validation, so after a rejection it still holds the
		// rejected text while the field is reset.
		InputValue = Input.value;
		if(string.IsNullOrEmpty(InputValue))
		{
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
			CommonDialogManager.Instance.ShowBalloonPopup(Input.gameObject, Vector3.zero
				,LocalizeText.GetLocalizeTextFormat(eLocTextNum.EntryNameErr1), 1.5f, NGUIText.Alignment.Center);
			Input.value = _defaultValue;
			return;
		}

		// This check is reached only by non-empty input, so it covers text made only of spaces.
		if(LanritecUtilSmallThings.IsNullOrWhiteSpace(InputValue)) {
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
			CommonDialogManager.Instance.ShowBalloonPopup(Input.gameObject, Vector3.zero
				,LocalizeText.GetLocalizeTextFormat(eLocTextNum.EntryNameErr4), 1.5f, NGUIText.Alignment.Center);
			Input.value = _defaultValue;
			return;
		}

		// 名前と入力された名前が同じだったらダイアログを返す
		if(DataUserInfo.Data.User.Name == InputValue) {
			LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_003);
			CommonDialogManager.Instance.ShowBalloonPopup(Input.gameObject, Vector3.zero
				,LocalizeText.GetLocalizeTextFormat(eLocTextNum.SetProfileErr8), 1.5f, NGUIText.Alignment.Center);
			Input.value = _defaultValue;
			return;
		}

		// With no callback set, a valid name only updates InputValue and the window stays open.
		if(OnPushOk != null) {
			OnPushOk();
		}

		return;
	}

	/// <summary>
	/// Cancelボタンを押下された際の処理
	/// </summary>
	public void PushCancel() {
		if(OnPushCancel != null) {
			OnPushCancel();
		}

		// The cancel callback runs before the window closes.
		CloseWindow();
		return;
	}

	/// <summary>
	/// ウィンドウオープン時のイベントハンドラ
	/// </summary>
	public void OnFinishedPopup() {
	}

	/// <summary>
	/// ウィンドウクローズ時のイベントハンドラ
	/// </summary>
	public void OnFinishedPopdown() {
	}

}
