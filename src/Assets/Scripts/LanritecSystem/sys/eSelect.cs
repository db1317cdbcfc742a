/// <summary>
/// エラーダイアログで選ばれたボタン（InterfaceErrorEvent.CrErrorDialogの結果）
/// </summary>
public enum eSelect
{
	Non		= -1,	// 未選択
	Ok		= 0,	// OK
	Cancel,			// キャンセル
	Yes,			// はい
	No,				// いいえ
	Retry,			// リトライ
}
