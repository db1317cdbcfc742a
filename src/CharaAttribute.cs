/// <summary>
/// キャラ属性の定義の入れ物。マルチ画面の各ファイルが using で取り込む
/// </summary>
public static class CharaAttribute
{
}
