/// <summary>
/// アセットバンドルのキャッシュ設定（アプリ固有）
/// eGroup : ロードしたアセットバンドルをまとめて解放する単位（LanritecAssetBundleLoader.ReleaseAssetBundle）
/// </summary>
public static class InterfaceABCache
{
	public enum eGroup
	{
		Temp = 0,		// 一時（使ったらすぐ解放）
		Bgm,			// BGM
		CommonSE,		// 共通SE
		CharSeVo,		// キャラSE・ボイス
		SpineChar,		// Spineキャラ
		StageBG,		// バトル背景
		EventNews,		// イベントお知らせ
		Home,			// ホーム
		LoginBonus,		// ログインボーナス
		GachaTop,		// ガチャトップ
		ShopTop,		// ショップトップ
		QuestMulti,		// マルチクエスト
		QuestExtra,		// エクストラクエスト
		IconItem,		// アイテムアイコン
		IconChara,		// キャラアイコン
		IconASkill,		// アクティブスキルアイコン
		IconPSkill,		// パッシブスキルアイコン
		CharaPortrait,	// キャラ立ち絵
		CharaHome,		// ホームキャラ
		CharaCard,		// キャラカード
		CharaGacha,		// ガチャキャラ
		StoryBase,		// ストーリー共通
		StoryBg,		// ストーリー背景
		StoryBgm,		// ストーリーBGM
		StoryChar,		// ストーリーキャラ
		StoryIcon,		// ストーリーアイコン
		StorySeVo,		// ストーリーSE・ボイス
	}
}
