/// <summary>
/// チュートリアルで再生するストーリー番号 (StoryBase.CrLoadStoryData / CrStartStory に渡す)
/// </summary>
public enum eStroyNum
{
	Story_9751		= 9751,		// ミッション画面のチュートリアル
}
