using System.Collections;
using UnityEngine;

/// <summary>
/// エラーダイアログのアプリ固有部分
/// CrErrorDialog : ダイアログを生成してボタンが押されるまで待ち、最後にeSelectを返す
///                 （ボタンは子オブジェクト "Btn_Ok" "Btn_Retry" などで、タップで選択）
/// </summary>
public static class InterfaceErrorEvent
{
	private const string _tagLog = "InterfaceErrorEvent";

	public static IEnumerator CrErrorDialog(LanritecErrorEvent.eDlgType dlgType, GameObject prefabDialog, string message = "")
	{
		GameObject dialog = (prefabDialog != null)
			? (GameObject)Object.Instantiate(prefabDialog)
			: new GameObject("ErrorDialog");
		dialog.name = "ErrorDialog";
		Object.DontDestroyOnLoad(dialog);	// 選択されるまでシーンをまたいで残す

		// 本文
		string text = GetTitle(dlgType);
		if (!string.IsNullOrEmpty(message)) {
			text += "\n" + message;
		}
		UILabel label = dialog.GetComponentInChildren<UILabel>();
		if (label != null) {
			label.text = text;
		}
		LanritecDebug.Log("エラーダイアログ表示[" + dlgType + "] " + text, _tagLog);

		// ボタン
		LanritecErrorEvent.eDlgReply selected = LanritecErrorEvent.eDlgReply.Non;
		foreach (LanritecErrorEvent.eDlgReply sel in GetButtons(dlgType)) {
			LanritecErrorEvent.eDlgReply value = sel;
			Transform t = dialog.transform.Find("Btn_" + sel);
			GameObject btn;
			if (t != null) {
				btn = t.gameObject;
			}
			else {
				btn = new GameObject("Btn_" + sel);
				btn.transform.SetParent(dialog.transform, false);
			}
			UIEventListener.Get(btn).onClick = go => { selected = value; };
		}

		while (selected == LanritecErrorEvent.eDlgReply.Non) {
			yield return null;
		}
		LanritecDebug.Log("エラーダイアログ選択[" + dlgType + "] " + selected, _tagLog);
		Object.Destroy(dialog);
		yield return selected;
	}

	/// <summary>
	/// アプリ更新のためストアのページを開く
	/// </summary>
	public static void CrUpdateAppGotoWeb()
	{
		string bundleId = LanritecAppCfg.Instance.AppCfg.AndroidBundleId;
		Application.OpenURL("https://play.google.com/store/apps/details?id=" + bundleId);
	}

	private static string GetTitle(LanritecErrorEvent.eDlgType dlgType)
	{
		switch (dlgType) {
		case LanritecErrorEvent.eDlgType.Communication:	return "通信エラーが発生しました。";
		case LanritecErrorEvent.eDlgType.AppUpdate:		return "新しいバージョンのアプリがあります。\nアプリを更新してください。";
		case LanritecErrorEvent.eDlgType.DataUpdate:		return "データが更新されました。\nタイトルに戻ります。";
		case LanritecErrorEvent.eDlgType.Maintenance:		return "ただいまメンテナンス中です。\n" + DataUserInfo.Data.MaintenanceMsg;	// Api_88001 の案内
		case LanritecErrorEvent.eDlgType.Restart:			return "再度ログインしてください。";
		case LanritecErrorEvent.eDlgType.AppError:			return "エラーが発生しました。\nタイトルに戻ります。";
		default:											return string.Empty;
		}
	}

	private static LanritecErrorEvent.eDlgReply[] GetButtons(LanritecErrorEvent.eDlgType dlgType)
	{
		switch (dlgType) {
		case LanritecErrorEvent.eDlgType.Communication:
			return new LanritecErrorEvent.eDlgReply[] { LanritecErrorEvent.eDlgReply.Retry, LanritecErrorEvent.eDlgReply.Cancel };
		case LanritecErrorEvent.eDlgType.AppMessageYesNo:
			return new LanritecErrorEvent.eDlgReply[] { LanritecErrorEvent.eDlgReply.Yes, LanritecErrorEvent.eDlgReply.No };
		case LanritecErrorEvent.eDlgType.AppMessagePermit:
		case LanritecErrorEvent.eDlgType.AppMessageOkCancel:
			return new LanritecErrorEvent.eDlgReply[] { LanritecErrorEvent.eDlgReply.Ok, LanritecErrorEvent.eDlgReply.Cancel };
		default:
			return new LanritecErrorEvent.eDlgReply[] { LanritecErrorEvent.eDlgReply.Ok };
		}
	}
}
