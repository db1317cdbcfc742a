/// <summary>
/// 表示言語（LocText.Param.Textの添字）
/// </summary>
public enum eLanguage
{
	JP	= 0,	// 日本語
	EN	= 1,	// 英語
}
