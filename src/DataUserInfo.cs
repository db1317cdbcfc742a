/*
 * Keeps one shared record of the player's state (profile, currencies, owned characters, skills,
 * decks, presents, friends and tutorial progress), reachable through the static Data that the
 * constructor sets. This class's own methods never fill the public lists and arrays. Its helpers
 * read them to answer queries: currency totals, skill balls no character has equipped, and
 * CharDtatRef bundles that join an owned character with its master and ability records. Tutorial
 * progress, user level and the campaign list feed SetStartTutorial, which rebuilds the three flag
 * sets and runs again on every FinishTutorial assignment. The read news ID is the only value this
 * class stores in PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// ユーザー情報管理
/// </summary>
public class DataUserInfo
{
	private const string _tagLog = "DataUserInfo";

	/// <summary>
	/// Set by the constructor, so the most recently constructed instance wins. Several instance
	/// methods read through Data rather than this, so they expect both to be the same object.
	/// </summary>
	public static DataUserInfo Data;

	/// <summary>
	/// 所持キャラ
	/// </summary>
	public class CharDtatRef
	{
		/// <summary>
		/// Owned character record. The m_ fields hold master and ability records that the
		/// GetCharDtatRef overloads look up from it, and t_skill has one entry per skill slot.
		/// </summary>
		public ApiDef.t_charData t_char;
		public global::DataMaster.Char m_char;
		public ApiDef.t_skillData[] t_skill;
		public DataMaster.Ability m_ability_attack;
		public DataMaster.Ability m_ability_rush;
		public DataMaster.Ability[] m_ability_sp;
		public DataMaster.Ability[] m_max_ability_sp;
	}

	/// <summary>
	///チュートリアル関連
	/// </summary>
	public class UnlockFunction
	{
		public bool friend;
		public bool mission;
		public bool shop;
		public bool multi;
		public bool campaign;
	}
	/// <summary>
	/// Flags for a guided move into a menu. SetStartTutorial leaves at most one of them true, in
	/// priority order mission, shop, multi, campaign.
	/// </summary>
	public class TransitionTutorial
	{
		public bool mission;
		public bool shop;
		public bool multi;
		public bool campaign;
	}
	/// <summary>
	/// One flag per feature tutorial still to be shown. All of them are recomputed together by
	/// SetStartTutorial.
	/// </summary>
	public class StartTutorial
	{
		public bool awake;       //覚醒
		public bool skill;       //スキル
		public bool present;     //プレゼント
		public bool friend;      //友達
		public bool mission;     //ミッション
		public bool shop;        //ショップ
		public bool multi;       //マルチ
		public bool campaign;    //イベント
		public bool ougi;        //★☆
		public bool crystal; 	 //クリスタルコイン
	}

	public int no_added_items;						// 装備アイテム数（装備ソート用）
	public ApiDef.user_levelup_dataData user_levelup;// レベルアップ時のダイアログ用データ
	public int NewsId;                              //お知らせID
	public UIFriendManager.FriendsPrefData FriendsPrefList;//PlayerPrefより取得したフレンド保存リスト
	public bool IsFriendUpdate;						// フレンド画面の事前取得フラグ
	public ApiDef.m_sceneData EntryPoint;			// SsgSceneStartFlow.csからの遷移などに使用(one_park,cure_parkの→campaign_maxへの遷移など)
	//プレイヤー情報
	public ApiDef.t_userData User = new ApiDef.t_userData();
	//プレゼント情報
	public List<ApiDef.t_presentData> Present = new List<ApiDef.t_presentData>();
	public List<ApiDef.t_presentData> PresentHistory = new List<ApiDef.t_presentData>();
	//ログインボーナス情報
	public List<ApiDef.t_login_rewardData> LoginRewardList = new List<ApiDef.t_login_rewardData>();
	//所持キャラ情報
	public List<ApiDef.t_charData> CharList = new List<ApiDef.t_charData>();
	//所持通貨情報
	public ApiDef.t_currencyData[] CurrencyArray = new ApiDef.t_currencyData[8];
	//所持アイテム（メダル系）情報
	public List<ApiDef.t_itemData> ItemList = new List<ApiDef.t_itemData>();
	//デッキ情報
	public ApiDef.t_deckData[] DeckList = new ApiDef.t_deckData[4];
	//スキル情報
	public List<ApiDef.t_skillData> SkillList = new List<ApiDef.t_skillData>();
	//ニュースURL情報
	public string NewsUrl = string.Empty;
	//イベントURL情報
	public string EventUrl = string.Empty;

	//ニュース
	private int _newsIdRead = -1;

	// ソーシャルフレンド
	public List<ApiDef.help_userData> Friends = new List<ApiDef.help_userData>();                   // フレンド一覧
	public List<ApiDef.help_userData> MyRequests = new List<ApiDef.help_userData>();                // 自分から申請しているユーザー一覧
	public List<ApiDef.help_userData> OthersRequests = new List<ApiDef.help_userData>();            // 相手から申請されているユーザー一覧
	public List<ApiDef.help_userData> Blocks = new List<ApiDef.help_userData>();                    // ブロックしているユーザー一覧
	public List<ApiDef.help_userData> ProfileSearchResult = new List<ApiDef.help_userData>();       // 検索したユーザー情報
	// バナー関連
	public List<ApiDef.m_bannerData> Banners = new List<ApiDef.m_bannerData>();						//バナー

	//共通フラッグ
	public List<ApiDef.flag_listData> CommonFlagList = new List<ApiDef.flag_listData>();			//Board上部のフラッグ

	//アクティブデッキ選択番号
	public int ActiveDeckNo = 1;
	//メンテナンス
	public string MaintenanceMsg;										//メンテナンス告知UI用

	//チュートリアル進捗
	public ApiDef.tutorialData Tutorial = new ApiDef.tutorialData();

	//敵キャラ図鑑情報
	public List<ApiDef.char_book_listData> EnemyBook = new List<ApiDef.char_book_listData>();

	//フレンドマルチ用
	public int IsFriendMulti;
	public bool IsFriendMultiJoin;

	//チュートリアルフラグ
	public UnlockFunction UnlockFlag = new UnlockFunction();
	public TransitionTutorial TransitionTutorialFlag = new TransitionTutorial();
	public StartTutorial StartTutorialFlag = new StartTutorial();

	/// <summary>
	/// Backing field for FinishTutorial, which IsTutorial also reads.
	/// </summary>
	private bool _finishTutorial;

	public DataUserInfo()
	{
		// Registers this as the shared instance and seeds a default user name and region. The read
		// news ID is loaded from PlayerPrefs and is 0 when never stored.
		Data = this;
		User.Name = "はやと";
		User.Region = Define.eRegion.Hokkaido;
		_newsIdRead = PlayerPrefsMgr.GetInt(PlayerPrefsMgr.eKey.NewsIdRead, 0);
	}

	/// <summary>
	/// ダイヤ数取得関数
	/// </summary>
	/// <returns></returns>
	public int GetDiaNum()
	{
		// Sums the Dia and PDia slots of CurrencyArray, indexed by the enum value; for example,
		// 100 and 20 give 120.
		return Data.CurrencyArray[(int)Define.eCurrency.Dia].Value + Data.CurrencyArray[(int)Define.eCurrency.PDia].Value;
	}

	/// <summary>
	/// コイン数取得関数
	/// </summary>
	/// <returns></returns>
	public int GetCoinNum()
	{
		// Same pattern for coins: the Coin slot plus the PCoin slot.
		return Data.CurrencyArray[(int)Define.eCurrency.Coin].Value + Data.CurrencyArray[(int)Define.eCurrency.PCoin].Value;
	}

	/// <summary>
	/// フレンドポイント取得
	/// </summary>
	/// <returns></returns>
	public int GetFriendPointNum()
    {
		return Data.CurrencyArray[(int)Define.eCurrency.FriendPoint].Value;
    }

	/// <summary>
	/// マルチコイン取得
	/// </summary>
	public int GetMultiCoinNum()
	{
		return Data.CurrencyArray[(int)Define.eCurrency.MultiCoin].Value;
	}

	/// <summary>
	/// 隕石コイン取得
	/// </summary>
	public int GetCrystalCoinNum()
	{
		return Data.CurrencyArray[(int)Define.eCurrency.CrystalCoin].Value;
	}

	/// <summary>
	/// Returns a copy of SkillList minus every skill ID found in any owned character's Skill slots,
	/// where 0 marks an empty slot. For example, owning skills 5, 7 and 9 with 7 equipped returns 5
	/// and 9.
	/// </summary>
	public List<ApiDef.t_skillData> GetSkillBallList()
	{
		List<ApiDef.t_skillData> list = new List<ApiDef.t_skillData>(SkillList);

		foreach (ApiDef.t_charData charData in CharList)
		{
			foreach (int skillID in charData.Skill)
			{
				if (skillID != 0)
				{
					list.RemoveAll(x => x.Id == skillID);
				}
			}
		}

		return list;
	}

	/// <summary>
	/// 装備可能なアクティブスキルボール
	/// </summary>
	public List<ApiDef.t_skillData> GetActiveSkillBallList()
	{
		List<ApiDef.t_skillData> list = new List<ApiDef.t_skillData>(SkillList);

		// 装着中のスキルボールを削除
		foreach (ApiDef.t_charData charData in CharList)
		{
			foreach (int skillID in charData.Skill)
			{
				if (skillID != 0)
				{
					list.RemoveAll(x => x.Id == skillID);
				}
			}
		}

		// アクティブスキルボール以外削除
		for (int i = list.Count - 1; i >= 0; i--)
		{
			// The loop runs backwards so that RemoveAt does not shift entries not yet visited.
			if (list[i].Type != ApiDef.eSkillMaster.Active)
			{
				list.RemoveAt(i);
			}
		}

		return list;
	}

	/// <summary>
	/// 装備可能なパッシブスキルボール
	/// </summary>
	public List<ApiDef.t_skillData> GetPassiveSkillBallList()
	{
		List<ApiDef.t_skillData> list = new List<ApiDef.t_skillData>(SkillList);

		// 装着中のスキルボールを削除
		foreach (ApiDef.t_charData charData in CharList)
		{
			foreach (int skillID in charData.Skill)
			{
				if (skillID != 0)
				{
					list.RemoveAll(x => x.Id == skillID);
				}
			}
		}

		// パッシブスキルボール以外削除
		for (int i = list.Count - 1; i >= 0; i--)
		{
			// Uses the same unequipped set as the active list, keeping only Passive entries.
			if (list[i].Type != ApiDef.eSkillMaster.Passive)
			{
				list.RemoveAt(i);
			}
		}

		return list;
	}

	#region ニュース

	/// <summary>
	/// 保存済みのNewsId
	/// </summary>
	public int NewsIdRead {
		get { return _newsIdRead; }
	}

	/// <summary>
	/// ニュースIDを既読にする
	/// </summary>
	public static void ReadNews()
	{
		// Writes only when the current NewsId differs from the stored one, then flushes
		// PlayerPrefs so the read state persists.
		if (Data._newsIdRead != Data.NewsId) {
			Data._newsIdRead = Data.NewsId;
			PlayerPrefsMgr.SetInt(PlayerPrefsMgr.eKey.NewsIdRead, Data._newsIdRead);
			PlayerPrefs.Save();
		}
	}
	#endregion

	/// <summary>
	/// アクティブデッキ取得関数
	/// </summary>
	/// <returns></returns>
	public ApiDef.t_deckData GetActiveDeck()
	{
		// ActiveDeckNo is used directly as the index into the four-slot DeckList, so it must be
		// 0..3. The default 1 selects the second slot, and the slot itself may be null, which
		// DataStudent checks.
		return DeckList[ActiveDeckNo];
	}

	/// <summary>
	/// チュートリアル進捗取得
	/// </summary>
	public bool IsTutorial
	{
		get
		{
			// True while progress has not reached Clear, and also whenever FinishTutorial is set.
			return Tutorial.progress != Define.eTutorial.Clear || FinishTutorial;
		}
	}

	/// <summary>
	/// チュートリアル完全終了フラグ
	/// </summary>
	public bool FinishTutorial
	{
		get
		{
			return _finishTutorial;
		}
		set
		{
			// Every assignment, even of an unchanged value, recomputes all tutorial flags.
			_finishTutorial = value;

			//チュートリアルフラグを立てる
			SetStartTutorial();
		}
	}

	/// <summary>
	/// 所持キャラ取得関数
	/// ※t_char_id = 0は所持しない（参加キャラがいない時Mid0）
	/// </summary>
	/// <param name="t_char_id"></param>
	/// <returns></returns>
	public static CharDtatRef GetCharDtatRef(int t_char_id)
	{
		// Resolves the owned character by instance Id, then its master record by CharId, then each
		// non-zero skill slot from SkillList. Any failed step logs and returns null, while ID 0
		// returns null without logging. Ability lookups are not checked, so those fields can be
		// null.
		CharDtatRef data = new CharDtatRef();
		//t_char_id=0は処理しない（参加キャラがいない時Mid0)
		if(t_char_id == 0)
		{
			return null;
		}

		//t_ステータスのデータの取得
		data.t_char = Data.CharList.Find((ApiDef.t_charData c) => c.Id == t_char_id);
		if (data.t_char == null)
		{
			LanritecDebug.LogError("DataUserInfo.UserCharInfoのIDが存在しない。 t_char_id=" + t_char_id, _tagLog);
			return null;
		}

		//m_ステータスのデータの取得
		data.m_char = DataMaster.mChar.Find((DataMaster.Char c) => c.id == data.t_char.CharId);
		if (data.m_char == null)
		{
			LanritecDebug.LogError("DataMaster.CharのIDが存在しない。 t_char_id=" + t_char_id, _tagLog);
			return null;
		}

		// s_ステータスのデータの取得
		data.t_skill = new ApiDef.t_skillData[data.t_char.Skill.Length];
		// t_skill keeps the slot layout: Skill {3, 0, 8} fills index 0 and index 2 and leaves
		// index 1 null.
		for (int i = 0; i < data.t_char.Skill.Length; ++i)
		{
			if (data.t_char.Skill[i] == 0)
			{
				continue;
			}
			data.t_skill[i] = Data.SkillList.Find((ApiDef.t_skillData s) => s.Id == data.t_char.Skill[i]);
			if (data.t_skill[i] == null)
			{
				LanritecDebug.LogError("DataUserInfo.SkillInfoのIDが存在しない。 t_char_id=" + t_char_id, _tagLog);
				return null;
			}
		}

		//コールⅠ、コールⅡのデータセット
		data.m_ability_attack = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.attack_kind);
		data.m_ability_rush = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.rush_kind);

		//SPコールのデータセット
		data.m_ability_sp = new DataMaster.Ability[data.m_char.sp_attack_type.Count];
		for(int i = 0; i < data.m_ability_sp.Length ; ++i)
		{
			// Find runs at once, so the lambda sees the current value of i.
			data.m_ability_sp[i] = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.sp_attack_type[i]);
		}
		data.m_max_ability_sp = new DataMaster.Ability[data.m_char.evo_sp_attack_type.Count];
		for (int i = 0; i < data.m_max_ability_sp.Length; ++i)
		{
			data.m_max_ability_sp[i] = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.evo_sp_attack_type[i]);
		}

		return data;
	}

	/// <summary>
	/// // データ未取得時専用、ダミーのデータにスキル情報を計算してマージして返す。
	/// </summary>
	/// <param name="c_data"></param>
	/// <param name="s_data"></param>
	/// <returns></returns>
	public static CharDtatRef GetCharDtatRef(ApiDef.t_charData c_data, ApiDef.t_skillData[] s_data)
	{
		CharDtatRef data = new CharDtatRef();

		// Builds from a supplied record instead of CharList and logs nothing; only CharId 0 yields
		// null.
		if (c_data.CharId == 0)
		{
			return null;
		}

		data.t_char = c_data;

		data.m_char = DataMaster.mChar.Find((DataMaster.Char c) => c.id == data.t_char.CharId);

		data.t_skill = new ApiDef.t_skillData[data.t_char.Skill.Length];
		for (int i = 0; i < data.t_skill.Length; ++i)
		{
			if (data.t_char.Skill[i] == 0)
			{
				continue;
			}
			// Skills are copied from s_data by slot position. Once s_data is null or too short for
			// the slot index, this slot and all later ones stay null.
			if(s_data == null || s_data.Length <= i)
			{
				break;
			}
			data.t_skill[i] = s_data[i];
			if(data.t_skill[i] == null)
			{
				continue;
			}
		}

		//コールⅠ、コールⅡのデータセット
		data.m_ability_attack = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.attack_kind);
		data.m_ability_rush = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.rush_kind);

		//SPコールのデータセット
		data.m_ability_sp = new DataMaster.Ability[data.m_char.sp_attack_type.Count];
		for(int i = 0; i < data.m_ability_sp.Length ; ++i)
		{
			data.m_ability_sp[i] = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.sp_attack_type[i]);
		}
		data.m_max_ability_sp = new DataMaster.Ability[data.m_char.evo_sp_attack_type.Count];
		for (int i = 0; i < data.m_max_ability_sp.Length; ++i)
		{
			data.m_max_ability_sp[i] = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.evo_sp_attack_type[i]);
		}

		return data;
	}

	/// <summary>
	/// // データ未取得時専用、ダミーのデータにスキル情報を計算してマージして返す。
	/// </summary>
	public static CharDtatRef GetCharDtatRefTuto(int m_char_id)
	{
		CharDtatRef data = new CharDtatRef();

		// Uses master data only: t_char is a new empty record and t_skill stays unset, so callers
		// get abilities without any owned-character state.
		data.m_char = DataMaster.mChar.Find((DataMaster.Char c) => c.id == m_char_id);
		data.t_char = new ApiDef.t_charData();

		//コールⅠ、コールⅡのデータセット
		data.m_ability_attack = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.attack_kind);
		data.m_ability_rush = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.rush_kind);

		//SPコールのデータセット
		data.m_ability_sp = new DataMaster.Ability[data.m_char.sp_attack_type.Count];
		for(int i = 0; i < data.m_ability_sp.Length ; ++i)
		{
			data.m_ability_sp[i] = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.sp_attack_type[i]);
		}
		data.m_max_ability_sp = new DataMaster.Ability[data.m_char.evo_sp_attack_type.Count];
		for (int i = 0; i < data.m_max_ability_sp.Length; ++i)
		{
			data.m_max_ability_sp[i] = DataMaster.mAbility.Find((DataMaster.Ability c) => c.id == data.m_char.evo_sp_attack_type[i]);
		}

		return data;
	}

	/// <summary>
	/// 所持キャラ情報取得（Tのみ)
	/// </summary>
	public ApiDef.t_charData GetTCharaData(int mid)
	{
		// Matches on master CharId rather than the instance Id that GetCharDtatRef uses, and
		// returns the first match or null.
		return Data.CharList.Find((ApiDef.t_charData x) => x.CharId == mid);
	}

	/// <summary>
	/// 特定のキャラを所持しているかどうか
	/// </summary>
	public bool HasChara(int mid)
	{
		return Data.CharList.Exists((ApiDef.t_charData x) => x.CharId == mid);
	}

    /// <summary>
    /// アイテム情報取得（Tのみ)
    /// </summary>
    public ApiDef.t_itemData GetItemData(int type, int mid)
	{
		// Both the item ID and the item type must match.
		return Data.ItemList.Find((ApiDef.t_itemData x) => x.ItemId == mid && x.ItemType == type);
	}

    //チュートリアルによってメニューボタンの押下を可能にする関数　チュートリアル中はGetTutorialButtonも参照
    public void SetStartTutorial()
	{
		// All flags are cleared first, so nothing from an earlier call survives. While IsTutorial
		// is true, they all stay false.
		UnlockFlag.friend = UnlockFlag.mission = UnlockFlag.shop = UnlockFlag.multi = UnlockFlag.campaign = false;
		TransitionTutorialFlag.mission = TransitionTutorialFlag.shop = TransitionTutorialFlag.multi = TransitionTutorialFlag.campaign = false;
        StartTutorialFlag.awake = StartTutorialFlag.skill = StartTutorialFlag.present = StartTutorialFlag.friend = StartTutorialFlag.mission = StartTutorialFlag.shop = StartTutorialFlag.multi = StartTutorialFlag.campaign = StartTutorialFlag.ougi = StartTutorialFlag.crystal = false;

		if (this.IsTutorial)
		{
			return;
		}

		// Unlock thresholds by level: friend 1, mission 2, campaign 3, shop 5, multi 8. Campaign
		// also needs a non-empty DataCampaign list, so DataCampaign.Data must be set by the time
		// this runs.
		UnlockFlag.mission = (User.Level >= 2) ? true : false;
		UnlockFlag.friend = (User.Level >= 1) ? true : false;
		UnlockFlag.shop = (User.Level >= 5) ? true : false;
		UnlockFlag.multi = (User.Level >= 8) ? true : false;
		UnlockFlag.campaign = (User.Level >= 3) && (DataCampaign.Data.CampaignList.Count != 0);

		// The awake, skill, present, ougi and crystal start flags are simply the inverse of the
		// stored tutorial flags, whatever the level. The other start flags also need the feature
		// to be unlocked.
		StartTutorialFlag.awake = (Tutorial.flag_awake == true) ? false : true;
		StartTutorialFlag.skill = (Tutorial.flag_skill == true) ? false : true;
		StartTutorialFlag.present = (Tutorial.flag_present == true) ? false : true;
		StartTutorialFlag.friend = (UnlockFlag.friend && (Tutorial.flag_friend == false)) ? true : false;
		// The chained assignment gives the start flag and the transition flag the same value; the
		// transition flags are pruned below.
		StartTutorialFlag.mission = TransitionTutorialFlag.mission = (UnlockFlag.mission && (Tutorial.flag_mission == false)) ? true : false;
		StartTutorialFlag.shop = TransitionTutorialFlag.shop = (UnlockFlag.shop && (Tutorial.flag_shop == false)) ? true : false;
		StartTutorialFlag.multi = TransitionTutorialFlag.multi = (UnlockFlag.multi && (Tutorial.flag_multi == false)) ? true : false;
		StartTutorialFlag.campaign = TransitionTutorialFlag.campaign = (UnlockFlag.campaign && (Tutorial.flag_campaign == false)) ? true : false;
		StartTutorialFlag.ougi = (Tutorial.flag_ougi == true) ? false : true;
		StartTutorialFlag.crystal = (Tutorial.flag_crystal == true) ? false : true;

		//ミッションまでチュートリアルされていたら遷移用のチュートリアルはOFF
		if (TransitionTutorialFlag.mission)
		{
			// The pruning gives the priority mission, shop, multi, campaign and leaves at most one
			// transition flag set. For example, level 9 with only the mission and shop tutorials
			// done leaves multi on and campaign off.
			TransitionTutorialFlag.shop = TransitionTutorialFlag.multi = TransitionTutorialFlag.campaign = false;
		}

		//ショップまでチュートリアルされていたら遷移用のチュートリアルはOFF
		if (StartTutorialFlag.shop)
		{
			TransitionTutorialFlag.multi = TransitionTutorialFlag.campaign = false;
		}

		//マルチまでチュートリアルされていたら遷移用のチュートリアルはOFF
		if (StartTutorialFlag.multi)
		{
			TransitionTutorialFlag.campaign = false;
		}
	}
}
