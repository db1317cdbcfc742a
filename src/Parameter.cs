/// <summary>
/// パラメータ定義の入れ物。リザルト画面が using で取り込む
/// </summary>
public static class Parameter
{
}
