/// <summary>
/// データ定義の入れ物。バトルが using で取り込む
/// </summary>
public static class DataDefine
{
}
