using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// APIエラーコード表（CommonSceneに設定されるデータ）
/// エラーコードごとのメッセージと、クライアントでの扱い方
/// </summary>
public class LanritecApiErrCode : ScriptableObject
{
	public List<Param> param = new List<Param>();

	[System.Serializable]
	public class Param
	{
		/// <summary>
		/// エラー時の扱い
		/// </summary>
		public enum HandlingType
		{
			Successful,			// 正常
			Figure,				// 呼び出し側で判定する（HandlingCodeとして返す）
			ConfirmErr,			// 確認ダイアログ（リトライ/再起動）
			UpdateApp,			// アプリ更新
			UpdateData,			// データ更新
			InMaintenance,		// メンテナンス中
			Restart,			// 再ログイン
			WarnLogging,		// 警告ログのみで正常扱い
		}

		public int				ErrCode;		// エラーコード
		public string			Message;		// 表示メッセージ
		public HandlingType		Handling;		// 扱い
	}
}
