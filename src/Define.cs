using UnityEngine;

/// <summary>
/// ゲーム全体の定義（定数・列挙）
/// </summary>
public static class Define
{
	#region バトル
	public const string BATTLE_PREFAB_UNIT_PATH			= "Battle/Prefab/Unit/";			// ユニットのプレハブ
	public const string BATTLE_PREFAB_EFFECT_PATH		= "Battle/Prefab/Effect/";			// エフェクトのプレハブ
	public const string BATTLE_PREFAB_UI_PATH			= "Battle/Prefab/UI/";				// UIのプレハブ
	public const string BATTLE_PREFAB_CONDITION_PATH	= "Battle/Prefab/Condition/";		// 状態異常のプレハブ
	public const string BATTLE_UI_TEXTURE_PATH			= "Battle/Texture/UI/";				// UIのテクスチャ
	// 属性アイコンのテクスチャ（Unit_Base.eAttributeの値で引く）
	public static readonly string[] BATTLE_ICON_TEXTURE_PATH = new string[] {
		"Battle/Texture/Icon/zokusei_0", "Battle/Texture/Icon/zokusei_1", "Battle/Texture/Icon/zokusei_2",
		"Battle/Texture/Icon/zokusei_3", "Battle/Texture/Icon/zokusei_4", "Battle/Texture/Icon/zokusei_5",
	};
	public const string BATTLE_CONDITION_TEXTURE_PATH	= "Battle/Texture/Condition/";		// 状態異常のテクスチャ
	public const string BATTLE_TUTO_TEXTURE_PATH		= "Battle/Texture/Tutorial/";		// チュートリアルのテクスチャ
	public const string RESULT_UI_TEXTURE_PATH			= "Result/Texture/";				// リザルトのテクスチャ

	public const float ADD_TRANSFORM_GAUGE		= 10.0f;	// 攻撃1回で溜まる変身ゲージ
	public const float ATTRIBUTE_DEFAULT_RATE	= 1.0f;		// 属性相性：通常
	public const float ATTRIBUTE_UP_RATE		= 1.5f;		// 属性相性：有利
	public const float ATTRIBUTE_DOWN_RATE		= 0.5f;		// 属性相性：不利
	public const float ATTRIBUTE_DOWN_TIME		= 3.0f;		// 属性ダウンの効果時間
	public const float CRITICAL_DAMAGE_RATE		= 1.5f;		// クリティカルのダメージ倍率

	// タイムラインのアイコンの初期位置（ユニットのMovePosIconObjと同じ座標系、y:味方35 敵-35）
	public static readonly Vector3 TIMELINE_FIRSTPOS_PL = new Vector3(28.0f, 35.0f, 0.0f);
	public static readonly Vector3 TIMELINE_FIRSTPOS_EN = new Vector3(28.0f, -35.0f, 0.0f);

	public const int MORISAWA			= 1;	// 特別な演出をするキャラ(マスターキャラID)
	public const int TUTORIAL_MINANO	= 1;	// チュートリアルで使うキャラ(マスターキャラID)
	#endregion

	#region マルチ・クエスト
	public const int MULTI_MAXPLAYER_NUM		= 4;			// マルチの最大人数
	public const int QST_MAX_STAR_NUM			= 3;			// クエストの最大星数
	public const string QST_SPRNAME_STAR_ON		= "star_on";	// 星(獲得)
	public const string QST_SPRNAME_STAR_OFF	= "star_off";	// 星(未獲得)
	#endregion

	#region UI
	public static readonly Color COLOR_ENABLE_GLAY = new Color(0.5f, 0.5f, 0.5f, 1.0f);	// 無効表示の色

	// 属性アイコン（m_attribute_idの値で引く）
	public static readonly string[] UI_SPRNAME_ATTRIBUTE = new string[] {
		"zokusei_0", "zokusei_1", "zokusei_2", "zokusei_3", "zokusei_4", "zokusei_5",
	};
	#endregion

	#region アセットバンドル・アイコン
	public const string CMN_ICON_ITEM_AB_NAME		= "icon_item";		// アイテムアイコンのアトラス
	public const string CMN_ICON_CHARA_AB_NAME		= "icon_chara";		// キャラアイコンのアトラス
	public const string CMN_ICON_ASKILL_AB_NAME		= "icon_askill";	// アクティブスキルアイコンのアトラス
	public const string CMN_ICON_PSKILL_AB_NAME		= "icon_pskill";	// パッシブスキルアイコンのアトラス
	public const string CMN_ICON_ITEM_SPR_NAME		= "icon_item_";		// + 種別(000) + "_" + ID(00000)
	public const string CMN_ICON_CHARA_SPR_NAME		= "icon_chara_";	// + ID(00000)
	public const string CMN_ICON_SKILL_A_SPR_NAME	= "icon_askill_";	// + ID(00000)
	public const string CMN_ICON_SKILL_P_SPR_NAME	= "icon_pskill_";	// + ID(00000)

	public const string CHARA_CARD_AB_NAME			= "chara_card_";		// + ID
	public const string CHARA_CARD_TEX_NAME			= "chara_card_";		// + ID(00000) + ".png"
	public const string CHARA_GACHA_AB_NAME			= "chara_gacha_";
	public const string CHARA_GACHA_TEX_NAME		= "chara_gacha_";
	public const string CHARA_HOME_AB_NAME			= "chara_home_";
	public const string CHARA_HOME_TEX_NAME			= "chara_home_";
	public const string CHARA_PORTRAIT_AB_NAME		= "chara_portrait_";
	public const string CHARA_PORTRAIT_TEX_NAME		= "chara_portrait_";

	public const string SHOP_AB_NAME				= "shop_";			// + ショップ種別(00)
	public const string SHOP_TEX_BG_NAME			= "shop_bg.png";	// ショップ背景
	public const string SHOP_TEX_CHARA_NAME			= "shop_chara.png";	// ショップキャラ
	#endregion

	#region 列挙
	/// <summary>
	/// チュートリアルの進行（tutorial_info.progress、0でクリア）
	/// </summary>
	public enum eTutorial
	{
		GetProgress		= -1,	// 進行を変えずに取得する
		Clear			= 0,	// クリア済み
		OpeningMovie	= 1,	// オープニングムービー
		PostOpening,			// オープニング後
		StoryOpening,			// オープニングストーリー
		Battle1st,				// 1回目のバトル
		StoryQuest1,			// ストーリークエスト1
		SelectQuest1,			// クエスト選択1
		Battle2nd,				// 2回目のバトル
		Gacha,					// ガチャ
		LevelUp,				// レベルアップ
		Evolution,				// 進化
		StoryQuest2,			// ストーリークエスト2
		SelectQuest2,			// クエスト選択2
		Battle3rd,				// 3回目のバトル
	}

	/// <summary>
	/// 通貨（DataUserInfo.CurrencyArrayの添字 = m_currency_id）
	/// </summary>
	public enum eCurrency
	{
		PDia		= 1,	// 有償ダイヤ
		Dia			= 2,	// 無償ダイヤ
		PCoin		= 3,	// 有償コイン
		Coin		= 4,	// 無償コイン
		FriendPoint	= 6,	// フレンドポイント
		MultiCoin	= 5,	// マルチコイン
		CrystalCoin	= 7,	// クリスタルコイン
	}

	/// <summary>
	/// アイテム種別(item_type_id)
	/// </summary>
	public enum eItemTypeID
	{
		Mat_PowUp		= 1,	// 強化素材
		Mat_PowUp_Cmn	= 2,	// 強化素材(共通)
		Mat_Awake_Cmn	= 3,	// 覚醒素材(共通)
		Mat_Skill		= 4,	// スキル素材
		Event_Item		= 500,	// イベントアイテム
	}

	/// <summary>
	/// アイテムID
	/// </summary>
	public enum ItemID
	{
		STAMINA_RECOVERY	= 1,	// スタミナ回復薬
	}

	/// <summary>
	/// 宝箱の種類
	/// </summary>
	public enum BoxID
	{
		BOX_BRONZE	= 1,
		BOX_SILVER	= 2,
		BOX_GOLD	= 3,
	}

	/// <summary>
	/// 汎用テキスト(eLocalizeText.LocBalloonなど)のID
	/// </summary>
	public enum GeneralTxt
	{
		SkillLvMax	= 1,	// スキルレベルが最大
	}

	/// <summary>
	/// キャラの種類(kind)
	/// </summary>
	public enum eCharKind
	{
		Normal	= 0,	// 通常
		Friend	= 1,	// フレンド(サポート)キャラ
	}

	/// <summary>
	/// 特定のキャラ(マスターキャラID)
	/// </summary>
	public enum eChara
	{
		Yukari	= 1,
	}

	/// <summary>
	/// クエストの難易度(difficulty_id)。ボタンのオブジェクト名から引く
	/// </summary>
	public enum eQuestDifficult
	{
		Non		= 0,
		Normal	= 1,
		Hard	= 2,
		Expert	= 3,
		Master	= 4,
	}

	/// <summary>
	/// キャラの属性(m_attribute_id)
	/// </summary>
	public enum eUICharaAttribute
	{
		Fire	= 1,	// 火
		Water	= 2,	// 水
		Tree	= 3,	// 木
		Light	= 4,	// 光
		Dark	= 5,	// 闇
	}

	/// <summary>
	/// スキル枠（Main1～Sub2はスロット番号skill_1～skill_4、Main/Subは枠の種類）
	/// </summary>
	public enum eSkillType
	{
		Main	= 0,	// メイン枠
		Main1	= 1,	// スロット1
		Main2	= 2,	// スロット2
		Sub1	= 3,	// スロット3
		Sub2	= 4,	// スロット4
		Sub		= 5,	// サブ枠
	}

	/// <summary>
	/// 地域(m_region_id、都道府県コード)
	/// </summary>
	public enum eRegion
	{
		Hokkaido = 1, Aomori, Iwate, Miyagi, Akita, Yamagata, Fukushima,
		Ibaraki, Tochigi, Gunma, Saitama, Chiba, Tokyo, Kanagawa,
		Niigata, Toyama, Ishikawa, Fukui, Yamanashi, Nagano, Gifu, Shizuoka, Aichi,
		Mie, Shiga, Kyoto, Osaka, Hyogo, Nara, Wakayama,
		Tottori, Shimane, Okayama, Hiroshima, Yamaguchi,
		Tokushima, Kagawa, Ehime, Kochi,
		Fukuoka, Saga, Nagasaki, Kumamoto, Oita, Miyazaki, Kagoshima, Okinawa,
	}
	#endregion
}
