/*
 * Holds master tables as public static lists, one list per nested row class, together with lookup
 * helpers that search those lists. Every list starts empty, so until rows are added each lookup
 * misses. Each lookup is a linear List.Find or FindAll. Most single-row getters log an error on a
 * miss and still return null rather than throwing. GetMaxCharLevel keeps one cached row.
 * ItemTypeFind sorts an item type and id into one of several tables. GetExchangeInfo checks an
 * exchange row before returning its value. The nested enums and constants name some of the numeric
 * ids these tables use.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// サーバからダウンロードする静的なデータ
/// 各クラスの説明については「static_master.xlsx」の各シートの仕様書を参照
/// </summary>
public static class DataMaster
{
	/// <summary>
	/// マスターデータのバージョン0000-9999
	/// </summary>
	public static int Version;

	public static Dictionary<string, string> HashMasterTbl = new Dictionary<string, string>();

	/// <summary>
	/// One currency row; ItemTypeFind searches these rows by id for item types 50 to 54.
	/// </summary>
	public class Currency {
		public int id; /*値段設定用通貨ID*/
		public int group; /*通貨属性を類推するカテゴリ*/
		public int type; /*アイコン参照ID*/
		public long max_value; /*通貨の最大値*/
		public int m_rare_id;
	}

	public static List<Currency> mCurrency = new List<Currency>();

	/// <summary>
	/// One row of the level table. GetLevelInfo identifies a row by kind plus level together, not
	/// by id.
	/// </summary>
	public class Level
	{
		/*経験値*/
		public int id; /*レベル*/
		public int kind; /*ユーザーレベルか,キャラレベル*/
		public int level;
		public long exp; /*次の経験値*/
		public int max_stamina; /*スタミナレベル最大値*/
		public int recovery_stamina; /*スタミナ回復分*/
	}

	/// <summary>
	/// 全Levelリスト
	/// </summary>
	public static List<Level> mLevel = new List<Level>();
	/// <summary>
	/// 最大Char Levelキャッシュ
	/// </summary>
	static Level _maxCharLevel = null;
	/// <summary>
	/// Levelリストから検索／ヒットしなければnullを返して、エラー
	/// </summary>
	/// <param name="kind">userかcharか将来的にbattleか.</param>
	/// <param name="level">検索するレベル</param>
	/// <returns>見つかったデータ。</returns>
	public static Level GetLevelInfo(int kind, int level)
	{
		// Find returns the first row whose kind and level both match, so a duplicate (kind, level)
		// row after it is never returned. A miss is logged and null still goes back to the caller,
		// which must check for it. Kinds 1 and 2 are named UserLv and PlayerLv in
		// EnumExtend.eStatusLv.
		Level ret = mLevel.Find(x => x.kind == kind && x.level == level);

		if (ret == null)
			LanritecDebug.LogError("レベル情報の取得に失敗 kind:" + kind + " ,level:" + level);

		return ret;
	}

	/// <summary>
	/// Char Levelで最大レベル情報の取得
	/// </summary>
	/// <returns>見つかったデータ</returns>
	public static Level GetMaxCharLevel()
	{
		// The cache is set on the first call that finds a kind 2 row and is never cleared in this
		// class, so later changes to mLevel do not change the result. If no kind 2 row exists, it
		// stays null and every call rescans and returns null.
		if (_maxCharLevel == null) {
			for (int i = 1; i < mLevel.Count; i++) {
				if (mLevel [i].kind != 2)
					continue;
				// The first kind 2 row seen seeds the maximum. After that, a row replaces it only
				// when its level is strictly higher, so among rows sharing the top level the
				// earliest wins. Example: kind 2 rows with levels 1, 50, 50 leave the first level
				// 50 row cached.
				if (_maxCharLevel == null) {
					_maxCharLevel = mLevel [i];
					continue;
				}
				if (_maxCharLevel.level < mLevel [i].level)
					_maxCharLevel = mLevel [i];
			}
		}
		return _maxCharLevel;
	}

	/// <summary>
	/// One login bonus campaign with start and end held as long values. Reward rows refer back to
	/// it through m_login_bonus_id.
	/// </summary>
	public class LoginBonus
	{
		public int id;
		public int type;
		//0デイリー固定 1デイリー 2マンスリー
		public long start;
		public long end;
		public string asset_bundle_name;
		public int term;
	}

	public static List<LoginBonus> mLoginBonus = new List<LoginBonus>();

	/// <summary>
	/// A reward slot of a login bonus, tied to it by m_login_bonus_id. The order value is only
	/// stored; nothing in this class sorts by it.
	/// </summary>
	public class LoginBonusReward
	{
		public int m_login_bonus_id;
		public int id;
		public int order;
		public string material_name;
	}

	public static List<LoginBonusReward> mLoginBonusReward = new List<LoginBonusReward>();

	/// <summary>
	/// Items granted by one reward slot, linked by both m_login_bonus_id and
	/// m_login_bonus_reward_id. Each row gives an item type, item id and amount.
	/// </summary>
	public class LoginBonusRewardItems
	{
		public int m_login_bonus_id;
		public int m_login_bonus_reward_id;
		public int id;
		public int m_item_type_id;
		public int m_item_id;
		public int value;
	}

	public static List<LoginBonusRewardItems> mLoginBonusRewardItems = new List<LoginBonusRewardItems>();

	/// <summary>
	/// Master stats of one character; most numeric stats come as a base field paired with a max_
	/// field.
	/// </summary>
	public class Char
	{
		public int id;
		public int m_rare_id; /*m_rare_id*/
		public int m_region_id; /*m_region_id*/
		public int m_attribute_id; /*m_attribute_id*/
		public int kind; /*1メタ2コア3例外*/
		public int hp;
		public int max_hp;
		public int get_awake;
		/*const*/
		public float critical;
		public float max_critical; /*この値からガードブレイクダメージにかけて算出*/
		public float speed;
		public float max_speed;
		public float rapid;
		public float max_rapid;
		public float anti_rapid;
		public float max_anti_rapid;
		 
		public float anti_smash; /*この値はゼロ固定*/
		public float max_anti_smash;
		public float anti_smash_add; /*この値はゼロ固定*/
		public float max_anti_smash_add;
		 
		public int defence;
		public int max_defence;
		 
		public int attack_length;
		public int attack_kind;
		public int attack;
		public int max_attack;
		 
		public float attack_smash_power; /*この値はゼロ固定*/
		public float max_attack_smash_power;
		 
		public int rush_kind;
		public int rush;
		public int max_rush;
		public int rush_count_max; /*空欄の場合は0*/
		public int rush_count_first; /*ラッシュキャラはここで設定*/
		 
		public List<int> sp_attack_type; /*0_1_2 : タイミング_エフェクト_SE*/
		public List<int> evo_sp_attack_type; /*0_1_2 : タイミング_エフェクト_SE*/
									
		public int sp_get_point;
		public int max_sp_get_point;
		 
		public int fusion_attack; /*キャラ3体綺麗に重なったとき、*/
		public int max_fusion_attack;
		 
		public int fusion_attack_def_cut; /*↑の対象をカットする割合*/
		public int max_fusion_attack_def_cut;
		 
		public List<int> skill;
		 
		public int anti_heat;
		/*耐異常：毒*/
		public int anti_freeze;
		/*耐異常：凍結*/
		public int anti_stun;
		/*耐異常：麻痺*/
		public int anti_curse;
		/*耐異常：呪恨*/
		public int anti_damege_debuff;
		/*耐異常：D減小*/
		public int anti_critical_debuff;
		/*耐異常：C減小*/
		public int anti_speed_debuff;
		/*耐異常：S減小*/
		public int anti_defence_debuff;
		/*耐異常：X減小*/
		public int anti_special_point_down;
		/*耐異常_SP減少/不使用*/
	 
		/*↓パッシブスキル*/
		public int energey_ball;
		public int atlas_num;
		public float rect_x;
		public float rect_y;
		 
		public float scale;
		public float cut_in_pivot_x;
		public float cut_in_pivot_y;
		 
		/// <summary>
		/// Hit sound kinds are held directly as Unit_Base.eHitType values rather than raw ints.
		/// </summary>
		public Unit_Base.eHitType hit_se_normal;
		public Unit_Base.eHitType hit_se_rush;
		public Unit_Base.eHitType hit_se_sp;

		public string spine_name;
		public string meta_voice_name;
		public string core_voice_name;
		
		public string timing_effect_type; /*0:f1_1 1:f1_5g 2:f1_anim*/

		/// <summary>
		/// The unlock requirement is an item type id, item id and amount, the same (type, id) form
		/// that GetItemData searches by.
		/// </summary>
		public int required_m_item_type_id;
		public int required_m_item_id;
		public int required_value;
		public int icon_atlas_no;
		 
		public int sp_bg_type;  /*spの背景エフェクト/0:非表示,1:リング*/			
		public int evo_sp_bg_type; /*進化後spの背景エフェクト/0:非表示,1:リング*/
		 
		public int m_special_effect_id;
		public int evo_m_special_effect_id;
		 
		public int icon_m_char_id;
		public int CombatPoint;            //戦闘力
	}

	public static List<Char> mChar = new List<Char>();

	/// <summary>
	/// bidで特定のデータを返す
	/// </summary>
	/// <param name="mid">特徴する時に使うid. uint is cause name check.</param>
	/// <returns>Data</returns>
	public static Char GetCharaInfo(int mid)
	{
		// Matches on id alone. The first row with that id is returned; a miss is logged and yields
		// null.
		Char ret = mChar.Find(delegate(Char x) {
			return x.id == mid;
		});

		if (ret == null)
			LanritecDebug.LogError("キャラ情報の取得に失敗 mid:" + mid);
		return ret;
	}

	/// <summary>
	/// Active skill row, looked up by id in GetActiveSkillInfo and in ItemTypeFind for item type
	/// 103.
	/// </summary>
	public class SkillActive
	{
		public int id;
		public int stage; /*step*/
		public int m_rare_id;
		public string skill_action_type;
		public string skill_camera_type;
		public int skill_max_level;
		public int skill_max_sub_level;
		public int skill_count_min;
		public int skill_count_max;
		public int skill_effect_time;
		public int method_param_1;
		public int method_param_2;
		public int method_param_3;
		public int icon_atlas_no;
	}

	public static List<SkillActive> mSkillActive = new List<SkillActive>();

	/// <summary>
	/// bidで特定のデータを返す
	/// </summary>
	/// <param name="mActiveSkillID">特徴する時に使うid. uint is cause name check.</param>
	/// <returns>Data</returns>
	public static SkillActive GetActiveSkillInfo(int mActiveSkillID)
	{
		SkillActive ret = mSkillActive.Find(delegate(SkillActive x) {
			return x.id == mActiveSkillID;
		});

		if (ret == null)
			LanritecDebug.LogError("アクティブスキル情報の取得に失敗 mActiveSkillID:" + mActiveSkillID);
		return ret;
	}

	/// <summary>
	/// Passive skill row, looked up by id in GetPassiveSkillInfo and in ItemTypeFind for item type
	/// 102.
	/// </summary>
	public class SkillPassive
	{
		public int id;
		public int stage; /*step*/
		public int m_rare_id;
		public string category;
		public string target;
		public eSkillParamType param_type;
		public int parameter;
		public int max_parameter; /*最大値*/
		public int max_level;
		public int max_sub_level;
		public int method_param_1;
		public int method_param_2;
		public int method_param_3;
		public int icon_atlas_no;
	}

	/// <summary>
	/// Value type of SkillPassive.param_type, with Standard = 0 and Time = 1.
	/// </summary>
	public enum eSkillParamType { Standard, Time }

	public static List<SkillPassive> mSkillPassive = new List<SkillPassive>();

	/// <summary>
	/// bidで特定のデータを返す
	/// </summary>
	/// <param name="mPassiveSkillID">特徴する時に使うid. uint is cause name check.</param>
	/// <returns>Data</returns>
	public static SkillPassive GetPassiveSkillInfo(int mPassiveSkillID)
	{
		SkillPassive ret = mSkillPassive.Find(delegate(SkillPassive x) {
			return x.id == mPassiveSkillID;
		});

		if (ret == null)
			LanritecDebug.LogError("パッシブスキル情報の取得に失敗 mPassiveSkillID:" + mPassiveSkillID);
		return ret;
	}

	/// <summary>
	/// One level step of a skill. The require_ fields give its item cost as type, id and amount.
	/// </summary>
	public class SkillLevel
	{
		public int id;
		public int stage; /*何個目か*/
		public int type; /*1:アクティブ,2パッシブ*/
		public int level; /*経験値数*/
		public int exp;
		public int require_m_item_type_id;
		public int require_m_item_id;
		public int require_value;
	}

	public static List<SkillLevel> mSkillLevel = new List<SkillLevel>();

	/// <summary>
	/// Levelで特定のデータを返す
	/// </summary>
	/// <returns>Data</returns>
	/// <param name="stage">step</param>
	/// <param name="type">1:アクティブ, 2:パッシブ</param>
	/// <param name="level">特徴する時に使うid. uint is cause name check.</param>
	public static SkillLevel GetSkillLevelInfo(int stage, int type, int level)
	{
		// All three of stage, type and level must match, and only the first such row is returned.
		SkillLevel ret = mSkillLevel.Find(delegate(SkillLevel x) {
			return x.stage == stage && x.type == type && x.level == level;
		});

		if (ret == null)
			LanritecDebug.LogError(string.Format("スキルレベル情報の取得に失敗 stage:{0} type:{1} level:{2}",
				stage, type, level));
		return ret;
	}

	public class SkillLevelItem
	{
		public int m_item_type_id;
		public int m_item_id;
		public int value;
	}

	public static List<SkillLevelItem> mSkillLevelItem = new List<SkillLevelItem>();

	/// <summary>
	/// アイテム種類別アイテム情報を取得リスト取得
	/// </summary>
	/// <returns>The skill level items info.</returns>
	/// <param name="item_type">Item_type.</param>
	/// <param name="item_id">Item identifier.</param>
	public static List<SkillLevelItem> GetSkillLevelItemsInfo(int item_type, int item_id)
	{
		// FindAll builds a new list of every row with this item type and id, in table order. It
		// returns an empty list, not null, when none match, so callers can iterate the result
		// directly.
		List<SkillLevelItem> ret = mSkillLevelItem.FindAll(x =>
				x.m_item_type_id == item_type && x.m_item_id == item_id
		);
		
		if (ret == null)
			LanritecDebug.LogError(string.Format("スキルレベルアイテム情報の取得に失敗 item_type:{0} item_id:{1}",
				item_type, item_id));
		return ret;
	}

	/// <summary>
	/// アイテム種類別アイテム情報を取得
	/// </summary>
	/// <returns>The skill level item info.</returns>
	/// <param name="item_type">Item_type.</param>
	/// <param name="item_id">Item identifier.</param>
	public static SkillLevelItem GetSkillLevelItemInfo(int item_type, int item_id)
	{
		// Unlike the list version above, this returns only the first matching row, or null after
		// logging.
		SkillLevelItem ret = mSkillLevelItem.Find(x =>
				x.m_item_type_id == item_type && x.m_item_id == item_id
			);
		
		if (ret == null)
			LanritecDebug.LogError(string.Format("スキルレベルアイテム情報の取得に失敗 item_type:{0} item_id:{1}",
				item_type, item_id));
		return ret;
	}

	/// <summary>
	/// The method name and its three parameters are all held as strings here, unlike the integer
	/// method_param fields of the skill tables.
	/// </summary>
	public class SpecialEffect
	{
		public int id;
		public string name;
		public string detail;
		public string EffectPosType;
		public string EffectCameraType;
		public string method_name;
		public string method_param_1;
		public string method_param_2;
		public string method_param_3;
	}

	public static List<SpecialEffect> mSpecialEffect = new List<SpecialEffect>();

	/// <summary>
	/// Item row whose key is the pair of m_item_type_id and id.
	/// </summary>
	public class Item
	{
		public int m_item_type_id;
		public int id;
		public int m_rare_id;
		public int m_attribute_id;
		public int usable;
		public int value;
		public int icon_atlas_no;
	}

	public static List<Item> mItem = new List<Item>();

	/// <summary>
	/// bidで特定のデータを返す
	/// </summary>
	/// <param name="mItemId">特徴する時に使うid. uint is cause name check.</param>
	/// <returns>Data</returns>
	public static Item GetItemData(int type, int mItemId)
	{
		// Both type and id must match, so the same id under different item types gives different
		// rows. The default branch of ItemTypeFind runs the same search without logging.
		Item ret = mItem.Find(delegate(Item x) {
			return x.id == mItemId && x.m_item_type_id == type;
		});
		
		if (ret == null)
			LanritecDebug.LogError("アイテム情報の取得に失敗 type:" + type + " ,mItemId:" + mItemId);
		
		return ret;
	}

	public class Awake
	{
		public int id;
		public int stage;
		public int substage;
		public int m_rare_id;
		public int max_level;
		public int unlock_m_char_skill_slot;
		public int equip_m_skill_stage_1;
		public int equip_m_skill_stage_2;
		public float buff_percentage;
	}

	public static List<Awake> mAwake = new List<Awake>();

	/// <summary>
	/// bidで特定のデータを返す
	/// </summary>
	/// <returns>int.</returns>
	/// <param name="awakeID">特徴する時に使うid. uint is cause name check.</param>
	public static Awake GetAwakeInfo(int awakeID)
	{
		Awake ret = mAwake.Find(delegate(Awake x) {
			return x.id == awakeID;
		});
		
		if (ret == null)
			LanritecDebug.LogError("覚醒情報の取得に失敗 awakeID:" + awakeID);
		
		return ret;
	}

	public class CharEvolution
	{
		public int id;
		public int m_char_id;
		public int from_m_evolution_id;
		public int to_m_evolution_id;
		public int require_m_item_type_id;
		public int require_m_item_id;
		public int require_value;
	}

	public static List<CharEvolution> mCharEvolution = new List<CharEvolution>();

	public class CharEvolutionItem
	{
		public int id;
		public int m_char_evolution_id;
		public int m_item_type_id;
		public int m_item_id;
		public int value;
	}

	public static List<CharEvolutionItem> mCharEvolutionItem = new List<CharEvolutionItem>();

	/// <summary>
	/// 特定の進化情報の取得
	/// </summary>
	/// <returns>The char evo info.</returns>
	/// <param name="mCharaId">M chara identifier.</param>
	/// <param name="evoID">Evo ID.</param>
	public static CharEvolution GetCharEvoInfo(int mCharaId, int evoID)
	{
		// Matches the character together with from_m_evolution_id, the step being evolved from,
		// rather than the row's own id.
		CharEvolution ret = mCharEvolution.Find(delegate(CharEvolution x) {
			return x.m_char_id == mCharaId && x.from_m_evolution_id == evoID;
		});
		if (ret == null)
			LanritecDebug.LogError("進化情報の取得に失敗 mCharaId:" + mCharaId + " ,evoID:" + evoID);
		
		return ret;
	}

	public static List<CharEvolutionItem> GetCharEvoItems(int mcEvoId)
	{
		// Returns every material row with this m_char_evolution_id, or an empty list when none
		// match.
		List<CharEvolutionItem> ret = mCharEvolutionItem.FindAll(x =>
			x.m_char_evolution_id == mcEvoId
		);
		
		if (ret == null)
			LanritecDebug.LogError("進化用アイテムリストの取得に失敗 mCharEvoId:" + mcEvoId);
		
		return ret;
	}

	public class Evolution
	{
		public int id;
		public int stage;
		public int substage;
		public int require_level;
		public int unlock_m_char_battle_type;
		public float buff_percentage;
	}

	public static List<Evolution> mEvolution = new List<Evolution>();

	/// <summary>
	/// Rows are told apart by type as well as by character and starting awake id; GetCharaAwakeData
	/// asks for type 1 or 2.
	/// </summary>
	public class CharAwake
	{
		public int id;
		public int m_char_id;
		public int from_m_awake_id;
		public int m_awake_id;
		public int type;
		public int require_m_item_type_id;
		public int require_m_item_id;
		public int require_value;
	}

	public static List<CharAwake> mCharAwake = new List<CharAwake>();

	public class CharAwakeItem
	{
		public int id;
		public int m_char_awake_id;
		public int m_item_type_id;
		public int m_item_id;
		public int value;
	}

	public static List<CharAwakeItem> mCharAwakeItem = new List<CharAwakeItem>();

	/// <summary>
	/// 進化情報の取得
	/// </summary>
	/// <returns>The evo info.</returns>
	/// <param name="evoID">Evo ID.</param>
	public static Evolution GetEvoInfo(int evoID)
	{
		Evolution ret = mEvolution.Find(delegate(Evolution x) {
			return x.id == evoID;
		});
		if (ret == null)
			LanritecDebug.LogError("進化情報の取得に失敗 evoID:" + evoID);
		
		return ret;
	}

	/// <returns>The chara awake.</returns>
	/// <param name="mCharaId">M chara identifier.</param>
	/// <param name="awakeId">Awake ID.</param>
	public static CharAwake GetCharaAwakeData(int mCharaId, int awakeId, bool isMaxAwake)
	{
		// isMaxAwake selects row type 2, otherwise type 1. Example: (10, 3, true) finds the type 2
		// row for character 10 whose from_m_awake_id is 3.
		int type = isMaxAwake ? 2 : 1;
		CharAwake ret = mCharAwake.Find(delegate(CharAwake x) {
			return x.m_char_id == mCharaId && x.from_m_awake_id == awakeId && x.type == type;
		});
		if (ret == null)
			LanritecDebug.LogError("キャラ覚醒情報の取得に失敗 mCharaId:" + mCharaId + 
				" ,awakeId:" + awakeId + ",type:" + type);
		
		return ret;
	}

	/// <returns>The chara awake item.</returns>
	/// <param name="charaAwakeId">Chara awake identifier.</param>
	public static CharAwakeItem GetCharaAwakeItem(int charaAwakeId)
	{
		// Only the first material row with this m_char_awake_id is returned, so any further rows
		// for the same awake entry are not seen here.
		CharAwakeItem ret = mCharAwakeItem.Find(delegate(CharAwakeItem x) {
			return x.m_char_awake_id == charaAwakeId;
		});
		if (ret == null)
			LanritecDebug.LogError("キャラ覚醒情報の取得に失敗 charaAwakeId:" + charaAwakeId);
		
		return ret;
	}

	public class Ability
	{
		public int id;
		public int name_id;
		public int explain_id;
		public string ability_category;
		public string target_type;
		public string attr_type;
		public string range_type;
		public string ability_effect_name;
		public float x_min;
		public float x_max;
		public float y_min;
		public float y_max;
		public float z_min;
		public float z_max;
		public float w_min;
		public float w_max;
		public int hit_count; //for enemy group hit count num
	}

	public static List<Ability> mAbility = new List<Ability>();


	public static Ability GetAbilityInfo(int abilityId)
	{
		Ability ret = mAbility.Find(delegate(Ability x) {
			return x.id == abilityId;
		});
		
		// A miss here is logged through LogErrorContinue rather than LogError, and null is still
		// returned.
		if (ret == null)
			LanritecDebug.LogErrorContinue("アビリティ情報の取得に失敗 id:" + abilityId);
		
		return ret;
	}

	public class IconItem
	{
		public int id;
		public int m_item_type_id;
		public int m_item_id;
	}

	public static List<IconItem> mIconItem = new List<IconItem>();

	/// <summary>
	/// Resolves an item type id and item id to the row they refer to. At most one data field is
	/// filled, and Type names which one. Type stays None, its default, when the lookup finds
	/// nothing.
	/// </summary>
	public class ItemTypeFind
	{
		public enum eType {
			None = 0,
			Item,
			Currency,
			Char,
			SkillActive,
			SkillPassive,
			UserStamina,
			UserExp,
		}
		public eType	Type;
		public Item		ItemData;
		public Currency	CurrencyData;
		public Char		CharData;
		public SkillActive		SkillActiveData;
		public SkillPassive		SkillPassiveData;
		public ApiDef.t_userData UserData;

		public ItemTypeFind(int item_type_id, int item_id)
		{
			switch (item_type_id)
			{
			// Card
			case 50:
			case 51:
			case 52:
			case 53:
			case 54:
				// Types 50 to 54 discard the caller's item id and replace it with a fixed currency
				// id per type, then search mCurrency by that id. Example: (52, 99) becomes
				// currency id 4, and Type becomes Currency only if such a row exists.
				switch (item_type_id) {
				case 50:	item_id = 2;	break;	// ap
				case 51:	item_id = 5;	break;	// 魔晶石
				case 52:	item_id = 4;	break;	// master_exp
				case 53:	item_id = 6;	break;	// フレンドポイント
				case 54:	item_id = 7;	break;	// エリクシルカード
				}

				CurrencyData = mCurrency.Find(d => d.id == item_id);
				if (CurrencyData != null)
				{
					Type = eType.Currency;
				}
				break;
			// Char
			case 101:
				// Type 101 searches characters by id. Note that 102 maps to passive skills and 103
				// to active skills below.
				CharData = mChar.Find(d => d.id == item_id);
				if (CharData != null)
				{
					Type = eType.Char;
				}
				break;
			// SkillActive
			case 103:
				SkillActiveData = mSkillActive.Find(d => d.id == item_id);
				if (SkillActiveData != null)
				{
					Type = eType.SkillActive;
				}
				break;
			// SkillPassive
			case 102:
				SkillPassiveData = mSkillPassive.Find(d => d.id == item_id);
				if (SkillPassiveData != null)
				{
					Type = eType.SkillPassive;
				}
				break;
			// Types 200 and 201 need no lookup. They take the current user record from
			// DataUserInfo.Data.User, ignore item_id, and always set Type.
			case 200:
				UserData = DataUserInfo.Data.User;
				Type = eType.UserStamina;
				break;
			case 201:
				UserData = DataUserInfo.Data.User;
				Type = eType.UserExp;
				break;
			// Item
			default:
				// Every other type id is treated as a plain item, matched on both id and type as
				// in GetItemData.
				ItemData = mItem.Find(d => d.id == item_id && d.m_item_type_id == item_type_id);
				if (ItemData != null)
				{
					Type = eType.Item;
				}
				break;
			}
		}
	}

	/// <summary>
	/// 枠・キラを付けずに表示するアイテム種別 (m_item_type_id)
	/// 値は同じ判定を数値で書いている箇所(UIMulti_PartyWait, UIShopItem)の 52,50,53,51,54,102,103。
	/// コイン=52 は UICharaScene.ShowGuidePopup_Coin による。
	/// </summary>
	public enum ePresentType
	{
		/// <summary>
		/// These values coincide with item type ids that ItemTypeFind handles: 50 to 54 are its
		/// currency types, and 102 and 103 its skill types.
		/// </summary>
		EvoMaterial		= 50,
		Stamina			= 51,
		Coin			= 52,
		Tension			= 53,
		VoiceCoin		= 54,
		EvoExpMaterial	= 102,
		ExClassMaterial	= 103,
	}

	/// <summary>
	/// マスターデータの値に名前を付ける定義 (using static DataMaster.EnumExtend で取り込む)
	/// </summary>
	public static class EnumExtend
	{
		/// <summary>
		/// アイテムの区分。種別ID(m_item_type_id)として int で渡すので定数で持つ
		/// </summary>
		public static class eItemScope
		{
			/// <summary>
			/// LvupProduct and Coin share the value 1. These are int constants, not enum members,
			/// so the duplicate compiles, and which one applies depends on whether the value is
			/// used as a type id or an item id.
			/// </summary>
			public const int LvupProduct	= 1;		///< レベルアップ素材 (UICharaContants_Level: ItemType == 1)
			public const int CharaAwake	= 2;		///< 覚醒素材。アイテムIDはレアリティ (GetKiraNameでレア別のキラ)
			public const int Roomna		= 100;	///< キャラ解放素材 (UIChara_ListItem: GetItemData(100, required_m_item_id))
			public const int Coin		= 1;		///< コインのアイテムID (種別52と組: UICharaScene.ShowGuidePopup_Coin)
		}

		/// <summary>
		/// Levelマスターの種類 (Level.kind : 1=ユーザーレベル, 2=キャラレベル)
		/// </summary>
		public enum eStatusLv
		{
			UserLv		= 1,
			/// <summary>
			/// PlayerLv is the kind value 2 that GetMaxCharLevel scans for.
			/// </summary>
			PlayerLv	= 2,
		}
	}

	public enum eExchangeKind
	{
		/// <summary>
		/// Dia is 1 and Crystal 2; GetExchangeInfo compares them with Exchange.kind by casting to
		/// int.
		/// </summary>
		Dia = 1,
		Crystal,
	}

	public class Exchange
	{
		public int id;
		public int kind;
		public int m_item_type_id;
		public int m_item_id;
		public int exchange_m_item_type_id;
		public int exchange_m_item_id;
		public int exchange_value;
	}

	public static List<Exchange> mExchange = new List<Exchange>();

	public static int GetExchangeInfo(eExchangeKind kind, int item_type, int item_id)
	{
		// Collects every row for this kind, item type and item id so the count can be checked; the
		// exchange is accepted only when exactly one row matches.
		List<Exchange> ret = mExchange.FindAll(x =>
				x.kind == (int)kind &&
				x.m_item_type_id == item_type &&
				x.m_item_id == item_id
			);
		
		// Zero matches and several matches both log and return 0, so callers get 0 whenever a
		// check fails.
		if (ret.Count != 1)
		{
			LanritecDebug.LogErrorContinue(string.Format("アイテム変換データ数が異常({3}件Hit) kind:{0} item_type:{1} int item_id:{2}",
				kind.ToString(), item_type, item_id, ret.Count));
			return 0;
		}

		int exchangeItemType;
		int exchangeItemId;

		// Each kind expects one target item: Dia expects type 50 id 1 and Crystal type 54 id 1. A
		// kind value outside the enum logs and returns 0.
		switch (kind)
		{
		case eExchangeKind.Dia:
			exchangeItemType	= 50;
			exchangeItemId		= 1;
			break;
		case eExchangeKind.Crystal:
			exchangeItemType	= 54;
			exchangeItemId		= 1;
			break;
		default:
			LanritecDebug.LogErrorContinue(string.Format("為替種別が不正 kind:{0} item_type:{1} int item_id:{2}",
				kind.ToString(), item_type, item_id));
			return 0;
		}

		// The single row must point at that expected target. Example: kind Crystal with a row
		// whose exchange_m_item_type_id is 54, exchange_m_item_id 1 and exchange_value 30 returns
		// 30; a target type of 50 instead logs and returns 0.
		if (ret[0].exchange_m_item_type_id != exchangeItemType ||
			ret[0].exchange_m_item_id != exchangeItemId)
		{
			LanritecDebug.LogErrorContinue(string.Format("取得するアイテムが異常 kind:{0} item_type:{1} int item_id:{2}",
				kind.ToString(), item_type, item_id));
			return 0;
		}

		return ret[0].exchange_value;
	}

	public class Event
	{
		public int id;
		public int kind;
		public long start;
		public long end;
	}

	public static List<Event> mEvent = new List<Event>();

	/// <summary>
	/// Links a character to an event through m_event_id, with an int magnification per character.
	/// </summary>
	public class EventChar
	{
		public int id;
		public int m_event_id;
		public int m_char_id; /*キャラクターid*/
		public int magnification;
	}

	public static List<EventChar> mEventChar = new List<EventChar>();

	public class EventCurrency
	{
		public int id;
		public int m_event_id;
	}

	public static List<EventCurrency> mEventCurrency = new List<EventCurrency>();
}
