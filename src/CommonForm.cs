/// <summary>
/// 共通フォームの定義の入れ物。キャラ画面のガイドポップアップが using で取り込む
/// </summary>
public static class CommonForm
{
}
