/// <summary>
/// ユーザーデータの列挙の入れ物。キャラ画面のガイド項目が using で取り込む
/// </summary>
public static class EnumUserData
{
}
