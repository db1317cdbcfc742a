/// <summary>
/// 共通ダイアログ関係の定義の入れ物。クエスト画面が using で取り込む
/// </summary>
public static class CommonDialogManager_NS
{
}
