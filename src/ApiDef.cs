/*
 * Converts server responses into client-side game state. Each nested serializable type mirrors a
 * JSON object with every value as a string, and a paired *Data type holds the parsed ints, enums,
 * floats and lists. Public SetValue_* entry points take the deserialized arrays and parse each
 * field through LanritecUtilSmallThings, where a failed parse throws and aborts that conversion.
 * They recurse into nested arrays and write into shared static holders such as DataUserInfo.Data,
 * DataQuest.Data, DataGacha.Data, DataBattle, DataStore.Data and DataMission.Data. While
 * converting, the code derives values the server does not send: character stats and combat power
 * from DataMaster rows, skill parameters, grouped gacha probabilities, mission badge flags and
 * stamina countdowns. Master tables such as DataMaster.mChar and mAbility must be loaded before
 * characters, enemies, skills or gacha steps are converted, and several setters end by refreshing
 * UI or the tutorial start flag.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

/// <summary>
/// ApiDef is used only as a container. Its nested types and static methods are reached without
/// creating an instance, and all shared state lives in the external Data holders it writes to.
/// </summary>
public class ApiDef
{
    #region ClassDef

    /// <summary>
    /// Every field stays a string. Unlike most serializable types here, this class has no typed
    /// counterpart or SetValue converter for it.
    /// </summary>
    [Serializable]
    public class file_list{
        public string file_name;
        public string file_size;
        public string hash;
        public string compare_contents;
        public string compare_download;
        public string url;
        public string type;
        public string is_download;
    };

    /// <summary>
    /// Kept as strings with no typed counterpart or converter in this class, so expire is not
    /// parsed here.
    /// </summary>
    [Serializable]
    public class t_session
    {
        public string session_id;
        public string expire;
    }

    /// <summary>
    /// Converted by SetValue_t_login_reward. id, type, end_time and order must each parse as int or
    /// a bare exception is thrown, and reward goes through SetValueArray_t_reward.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   login_rewardDef@@>*/
    public class t_login_reward     /*!< ログインリワードマスタ */
    {
        public string id;
        public string type;
        public string end_time;
        public string order;
        public t_reward[] reward;
    }
    /// <summary>
    /// Parsed form stored in DataUserInfo.Data.LoginRewardList. reward is always a list, and it is
    /// empty when the source array is null, empty, or its first entry has no item_id.
    /// </summary>
    public class t_login_rewardData     /*!< ログインリワードマスタ */
    {
        public int id;                /*!< ログインリワードID */
        public int type;              /*!< ログインリワード画像指定用Assetbundle名 */
        public int end_time;          /*!< ログインリワード終了時間 */
        public int order;             /*!< ログインリワード表示ソート順 */
        public List<t_rewardData> reward;        /*!< 最大で5件表示する */
    }
    /// <summary>
    /// Raw player record. SetValue_t_user parses every field in declaration order and stops at the
    /// first value that fails to convert.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   userDef@@>*/
    public class t_user     /*!< プレイヤー情報テーブル */
    {
        public string id;            /*!<ユーザーID */
        public string level;                 /*!<ユーザーレベル */
        public string exp;                   /*!<ユーザー経験値 */
        public string name;                  /*!<名前 */
        public string last_name_modified_time;  /*!<名前最終更新時間 */
        public string comment;               /*!<ユーザーコメント */
        public string time_difference;       /*!<サーバー時間との時差 */
        public string m_rank_id;             /*!<ユーザーランク(マスタ参照ランク) */
        public string m_region_id;           /*!<設定した国 */
        public string stamina;               /*!<ユーザースタミナ */
        public string over_stamina;                   /*!<スタミナカンスト時　最大値を超えているスタミナ数を一時保管 */
        public string max_stamina;           /*!<ユーザーの最大スタミナ */
        /// <summary>
        /// UpdateStamina reads this after parsing. A value of 0 means stamina is already full; any
        /// other value is multiplied by 1000 and compared against the current server time.
        /// </summary>
        public string stamina_recovery_time;     /*!<スタミナが完全回復する時間 */
        public string t_guild_id;            /*!<設定したギルド */
        public string m_language_id;         /*!<設定した言語 */
        public string unique_id;
        public string open_id;
        public string shop_agree;           /*!< ショップ利用規約に同意したか */
        public string profile_t_char_id;    /*!< プロフィール設定キャラ */
        public string bbs_m_char_id;        /*!< プロフィール設定キャラ */
        public string helper_t_char_id;        /*!< ヘルパー */
        public string bbs_m_icon_item_id;        /*!< アイコン */
    };
    /// <summary>
    /// Parsed player record kept in DataUserInfo.Data.User. The server does not send the two
    /// *RemainTime fields; UpdateStamina recomputes them from StaminaRecoveryTime.
    /// </summary>
    public class t_userData     /*!< プレイヤー情報テーブル */
    {
        public int Id;                        /*!<ユーザーID */
        public int Level;                     /*!<ユーザーレベル */
        public int Exp;                       /*!<ユーザー経験値 */
        public string Name;                      /*!<名前 */
        public int LastNameModifiedTime;      /*!<名前最終更新時間 */
        public string Comment;                   /*!<ユーザーコメント */
        public int TimeDifference;            /*!<サーバー時間との時差 */
        public int Rank;                      /*!<ユーザーランク(マスタ参照ランク) */
        /// <summary>
        /// Filled through Str2enum into Define.eRegion rather than as a plain int.
        /// </summary>
        public Define.eRegion Region;         /*!<設定した国 */
        public int Stamina;                   /*!<ユーザースタミナ */
        public int over_stamina;                   /*!<スタミナカンスト時　最大値を超えているスタミナ数を一時保管 */
        public int StaminaMax;                /*!<ユーザーの最大スタミナ */
        /// <summary>
        /// Parsed with Str2long. UpdateStamina multiplies it by 1000, so a 32-bit field would
        /// overflow for timestamps in seconds.
        /// </summary>
        public long StaminaRecoveryTime;       /*!<スタミナが完全回復する時間 */
        /// <summary>
        /// Seconds until the next point. UpdateStamina sets it to the remaining seconds modulo 300,
        /// or 0 once fully recovered.
        /// </summary>
        public int StaminaNextRecovRemainTime; /*!<スタミナ次回回復時間　UI表示用に上のTimeから算出して格納 */
        /// <summary>
        /// Total seconds until full, set by UpdateStamina. UpdateStamina also compares its previous
        /// value with the new one to decide whether to refresh the stamina UI.
        /// </summary>
        public int StaminaFullRecovRemainTime; /*!<スタミナ全回復時間　UI表示用に上のTimeから算出して格納 */
        public int Guild;                     /*!<設定したギルド */
        public int Language;                  /*!<設定した言語 */
        public string UniqueId;
        public string OpenId;
        public int ShopAgree;           /*!< ショップ利用規約に同意したか */
        public int Profile_t_char_id;    /*!< プロフィール設定キャラ */
        public int bbs_m_char_id;           /*!< プロフィール設定キャラ */
        public int helper_t_char_id;     /*!< ヘルパー */
        public int bbs_m_icon_item_id;      /*!< アイコン */
    };
    /// <summary>
    /// Parsed by SetValue_t_currency; all three values must be ints.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   currencyDef@@>*/
    public class t_currency     /*!< 通貨テーブル */
    {
        public string t_user_id;     /*!<ユーザーID */
        public string m_currency_id; /*!<通貨のマスタID */
        public string value;         /*!<通貨の残数 */
    };
    /// <summary>
    /// Stored in DataUserInfo.Data.CurrencyArray at the index equal to Id, and only for Ids 1
    /// through 7.
    /// </summary>
    public class t_currencyData     /*!< 通貨テーブル */
    {
        public int UserId;            /*!<ユーザーID */
        public int Id;                /*!<通貨のマスタID */
        public int Value;             /*!<通貨の残数 */
    };
    /// <summary>
    /// Raw character row. SetValue_t_char parses every field, including the four skill slots.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   charDef@@>*/
    public class t_char     /*!< ユーザーのキャラクター */
    {
        public string id;                /*!<ユーザーのキャラクターのID */
        public string t_user_id;         /*!<ユーザーID */
        public string m_char_id;         /*!<キャラID */
        public string m_evolution_id;    /*!<進化段階ID */
        public string m_awake_id;        /*!<覚醒段階ID */
        /// <summary>
        /// Parsed into MaxAwake. GetLerpCharData treats any nonzero value as fully awakened, and
        /// the combat point then scores evolution special attacks instead of normal ones.
        /// </summary>
        public string max_awake;         /*!<1以上ならキャラ上限解放済み */
        public string level;             /*!<キャラのレベル */
        public string exp;               /*!<キャラの経験値 */
        /// <summary>
        /// skill_1 to skill_4 fill Skill[0] to Skill[3]. SetValue_help_user matches these values
        /// against t_skillData.Id, so they refer to the user's skill rows, not master ids.
        /// </summary>
        public string skill_1;           /*!< スキル1 */
        public string skill_2;           /*!< スキル2 */
        public string skill_3;           /*!<固有スキル1 */
        public string skill_4;           /*!<固有スキル2 */
    };
    /// <summary>
    /// レベルアップ時の補正なしの戦闘力用データ
    /// </summary>
    public class t_charData     /*!< ユーザーのキャラクター */
    {
        /// <summary>
        /// Parsed character. SetValue_t_char fills the scalar fields, and callers such as
        /// GetLerpCharDataPlayer then fill Lerp.
        /// </summary>
        public int Id;                /*!<ユーザーのキャラクターのID */
        public int UserId;            /*!<ユーザーのID */
        public int CharId;            /*!<キャラID */
        public int EvolutionId;       /*!<進化段階ID */
        public int AwakeId;           /*!<覚醒段階ID */
        public int MaxAwake;          /*!<ユーザーがこのキャラの覚醒を限界突破させた */
        public int Level;             /*!<キャラのレベル */
        public long Exp;               /*!<キャラの経験値 */
        /// <summary>
        /// Always four slots, written by index in SetValue_t_char; an array replaced with fewer
        /// slots would make that method throw.
        /// </summary>
        public int[] Skill = new int[4];    /*!<スキル */
        /// <summary>
        /// Stats written by GetLerpCharData. SetValue_t_char alone leaves this object at its
        /// defaults.
        /// </summary>
        public LerpCharData Lerp = new LerpCharData();   /*!<計算済みデータ */
    };
    /// <summary>
    /// Stats derived by GetLerpCharData from master minimum and maximum values. Fields filled with
    /// eFloorType.Digit1 are rounded down to one decimal place.
    /// </summary>
    public class LerpCharData
    {
        public int Hp;                      /*!< 最大HP */
        public float Critical;              /*!< クリティカル率 */
        public float Speed;                 /*!< 素早さ補正 */
        public float Rapid;                 /*!< ラピッド確率 */
        public float AntiRapid;             /*!< ラピッド回避確率 */
        public float AntiSmash;             /*!< スマッシュ回避確率 */
        public float AntiSmashAdd;          /*!< スマッシュ回避確率の底上げ値 */
        public int Defence;                 /*!< 物理防御力 */
        public int Attack;                  /*!< 物理攻撃力 */
        public float SmashPower;            /*!< スマッシュ補正 */
        public int Rush;                    /*!< 連携値 */
        public int RushCount;               /*!< 最初の連携回数 */
        /// <summary>
        /// One inner list per entry in the master sp_attack_type list, each holding x, y, z and w
        /// in that order. A negative type gives four zeros, and CalculateCombatPoint reads only
        /// index 3, the w value.
        /// </summary>
        public List<List<float>> SpAttack = new List<List<float>>();       /*!< 必殺技 */
        /// <summary>
        /// Same layout as SpAttack but built from evo_sp_attack_type. Combat power uses it only
        /// when the character counts as fully awakened.
        /// </summary>
        public List<List<float>> EvoSpAttack = new List<List<float>>();    /*!< 進化必殺技 */
        public int SpGetPoint;     /*!< 必殺ゲージ貯蓄Pt */
        public int FusionAttack;            /*!< フュージョン攻撃力 */
        public int FusionDefCut;   /*!< フュージョンで攻撃を受けた時の被害低減値 */
        /// <summary>
        /// Set last by CalculateCombatPoint. If GetLerpCharData returns early on a missing master
        /// row, this keeps whatever value it had before.
        /// </summary>
        public int CombatPoint;             /*!< 戦闘力 */
        /// <summary>
        /// The level the stats were computed at. It can differ from the character's own level when
        /// GetLerpCharDataPlayerLevel is used.
        /// </summary>
        public int Level;                   /*!< キャラレベル */
    };
    /// <summary>
    /// Raw deck row with four character slot ids.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   deckDef@@>*/
    public class t_deck     /*!< デッキ情報 */
    {
        public string t_user_id;     /*!<ユーザーID */
        public string no;            /*!<管理No */
        public string main;          /*!<メイン表示 */
        public string t_char_id_1;   /*!<デッキに入っているキャラID */
        public string t_char_id_2;
        public string t_char_id_3;
        public string t_char_id_4;
    };
    /// <summary>
    /// Parsed deck, stored in DataUserInfo.Data.DeckList at index No when No is 3 or less.
    /// </summary>
    public class t_deckData     /*!< デッキ情報 */
    {
        public int UserId;            /*!<ユーザーID */
        public int No;                /*!<管理No */
        public int IsMain;            /*!<メイン表示 */
        /// <summary>
        /// Resolved from UserCharId in SetValue_t_deck, one DataUserInfo.GetCharDtatRef result per
        /// slot.
        /// </summary>
        public DataUserInfo.CharDtatRef[] CharData;     /*!<デッキに入っているキャラID */
        public int[] UserCharId = new int[4];     /*!<デッキに入っているキャラID */
    };
    /// <summary>
    /// Raw skill row. type is parsed with Str2enum into eSkillMaster, whose members are 1 for
    /// Active and 2 for Passive.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   ユーザースキル@@>*/
    public class t_skill     /*!< スキル編成テーブル */
    {
        public string id;        /*!<ユーザーのスキルのID */
        public string t_user_id; /*!<ユーザーID */
        public string type;      /*!<スキル分類  1=>spスキル 2=>固有スキル */
        public string m_skill_id;        /*!<スキルID */
        public string level;     /*!<レベル */
        public string exp;       /*!<経験値 */
    };
    /// <summary>
    /// Parsed skill row, kept in DataUserInfo.Data.SkillList and in help_userData.skills.
    /// </summary>
    public class t_skillData     /*!< スキル編成テーブル */
    {
        public int Id;            /*!<ユーザーのスキルのID */
        public int UserId;        /*!<ユーザーのID */
        public eSkillMaster Type; /*!<スキル分類  1=>spスキル 2=>固有スキル */
        public int SkillId;        /*!<スキルID */
        public int Level;         /*!<レベル */
        public int exp;           /*!<経験値 */
        /// <summary>
        /// SetValue_t_skill replaces the initializer's object with the result of GetLerpSkillData.
        /// That result is null for skill id 0 or when the master entry is missing.
        /// </summary>
        public LerpSkillData Lerp = new LerpSkillData();
    };
    /// <summary>
    /// One ability of an active skill, scaled to the skill level by LerpActiveSkillLevel.
    /// </summary>
    public class LerpActiveSkill
    {
        public DataMaster.Ability Ability;      /*!<個別計算済みパラメータ */
        /// <summary>
        /// x, y, z and w come from LerpSkillLevel, which truncates to a whole number, so they hold
        /// integral values. They stay 0 when Ability is null.
        /// </summary>
        public float x;     /*!<@@LYRIC_LANG{x つよさ1}LYRIC_LANG@@ */
        public float y;     /*!<@@LYRIC_LANG{y つよさ2}LYRIC_LANG@@ */
        public float z;     /*!<@@LYRIC_LANG{z つよさ3}LYRIC_LANG@@ */
        public float w;     /*!<@@LYRIC_LANG{w つよさ4}LYRIC_LANG@@ */
    };
    /// <summary>
    /// Skill values at a given level, built by GetLerpSkillData. Active skills fill SkillActive,
    /// parameter and three LerpActive entries; passive skills fill SkillPassive, type and
    /// parameter.
    /// </summary>
    public class LerpSkillData
    {
        public int skill_id;
        public eSkillMaster skill_type;
        public DataMaster.SkillActive SkillActive;
        public DataMaster.SkillPassive SkillPassive;
        /// <summary>
        /// 0 for active skills; for passive skills it is the master param_type cast to int.
        /// </summary>
        public int type;       /*!<タイプ */
        public int parameter;       /*!<個別計算済みパラメータ */
        /// <summary>
        /// Three entries, from method_param_1 to method_param_3 in order. An entry is null when its
        /// ability id is 0 or less.
        /// </summary>
        public List<LerpActiveSkill> LerpActive;       /*!<個別計算済みパラメータ */
    };
    /// <summary>
    /// Raw inventory row; every field must parse as int.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   itemDef@@>*/
    public class t_item     /*!< ユーザーのアイテム所持情報テーブル */
    {
        public string t_user_id; /*!<ユーザーID */
        public string id;        /*!<ユーザーアイテムのID */
        public string item_type_id;      /*!<アイテムタイプID */
        public string item_id;   /*!<アイテムID */
        public string num;       /*!<アイテムの残数 */
    };
    /// <summary>
    /// Parsed row, stored in DataUserInfo.Data.ItemList.
    /// </summary>
    public class t_itemData     /*!< ユーザーのアイテム所持情報テーブル */
    {
        public int UserId;            /*!<ユーザーID */
        public int UserItemId;        /*!<ユーザーアイテムのID */
        public int ItemType;          /*!<アイテムタイプID */
        public int ItemId;            /*!<アイテムID */
        public int Num;               /*!<アイテムの残数 */
    };
    /// <summary>
    /// Raw present entry; items is the nested reward array.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   presentDef@@>*/
    public class t_present     /*!< プレゼント情報テーブル */
    {
        public string t_user_id; /*!<ユーザーID */
        public string id;    /*!<プレゼントID */
        public string name;  /*!<プレゼント名称 */
        public string description;   /*!<プレゼント内容 */
        public string receipt_at;    /*!<受け取りリミット */
        public t_reward[] items;         /*!<アイテム */
    };
    /// <summary>
    /// Parsed present. The present box, the present history, and the mission and campaign receive
    /// lists all use it.
    /// </summary>
    public class t_presentData     /*!< プレゼント情報テーブル */
    {
        public int UserId;            /*!<ユーザーID */
        public int PresentId;     /*!<プレゼントID */
        public string PresentName;       /*!<プレゼント名称 */
        public string PresentDescription;        /*!<プレゼント内容 */
        public int PresentReceiptAt;         /*!<受け取りリミット */
        /// <summary>
        /// Always a list after conversion, and empty when no items are given.
        /// </summary>
        public List<t_rewardData> Item;              /*!<アイテム */
    };
    /// <summary>
    /// Raw level-up result; open_quest holds nested arrays of unlocked quests.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   user_levelup_dataDef@@>*/
    public class user_levelup_data
    {
        public string is_levelup;        /*!<レベルアップしているかどうか(0 or 1) */
        public string before_user_level;         /*!<レベルアップ前ユーザーランク */
        public string before_user_exp;               /*!<レベルアップ前ユーザー経験値 */
        public string before_max_stamina;            /*!<レベルアップ前ユーザースタミナ上限値 */
        public string after_user_level;          /*!<レベルアップ後ユーザーランク */
        public string after_user_exp;                /*!<レベルアップ後ユーザー経験値 */
        public string after_max_stamina;             /*!<レベルアップ後ユーザースタミナ上限値 */
        public string add_user_exp;              /*!<レベルアップ前の経験値 + 加算された経験値 */
        public levelup_open_quest[] open_quest;         /*!<開放されたクエスト情報 ※レベルアップステータスのみに表示 */
        public string before_use_stamina;        /*!<レベルアップ前に消費したスタミナ ※レベルアップステータスのみに表示 */
    };
    /// <summary>
    /// Parsed level-up result. It lands on DataBattle.BattleEnd, DataBattle.BattleRaid or
    /// DataUserInfo.Data, depending on which public setter converts it.
    /// </summary>
    public class user_levelup_dataData
    {
        public int is_levelup;        /*!<レベルアップしているかどうか(0 or 1) */
        public int before_user_level;         /*!<レベルアップ前ユーザーランク */
        public int before_user_exp;               /*!<レベルアップ前ユーザー経験値 */
        public int before_max_stamina;            /*!<レベルアップ前ユーザースタミナ上限値 */
        public int after_user_level;          /*!<レベルアップ後ユーザーランク */
        public int after_user_exp;                /*!<レベルアップ後ユーザー経験値 */
        public int after_max_stamina;             /*!<レベルアップ後ユーザースタミナ上限値 */
        public int add_user_exp;              /*!<レベルアップ前の経験値 + 加算された経験値 */
        public List<levelup_open_questData> open_quest;       /*!<開放されたクエスト情報 ※レベルアップステータスのみに表示 */
        public int before_use_stamina;        /*!<レベルアップ前に消費したスタミナ ※レベルアップステータスのみに表示 */
    };
    /// <summary>
    /// Raw group of quests unlocked by a level-up, grouped by quest_type.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   levelup_open_questDef@@>*/
    public class levelup_open_quest  /*!< レベルアップ時、スタミナ最大値変動時の、解禁クエスト情報 */
    {
        public string quest_type;
        public open_quest[] quest_list;
    };
    /// <summary>
    /// Parsed group, filled by SetValue_levelup_open_quest.
    /// </summary>
    public class levelup_open_questData  /*!< レベルアップ時、スタミナ最大値変動時の、解禁クエスト情報 */
    {
        public int quest_type;        /*!<クエスト種別　1、メインクエスト、2、エクストラクエスト */
        public List<open_questData> quest_list;
    };
    /// <summary>
    /// Raw quest unlock entry; group_id and difficulty_id must both parse as int.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   open_questDef@@>*/
    public class open_quest  /*!< レベルアップ時、スタミナ最大値変動時の、解除クエスト情報 */
    {
        public string group_id;
        public string difficulty_id;
    };
    public class open_questData  /*!< レベルアップ時、スタミナ最大値変動時の、解除クエスト情報 */
    {
        public int group_id;          /*!<クエストグループID */
        public int difficulty_id;     /*!<難易度 */
    };
    /// <summary>
    /// Raw endurance battle reward tier; SetValueArray_t_reward converts reward.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   reward_endure_listDef@@>*/
    public class reward_endure_list  /*!< 耐久戦終了時の報酬情報*/
    {
        public string endure_count;
        public t_reward[] reward;
    };
    /// <summary>
    /// Parsed tier, filled through the public SetValueArray_reward_endure_list.
    /// </summary>
    public class reward_endure_listData  /*!< 耐久戦終了時の報酬情報*/
    {
        public int endure_count;
        public List<t_rewardData> reward;
    };
    /// <summary>
    /// 期間限定クエスト管理　本仕様で使うAPIは「/m/quest/*extra_list」。「quest情報のみ最新にしたい時」は「/m/quest/part_update_extra_list」を使用
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   extra_listDef@@>*/
    public class extra_list
    {
        /// <summary>
        /// SetValueArray_t_extra_list_part_update uses group_id as the key when it replaces an
        /// existing entry.
        /// </summary>
        public string group_id;
        public string start_date;
        public string end_date;
        public string play_count;
        public string today_play_count;
        public string is_helper;
        public string damage_coefficient;
        public string time_count;
        /// <summary>
        /// Converted as a nested quest_info array, which also computes stats and skills for every
        /// enemy listed.
        /// </summary>
        public quest_info[] quest;
        public string story_id;
    };
    /// <summary>
    /// Parsed limited-time quest group, stored in DataQuest.Data.ExtraQuest.
    /// </summary>
    public class extra_listData
    {
        public int group_id;          /*!<クエストグループID */
        public int start_date;        /*!<クエスト公開終了日(unixtimestamp) */
        public int end_date;          /*!<クエスト公開終了日(unixtimestamp) */
        public int play_count;        /*!<クエスト毎回数リミット 0で制限なし */
        public int today_play_count;          /*!<クエスト毎プレイ回数 */
        public int is_helper;         /*!<サポート権指定 0でド不可、1でフレンド サポート権使用不可 */
        /// <summary>
        /// Parsed with Str2float, the only float field in this type.
        /// </summary>
        public float damage_coefficient;  /*!<ダメージ係数 APIで指定した値をそのままダメージに乗算*/
        public int time_count;        /*!<チャレンジ回数(0で無制限、1以上で回数指定) */
        public List<quest_infoData> quest;          /*!<quest情報 */
        public int story_id;          /*!<ストーリーID */
    };
    /// <summary>
    /// Raw campaign extension for a quest group; all four values must parse as int.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   extra_campaign_listDef@@>*/
    public class extra_campaign_list
    {
        public string quest_group_id;
        public string start_date;
        public string end_date;
        public string add_play_count;
    };
    /// <summary>
    /// Parsed form, filled by SetValue_extra_campaign_list.
    /// </summary>
    public class extra_campaign_listData
    {
        public int quest_group_id;     /*!<クエスト専用キャンペーンクエストID */
        public int start_date;         /*!<クエスト専用キャンペーン開始時間 */
        public int end_date;               /*!<クエスト専用キャンペーン終了時間 */
        public int add_play_count;     /*!<クエストプレイ回数の拡張値 */
    };
    /// <summary>
    /// メインクエスト管理
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   m_mapDef@@>*/
    public class m_map
    {
        /// <summary>
        /// Raw main quest map. SetValue_m_map converts the stages, star rewards and obtainable
        /// characters together with it.
        /// </summary>
        public string map_id;
        public string x;
        public string y;
        /// <summary>
        /// scale is parsed as float; the other values in this type are parsed as ints, except
        /// title_bg, which stays a string.
        /// </summary>
        public string scale;
        public t_stage[] stage;
        public map_star_reward_list[] map_star_reward;
        public string title_bg;
        public map_get_char[] get_chars;
    };
    /// <summary>
    /// Parsed map, stored in DataQuest.Data.MapData. The part-update setter replaces only entries
    /// inside stage.
    /// </summary>
    public class m_mapData
    {
        public int map_id;            /*!<メインクエスト管理 */
        public int x;                 /*!<座標 */
        public int y;                 /*!<座標 */
        public float scale;           /*!<コード内で使う　座標系スケール変動 */
        public List<t_stageData> stage;             /*!<メインクエスト管理 */
        public List<map_star_reward_listData> map_star_reward;               /*!<難易度毎のマップ獲得星数、及びマップ報酬情報 */
        public string title_bg;           /*!<背景画像 */
        public List<map_get_charData> get_chars;         /*!<獲得可能なキャラクター一覧 */
    };
    /// <summary>
    /// Raw stage; quest and progress_data are nested arrays.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   t_stageDef@@>*/
    public class t_stage  /*!< ステージ情報 */
    {
        public string stage_id;          /*!<ステージID*/
        public string x;             /*!<座標X */
        public string y;             /*!<座標Y */
        public string is_boss;
        public quest_info[] quest;               /*!<ステージ内クエストリスト */
        public progress_list[] progress_data;                   /*!<進捗情報リスト */
    };
    /// <summary>
    /// Parsed stage. The map part update uses stage_id as the key when it replaces a stage.
    /// </summary>
    public class t_stageData  /*!< ステージ情報 */
    {
        public int stage_id;      /*!<ステージID*/
        public int x;             /*!<座標X */
        public int y;             /*!<座標Y */
        public int is_boss;           /*!<EXボスの解禁フラグ 0でロック 1で解禁 */
        public List<quest_infoData> quest;           /*!<ステージ内難易度毎のクエストリスト */
        public List<progress_listData> progress_data;         /*!<進捗情報リスト */
    };
    /// <summary>
    /// Raw progress entry for one difficulty.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   progress_listDef@@>*/
    public class progress_list  /*!< 進捗情報リスト */
    {
        public string difficulty_id;         /*!<難易度 */
        public string progress;             /*!<進捗情報 */
    };
    /// <summary>
    /// Parsed progress for one difficulty.
    /// </summary>
    public class progress_listData  /*!< 進捗情報リスト */
    {
        public int difficulty_id;         /*!<難易度 */
        public int progress;              /*!<進捗情報 */
    };
    /// <summary>
    /// Raw list of quests for one difficulty.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   quest_infoDef@@>*/
    public class quest_info  /*!< 難易度毎のクエスト情報 */
    {
        public string difficulty_id;
        public t_quest[] quest_list;
    };
    /// <summary>
    /// Parsed difficulty bucket, filled by SetValue_quest_info.
    /// </summary>
    public class quest_infoData  /*!< 難易度毎のクエスト情報 */
    {
        public int difficulty_id;         /*!<クエスト難易度 */
        public List<t_questData> quest_list;
    };
    /// <summary>
    /// Raw quest definition with its rewards, unlock rules and enemy setups.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   t_questDef@@>*/
    public class t_quest
    {
        public string quest_id;
        public string group_id;
        public string stamina;
        public t_reward[] drop_reward;
        public string is_new;
        public string max_star;
        public string char_level;
        /// <summary>
        /// SetValue_t_quest converts this only when its quest_id is non-null, so a null quest_id
        /// marks it as absent.
        /// </summary>
        public precondition_list precondition;
        public string weakness_id;
        public string banner_list_id;
        /// <summary>
        /// Converted only when its char_id is non-null; otherwise the parsed boss_data stays null.
        /// </summary>
        public t_enemy boss_data;
        public string boss_detail_scale;
        public string combat_value;
        public t_enemy[] enemy_data;
    };
    /// <summary>
    /// Parsed quest. Building it runs stat and skill calculation for the boss and for every enemy.
    /// </summary>
    public class t_questData
    {
        public int quest_id;          /*!<クエストID */
        public int group_id;          /*!<クエストグループID */
        public int stamina;           /*!<消費スタミナ */
        public List<t_rewardData> drop_reward;        /*゜<ドロップ報酬リスト　対戦準備画面のみで表示される情報 */
        public int is_new;            /*!<NEW表示フラグ 0で非表示、1で表示 ※ユーザーベースで未クリアクエストの最新地点にあるものにプラスするフラグ */
        public int max_star;          /*!<獲得可能なスターの最大数 */
        public int char_level;            /*!<このクエストでのキャラレベル上限値 */
        /// <summary>
        /// null when the raw precondition has no quest_id.
        /// </summary>
        public precondition_listData precondition;               /*!<開放条件 クエストIDが0以上だとアンロック表示 */
        public int weakness_id;       /*!<クエストの属性*/
        public int banner_list_id;    /*!<クエストプレイ前に表示するバナー画像群 */
        /// <summary>
        /// null when the raw boss entry has no char_id.
        /// </summary>
        public t_enemyData boss_data;        /*!<ボスデータ */
        public float boss_detail_scale; /*!< ボス詳細表示のサイズ */
        public int combat_value;      /*!<戦闘力表示 クライアント側で計算しような */
        public List<t_enemyData> enemy_data;        /*!<エネミーデータ */
    };
    /// <summary>
    /// Raw character obtainable on a map, per difficulty.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   map_get_charDef@@>*/
    public class map_get_char       /*!< メインクエスト獲得可能キャラクター情報 */
    {
        public string difficulty_id;         /*!<クエスト難易度 */
        public string m_char_id;         /*!<キャラクターID */
        public string icon_img;              /*!<キャラクターアイコン */
    };
    /// <summary>
    /// Parsed form; icon_img stays a string.
    /// </summary>
    public class map_get_charData       /*!< メインクエスト獲得可能キャラクター情報 */
    {
        public int difficulty_id;         /*!<クエスト難易度 */
        public int m_char_id;         /*!<キャラクターID */
        public string icon_img;              /*!<キャラクターアイコン */
    };
    /// <summary>
    /// Raw star reward summary for one difficulty of a map.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   map_star_reward_listDef@@>*/
    public class map_star_reward_list
    {
        public string difficulty_id;
        public string map_have_star_count;
        public last_get_star_reward_count_list[] last_get_star_reward_count;
        public stage_star_reward[] star_reward;
    };
    /// <summary>
    /// Parsed star reward summary, filled by SetValue_map_star_reward_list.
    /// </summary>
    public class map_star_reward_listData
    {
        public int difficulty_id;                 /*!<クエスト難易度　 */
        public int map_have_star_count;               /*!<UI表示用、このマップで獲得した星の数 */
        public List<last_get_star_reward_count_listData> last_get_star_reward_count;     /*!<UI表示用、報酬リストの中でもっとも最後に取得した報酬の条件値 */
        public List<stage_star_rewardData> star_reward;                   /*!<星獲得報酬情報　星の条件数未満の値でも、獲得済みの状態で含まれて付る */
    };
    /// <summary>
    /// Raw star threshold.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   last_get_star_reward_count_listDef@@>*/
    public class last_get_star_reward_count_list  /*!< 最後に取得した報酬の条件値リスト */
    {
        public string reward_star_count;
    };
    public class last_get_star_reward_count_listData  /*!< 最後に取得した報酬の条件値リスト */
    {
        public int reward_star_count; /*!<星獲得条件数 */
    };
    /// <summary>
    /// Raw star reward tier.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   stage_star_rewardDef@@>*/
    public class stage_star_reward  /*!< マップ星獲得報酬情報 */
    {
        public string star_count;
        public t_reward[] reward;
    };
    /// <summary>
    /// Parsed tier with its reward list.
    /// </summary>
    public class stage_star_rewardData  /*!< マップ星獲得報酬情報 */
    {
        public int star_count;        /*!<星獲得条件数 */
        public List<t_rewardData> reward;            /*!<報酬情報 */
    };

    /// <summary>
    /// Raw unlock rule. All five values must parse as int once conversion runs.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   precondition_listDef@@>*/
    public class precondition_list  /*!< クエスト解禁条件リスト */
    {
        public string quest_id;       /*!<クエストID */
        public string clear_quest_id;         /*!<クリア済みクエストID */
        public string user_level;         /*!<解禁プレイヤーレベル */
        public string star3_count;            /*!<星3達成必要数 */
        public string is_open;            /*!<解禁済みのクエストかどうか 未解禁がただユーザーレベル、解禁済みがunlock */
    };
    /// <summary>
    /// Parsed unlock rule.
    /// </summary>
    public class precondition_listData  /*!< クエスト解禁条件リスト */
    {
        public int quest_id;      /*!<クエストID */
        public int clear_quest_id;        /*!<クリア済みクエストID */
        public int user_level;            /*!<解禁プレイヤーレベル */
        public int star3_count;       /*!<星3達成必要数 */
        public int is_open;           /*!<解禁済みのクエストかどうか 未解禁がただユーザーレベル、解禁済みがunlock */
    };
    /// <summary>
    /// Raw reward. SetValueArray_t_reward checks only the first element's item_id: if that is null,
    /// or the array is null or empty, the whole array becomes an empty list.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   報酬アイテム構造体@@>*/
	public class t_reward //報酬アイテムの構造体
	{
		public string item_type_id; //アイテムの種類
		public string item_id;
		public string num; //獲得数量	
	};

    /// <summary>
    /// Parsed reward, used throughout quest, shop, gacha, mission and present data.
    /// </summary>
    public class t_rewardData //報酬アイテムの構造体
    {
        public int Item_type_id; //アイテムの種類
        public int Item_id;
        public int Num; //獲得数量
    };
    /// <summary>
    /// Raw treasure box entry.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   t_battle_rewardDef@@>*/
    public class t_battle_reward    /*!< 耐久戦終了時の宝箱報酬情報 */
    {
        public string treasure_box_id;
        public string num;
    };
    /// <summary>
    /// Parsed treasure box entry.
    /// </summary>
    public class t_battle_rewardData    /*!< 耐久戦終了時の宝箱報酬情報 */
    {
        public int treasure_box_id;   /*!<宝箱ID */
        public int num;               /*!<宝箱を開封した際に獲得する報酬数 */
    };
    /// <summary>
    /// Raw raid clear reward wrapping a treasure box list.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   t_raid_clear_rewardDef@@>*/
    public class t_raid_clear_reward     /*!< レイド戦終了時の宝箱報酬情報 */
    {
        public t_battle_clear_reward[] reward_list;
    };
    public class t_raid_clear_rewardData     /*!< レイド戦終了時の宝箱報酬情報 */
    {
        public List<t_battle_clear_rewardData> reward_list;
    };
    /// <summary>
    /// Raw treasure box whose nested reward is always converted, with no check for null.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   t_battle_clear_rewardDef@@>*/
    public class t_battle_clear_reward  /*!< レイド戦終了時の宝箱報酬情報 */
    {
        public string treasure_box_id;
        public t_reward reward;
    };
    /// <summary>
    /// Parsed treasure box with a single reward.
    /// </summary>
    public class t_battle_clear_rewardData  /*!< レイド戦終了時の宝箱報酬情報 */
    {
        public int treasure_box_id;   /*!<宝箱ID */
        public t_rewardData reward;              /*!<報酬情報 */
    };

    /// <summary>
    /// Raw enemy setup. SetValue_t_enemy reads char_id, lv, skill_level_1, skill_level_2 and
    /// is_boss.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   t_enemyDef@@>*/
    public class t_enemy /*!< 敵キャラ設定 */
    {
        public string char_id;            /*!<キャラID　レベルアップはしない */
        public string lv;             /*!<キャラクターのLevel*/
        public string skill_level_1;
        public string skill_level_2;
        public string skill_level_3;
        public string skill_level_4;
        public string is_boss;            /*!<キャラのbossフラグ　　0でboss、1でsub1、2でsub2、3でsub3*/
    };
    /// <summary>
    /// Parsed enemy. SetValue_t_enemy fills Lerp and LerpSkill from the master character.
    /// </summary>
    public class t_enemyData /*!< 敵キャラ設定 */
    {
        public int char_id;           /*!<キャラID　レベルアップはしない */
        public int lv;                /*!<キャラクターのLevel*/
        public int skill_level_1; /*!<スキル ステータスはマスタから引っ張る*/
        public int skill_level_2; /*!<スキル2 ステータスはマスタから引っ張る*/
        public int is_boss;           /*!<キャラのbossフラグ　　0でboss、1でsub1、2でsub2、3でsub3*/
        /// <summary>
        /// Computed by GetLerpCharDataEnemy with evolution and awake treated as 0.
        /// </summary>
        public LerpCharData Lerp = new LerpCharData();               /*!<計算済みデータ */
        /// <summary>
        /// SetValue_t_enemy appends two entries, one per master skill slot, and either may be null.
        /// </summary>
        public List<LerpSkillData> LerpSkill = new List<LerpSkillData>();        /*!<デッキに入っているキャラのスキル */
    };
    /// <summary>
    /// Raw record of a read story.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   t_read_storyDef@@>*/
    public class read_story /*!< ユーザー毎ストーリー情報 */
    {
        public string story_id;
    };
    public class read_storyData /*!< ユーザー毎ストーリー情報 */
    {
        public int story_id;
    };

    /// <summary>
    /// Name and hash pair kept as strings; this class has no converter for it.
    /// </summary>
    [Serializable]
    public class master_hashtable
    {
        public string name;
        public string hash;
    };

    /// <summary>
    /// Raw profile; profile_char is a full character row converted with SetValue_t_char.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   profileDef@@>*/
    public class profile    /*!< フレンド検索プロフィール */
    {
        public string user_id;
        public string name;
        public string rank;
        public string region_id;
        public string login_time_diff;
        public string comment;
        public string level;
        public t_char profile_char;             /*!< プロフィールキャラクター詳細 */
        public string bbs_m_char_id;
        public string bbs_m_icon_item_id;
        public string open_id;
    };
    /// <summary>
    /// Parsed profile. SetValue_profile does not compute profile_char's Lerp; SetValue_help_user
    /// computes it when it borrows this character.
    /// </summary>
    public class profileData    /*!< フレンド検索プロフィール */
    {
        public int UserId;            /*!<ユーザー番号 */
        public string Name;               /*!<ユーザー名 */
        public int Rank;              /*!<ユーザーのランク */
        public int RegionId;      /*!<ユーザーの国 */
        public int LoginTimeDiff;     /*!<ログイン時間 */
        public string Comment;        /*!<ユーザーコメント */
        public int Level;             /*!<ユーザーレベル */
        public t_charData profile_char;          /*!< プロフィールキャラクター詳細 */
        public int bbs_m_char_id; /*!<土台 アイコンを含んだのはhelp_user*/
        public int bbs_m_icon_item_id;        /*!<アイコン*/
        public string open_id;
    };
    /// <summary>
    /// Raw profile detail wrapping a help_user record and a friend count.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   profile_detailDef@@>*/
    public class profile_detail /*!< フレンド検索プロフィール */
    {
        public help_user detail;              /*!< フレンド詳細情報 */
        public string friend_num;         /*!<フレンド数 */
    };
    /// <summary>
    /// Parsed detail. detail must already hold an object before SetValue_profile_detail runs,
    /// because SetValue_help_user writes into it without creating it.
    /// </summary>
    public class profile_detailData /*!< フレンド検索プロフィール */
    {
        public help_userData detail;              /*!< フレンド詳細情報 */
        public int friend_num;            /*!<フレンド数 */
    };
    /// <summary>
    /// Raw gacha entry with its steps and the user's step-up position.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   gachaDef@@>*/
    public class m_gacha /*!< ガチやの情報 */
    {
        public string id;        /*!<リクエストごとストーリー情報 */
        public string type;      /*!<1=>レア優遇 2=>仲間優遇 3=>ステップアップ 4=>チュートリアル */
        public string start;     /*!<提供開始日時(UNIXタイムスタンプ) */
        public string end;       /*!< 提供終了日時（UNIXタイムスタンプ） */
        public string roundable;     /*!< ステップアップガチャの場合 0 */
        public string pickup;            /*!< 1 or 0 */
        public string banner;            /*!< APIから取得したファイル名 */
        public m_gacha_step[] steps;
        public t_stepup_status user_steps;
    };
    /// <summary>
    /// Parsed gacha, stored in DataGacha.Data.GachaList.
    /// </summary>
    public class m_gachaData /*!< ガチやの情報 */
    {
        public int id;            /*!<リクエストごとストーリー情報 */
        /// <summary>
        /// Parsed with Str2enum; eGachaType defines the values 1 to 4.
        /// </summary>
        public eGachaType type;           /*!<1=>レア優遇 2=>仲間優遇 3=>ステップアップ 4=>チュートリアル */
        public int start;         /*!<提供開始日時(UNIXタイムスタンプ) */
        public int end;           /*!< 提供終了日時（UNIXタイムスタンプ） */
        public int roundable;     /*!< ステップアップガチャの場合 0 */
        public int pickup;            /*!< 1 or 0 */
        public string banner;            /*!< APIから取得したファイル名 */
        public List<m_gacha_stepData> steps;
        public t_stepup_statusData user_steps;
    };
    /// <summary>
    /// Raw gacha step; items holds the weighted prize list.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   m_gacha_stepDef@@>*/
    public class m_gacha_step   /*!< ガチやのラウンド情報 */
    {
        public string step;      /*!< ラウンド数 */
        public m_gacha_detail details;           /*!< 1回引いた時の概要 */
        public m_gacha_item[] items;             /*!< m_gachaに所属しているアイテム情報一覧 */
    };
    /// <summary>
    /// Parsed step. CalculationProbability derives the three GachaProb lists; they are not received
    /// from the server.
    /// </summary>
    public class m_gacha_stepData   /*!< ガチやのラウンド情報 */
    {
        public int step;          /*!< ラウンド数 */
        public m_gacha_detailData details;            /*!< 1回引いた時の概要 */
        public List<m_gacha_itemData> items;              /*!< m_gachaに所属しているアイテム情報一覧 */

        /// <summary>
        /// Normalized weights grouped by key. The list is left unset when the probability weights
        /// sum to 0.
        /// </summary>
        public List<GachaProb> probability; /*!< 計算した当選確率  */
        /// <summary>
        /// Same grouping, computed from original_probability.
        /// </summary>
        public List<GachaProb> prob_original;
        /// <summary>
        /// Same grouping, but only for items whose extra flag is 1.
        /// </summary>
        public List<GachaProb> prob_extra;
    };

    /// <summary>
    /// One probability bucket. Key is the item type, or minus the rarity for characters (type 101).
    /// Index is the order in which the bucket was first seen.
    /// </summary>
    public class GachaProb
    {
        /// <summary>
        /// Sum of the item probabilities in this bucket, each already divided by the step's total
        /// weight.
        /// </summary>
        public float Probability;
        public int Key;
        public int Index;

        public GachaProb(float prob, int key, int idx) { Probability = prob; Key = key; Index = idx; }
    }
    /// <summary>
    /// Raw description of a single draw; all seven values must parse as int.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   m_gacha_detailDef@@>*/
    public class m_gacha_detail /*!< 1回引く概要 */
    {
        public string id;    /*!< ガチャID */
        public string type;      /*!<@@LYRIC_LANG{type 1回で引く種類}LYRIC_LANG@@ */
        public string item_type_id;      /*!<@@LYRIC_LANG{item_type_id 1回で引くタイプ}LYRIC_LANG@@ */
        public string item_id;           /*!<@@LYRIC_LANG{item_id 1回で引くアイテムのID}LYRIC_LANG@@ */
        public string num;       /*!<1回で引く量 */
        public string round;     /*!<ラウンドがすすんだか進んでないか  フラグ */
        public string extra_round;   /*!< 1回引いた時に抽選される排出回数 */
    };
    /// <summary>
    /// Parsed draw description.
    /// </summary>
    public class m_gacha_detailData /*!< 1回引く概要 */
    {
        public int id;            /*!<ガチャID */
        public int type;          /*!<@@LYRIC_LANG{type 1回で引く種類}LYRIC_LANG@@ */
        public int item_type_id;      /*!<@@LYRIC_LANG{item_type_id 1回で引くタイプ}LYRIC_LANG@@ */
        public int item_id;           /*!<@@LYRIC_LANG{item_id 1回で引くアイテムのID}LYRIC_LANG@@ */
        public int num;               /*!<1回で引く量 */
        public int round;             /*!<ラウンドがすすんだか進んでないか  フラグ */
        public int extra_round;       /*!< 1回引いた時に抽選される排出回数 */
    };
    /// <summary>
    /// Raw prize row. probability, original_probability and extra_probability are integer weights,
    /// not fractions.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   m_gacha_itemDef@@>*/
    public class m_gacha_item /*!< ガチャアイテム情報 */
    {
        public string pickup;            /*!< ピックアップ されてるかの判定　されているこ 1 されてないと0*/
        public string item_type_id;      /*!< アイテムタイプ*/
        public string item_id;           /*!< アイテムID */
        public string num;               /*!<@@LYRIC_LANG{num アイテム数}LYRIC_LANG@@ */
        public string probability;   /*!<ここまでのマップ獲得星数、必要値に達していれば報酬取得可能 */
        public string original_probability;  /*!< ダウン付加前の確率 */
        public string extra; /*!< 0=>通常1 1=> エクストラ */
        public string extra_probability;       /*!<  エクストラで排出率があるアイテム */
        public string for_event; /*!< 0=>通常 1=>イベント*/
    };
    /// <summary>
    /// Parsed prize row. CalculationProbability fills the three float fields afterwards.
    /// </summary>
    public class m_gacha_itemData /*!< ガチャアイテム情報 */
    {
        public int pickup;            /*!< ピックアップ されてるかの判定　されているこ 1 されてないと0*/
        public int item_type_id;      /*!< アイテムタイプ*/
        public int item_id;           /*!< アイテムID */
        public int num;               /*!<@@LYRIC_LANG{num アイテム数}LYRIC_LANG@@ */
        public int probability;       /*!<ここまでのマップ獲得星数、必要値に達していれば報酬取得可能 */
        public int original_probability;  /*!< ダウン付加前の確率 */
        public int extra;         /*!< 0=>通常1 1=> エクストラ */
        public int extra_probability;     /*!<  エクストラで排出率があるアイテム */
        public int for_event;         /*!< 0=>通常 1=>イベント*/

        /// <summary>
        /// This item's weight divided by the sum of all weights in the step; it stays 0 when that
        /// sum is 0.
        /// </summary>
        public float item_probability;   /*!< 当選確率 */
        /// <summary>
        /// original_probability divided by the sum of the original weights.
        /// </summary>
        public float item_prob_original; /*!< 当選確率（オリジナル） */
        /// <summary>
        /// Filled only for items whose extra is 1; other items keep 0.
        /// </summary>
        public float item_prob_extra;    /*!< 当選確率（エクストラ排出） */
    };
    /// <summary>
    /// Raw step-up position, holding the current and next steps.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   t_stepup_statusDef@@>*/
    public class t_stepup_status    /*!< ステップアップガチャがどこまで引いたか情報 */
    {
        public t_step current;
        public t_step next;
    };
    /// <summary>
    /// Parsed position. SetValue_t_stepup_status always creates both members.
    /// </summary>
    public class t_stepup_statusData    /*!< ステップアップガチャがどこまで引いたか情報 */
    {
        public t_stepData current;
        public t_stepData next;
    };
    /// <summary>
    /// Raw step pointer; a null object is skipped during conversion.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   t_stepDef@@>*/
    public class t_step  /*!< ステップアップの進捗箇所 */
    {
        public string round;         /*!<  現在進捗しているラウンド数 */
        public string step;      /*!<  現在進捗している回数 */
    };
    /// <summary>
    /// Parsed pointer. It stays at 0 and 0 when the raw object was null.
    /// </summary>
    public class t_stepData  /*!< ステップアップの進捗箇所 */
    {
        public int round;         /*!<  現在進捗しているラウンド数 */
        public int step;          /*!<  現在進捗している回数 */
    };
    /// <summary>
    /// Raw store product.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   m_store_itemsDef@@>*/
    public class m_store_items
    {
        public string id;                        /*!<ユーザーID */
        /// <summary>
        /// The values 1, 2 and 3 map to Unity IAP ProductType Consumable, NonConsumable and
        /// Subscription. Any other value throws.
        /// </summary>
        public string product_type;              /*!<商品の種類  1=>newrecucation  2=>転生石  3=>リセマラガチャ */
        public string product_code;              /*!<商品ID */
        public string kind;              /*!<デイリーウィークリー 通常　など */
        public string start;             /*!<UNIXタイマースタンプ */
        public string end;               /*!<UNIXタイマースタンプ */
        public string limit;             /*!<購入上限数　0で無制限 */
        public string sale_state;        /*!<0 => 非表示 1 => 表示 2 => 販売中 3 => 売り切れ */
        public string count;             /*!<すでに購入している数 */
        public t_reward[] reward;                    /*!<報酬 */
        public string icon_name;         /*!<ストアアイテムの大、小のアイコン */
        /// <summary>
        /// A null value becomes -1 in the parsed form.
        /// </summary>
        public string expire;            /*!<期限切れ案件　デイリー | 週間 | 通常　通常はnull*/
    };
    /// <summary>
    /// Parsed product, stored in DataStore.Data.StoreItems.
    /// </summary>
    public class m_store_itemsData
    {
        public int id;        /*!<ストアアイテムのID */
        public string product_code;      /*!<ガチャのIDではありません */
        /// <summary>
        /// Unity IAP product type, chosen from the raw number in SetValue_m_store_items.
        /// </summary>
        public ProductType product_type;      /*!<商品の種類  1=>newrecucation  2=>転生石  3=>リセマラガチャ */
        public int kind;      /*!<デイリーウィークリー 通常　など */
        public int start;     /*!<UNIXタイマースタンプ */
        public int end;       /*!<UNIXタイマースタンプ */
        public int limit;     /*!<購入上限数　0で無制限 */
        public int sale_state;    /*!<0 => 非表示 1 => 表示 2 => 販売中 3 => 売り切れ */
        public int count;     /*!<すでに購入している数 */
        public List<t_rewardData> reward;            /*!<報酬 */
        public string icon_name;     /*!<ストアアイテムの大、小のアイコン */
        /// <summary>
        /// -1 when the raw expire was null.
        /// </summary>
        public int expire;        /*!<期限切れ案件　デイリー | 週間 | 通常　通常はnull*/
    };
    /// <summary>
    /// Raw board post.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   bbs_commentDef@@>*/
    public class bbs_comment /*!< 掲示板投稿情報 */
    {
        public string comment_id;
        public string comment;       /*!<コメント */
        public string time_diff;     /*!<投稿からの経過時間 */
        /// <summary>
        /// Converted only when its is_already is non-null.
        /// </summary>
        public help_user profile_detail;           /*!<投稿者情報 */
    };
    /// <summary>
    /// Parsed board post.
    /// </summary>
    public class bbs_commentData /*!< 掲示板投稿情報 */
    {
        public int comment_id;        /*!<コメのID */
        public string comment;            /*!<コメント */
        public int time_diff;             /*!<投稿からの経過時間 */
        public help_userData profile_data;            /*!<投稿者情報 */
    };
    /// <summary>
    /// Raw helper or friend record.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   help_userDef@@>*/
    public class help_user  /*!< ヘルパー支援キャラデータ */
    {
        public t_char help_char;          /*!<helpキャラクター詳細 */
        public profile profile_data;              /*!<ユーザープロフィール */
        public string is_already;     /*!<登録済みかどうか */
        public string get_friend_point;               /*!<ヘルパー選択した際に獲得できるフレンドポイント */
        public string helper_type;    /*!< 0 => 自分 1 => フレンド  2 => メンバー 3= 掲示板投稿 4 =>プロフィール*/
        /// <summary>
        /// The helper's skill rows. SetValue_help_user reorders them to follow the help character's
        /// slots.
        /// </summary>
        public t_skill[] skills;              /*!<スキル詳細 */
    };
    /// <summary>
    /// Parsed helper or friend record, shared by the helper, friend, block, request and search
    /// lists.
    /// </summary>
    public class help_userData  /*!< ヘルパー支援キャラデータ */
    {
        /// <summary>
        /// When the response has no help character, SetValue_help_user falls back to
        /// profile_data.profile_char and shares that object.
        /// </summary>
        public t_charData help_char;          /*!<helpキャラクター詳細 */
        public profileData profile_data;              /*!<ユーザープロフィール */
        public int is_already;            /*!<登録済みかどうか */
        public int get_friend_point;              /*!<ヘルパー選択した際に獲得できるフレンドポイント */
        public int helper_type;           /*!< 0 => 自分 1 => フレンド  2 => メンバー 3= 掲示板投稿 4 =>プロフィール*/
        /// <summary>
        /// Either the skills in response order, when there is no help character, or one entry per
        /// help_char.Skill slot. A slot entry is null when no skill row has a matching Id.
        /// </summary>
        public List<t_skillData> skills;              /*!<スキル詳細 */
        /// <summary>
        /// Built from help_char and the skills array once help_char is known.
        /// </summary>
        public DataUserInfo.CharDtatRef CharData;
    };
    /// <summary>
    /// Raw banner entry.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   m_bannerDef@@>*/
    public class m_banner /*!< デイリーログインボーナス情報 */
    {
        public string id;                /*!<  バナーのID*/
        public m_scene scene;                    /*!<  バナーのシーン情報 */
        public string asset_bundle_id;   /*!<  アセットバンドルのファイル名 */
        public string description;   /*!<  バナーのアナウンス文 */
        public string url;               /*!<  遷移先URI */
    };
    /// <summary>
    /// Parsed banner; scene is always a new object.
    /// </summary>
    public class m_bannerData /*!<デイリーログインボーナス情報 */
    {
        public int id;            /*!<  バナーのID*/
        public m_sceneData scene;             /*!<  バナーのシーン情報 */
        public string asset_bundle_id;   /*!<  アセットバンドルのファイル名 */
        public string description;   /*!<  バナーのアナウンス文 */
        public string url;        /*!<  遷移先URI */
    };
    /// <summary>
    /// Raw scene reference.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   m_sceneDef@@>*/
    public class m_scene
    {
        public string scene;
        public string param;
    };
    /// <summary>
    /// Parsed scene reference. Both fields stay null when the raw scene name is null.
    /// </summary>
    public class m_sceneData
    {
        public string scene;          /*!<シーン名 */
        public string param;          /*!<SEシーンのパラメータ */
    };
    /// <summary>
    /// Raw shop.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   m_shopDef@@>*/
    public class shop /*!< デイリーログインボーナス情報 */
    {
        public string id;                /*!<  ID*/
        public string group;             /*!<  表示順序に対してグループ対象であるか */
        public string type;              /*!<  ガチャの種類 1 => newrecu 2 => リセマラガチャ */
        /// <summary>
        /// Converted only when item_id is non-null.
        /// </summary>
        public shop_price reset_cost;            /*!< もしデッキ解禁が必要でれbばここに */
        public string start;             /*!<  販売開始日時 */
        public string end;               /*!<  販売終了日時 */
        /// <summary>
        /// Parsed as long.
        /// </summary>
        public string renewal_time;  /*!<  UNIXタイムスタンプ */
        public shop_item[] items;
        public use_currency[] main_currency;     /*!<  種族変更の場合は種族のタイプがはいる。 */
    };
    /// <summary>
    /// Parsed shop, stored in DataStore.Data.ShopData.
    /// </summary>
    public class shopData   /*!< デイリーログインボーナス情報 */
    {
        public int id;        /*!<ID*/
        public int group;     /*!<表示順序に対してグループ対象であるか */
        public int type;      /*!<ガチャの種類 1 => newrecu 2 => リセマラガチャ */
        public shop_priceData reset_cost;     /*!< もしデッキ解禁が必要でれbばここに */
        public int start;     /*!<販売開始日時 */
        public int end;       /*!<販売終了日時 */
        public long renewal_time;     /*!<UNIXタイムスタンプ */
        public List<shop_itemData> items;
        public List<use_currencyData> main_currency;     /*!<種族変更の場合は種族のタイプがはいる。 */
    };
    /// <summary>
    /// Raw shop item.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   shop_itemDef@@>*/
    public class shop_item /*!< デイリーログインボーナス情報 */
    {
        public string id;                /*!<  です筐体プください  */
        public string item_type_id;          /*!<  ちケットもえんせきでもない 1>通常が実装される。 */
        public string item_id;               /*!<  のarethumKIND*/
        public string num;               /*!<  0の値を戻すの */
        public shop_price price;             /*!<  ちけっと注記している このItemType */
        public string sale;              /*!<  セールの表記 */
        public string soldout;           /*!<  レッドの表記 */
        public t_reward[] rewards;               /*!<  内容 */
    };
    /// <summary>
    /// Parsed shop item; price is always a new object.
    /// </summary>
    public class shop_itemData  /*!< デイリーログインボーナス情報 */
    {
        public int id;        /*!<  です筐体プください  */
        public int item_type_id;      /*!<  ちケットもえんせきでもない 1>通常が実装される。 */
        public int item_id;           /*!<  のarethumKIND*/
        public int num;       /*!<  0の値を戻すの */
        public shop_priceData price;          /*!<  ちけっと注記している このItemType */
        public int sale;          /*!<  セールの表記 */
        public int soldout;       /*!<  レッドの表記 */
        public List<t_rewardData> rewards;               /*!<  内容 */
    };
    /// <summary>
    /// Raw price; all three values must parse as int.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   shop_priceDef@@>*/
    public class shop_price  /*!< デイリーログインボーナス情報 */
    {
        public string item_type_id;         /*!<  値段のアイテムのタイプ */
        public string item_id;              /*!<  デフォルト値 */
        public string num;                  /*!<  何個のガチャが回るか表示において使われる */
    };
    /// <summary>
    /// Parsed price.
    /// </summary>
    public class shop_priceData  /*!< デイリーログインボーナス情報 */
    {
        public int item_type_id;          /*!<  値段のアイテムのタイプ */
        public int item_id;               /*!<  デフォルト値 */
        public int num;                       /*!<  何個のガチャが回るか表示において使われる */
    };
    /// <summary>
    /// Raw currency reference used by a shop.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   use_currencyDef@@>*/
    public class use_currency
    {
        public string item_type_id;  /*!<  アイテムタイプのidを使っている */
        public string item_id;
    };
    /// <summary>
    /// Parsed currency reference.
    /// </summary>
    public class use_currencyData
    {
        public int item_type_id;  /*!<アイテムタイプのidを使っている */
        public int item_id;
    };
    /// <summary>
    /// Raw campaign with missions and ads.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   campaignDef@@>*/
    public class campaign /*!< アプリ内キャンペーン実行中リスト */
    {
        public string campaign_id;       /*!<  キャンペーンID */
        public string start;             /*!<  アプリ内キャンペーンが開催される日時 */
        public string end;               /*!<  アプリ内キャンペーンが終了する日時 */
        public string type;              /*!<  広告チャレンジキャンペーンか、APIチャレンジキャンペーンか 1=>広告閲覧 2=>アンケート*/
        public mission[] missions;               /*!<  apiチャレンジキャンペーンのミッション情報 */
        public campaign_ad[] ads; /*!<  広告閲覧のデータが含まれる。 */
        public string img;               /*!<  アンケートのIMG書き換えを実施する際はここに反映される。 */
    };
    /// <summary>
    /// Parsed campaign, stored in DataCampaign.Data.CampaignList.
    /// </summary>
    public class campaignData /*!< アプリ内キャンペーン実行中リスト */
    {
        public int campaign_id;       /*!<  キャンペーンID */
        public int start;     /*!<  アプリ内キャンペーンが開催される日時 */
        public int end;       /*!<  アプリ内キャンペーンが終了する日時 */
        public int type;      /*!<  広告チャレンジキャンペーンか、APIチャレンジキャンペーンか 1=>広告閲覧 2=>アンケート*/
        public List<campaign_adData> ads;      /*!<  広告閲覧のデータが含まれる。 */
        public string img;       /*!<  アンケートのIMG書き換えを実施する際はここに反映される。 */

        public List<missionData> missions;                    /*!<  apiチャレンジキャンペーンのミッション情報 */
        /// <summary>
        /// Five badge flags rebuilt by SetValueArray_mission. Index 0 means any mission is finished
        /// but unclaimed; indices 1 to 4 mark that state for each kind.
        /// </summary>
        public bool[] missionPoti = new bool[5];
    };
    /// <summary>
    /// Raw ad entry.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   campaign_adDef@@>*/
    public class campaign_ad     /*!< 広告データルート */
    {
        public string campaign_ad_id;    /*!<  広告データID　０で広告チャレキャンペーン情報ではない */
        public m_scene scene;                    /*!<  シーン情報 総合情報の型式に対応している。 */
    };
    /// <summary>
    /// Parsed ad. scene is null when the raw scene name is null.
    /// </summary>
    public class campaign_adData     /*!< 広告データルート */
    {
        public int campaign_ad_id;    /*!<広告データID　０で広告チャレキャンペーン情報ではない */
        public m_sceneData scene;             /*!<シーン情報 総合情報の型式に対応している。 */
    };
    /// <summary>
    /// Raw mission.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   missinDef@@>*/
    public class mission     /*!<  ミッション */
    {
        public string id;                /*!<  ミッションガチャ */
        public string kind;              /*!<  0 => ミッション達成条件「ログインする」、 1 => ミッション達成条件「カメラからQRコードを読み取る」、 100 => ミッション達成条件「プレイヤーランクを上げる」、 101 => ミッション進捗条件「プレイヤーランクアップ」 2 => ミッション達成条件「次の連携ダメージ条件を満たしてクリアする」、 200 => ミッション進捗条件「総戦闘力が超える」、 201 => ミッション進捗条件「同一キャラの戦闘力が超える」、 202 => ミッション進捗条件「色々な属性キャラを使う」、 102 => ミッション進捗条件「キャラレイズポイントに到達する」*/
        public string require;
        public string achieved;      /*!<  達成した数。 こちらはすでにプラスされているものとし、クライアント側で常に上乗せするような実装はしませんん */
        public string reached;       /*!<  0 => マーク その他の機能となります */
        public string get_reward;            /*!<  HTML遷移を行うステート */
        public t_reward[] rewards;               /*!< 報酬 */
        public m_scene scene;                    /*!<  get_rewardが既存の場合は０になります。 */
    };
    /// <summary>
    /// Parsed mission.
    /// </summary>
    public class missionData     /*!<  ミッション */
    {
        public int id;            /*!<ミッションガチャ  */
        public int kind;      /*!<0 => ミッション達成条件「ログインする」、 1 => ミッション達成条件「カメラからQRコードを読み取る」、 100 => ミッション達成条件「プレイヤーランクを上げる」、 101 => ミッション進捗条件「プレイヤーランクアップ」 2 => ミッション達成条件「次の連携ダメージ条件を満たしてクリアする」、 200 => ミッション進捗条件「総戦闘力が超える」、 201 => ミッション進捗条件「同一キャラの戦闘力が超える」、 202 => ミッション進捗条件「色々な属性キャラを使う」、 102 => ミッション進捗条件「キャラレイズポイントに到達する」 */
        public int require;
        public int achieved;               /*(!< 達成した数。 こちらはすでにプラスされているものとし、クライアント側で常に上乗せするような実装はしませんん */
        /// <summary>
        /// When reached is 1 and get_reward is 0, SetValueArray_mission counts the mission as
        /// finished but unclaimed.
        /// </summary>
        public int reached;                   /*!<0 => マーク その他の機能となります */
        public int get_reward;        /*!<HTML遷移を行うステート */
        public List<t_rewardData> rewards;          /*!< 報酬 */
        public m_sceneData scene;             /*!<get_rewardが既存の場合は０になります。 */
    };
    /// <summary>
    /// Raw enemy book entry.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   m_quest_book_listDef@@>*/
    public class char_book_list     /*!< 敵図鑑情報 */
    {
        public string m_char_id;
        public string is_enable;     /*!< 解禁 */
    };
    /// <summary>
    /// Parsed enemy book entry, stored in DataUserInfo.Data.EnemyBook.
    /// </summary>
    public class char_book_listData     /*!< 敵図鑑情報 */
    {
        public int m_char_id;         /*!<キャラID */
        public int is_enable;             /*!<解禁 */
    };
    /// <summary>
    /// Raw tutorial state; flags lists unlocked features as numeric strings.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   tutorialDef@@>*/
    public class tutorial /*!< チュートリアル進捗フラグ管理情報 */
    {
        public string progress;      /*!<  ゲームクリア済みデータ ０でクリア　Define.Tutorialの値を参照の事 */
        /// <summary>
        /// Each entry must parse as int. The values 1 to 10 set the matching flag_* field in
        /// tutorialData, and other values are ignored.
        /// </summary>
        public string[] flags; /*!<  このゲームで実装されている機能情報 */
    };
    /// <summary>
    /// Parsed tutorial state. SetValue_tutorial resets every flag before applying the list.
    /// </summary>
    public class tutorialData /*!< チュートリアル進捗フラグ管理情報 */
    {
        public Define.eTutorial progress;         /*!<ゲームクリア済みデータ ０でクリア　Define.Tutorialの値を参照の事 */
        public bool flag_awake;          /*!<解放フラグ */
        public bool flag_skill;          /*!<解放フラグ */
        public bool flag_present;            /*!<解放フラグ */
        public bool flag_friend;         /*!<解放フラグ */
        public bool flag_mission;            /*!<解放フラグ */
        public bool flag_shop;               /*!<解放フラグ */
        public bool flag_multi;          /*!<解放フラグ */
        public bool flag_campaign;       /*!<解放フラグ */
        public bool flag_ougi;           /*!<解放フラグ */
        public bool flag_crystal;        /*!<解放フラグ */
    };
    /// <summary>
    /// Raw numbered flag.
    /// </summary>
    [Serializable]           /*!<@@GEN_CODE_AREA_START   flag_listDef@@>*/
    public class flag_list  /*!< チュートリアル進捗フラグ管理情報 */
    {
        public string flag_no;       /*!<  解放フラグのナンバー */
        public string value;         /*!<  解放フラグの値データ,intかStringかは、解放フラグ項目側で管理。 */
    };
    /// <summary>
    /// Parsed flag; value is parsed as int.
    /// </summary>
    public class flag_listData  /*!< チュートリアル進捗フラグ管理情報 */
    {
        public int flag_no;           /*!<解放フラグのナンバー */
        public int value;             /*!<解放フラグの値データ,intかStringかは、解放フラグ項目側で管理。 */
    };

    /// <summary>
    /// チーム編集での検索用
    /// </summary>
    public class tItemNum
    {
        /// <summary>
        /// Pairs a user item id with a count.
        /// </summary>
        public tItemNum(int t_item_id, int num) { this.t_item_id = t_item_id; this.num = num; }

        public int t_item_id;
        public int num;
    };
    /// <summary>
    /// 戦闘終了時のHP復元
    /// </summary>
    public class tCharHp
    {
        /// <summary>
        /// Pairs a user character id with an hp value.
        /// </summary>
        public tCharHp(int t_char_id, int hp) { this.t_char_id = t_char_id; this.hp = hp; }

        public int t_char_id;
        public int hp;
    }

    /// <summary>
    /// UI内の値の補正方法
    /// </summary>
    private enum eFloorType
    {
        /// <summary>
        /// Nothing leaves the value as interpolated. Digit1 floors it to one decimal: 12.37 becomes
        /// 12.3, and -1.25 becomes -1.3, because Floor always rounds down.
        /// </summary>
        Nothing,
        Digit1,
    }

    /// <summary>
    /// ガチャの種類
    /// </summary>
    public enum eGachaType
    {
        /// <summary>
        /// The values match the server's type numbers that are parsed into m_gachaData.type.
        /// </summary>
        Rare = 1,
        Friend = 2,
        Stepup = 3,
        Tutorial = 4,
    }

    /// <summary>
    /// スキル分類
    /// </summary>
    public enum eSkillMaster
    {
        /// <summary>
        /// The values match the raw t_skill.type, and GetLerpSkillData switches on them.
        /// </summary>
        Active = 1,
        Passive = 2,
    }

    /// <summary>
    /// アイテム種別ID (m_item_type_id)
    /// キャラ・スキルの値はDataMaster.ItemTypeFind、イベント通貨はイベントクエストの呼び出し(500)と同じ。
    /// スキル枠・スキル上限・イベントキャラの値はコードに書かれていないため、他と重ならない値を振っている。
    /// </summary>
    public static class eItem
    {
        /// <summary>
        /// CHARA is 101, the same number CalculationProbability tests when it groups characters by
        /// rarity.
        /// </summary>
        public const int CHARA = 101;
        public const int SKILL_PASSIVE = 102;
        public const int SKILL_ACTIVE = 103;
        public const int SKILL_SLOT = 104;
        public const int SKILL_LIMIT = 105;
        public const int EVENT_CURRENCY = 500;
        public const int EVENT_CHARACTOR = 501;
    }

    /// <summary>
    /// プレゼントの定義
    /// </summary>
    public class CommonDef_Present
    {
        /// <summary>
        /// アイコンに枠を付けないアイテム種別 (m_item_type_id)
        /// 値は他の一覧(UIMessageLogItemの枠なし種別 50～54,101～103,200,201)と同じものを、この順に振っている。
        /// </summary>
        public enum ItemType
        {
            /// <summary>
            /// The backing values are the server's item type ids, so a member can be compared with
            /// a parsed item_type_id after a cast to int.
            /// </summary>
            LVUP_STONE = 50,
            RARE_UP_STONE = 51,
            FRIEND_POINT_RETURN_ITEM = 52,
            CAKE = 53,
            FRIEND_POINT_RETURN_ADD_ITEM = 54,
            STAMINA = 101,
            GOLD = 102,
            KEY_FREE = 103,
            KEY_CASH_PAID = 200,
            KEY_CASH_CHARGE = 201,
        }
    }

    /// <summary>
    /// サーバーのエラーコード(ハンドリング対象)
    /// スタミナ不足は80000001、掃討(09004 battle/raid)のエラーは9004001～9004006 (UIExQuest_Difficultの扱いと同じ)
    /// </summary>
    public enum eResultCode
    {
        /// <summary>
        /// Numeric codes for comparison with server result codes.
        /// </summary>
        E_STAMINA = 80000001,               // スタミナが足りない
        E_RAID_TARGET = 9004001,            // キャラがターゲット
        E_RAID_WAVE = 9004002,              // ウェーブ数マックス
        E_RAID_RANKING = 9004003,           // ランキング圏外
        E_RAID_REWARD_SHORT = 9004004,      // アイテム在庫が足りない
        E_RAID_USER_LVUP = 9004005,         // ユーザLvUP
        E_RAID_REWARD_OVER = 9004006,       // アイテム在庫オーバー
    }

    /// <summary>
    /// キャラ・アイテムのレアリティ (m_rare_id)
    /// </summary>
    public static class eCharRarity
    {
        /// <summary>
        /// Rarity ids as returned by GetRarityFrom_m_gacha_itemData, which falls back to 1 (ONE)
        /// when it cannot resolve the item.
        /// </summary>
        public const int ONE = 1;
        public const int TWO = 2;
        public const int THREE = 3;
        public const int FOUR = 4;
        public const int FIVE = 5;
    }

    /// <summary>
    /// 共通C#API (Ccs) : クエスト画面の各ファイルが別名として取り込む入れ物
    /// </summary>
    public static class CommonCsApi
    {
    }

    #endregion//ClassDef

    #region Params

    /// <summary>
    /// Tag passed with every LanritecDebug error logged in this class.
    /// </summary>
    private const string _tagLog = "ApiDef";

    private static System.Action<t_login_reward, t_login_rewardData> _setter_login_reward;
    private static System.Action<t_currency, t_currencyData> _setter_currency;
    private static System.Action<t_char, t_charData> _setter_char;
    private static Dictionary<string, int> _lvTable_deck;      //!< キャラレベル上限値を求めるためのデータテーブル
    private static Dictionary<string, int> _lvTable_user;      //!< ユーザーレベル上限値を求めるためのデータテーブル
    private static System.Action<t_skill, t_skillData> _setter_skill;
    private static System.Action<t_item, t_itemData> _setter_item;
    private static System.Action<t_present, t_presentData> _setter_present;
    private static System.Action<user_levelup_data, user_levelup_dataData> _setter_user_levelup_data;
    private static System.Action<levelup_open_quest, levelup_open_questData> _setter_levelup_open_quest;
    private static System.Action<open_quest, open_questData> _setter_open_quest;
    private static System.Action<reward_endure_list, reward_endure_listData> _setter_reward_endure_list;
    private static System.Action<extra_list, extra_listData> _setter_extra_list;
    private static System.Action<extra_campaign_list, extra_campaign_listData> _setter_extra_campaign_list;
    private static System.Action<m_map, m_mapData> _setter_m_map;
    private static System.Action<t_stage, t_stageData> _setter_t_stage;
    private static System.Action<progress_list, progress_listData> _setter_progress_list;
    private static System.Action<quest_info, quest_infoData> _setter_quest_info;
    private static System.Action<t_quest, t_questData> _setter_t_quest;
    private static System.Action<map_get_char, map_get_charData> _setter_map_get_char;
    private static System.Action<map_star_reward_list, map_star_reward_listData> _setter_map_star_reward_list;
    private static System.Action<last_get_star_reward_count_list, last_get_star_reward_count_listData> _setter_last_get_star_reward_count_list;
    private static System.Action<stage_star_reward, stage_star_rewardData> _setter_stage_star_reward;
    private static System.Action<precondition_list, precondition_listData> _setter_precondition_list;
    private static System.Action<t_reward, t_rewardData> _setter_t_reward;
    private static System.Action<t_battle_reward, t_battle_rewardData> _setter_t_battle_reward;
    private static System.Action<t_raid_clear_reward, t_raid_clear_rewardData> _setter_t_raid_clear_reward;
    private static System.Action<t_battle_clear_reward, t_battle_clear_rewardData> _setter_t_battle_clear_reward;
    private static System.Action<t_enemy, t_enemyData> _setter_t_enemy;
    private static System.Action<read_story, read_storyData> _setter_read_story;
    private static System.Action<profile_detail, profile_detailData> _setter_profile_detail;
    private static System.Action<m_gacha, m_gachaData> _setter_m_gacha;
    private static System.Action<m_gacha_step, m_gacha_stepData> _setter_m_gacha_step;
    static Comparison<GachaProb> _sortProb;
    static Comparison<GachaProb> _sortProbPrimary;
    static Comparison<GachaProb> _sortProbExtra;
    private static System.Action<m_gacha_item, m_gacha_itemData> _setter_m_gacha_item;
    private static System.Action<m_store_items, m_store_itemsData> _setter_m_store_items;
    private static System.Action<bbs_comment, bbs_commentData> _setter_bbs_comment;
    private static System.Action<help_user, help_userData> _setter_help_user;
    private static System.Action<m_banner, m_bannerData> _setter_m_banner;
    private static System.Action<m_scene, m_sceneData> _setter_m_scene;
    private static System.Action<shop, shopData> _setter_shop;
    private static System.Action<shop_item, shop_itemData> _setter_shop_item;
    private static System.Action<use_currency, use_currencyData> _setter_use_currency;
    private static System.Action<campaign, campaignData> _setter_campaign;
    private static System.Action<campaign_ad, campaign_adData> _setter_campaign_ad;
    private static System.Action<mission, missionData> _setter_mission;
    private static System.Action<char_book_list, char_book_listData> _setter_char_book_list;
    private static System.Action<flag_list, flag_listData> _setter_flag_list;

    #endregion//Params

    #region Functions

    #region SetValue

    #region login_reward_set_value
    /// <summary>
    /// Each Str2int failure throws a bare Exception, which aborts the whole list conversion in
    /// progress. Nothing here rolls back fields already written to dst.
    /// </summary>
    private static void SetValue_t_login_reward(t_login_reward src, ref t_login_rewardData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.id, out dst.id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.type, out dst.type)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.end_time, out dst.end_time)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.order, out dst.order)) { throw new System.Exception(); }
        // A fresh list is created first. SetValueArray_t_reward may still replace it with its own
        // empty list through the ref.
        dst.reward = new List<t_rewardData>(); SetValueArray_t_reward(src.reward, ref dst.reward);
    }
    /// <summary>
    /// Delegates each element to SetValue_t_login_reward through LanritecApi.SetListValue.
    /// </summary>
    private static void SetValueArray_t_login_reward(t_login_reward[] src, ref List<t_login_rewardData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_login_reward(src2, ref dst2); });
    }
    /// <summary>
    /// Writes straight into DataUserInfo.Data.LoginRewardList, passed by ref.
    /// </summary>
    public static void SetValue_t_login_reward(t_login_reward[] json)
    {
        SetValueArray_t_login_reward(json, ref DataUserInfo.Data.LoginRewardList);
    }

    #endregion//login_reward_set_value

    #region user_getmydata_set_value
    /// <summary>
    /// dst is written field by field and never created here, so the caller must pass an existing
    /// object.
    /// </summary>
    private static void SetValue_t_user(t_user src, ref t_userData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.id, out dst.Id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.level, out dst.Level)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.exp, out dst.Exp)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2str(src.name, out dst.Name)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.last_name_modified_time, out dst.LastNameModifiedTime)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2str(src.comment, out dst.Comment)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.time_difference, out dst.TimeDifference)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.m_rank_id, out dst.Rank)) { throw new System.Exception(); }
        // The region goes through Str2enum rather than Str2int, so it lands directly as
        // Define.eRegion.
        if (!LanritecUtilSmallThings.Str2enum(src.m_region_id, out dst.Region)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.stamina, out dst.Stamina)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.over_stamina, out dst.over_stamina)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.max_stamina, out dst.StaminaMax)) { throw new System.Exception(); }
        // Parsed as long; UpdateStamina later multiplies it by 1000.
        if (!LanritecUtilSmallThings.Str2long(src.stamina_recovery_time, out dst.StaminaRecoveryTime)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.t_guild_id, out dst.Guild)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.m_language_id, out dst.Language)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2str(src.unique_id, out dst.UniqueId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2str(src.open_id, out dst.OpenId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.shop_agree, out dst.ShopAgree)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.profile_t_char_id, out dst.Profile_t_char_id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.bbs_m_char_id, out dst.bbs_m_char_id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.helper_t_char_id, out dst.helper_t_char_id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.bbs_m_icon_item_id, out dst.bbs_m_icon_item_id)) { throw new System.Exception(); }

        // UpdateStamina runs only after every field is parsed. It reads DataUserInfo.Data.User,
        // not dst, so the derived countdowns match the values just parsed only because the public
        // overload passes that very field by ref.
        UpdateStamina(true);
        // start_tutorial_flagの書き換え処理。
        DataUserInfo.Data.SetStartTutorial();
    }

    /// <summary>
    /// Converts directly into DataUserInfo.Data.User, which must already exist.
    /// </summary>
    public static void SetValue_t_user(t_user json)
    {
        SetValue_t_user(json, ref DataUserInfo.Data.User);
    }

    #endregion//user_getmydata_set_value

    #region currency_set_value
    /// <summary>
    /// Any value that fails to parse throws and aborts the conversion of the surrounding array.
    /// </summary>
    private static void SetValue_t_currency(t_currency src, ref t_currencyData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.t_user_id, out dst.UserId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.m_currency_id, out dst.Id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.value, out dst.Value)) { throw new System.Exception(); }
    }
    private static void SetValueArray_t_currency(t_currency[] src, ref List<t_currencyData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_currency(src2, ref dst2); });
    }
    /// <summary>
    /// Converts into a scratch list, then copies entries into CurrencyArray slots 1 to 7 by Id.
    /// Slot 0 is never touched, and Ids outside 1 to 7 are ignored.
    /// </summary>
    public static void SetValue_t_currency(t_currency[] json)
    {
        List<t_currencyData> converted = new List<t_currencyData>();
        SetValueArray_t_currency(json, ref converted);

        // On the first call, slot 1 is still null, so slots 1 to 7 receive placeholder objects
        // with only Id set. Every slot then holds an object even if the response omits that
        // currency.
        if (DataUserInfo.Data.CurrencyArray[1] == null)
        {
            for (int i = 1; i < 8; ++i)
            {
                t_currencyData csd = new t_currencyData();
                csd.Id = i;
                DataUserInfo.Data.CurrencyArray[i] = csd;
            }
        }
        for (int i = 1; i < 8; ++i)
        {
            // Find returns the first match, so when Ids repeat, only the first one is used.
            var currency = converted.Find(c => c.Id == i);
            // A currency missing from the response keeps its previous object, or its zero
            // placeholder.
            if (currency == null) continue;
            DataUserInfo.Data.CurrencyArray[i] = currency;
        }
        // Refreshes the currency display after the whole array is updated.
        UIUserInfo.RenewUICurrencies();
    }
    #endregion//currency_set_value

    #region user_char_set_value
    /// <summary>
    /// Public because SetValue_profile and SetValue_help_user also use it. dst must be non-null
    /// with a four-slot Skill array, and Lerp is left for the caller to compute.
    /// </summary>
    public static void SetValue_t_char(t_char src, ref t_charData dst)
    {
        // 公開状態のキャラデータはuser_charに統合されました。
        if (!LanritecUtilSmallThings.Str2int(src.id, out dst.Id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.t_user_id, out dst.UserId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.m_char_id, out dst.CharId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.m_evolution_id, out dst.EvolutionId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.m_awake_id, out dst.AwakeId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.max_awake, out dst.MaxAwake)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.level, out dst.Level)) { throw new System.Exception(); }
        // Experience is parsed as long; every other numeric field here is parsed as int.
        if (!LanritecUtilSmallThings.Str2long(src.exp, out dst.Exp)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.skill_1, out dst.Skill[0])) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.skill_2, out dst.Skill[1])) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.skill_3, out dst.Skill[2])) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.skill_4, out dst.Skill[3])) { throw new System.Exception(); }
    }
    private static void SetValueArray_t_char(t_char[] src, ref List<t_charData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_char(src2, ref dst2); });
    }
    /// <summary>
    /// Converts into DataUserInfo.Data.CharList, then recomputes Lerp for every character in that
    /// list, including characters that did not change.
    /// </summary>
    public static void SetValue_t_char(t_char[] json)
    {
        SetValueArray_t_char(json, ref DataUserInfo.Data.CharList);

        // Stat computation needs DataMaster.mChar and mAbility loaded; a missing master row logs
        // an error and leaves that character's Lerp partly filled.
        GetLerpCharDataPlayer(DataUserInfo.Data.CharList);
    }
    /// <summary>
    /// The same conversion and stat pass, targeting DataBattle.BattleEnd.before_chars instead of
    /// the main character list.
    /// </summary>
    public static void SetValue_t_char_before(t_char[] json)
    {
        SetValueArray_t_char(json, ref DataBattle.BattleEnd.before_chars);
        GetLerpCharDataPlayer(DataBattle.BattleEnd.before_chars);
    }

    /// <summary>
    /// Each character's Lerp is created if null and then filled in place at its own level,
    /// evolution and awake. Passing cData marks the character as a player, so evolution gates apply
    /// to its secondary stats.
    /// </summary>
    public static void GetLerpCharDataPlayer(List<t_charData> data)
    {
        foreach (var cData in data)
        {
            if (cData.Lerp == null)
                cData.Lerp = new LerpCharData();
            ApiDef.GetLerpCharData(cData.CharId, cData.Level,
                cData.EvolutionId, cData.AwakeId, cData, ref cData.Lerp);
        }
    }

    /// <summary>
    /// Computes stats at another level into a new object, leaving cData.Lerp untouched; evolution
    /// and awake come from cData.
    /// </summary>
    public static LerpCharData GetLerpCharDataPlayerLevel(t_charData cData, int level)
    {
        LerpCharData ld = new LerpCharData();
        ApiDef.GetLerpCharData(cData.CharId, level, cData.EvolutionId,
                             cData.AwakeId, cData, ref ld);
        return ld;
    }

    /// <summary>
    /// 限界突破も同時判定 と 強化履歴考慮
    /// </summary>
    public static LerpCharData GetLerpCharDataPlayerLevel(t_charData cData, int level, int evo_id, int awake_id)
    {
        // Level, evolution and awake are all overridden, but cData still decides player treatment
        // and the MaxAwake check.
        LerpCharData ld = new LerpCharData();
        ApiDef.GetLerpCharData(cData.CharId, level, evo_id, awake_id, 
            cData, ref ld);
         return ld;
    }


    /// <summary>
    /// Uses the character's own level, evolution and awake, and forwards spLevel as
    /// GetLerpCharData's last argument.
    /// </summary>
    public static LerpCharData GetLerpCharDataSpecialLv(t_charData cData, int spLevel)
    {
        LerpCharData ld = new LerpCharData();
        ApiDef.GetLerpCharData(cData.CharId, cData.Level, cData.EvolutionId,
            cData.AwakeId, cData, ref ld, spLevel);
        return ld;
    }

    /// <summary>
    /// Passing evolution 0, awake 0 and no player data makes GetLerpCharData treat the character as
    /// an enemy. base_lv stays at 1, every secondary stat uses the full level, and evolution
    /// special attacks are never scored.
    /// </summary>
    public static void GetLerpCharDataEnemy(t_enemyData data)
    {
        if (data.Lerp == null)
            data.Lerp = new LerpCharData();
        ApiDef.GetLerpCharData(data.char_id, data.lv, 0, 0, null, ref data.Lerp);
    }

    /// <summary>
    /// キャラのステータスを戦闘力とともに算出する。
    /// cDataがnullの場合は敵キャラとして扱う。
    /// </summary>
    public static void GetLerpCharData(int m_char_id, int char_lv, int evo_lv, int awake_id, t_charData cData, ref LerpCharData lerp, int spLevel = -1)
    {
        // Looks up the master row with a linear Find over DataMaster.mChar. If it is missing, the
        // method logs and returns before touching lerp, so every previous value remains.
        var m_char = DataMaster.mChar.Find(c => c.id == m_char_id);
        if (m_char == null)
        {
            LanritecDebug.LogError(string.Format("m_charが取得できない。m_char_id = {0}", m_char_id), _tagLog);
            return;
        }

        //強化データを元に戦闘力を計算
        bool enemy = (cData == null) ? true : false;

        // Level is stored before any computation, so it is set even if a later ability lookup
        // fails.
        lerp.Level = char_lv;

        // base_lv = 1 + evolution/100, and awake 2 to 6 adds 0.05 per step above 1. Example:
        // evolution 10 with awake 3 gives 1.10 + 0.10 = 1.20. Awake 1, 0 or any unlisted value
        // adds nothing.
        float base_lv = (evo_lv / 100f) + 1; //evoIDの10口に100分率で加算
        switch (awake_id)
        {
            case 1: //比較用
                base_lv += 0;
                break;
            case 2:
                base_lv += 0.05f;
                break;
            case 3:
                base_lv += 0.10f;
                break;
            case 4:
                base_lv += 0.15f;
                break;
            case 5:
                base_lv += 0.20f;
                break;
            case 6:
                base_lv += 0.25f;
                break;
        }

        // HP interpolates from hp to max_hp at t = (level-1)/69, then is multiplied by base_lv and
        // truncated. Example: hp 1000, max 2000, level 35 gives t ≈ 0.4928 and 1492.75; times 1.2
        // that is 1791.
        lerp.Hp = (int)LerpCharLv(char_lv, m_char.hp, m_char.max_hp, base_lv);
        // AntiSmash and AntiSmashAdd ignore evolution and awake because buff is 1, and they are
        // floored to one decimal.
        lerp.AntiSmash = LerpCharLv(char_lv, m_char.anti_smash, m_char.max_anti_smash, 1f, eFloorType.Digit1);
        lerp.AntiSmashAdd = LerpCharLv(char_lv, m_char.anti_smash_add, m_char.max_anti_smash_add, 1f, eFloorType.Digit1);
        lerp.Defence = (int)LerpCharLv(char_lv, m_char.defence, m_char.max_defence, base_lv);
        lerp.Attack = (int)LerpCharLv(char_lv, m_char.attack, m_char.max_attack, base_lv);
        lerp.Rush = (int)LerpCharLv(char_lv, m_char.rush, m_char.max_rush, base_lv);
        // The first rush count also uses buff 1, so only the level affects it.
        lerp.RushCount = (int)LerpCharLv(char_lv, m_char.rush_count_first, m_char.rush_count_max, 1f);
        // Slot 0 is a placeholder, so indices 1 to 5 match the stat types given to
        // GetCharBattleLevel. CalculateCombatPoint reads indices 1 to 5 as percentage bonuses.
        int[] battleLv = new int[6]
        {
            0, GetCharBattleLevel(char_lv,evo_lv,1,enemy),GetCharBattleLevel(char_lv,evo_lv,2,enemy),GetCharBattleLevel(char_lv,evo_lv,3,enemy),
            GetCharBattleLevel(char_lv,evo_lv,4,enemy),GetCharBattleLevel(char_lv,evo_lv,5,enemy)
        };
        int bL;
        // Each secondary stat uses the battle level of its own type: 3 for Critical, 1 for Speed,
        // 4 for Rapid, 5 for AntiRapid and 2 for SmashPower. A locked type returns level 1, so t =
        // 0 and the stat equals its master minimum.
        bL = GetCharBattleLevel(char_lv, evo_lv, 3, enemy);
        lerp.Critical = LerpCharLv(bL, m_char.critical, m_char.max_critical, 1f, eFloorType.Digit1);
        bL = GetCharBattleLevel(char_lv, evo_lv, 1, enemy);
        lerp.Speed = LerpCharLv(bL, m_char.speed, m_char.max_speed, 1f, eFloorType.Digit1);
        bL = GetCharBattleLevel(char_lv, evo_lv, 4, enemy);
        lerp.Rapid = LerpCharLv(bL, m_char.rapid, m_char.max_rapid, 1f, eFloorType.Digit1);
        bL = GetCharBattleLevel(char_lv, evo_lv, 5, enemy);
        lerp.AntiRapid = LerpCharLv(bL, m_char.anti_rapid, m_char.max_anti_rapid, 1f, eFloorType.Digit1);
        bL = GetCharBattleLevel(char_lv, evo_lv, 2, enemy);
        lerp.SmashPower = LerpCharLv(bL, m_char.attack_smash_power, m_char.max_attack_smash_power, 1f, eFloorType.Digit1);

        //必殺技
        lerp.SpAttack = new List<List<float>>();

        // bL is fixed at 1, so t = 0. Every special attack value is then the ability's minimum
        // floored to one decimal, regardless of character level.
        bL = 1;
        for (int i = 0; i < m_char.sp_attack_type.Count; ++i)
        {
            //Abirityデータが0なら0扱い
            lerp.SpAttack.Add(new List<float>());
            // A negative type still gets four zeros, which keeps each inner list at four values so
            // index 3 is always readable.
            if (m_char.sp_attack_type[i] < 0)
            {
                lerp.SpAttack[i].Add(0f);
                lerp.SpAttack[i].Add(0f);
                lerp.SpAttack[i].Add(0f);
                lerp.SpAttack[i].Add(0f);
                continue;
            }

            // Ability lookup is a linear Find. A missing row logs and returns at once, so
            // EvoSpAttack, SpGetPoint, the fusion stats and CombatPoint keep earlier values.
            var abirity = DataMaster.mAbility.Find(a=>a.id == m_char.sp_attack_type[i]);
            if (abirity == null)
            {
                LanritecDebug.LogError(string.Format("m_abilityが取得できない。m_ability = {0}",
                  m_char.sp_attack_type[i]), _tagLog);
                return;
            }
            lerp.SpAttack[i].Add(LerpCharLv(bL, abirity.x_min, abirity.x_max, 1f, eFloorType.Digit1));
            lerp.SpAttack[i].Add(LerpCharLv(bL, abirity.y_min, abirity.y_max, 1f, eFloorType.Digit1));
            lerp.SpAttack[i].Add(LerpCharLv(bL, abirity.z_min, abirity.z_max, 1f, eFloorType.Digit1));
            lerp.SpAttack[i].Add(LerpCharLv(bL, abirity.w_min, abirity.w_max, 1f, eFloorType.Digit1));
        }


        //進化技
        lerp.EvoSpAttack = new List<List<float>>();
        // Same construction for evolution special attacks, still at bL = 1.
        for (int i = 0; i < m_char.evo_sp_attack_type.Count; ++i)
        {
            //Abirityデータが0なら0扱い
            lerp.EvoSpAttack.Add(new List<float>());
            if (m_char.evo_sp_attack_type[i] < 0)
            {
                lerp.EvoSpAttack[i].Add(0f);
                lerp.EvoSpAttack[i].Add(0f);
                lerp.EvoSpAttack[i].Add(0f);
                lerp.EvoSpAttack[i].Add(0f);
                continue;
            }

            var abirity = DataMaster.mAbility.Find(a => a.id == m_char.evo_sp_attack_type[i]);
            if (abirity == null)
            {
                LanritecDebug.LogError(string.Format("m_abilityが取得できない。m_ability = {0}",
                  m_char.evo_sp_attack_type[i]), _tagLog);
                return;
            }
            lerp.EvoSpAttack[i].Add(LerpCharLv(bL, abirity.x_min, abirity.x_max, 1f, eFloorType.Digit1));
            lerp.EvoSpAttack[i].Add(LerpCharLv(bL, abirity.y_min, abirity.y_max, 1f, eFloorType.Digit1));
            lerp.EvoSpAttack[i].Add(LerpCharLv(bL, abirity.z_min, abirity.z_max, 1f, eFloorType.Digit1));
            lerp.EvoSpAttack[i].Add(LerpCharLv(bL, abirity.w_min, abirity.w_max, 1f, eFloorType.Digit1));
        }

        //加算や減算などには使わないので基本値に固定
        int fixedChar = 1;

        // fixedChar is 1, so t = 0 and SpGetPoint and FusionDefCut equal their master minimums.
        // FusionAttack is also scaled by base_lv.
        lerp.SpGetPoint = (int)LerpCharLv(fixedChar, m_char.sp_get_point, m_char.max_sp_get_point, 1f);
        lerp.FusionAttack = (int)LerpCharLv(fixedChar, m_char.fusion_attack, m_char.max_fusion_attack, base_lv);
        lerp.FusionDefCut = (int)LerpCharLv(fixedChar, m_char.fusion_attack_def_cut, m_char.max_fusion_attack_def_cut, 1f);

        // maxAwake is true only when player data is given and its MaxAwake is nonzero. fixedChar
        // is passed as both s2 and s4, so the fusion bonus below is 1%.
        CalculateCombatPoint(lerp, m_char, (cData==null?0:((cData.MaxAwake==0)?0:1))!=0, battleLv,fixedChar, fixedChar);
    }
    /// <summary>
    /// Casts the integer master values to float and forwards to the float overload.
    /// </summary>
    private static float LerpCharLv(int lv, int min, int max, float buff, eFloorType type = eFloorType.Nothing)
    {
        return LerpCharLv(lv, (float)min, (float)max, buff, type);
    }
    /// <summary>
    /// t = (lv-1)/69, so level 1 gives min and level 70 gives max. Because the interpolation is
    /// unclamped, levels above 70 go past max and levels below 1 go under min. buff is applied
    /// before the optional floor. Example with Digit1: min 5, max 12, level 20 gives 6.9275,
    /// floored to 6.9.
    /// </summary>
    private static float LerpCharLv(int lv, float min, float max, float buff, eFloorType type = eFloorType.Nothing)
    {
        float result;

        result = Mathf.LerpUnclamped(min, max, (float)(lv - 1) / 69f);
        result *= buff;
        switch (type)
        {
            case eFloorType.Digit1:
                result = Mathf.Floor(result * 10f) / 10f;//1桁まで
                break;
            default:
                break;
        }

        return result;
    }
    /// <summary>
    /// Enemies always use their full level. For players, each stat type unlocks at an evolution
    /// threshold: speed at 1, smash power at 3, critical at 6, rapid at 10 and anti-rapid at 15.
    /// Below its threshold a type returns 1, and an unknown type returns the full level. Example:
    /// evolution 5 at level 40 gives 40, 40, 1, 1, 1 for types 1 to 5.
    /// </summary>
    private static int GetCharBattleLevel(int charLv,int evo_lv,int type,bool enemy)
    {
        if(enemy)
        {
            return charLv;
        }
        switch(type)
        {
            case 1://敏捷
                if(evo_lv < 1)
                {
                    return 1;
                }
                break;
            case 2://物攻
                if (evo_lv < 3)
                {
                    return 1;
                }
                break;
            case 3://クリティカル
                if (evo_lv < 6)
                {
                    return 1;
                }
                break;
            case 4://ラピッド
                if (evo_lv < 10)
                {
                    return 1;
                }
                break;
            case 5://弱点回避
                if (evo_lv < 15)
                {
                    return 1;
                }
                break;
        }
        return charLv;
    }
    /// <summary>
    /// Sums HP/3, defence, attack, rush×5, special attack power and fusion, then adds a percentage
    /// of that total for each battle level in slots 1 to 5. Example: HP 3000, Def 500, Atk 800,
    /// Rush 20, no special attacks and fusion 100 give 1000+500+800+100+505 = 2905. Battle levels
    /// 40, 40, 1, 1, 1 add 83%, giving 5316.
    /// </summary>
    private static void CalculateCombatPoint(LerpCharData lerp, DataMaster.Char m_char, bool maxAwake,int[] battleLv,
         int s2, int s4)
    {
        // HP(最大値) ÷ 3
        float fHP = lerp.Hp / 3f;

        // 物理防御力(最大値) × 1
        float fDef = lerp.Defence;

        // 物理攻撃力(最大値) × 1
        float fAtk = lerp.Attack;

        // 連携(最大値) × 5
        float fRush = lerp.Rush * 5;
        // Accumulates the power of each special attack from its w value, index 3 in the inner
        // list, with attack as the scaling stat.
        float fEvoSp = 0;
        // Fully awakened characters score the evolution attack list; all others score the normal
        // list. Each list must have one inner list per master type entry, which GetLerpCharData
        // guarantees when it reaches this call.
        if(maxAwake)
        {
            for (int i = 0; i < m_char.evo_sp_attack_type.Count; ++i)
            {
                int s3 = 3;
                fEvoSp +=CalculateCombatPointAttack( lerp.EvoSpAttack[i][s3], fAtk, m_char.evo_sp_attack_type[i]);
            }
        }
        else
        {
            for (int i = 0; i < m_char.sp_attack_type.Count; ++i)
            {
                int s3 = 3;
                fEvoSp +=CalculateCombatPointAttack(lerp.SpAttack[i][s3], fAtk, m_char.sp_attack_type[i]);
            }
        }
        // FuS攻(最大値) × 5
        float s4Par = (float)s4 / 100f;
        // Fusion attack times 5, plus s4 percent of that. With s4 = 1 and FusionAttack 100: 500 +
        // 5 = 505.
        float fFus = (lerp.FusionAttack * 5)+ ((lerp.FusionAttack * 5) * s4Par);

        // 合計
        float fTotal = fHP + fDef + fAtk + fRush + fEvoSp + fFus;

        // Battle levels are divided by 100, so a level 40 stat adds 40% of the total and a locked
        // stat at level 1 adds 1%.
        float s2Par = (float)battleLv[2]/ 100f;
        float s3Par = (float)battleLv[3] / 100f;
        float s1Par = (float)battleLv[1] / 100f;
        float s5Par = (float)battleLv[4] / 100f;
        float s6Par = (float)battleLv[5] / 100f;
        // 総合戦闘力
        float fAll = fTotal + (fTotal * s2Par) + (fTotal * s3Par) + (fTotal * s1Par) + (fTotal * s5Par)+ (fTotal * s6Par);

        // Casting to int truncates toward zero, so 5316.15 becomes 5316.
        lerp.CombatPoint = (int)fAll;


    }
    /// <summary>
    /// Scores one special attack from its w value _b and the attacker's attack c. A negative type
    /// scores 0, and a missing ability logs and scores 0.
    /// </summary>
    private static  float CalculateCombatPointAttack(float _b, float c,int attack_type)
    {
        if (attack_type< 0)
        {
            return 0;
        }
        var abirity = DataMaster.mAbility.Find(m => m.id == attack_type);
        if (abirity == null)
        {
            LanritecDebug.LogError(string.Format("m_abilityが取得できない。m_ability = {0}", attack_type), _tagLog);
            return 0;
        }
        // Counts how many targets the range covers: 1 for Select and Mine, 2 for SelectPlus1, 3
        // for SelectPlus2 and 5 for All. An unknown range logs and stays 0, which makes the result
        // 0 in every category.
        int hitStrength = 0;
        switch (abirity.range_type)
        {
            case "Select":
                hitStrength = 1;
                break;
            case "Mine":
                hitStrength = 1;
                break;
            case "SelectPlus1":
                hitStrength = 2;
                break;
            case "SelectPlus2":
                hitStrength = 3;
                break;
            case "All":
                hitStrength = 5;
                break;
            default:
                LanritecDebug.LogError("m_ability.range_typeが不正 : " + abirity.range_type, _tagLog);
                break;
        }
        // hit_count is divided by 10 as a float, so a value of 20 doubles the power and a value of
        // 5 halves it.
        int hitCount = abirity.hit_count;
        float pw;
        switch (abirity.ability_category)
        {
            case "Attack":
            case "Recovery":
                // Attack and Recovery scale with attack. Example: c 800, _b 150, SelectPlus1 and
                // hit_count 20 give (800×150/100)×2×2 = 4800.
                pw= (((c * _b) / 100f) * hitStrength) * (hitCount/10f);
                break;
            case "Barrier":
                // Barrier ignores attack and hit count. Example: _b 30 with All gives 30×5/6 = 25.
                pw= (_b * hitStrength) / 6f;
                break;
            default:
                // Any other category multiplies by 20, ignoring attack and hit count.
                pw= (_b * hitStrength)*20f;
                break;
        }
        return pw;
    }
    #endregion//user_char_set_value

    #region uchar_deck_set_value
    /// <summary>
    /// The four slot ids must all parse, even for empty slots.
    /// </summary>
    private static void SetValue_t_deck(t_deck src, ref t_deckData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.t_user_id, out dst.UserId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.no, out dst.No)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.main, out dst.IsMain)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.t_char_id_1, out dst.UserCharId[0])) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.t_char_id_2, out dst.UserCharId[1])) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.t_char_id_3, out dst.UserCharId[2])) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.t_char_id_4, out dst.UserCharId[3])) { throw new System.Exception(); }

        // CharData is sized to UserCharId's length, and each slot is resolved through
        // DataUserInfo.GetCharDtatRef when this conversion runs.
        dst.CharData = new DataUserInfo.CharDtatRef[dst.UserCharId.Length];
        for (int i = 0; i < dst.UserCharId.Length; ++i)
        {
            dst.CharData[i] = DataUserInfo.GetCharDtatRef(dst.UserCharId[i]);
        }
    }
    /// <summary>
    /// Clears every DeckList slot to null first, so decks absent from the response disappear. A
    /// null json leaves the list fully cleared.
    /// </summary>
    public static void SetValue_t_deck(t_deck[] json)
    {
        System.Array.Clear(DataUserInfo.Data.DeckList, 0, DataUserInfo.Data.DeckList.Length);

        if (json == null)
            return;

        foreach (var src in json)
        {
            var dst = new t_deckData();
            SetValue_t_deck(src, ref dst);
            // Only decks with No of 3 or less are stored, at index No; the rest are dropped. When
            // several decks are marked main, the last one wins, and with none marked, ActiveDeckNo
            // keeps its previous value.
            if (dst.No <= 3)
            {
                DataUserInfo.Data.DeckList[dst.No] = dst;
                if (dst.IsMain == 1)
                    DataUserInfo.Data.ActiveDeckNo = dst.No;
            }
        }
    }

    #endregion//uchar_deck_set_value

    #region skill_set_value
    /// <summary>
    /// type goes through Str2enum, so it lands directly as eSkillMaster.
    /// </summary>
    private static void SetValue_t_skill(t_skill src, ref t_skillData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.id, out dst.Id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.t_user_id, out dst.UserId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2enum(src.type, out dst.Type)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.m_skill_id, out dst.SkillId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.level, out dst.Level)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.exp, out dst.exp)) { throw new System.Exception(); }
        // Computes the scaled skill values as soon as id, level and type are known. The result can
        // be null, which readers of Lerp must handle.
        dst.Lerp = GetLerpSkillData(dst.SkillId, dst.Level, dst.Type);
    }
    private static void SetValueArray_t_skill(t_skill[] src, ref List<t_skillData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_skill(src2, ref dst2); });
    }
    /// <summary>
    /// Converts directly into DataUserInfo.Data.SkillList.
    /// </summary>
    public static void SetValue_t_skill(t_skill[] json)
    {
        SetValueArray_t_skill(json, ref DataUserInfo.Data.SkillList);
    }

    #endregion//skill_set_value

    #region Lerp

    /// <summary>
    /// Returns null for skill id 0, and also for an Active or Passive skill whose master entry is
    /// missing. Any other skill_type returns an object with only skill_id and skill_type set.
    /// </summary>
    public static LerpSkillData GetLerpSkillData(int m_skill_id, int skill_lv, eSkillMaster skill_type)
    {
        if (m_skill_id == 0)
            return null;

        //スキルレベル、スキルIDから、スキル情報を補正値込みで全部返す
        LerpSkillData res = new LerpSkillData();
        res.skill_id = m_skill_id;
        res.skill_type = skill_type;
        switch (skill_type)
        {
            case eSkillMaster.Active:
                res.SkillActive = DataMaster.GetActiveSkillInfo(m_skill_id);
                if (res.SkillActive == null) return null;
                res.type = 0;
                // Interpolates between skill_count_min and skill_count_max over levels 1 to
                // skill_max_level. Example: min 2, max 5, max level 10, level 4 gives t = 3/9 and
                // a value of 3.
                res.parameter = (int)LerpSkillLevel(skill_lv, res.SkillActive.skill_count_min,
                    res.SkillActive.skill_count_max, res.SkillActive.skill_max_level, DataMaster.eSkillParamType.Standard);
                // Always three entries, one per method parameter, each possibly null.
                res.LerpActive = new List<LerpActiveSkill>();
                res.LerpActive.Add(LerpActiveSkillLevel(res.SkillActive.method_param_1, skill_lv, res.SkillActive.skill_max_level));
                res.LerpActive.Add(LerpActiveSkillLevel(res.SkillActive.method_param_2, skill_lv, res.SkillActive.skill_max_level));
                res.LerpActive.Add(LerpActiveSkillLevel(res.SkillActive.method_param_3, skill_lv, res.SkillActive.skill_max_level));
                break;
            case eSkillMaster.Passive:
                res.SkillPassive = DataMaster.GetPassiveSkillInfo(m_skill_id);
                if (res.SkillPassive == null) return null;
                // A passive skill's type comes from its param_type, and a Time type scales the
                // value by 100.
                res.type = (int)res.SkillPassive.param_type;
                res.parameter = (int)LerpSkillLevel(skill_lv, res.SkillPassive.parameter, res.SkillPassive.max_parameter,
                    res.SkillPassive.max_level, res.SkillPassive.param_type);
                break;
        }

        return res;
    }

    /// <summary>
    /// Casts the integer master values to float and forwards to the float overload.
    /// </summary>
    private static float LerpSkillLevel(int lv, int min, int max, int maxLevel, DataMaster.eSkillParamType type)
    {
        return LerpSkillLevel(lv, (float)min, (float)max, maxLevel, type);
    }
    /// <summary>
    /// t = (lv-1)/(maxLevel-1), unclamped, so levels past maxLevel extrapolate. A maxLevel of 1
    /// divides by zero in floating point instead of throwing. Time values are multiplied by 100, so
    /// 1.5 becomes 150. The result is truncated to a whole number before it is returned as float.
    /// </summary>
    private static float LerpSkillLevel(int lv, float min, float max, int maxLevel, DataMaster.eSkillParamType type)
    {
        var res = Mathf.LerpUnclamped(min, max, (float)(lv - 1) / (float)(maxLevel - 1));
        switch (type)
        {
            case DataMaster.eSkillParamType.Time:
                res *= 100;
                break;
        }
        return (int)res;
    }
    /// <summary>
    /// Returns null for ability id 0 or below. When the ability is missing, it returns an object
    /// whose Ability is null and whose x, y, z and w are all 0.
    /// </summary>
    public static LerpActiveSkill LerpActiveSkillLevel(int abilityId, int level, int maxLevel)
    {
        if (abilityId <= 0)
            return null;

        LerpActiveSkill res = new LerpActiveSkill();
        res.Ability = DataMaster.GetAbilityInfo(abilityId);
        if (res.Ability != null)
        {
            res.x = LerpSkillLevel(level, res.Ability.x_min, res.Ability.x_max, maxLevel, DataMaster.eSkillParamType.Standard);
            res.y = LerpSkillLevel(level, res.Ability.y_min, res.Ability.y_max, maxLevel, DataMaster.eSkillParamType.Standard);
            res.z = LerpSkillLevel(level, res.Ability.z_min, res.Ability.z_max, maxLevel, DataMaster.eSkillParamType.Standard);
            res.w = LerpSkillLevel(level, res.Ability.w_min, res.Ability.w_max, maxLevel, DataMaster.eSkillParamType.Standard);
        }

        return res;
    }

    #endregion//Lerp

    #region user_item_set_value
    /// <summary>
    /// All five values must parse as int or the inventory conversion aborts.
    /// </summary>
    private static void SetValue_t_item(t_item src, ref t_itemData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.t_user_id, out dst.UserId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.id, out dst.UserItemId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.item_type_id, out dst.ItemType)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.item_id, out dst.ItemId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.num, out dst.Num)) { throw new System.Exception(); }
    }
    /// <summary>
    /// Delegates each element to SetValue_t_item through LanritecApi.SetListValue.
    /// </summary>
    private static void SetValueArray_t_item(t_item[] src, ref List<t_itemData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_item(src2, ref dst2); });
    }
    /// <summary>
    /// Converts directly into DataUserInfo.Data.ItemList, with no UI refresh.
    /// </summary>
    public static void SetValue_t_item(t_item[] json)
    {
        SetValueArray_t_item(json, ref DataUserInfo.Data.ItemList);
    }
    #endregion//user_item_set_value

    #region user_present_set_value
    /// <summary>
    /// name and description are kept as strings, and receipt_at must parse as int.
    /// </summary>
    private static void SetValue_t_present(t_present src, ref t_presentData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.t_user_id, out dst.UserId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.id, out dst.PresentId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2str(src.name, out dst.PresentName)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2str(src.description, out dst.PresentDescription)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.receipt_at, out dst.PresentReceiptAt)) { throw new System.Exception(); }
        // items is given a fresh list first, and SetValueArray_t_reward may replace it with an
        // empty one.
        dst.Item = new List<t_rewardData>(); SetValueArray_t_reward(src.items, ref dst.Item);
    }
    private static void SetValueArray_t_present(t_present[] src, ref List<t_presentData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_present(src2, ref dst2); });
    }
    /// <summary>
    /// Refreshes the home screen and the dock after the list is replaced, because both show present
    /// box marks.
    /// </summary>
    public static void SetValue_t_present_list(t_present[] json)
    {
        SetValueArray_t_present(json, ref DataUserInfo.Data.Present);

        //プレゼントBOXのNEWマーク表示用の更新
        UIHomeManager.RenewUIHome();
        //ドック内プレゼントBOXのマーク表示用
        UIMenuDock.RenewDocks();
    }
    /// <summary>
    /// Converts into the present history list with no UI refresh.
    /// </summary>
    public static void SetValue_t_present_history(t_present[] json)
    {
        SetValueArray_t_present(json, ref DataUserInfo.Data.PresentHistory);
    }
    /// <summary>
    /// Converts presents received from missions into DataMission.Data.ReceivePresents.
    /// </summary>
    public static void SetValue_t_present_mission(t_present[] json)
    {
        SetValueArray_t_present(json, ref DataMission.Data.ReceivePresents);
    }
    /// <summary>
    /// Converts presents received from campaigns into DataCampaign.Data.ReceivePresents.
    /// </summary>
    public static void SetValue_t_present_campaign(t_present[] json)
    {
        SetValueArray_t_present(json, ref DataCampaign.Data.ReceivePresents);
    }

    #endregion//user_present_set_value

    #region levelup_set_value
    /// <summary>
    /// The nested open_quest array is converted between the scalar fields, so a failure there stops
    /// parsing before before_use_stamina.
    /// </summary>
    private static void SetValue_user_levelup_data(user_levelup_data src, ref user_levelup_dataData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.is_levelup, out dst.is_levelup)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.before_user_level, out dst.before_user_level)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.before_user_exp, out dst.before_user_exp)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.before_max_stamina, out dst.before_max_stamina)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.after_user_level, out dst.after_user_level)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.after_user_exp, out dst.after_user_exp)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.after_max_stamina, out dst.after_max_stamina)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.add_user_exp, out dst.add_user_exp)) { throw new System.Exception(); }
        SetValueArray_levelup_open_quest(src.open_quest, ref dst.open_quest);
        if (!LanritecUtilSmallThings.Str2int(src.before_use_stamina, out dst.before_use_stamina)) { throw new System.Exception(); }
    }
    private static void SetValueArray_user_levelup_data(user_levelup_data[] src, ref List<user_levelup_dataData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_user_levelup_data(src2, ref dst2); });
    }
    /// <summary>
    /// 戦闘終了獲得報酬用
    /// </summary>
    public static void SetValueArray_user_levelup_data_battle_end(user_levelup_data json)
    {
        // A new object is created on every call before it is filled, so no values carry over from
        // the previous battle.
        DataBattle.BattleEnd.user_levelup = new user_levelup_dataData();
        SetValue_user_levelup_data(json, ref DataBattle.BattleEnd.user_levelup);
    }
    /// <summary>
    /// レイド戦闘終了獲得報酬用
    /// </summary>
    public static void SetValueArray_user_levelup_data_battle_raid(user_levelup_data json)
    {
        // Same as the battle-end version, but targets DataBattle.BattleRaid.
        DataBattle.BattleRaid.user_levelup = new user_levelup_dataData();
        SetValue_user_levelup_data(json, ref DataBattle.BattleRaid.user_levelup);
    }
    /// <summary>
    /// プレゼントボックスのレベルアップ用
    /// </summary>
    public static void SetValueArray_user_levelup_data_present(user_levelup_data json)
    {
        //ユーザーレベルアップは入ったり入らなかったり
        //入った場合に入力されるはず
        if (json.add_user_exp == null)
        {
            // A null add_user_exp is taken to mean the response had no level-up block, and null is
            // stored so readers can tell.
            DataUserInfo.Data.user_levelup = null;
        }
        else
        {
            // Otherwise a new object is created and every field must parse.
            DataUserInfo.Data.user_levelup = new user_levelup_dataData();
            SetValue_user_levelup_data(json, ref DataUserInfo.Data.user_levelup);
        }
    }

    /// <summary>
    /// quest_type must parse, and quest_list is converted as a nested array.
    /// </summary>
    private static void SetValue_levelup_open_quest(levelup_open_quest src, ref levelup_open_questData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.quest_type, out dst.quest_type)) { throw new System.Exception(); }
        SetValueArray_open_quest(src.quest_list, ref dst.quest_list);
    }
    /// <summary>
    /// Delegates each group to SetValue_levelup_open_quest.
    /// </summary>
    private static void SetValueArray_levelup_open_quest(levelup_open_quest[] src, ref List<levelup_open_questData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_levelup_open_quest(src2, ref dst2); });
    }
    /// <summary>
    /// Both ids must parse as int.
    /// </summary>
    private static void SetValue_open_quest(open_quest src, ref open_questData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.group_id, out dst.group_id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.difficulty_id, out dst.difficulty_id)) { throw new System.Exception(); }
    }
    /// <summary>
    /// Delegates each quest to SetValue_open_quest.
    /// </summary>
    private static void SetValueArray_open_quest(open_quest[] src, ref List<open_questData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_open_quest(src2, ref dst2); });
    }

    #endregion//levelup_set_value

    #region reward_endure_api_value
    /// <summary>
    /// The reward list goes through SetValueArray_t_reward, which substitutes an empty list when
    /// the array is null, empty, or its first entry has no item_id.
    /// </summary>
    private static void SetValue_reward_endure_list(reward_endure_list src, ref reward_endure_listData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.endure_count, out dst.endure_count)) { throw new System.Exception(); }
        SetValueArray_t_reward(src.reward, ref dst.reward);
    }
    /// <summary>
    /// Public so a caller can choose the destination list.
    /// </summary>
    public static void SetValueArray_reward_endure_list(reward_endure_list[] src, ref List<reward_endure_listData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_reward_endure_list(src2, ref dst2); });
    }

    #endregion//reward_endure_api_value

    #region user_extra_list_set_value
    /// <summary>
    /// Every enemy in the nested quests has its stats and skills computed while this runs, so
    /// master data must be loaded.
    /// </summary>
    private static void SetValue_t_extra_list(extra_list src, ref extra_listData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.group_id, out dst.group_id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.start_date, out dst.start_date, true)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.end_date, out dst.end_date, true)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.play_count, out dst.play_count)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.today_play_count, out dst.today_play_count)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.is_helper, out dst.is_helper)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2float(src.damage_coefficient, out dst.damage_coefficient)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.time_count, out dst.time_count)) { throw new System.Exception(); }
        // quest is given a fresh list before the nested conversion.
        dst.quest = new List<quest_infoData>(); SetValueArray_quest_info(src.quest, ref dst.quest);
        if (!LanritecUtilSmallThings.Str2int(src.story_id, out dst.story_id, true)) { throw new System.Exception(); }
    }
    private static void SetValueArray_t_extra_list(extra_list[] src, ref List<extra_listData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_extra_list(src2, ref dst2); });
    }
    /// <summary>
    /// Full replacement of DataQuest.Data.ExtraQuest.
    /// </summary>
    public static void SetValueArray_t_extra_list(extra_list[] json)
    {
        SetValueArray_t_extra_list(json, ref DataQuest.Data.ExtraQuest);
    }
    /// <summary>
    /// specialクエストを現在表示していて、リストの差分更新
    /// </summary>
    public static void SetValueArray_t_extra_list_part_update(extra_list[] json)
    {
        //拡張クエストを現在確認している状態なので、現在listにある情報と合成処理
        List<extra_listData> work = new List<extra_listData>();
        // Converts into a scratch list. For each converted group it removes the existing entries
        // with the same group_id and appends the new one, so updated groups move to the end.
        // Example: [A, B, C] updated with B' becomes [A, C, B'].
        SetValueArray_t_extra_list(json, ref work);
        foreach (var extra in work)
        {
            // RemoveAll also drops duplicates, leaving one entry per updated group_id.
            DataQuest.Data.ExtraQuest.RemoveAll(s => s.group_id == extra.group_id);
            DataQuest.Data.ExtraQuest.Add(extra);
        }
    }
    #endregion//user_extra_list_set_value

    #region user_extra_campaign_list_set_value
    /// <summary>
    /// All four values must parse as int.
    /// </summary>
    private static void SetValue_extra_campaign_list(extra_campaign_list src, ref extra_campaign_listData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.quest_group_id, out dst.quest_group_id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.start_date, out dst.start_date)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.end_date, out dst.end_date)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.add_play_count, out dst.add_play_count)) { throw new System.Exception(); }
    }
    /// <summary>
    /// Delegates each entry to SetValue_extra_campaign_list.
    /// </summary>
    private static void SetValueArray_extra_campaign_list(extra_campaign_list[] src, ref List<extra_campaign_listData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_extra_campaign_list(src2, ref dst2); });
    }
    #endregion//user_extra_campaign_list_set_value

    #region user_m_map_set_value
	/// <summary>
	/// Nested conversions follow the field order, so a parse failure in a stage stops the map
	/// before the star rewards and title.
	/// </summary>
	private static void SetValue_m_map(m_map src, ref m_mapData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.map_id, out dst.map_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.x, out dst.x)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.y, out dst.y)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2float(src.scale, out dst.scale)) { throw new System.Exception(); }
		// stage is given a fresh list before conversion.
		dst.stage = new List<t_stageData>(); SetValueArray_t_stageData(src.stage, ref dst.stage);
		SetValueArray_map_star_reward_list(src.map_star_reward, ref dst.map_star_reward);
		if (!LanritecUtilSmallThings.Str2str(src.title_bg, out dst.title_bg)) { throw new System.Exception(); }
		SetValueArray_map_get_char(src.get_chars, ref dst.get_chars);
	}
	private static void SetValueArray_m_map(m_map[] src, ref List<m_mapData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_m_map(src2, ref dst2); });
	}
    /// <summary>
    /// Full replacement of DataQuest.Data.MapData.
    /// </summary>
    public static void SetValueArray_m_map_quest_main(m_map[] json)
    {
        SetValueArray_m_map(json, ref DataQuest.Data.MapData);
    }
    /// <summary>
    /// Merges only stages. Maps not already in MapData are skipped, and other map fields such as
    /// star rewards are not refreshed.
    /// </summary>
    public static void SetValueArray_m_map_quest_main_part_update(m_map[] json)
    {
        //拡張クエストを現在確認している状態なので、現在listにある情報と合成処理
        List<m_mapData> work = new List<m_mapData>();
        SetValueArray_m_map(json, ref work);
        foreach(var map in work)
        {
            // Maps are matched by map_id with a linear Find, which takes the first match.
            var data = DataQuest.Data.MapData.Find(d => d.map_id == map.map_id);
            if (data == null)
            {
                continue;
            }
            foreach (var stg in map.stage)
            {
                // Any stage with the same stage_id is removed and the new one appended, so updated
                // stages move to the end of the stage list.
                data.stage.RemoveAll(s => s.stage_id == stg.stage_id);
                data.stage.Add(stg);
            }
        }
    }
    #endregion//user_m_map_set_value

    #region user_t_stage_set_value
	/// <summary>
	/// All four scalars must parse, and quest and progress_data are converted as nested arrays.
	/// </summary>
	private static void SetValue_t_stage(t_stage src, ref t_stageData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.stage_id, out dst.stage_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.x, out dst.x)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.y, out dst.y)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.is_boss, out dst.is_boss)) { throw new System.Exception(); }
		dst.quest = new List<quest_infoData>(); SetValueArray_quest_info(src.quest, ref dst.quest);
		SetValueArray_progress_list(src.progress_data, ref dst.progress_data);
	}
	/// <summary>
	/// Delegates each stage to SetValue_t_stage.
	/// </summary>
	private static void SetValueArray_t_stageData(t_stage[] src, ref List<t_stageData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_stage(src2, ref dst2); });
	}
    #endregion//user_t_stage_set_value

    #region user_progress_list_set_value
	/// <summary>
	/// Both values must parse as int.
	/// </summary>
	private static void SetValue_progress_list(progress_list src, ref progress_listData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.difficulty_id, out dst.difficulty_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.progress, out dst.progress)) { throw new System.Exception(); }
	}
	private static void SetValueArray_progress_list(progress_list[] src, ref List<progress_listData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_progress_list(src2, ref dst2); });
	}
    #endregion//user_progress_list_set_value

    #region user_quest_info_set_value
	/// <summary>
	/// quest_list is given a fresh list before the nested quest conversion.
	/// </summary>
	private static void SetValue_quest_info(quest_info src, ref quest_infoData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.difficulty_id, out dst.difficulty_id)) { throw new System.Exception(); }
		dst.quest_list = new List<t_questData>(); SetValueArray_t_quest(src.quest_list, ref dst.quest_list);
	}
	private static void SetValueArray_quest_info(quest_info[] src, ref List<quest_infoData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_quest_info(src2, ref dst2); });
	}
    /// <summary>
    /// Converts the online quest list into DataOnline.Data.QuestList.
    /// </summary>
    public static void SetValueArray_quest_list_online_quest(quest_info[] json)
    {
        SetValueArray_quest_info(json, ref DataOnline.Data.QuestList);
    }
    #endregion//user_quest_info_set_value

    #region user_t_quest_set_value
	/// <summary>
	/// Converting a quest also computes enemy and boss stats, so DataMaster must be loaded first.
	/// </summary>
	private static void SetValue_t_quest(t_quest src, ref t_questData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.quest_id, out dst.quest_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.group_id, out dst.group_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.stamina, out dst.stamina)) { throw new System.Exception(); }
		dst.drop_reward = new List<t_rewardData>(); SetValueArray_t_reward(src.drop_reward, ref dst.drop_reward);
		if (!LanritecUtilSmallThings.Str2int(src.is_new, out dst.is_new)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.max_star, out dst.max_star)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.char_level, out dst.char_level)) { throw new System.Exception(); }
		// Only a precondition with a non-null quest_id is converted; otherwise dst.precondition is
		// left as it was.
		if (src.precondition.quest_id != null) { dst.precondition = new precondition_listData(); SetValue_precondition_list(src.precondition, ref dst.precondition); }
		if (!LanritecUtilSmallThings.Str2int(src.weakness_id, out dst.weakness_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.banner_list_id, out dst.banner_list_id)) { throw new System.Exception(); }
		// The boss is converted only when its char_id is non-null. The conversion runs the full
		// enemy stat and skill pass.
		if (src.boss_data.char_id != null) { dst.boss_data = new t_enemyData(); SetValue_t_enemy(src.boss_data, ref dst.boss_data); }
        if (!LanritecUtilSmallThings.Str2float(src.boss_detail_scale, out dst.boss_detail_scale)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.combat_value, out dst.combat_value)) { throw new System.Exception(); }
		// Each enemy goes through SetValue_t_enemy, which computes its Lerp and appends two skill
		// entries.
		SetValueArray_t_enemy(src.enemy_data, ref dst.enemy_data);
	}
	private static void SetValueArray_t_quest(t_quest[] src, ref List<t_questData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_quest(src2, ref dst2); });
	}
    #endregion//user_t_quest_set_value

    #region user_map_get_char_set_value
    /// <summary>
    /// difficulty_id and m_char_id must parse, and icon_img stays a string.
    /// </summary>
    private static void SetValue_map_get_char(map_get_char src, ref map_get_charData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.difficulty_id, out dst.difficulty_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.m_char_id, out dst.m_char_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2str(src.icon_img, out dst.icon_img)) { throw new System.Exception(); }
	}
	private static void SetValueArray_map_get_char(map_get_char[] src, ref List<map_get_charData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_map_get_char(src2, ref dst2); });
	}
    #endregion//user_map_get_char_set_value

    #region user_map_star_reward_list_set_value
    /// <summary>
    /// Both counts must parse, then two nested arrays are converted.
    /// </summary>
    private static void SetValue_map_star_reward_list(map_star_reward_list src, ref map_star_reward_listData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.difficulty_id, out dst.difficulty_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.map_have_star_count, out dst.map_have_star_count)) { throw new System.Exception(); }
		SetValueArray_last_get_star_reward_count_list(src.last_get_star_reward_count, ref dst.last_get_star_reward_count);
		SetValueArray_stage_star_reward(src.star_reward, ref dst.star_reward);
	}
	private static void SetValueArray_map_star_reward_list(map_star_reward_list[] src, ref List<map_star_reward_listData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_map_star_reward_list(src2, ref dst2); });
	}
    #endregion//user_map_star_reward_list_set_value

    #region user_last_get_star_reward_count_list_set_value
    /// <summary>
    /// A single count that must parse as int.
    /// </summary>
    private static void SetValue_last_get_star_reward_count_list(last_get_star_reward_count_list src, ref last_get_star_reward_count_listData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.reward_star_count, out dst.reward_star_count)) { throw new System.Exception(); }
	}
    public static void SetValueArray_last_get_star_reward_count_list(last_get_star_reward_count_list[] src, ref List<last_get_star_reward_count_listData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_last_get_star_reward_count_list(src2, ref dst2); });
	}
    #endregion//user_last_get_star_reward_count_list_set_value

    #region user_stage_star_reward_set_value
    /// <summary>
    /// reward is given a fresh list before conversion.
    /// </summary>
    private static void SetValue_stage_star_reward(stage_star_reward src, ref stage_star_rewardData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.star_count, out dst.star_count)) { throw new System.Exception(); }
		dst.reward = new List<t_rewardData>(); SetValueArray_t_reward(src.reward, ref dst.reward);
	}
	private static void SetValueArray_stage_star_reward(stage_star_reward[] src, ref List<stage_star_rewardData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_stage_star_reward(src2, ref dst2); });
	}
    #endregion//user_stage_star_reward_set_value

    #region user_precondition_list_set_value
    /// <summary>
    /// All five values must parse as int.
    /// </summary>
    private static void SetValue_precondition_list(precondition_list src, ref precondition_listData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.quest_id, out dst.quest_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.clear_quest_id, out dst.clear_quest_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.user_level, out dst.user_level)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.star3_count, out dst.star3_count)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.is_open, out dst.is_open)) { throw new System.Exception(); }
	}
    /// <summary>
    /// Delegates each unlock rule to SetValue_precondition_list.
    /// </summary>
    private static void SetValueArray_precondition_list(precondition_list[] json, ref List<precondition_listData> info)
    {
        LanritecApi.SetListValue(json, ref info, true, (src2, dst2) => { SetValue_precondition_list(src2, ref dst2); });
    }
    #endregion//user_precondition_list_set_value

    #region user_t_reward_set_value
    /// <summary>
    /// All three values must parse as int.
    /// </summary>
    private static void SetValue_t_reward(t_reward src, ref t_rewardData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.item_type_id, out dst.Item_type_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.item_id, out dst.Item_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.num, out dst.Num)) { throw new System.Exception(); }
	}
    /// <summary>
    /// Inspects only the first element's item_id to detect a placeholder array. A valid array whose
    /// later entries lack item_id still goes through full parsing and throws on them.
    /// </summary>
    private static void SetValueArray_t_reward(t_reward[] json, ref List<t_rewardData> info)
    {
        if (json == null || json.Length == 0 || json[0].item_id == null)
        {
            // Assigns a new empty list through the ref, so the caller's reference changes and any
            // earlier contents are dropped.
            info = new List<t_rewardData>();
            return;
        }

        LanritecApi.SetListValue(json, ref info, true, (src2, dst2) => { SetValue_t_reward(src2, ref dst2); });
    }
    /// <summary>
    /// Converts the drawn gacha rewards into DataGacha.Data.Rewards.
    /// </summary>
    public static void SetValue_t_reward_gacha_rewards(t_reward[] json)
    {
        SetValueArray_t_reward(json, ref DataGacha.Data.Rewards);
    }
    /// <summary>
    /// Converts the rewards sent to the present box into DataGacha.Data.PresentRewards.
    /// </summary>
    public static void SetValue_t_reward_gacha_present_rewards(t_reward[] json)
    {
        SetValueArray_t_reward(json, ref DataGacha.Data.PresentRewards);
    }
    /// <summary>
    /// Creates a new reward object for the three-star reward before filling it.
    /// </summary>
    public static void SetValue_t_reward_star3(t_reward json)
    {
        DataBattle.BattleEnd.star3_reward = new t_rewardData();
        SetValue_t_reward(json, ref DataBattle.BattleEnd.star3_reward);
    }
    /// <summary>
    /// Creates a new reward object before filling it.
    /// </summary>
    public static void SetValue_t_reward_meet(t_reward json)
    {
        DataBattle.BattleEnd.meet_reward = new t_rewardData();
        SetValue_t_reward(json, ref DataBattle.BattleEnd.meet_reward);
    }
    /// <summary>
    /// Converts the extra endurance rewards into a list on BattleEnd.
    /// </summary>
    public static void SetValue_t_reward_extra(t_reward[] json)
    {
        SetValueArray_t_reward(json, ref DataBattle.BattleEnd.extra_endure_reward);
    }
    /// <summary>
    /// Converts the star rewards into DataQuest.Data.StarReward.
    /// </summary>
    public static void SetValue_t_reward_star(t_reward[] json)
    {
        SetValueArray_t_reward(json, ref DataQuest.Data.StarReward);
    }
    #endregion//user_t_reward_set_value

    #region user_t_battle_reward_set_value
	/// <summary>
	/// Both values must parse as int.
	/// </summary>
	private static void SetValue_t_battle_reward(t_battle_reward src, ref t_battle_rewardData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.treasure_box_id, out dst.treasure_box_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.num, out dst.num)) { throw new System.Exception(); }
	}
    /// <summary>
    /// Public so the caller chooses the destination list.
    /// </summary>
    public static void SetValueArray_t_battle_reward(t_battle_reward[] src, ref List<t_battle_rewardData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_battle_reward(src2, ref dst2); });
	}
    #endregion//user_t_battle_reward_set_value

    #region user_t_raid_clear_reward_set_value
	/// <summary>
	/// Only the nested box list is converted.
	/// </summary>
	private static void SetValue_t_raid_clear_reward(t_raid_clear_reward src, ref t_raid_clear_rewardData dst)
	{
		SetValueArray_t_battle_clear_reward(src.reward_list, ref dst.reward_list);
	}
    /// <summary>
    /// Public so the caller chooses the destination list.
    /// </summary>
    public static void SetValueArray_t_raid_clear_reward(t_raid_clear_reward[] src, ref List<t_raid_clear_rewardData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_raid_clear_reward(src2, ref dst2); });
	}
    #endregion//user_t_raid_clear_reward_set_value

    #region user_t_battle_clear_reward_set_value
	/// <summary>
	/// The nested reward is always created and converted, so a null reward in the source would
	/// throw.
	/// </summary>
	private static void SetValue_t_battle_clear_reward(t_battle_clear_reward src, ref t_battle_clear_rewardData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.treasure_box_id, out dst.treasure_box_id)) { throw new System.Exception(); }
		dst.reward = new t_rewardData(); SetValue_t_reward(src.reward, ref dst.reward);
	}
    public static void SetValueArray_t_battle_clear_reward(t_battle_clear_reward[] src, ref List<t_battle_clear_rewardData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_battle_clear_reward(src2, ref dst2); });
	}
    /// <summary>
    /// Converts into BattleEnd.clear_reward.
    /// </summary>
    public static void SetValueArray_t_battle_clear_reward(t_battle_clear_reward[] json)
    {
        SetValueArray_t_battle_clear_reward(json, ref DataBattle.BattleEnd.clear_reward);
    }
    /// <summary>
    /// The same conversion, targeting BattleEnd.leader_reward.
    /// </summary>
    public static void SetValueArray_t_battle_clear_reward_leader(t_battle_clear_reward[] json)
    {
        SetValueArray_t_battle_clear_reward(json, ref DataBattle.BattleEnd.leader_reward);
    }
    #endregion//user_t_battle_clear_reward_set_value

    #region user_t_enemy_set_value
	/// <summary>
	/// lv and both skill levels are parsed with an extra true argument, unlike char_id and is_boss.
	/// </summary>
	private static void SetValue_t_enemy(t_enemy src, ref t_enemyData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.char_id, out dst.char_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.lv, out dst.lv, true)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.skill_level_1, out dst.skill_level_1, true)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.skill_level_2, out dst.skill_level_2, true)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.is_boss, out dst.is_boss)) { throw new System.Exception(); }

        //計算済みステータスの取得
        GetLerpCharDataEnemy(dst);

        // GetLerpCharDataEnemy has already run. The master row is looked up again here for skills;
        // if it is missing, the method logs and returns with LerpSkill unchanged.
        int m_char_id = dst.char_id;
        var m_char = DataMaster.mChar.Find(c => c.id == m_char_id);
        if (m_char == null)
        {
            LanritecDebug.LogError(string.Format("m_charが取得できない。m_char_id = {0}", m_char_id), _tagLog);
            return;
        }
        //計算済みスキルの取得
        eSkillMaster type;
        // Kind 1 makes the first skill Active; any other kind makes it Passive. The second skill
        // is always Passive.
        switch(m_char.kind)
        {
            case 1:
                type = eSkillMaster.Active;
                break;
            default:
                type = eSkillMaster.Passive;
                break;
        }
        // LerpSkill is appended to, not cleared, so a fresh t_enemyData ends with exactly two
        // entries. The master skill array must hold at least two ids.
        dst.LerpSkill.Add(GetLerpSkillData(m_char.skill[0], dst.skill_level_1, type));
        dst.LerpSkill.Add(GetLerpSkillData(m_char.skill[1], dst.skill_level_2, eSkillMaster.Passive));
    }
	/// <summary>
	/// Public so callers can fill enemy lists outside quest conversion.
	/// </summary>
	public static void SetValueArray_t_enemy(t_enemy[] src, ref List<t_enemyData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_t_enemy(src2, ref dst2); });
	}
    #endregion//user_t_enemy_set_value

    #region user_t_read_story_set_value
    /// <summary>
    /// story_id must parse as int.
    /// </summary>
    private static void SetValue_read_story(read_story src, ref read_storyData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.story_id, out dst.story_id)) { throw new System.Exception(); }
    }
    /// <summary>
    /// Public so the caller chooses the destination list.
    /// </summary>
    public static void SetValueArray_read_story(read_story[] src, ref List<read_storyData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_read_story(src2, ref dst2); });
    }
    #endregion//user_t_read_story_set_value

    #region user_t_profile_set_value
    /// <summary>
    /// Creates dst if it is null; the ref lets the caller see the new object.
    /// </summary>
    public static void SetValue_profile(profile src, ref profileData dst)
    {
        if (dst == null)
            dst = new profileData();
        if (!LanritecUtilSmallThings.Str2int(src.user_id, out dst.UserId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2str(src.name, out dst.Name)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.rank, out dst.Rank)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.region_id, out dst.RegionId)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.login_time_diff, out dst.LoginTimeDiff)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2str(src.comment, out dst.Comment)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.level, out dst.Level)) { throw new System.Exception(); }

        // profile_char is always recreated and parsed, but its Lerp is not computed here.
        // src.profile_char must be present.
        dst.profile_char = new t_charData(); SetValue_t_char(src.profile_char, ref dst.profile_char);

        if (!LanritecUtilSmallThings.Str2int(src.bbs_m_char_id, out dst.bbs_m_char_id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.bbs_m_icon_item_id, out dst.bbs_m_icon_item_id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2str(src.open_id, out dst.open_id)) { throw new System.Exception(); }
    }
    /// <summary>
    /// Creates dst if it is null, but SetValue_help_user does not create dst.detail, so that must
    /// already exist.
    /// </summary>
    public static void SetValue_profile_detail(profile_detail src, ref profile_detailData dst)
    {
        if (dst == null)
            dst = new profile_detailData();
        SetValue_help_user(src.detail, ref dst.detail);
        if (!LanritecUtilSmallThings.Str2int(src.friend_num, out dst.friend_num)) { throw new System.Exception(); }
    }
    /// <summary>
    /// Delegates each detail to SetValue_profile_detail.
    /// </summary>
    private static void SetValueArray_profile_detail(profile_detail[] src, ref List<profile_detailData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_profile_detail(src2, ref dst2); });
    }

    #endregion//user_t_profile_set_value

    #region user_m_gacha_set_value
	/// <summary>
	/// All scalar fields must parse, and type lands as eGachaType through Str2enum.
	/// </summary>
	private static void SetValue_m_gacha(m_gacha src, ref m_gachaData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.id, out dst.id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2enum(src.type, out dst.type)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.start, out dst.start)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.end, out dst.end)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.roundable, out dst.roundable)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.pickup, out dst.pickup)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2str(src.banner, out dst.banner)) { throw new System.Exception(); }

        // Steps are converted after the scalars, and converting each step computes its probability
        // groups.
        dst.steps = new List<m_gacha_stepData>();
        SetValueArray_m_gacha_step(src.steps, ref dst.steps);
        // user_steps is always a new object, so its members exist even when the source step
        // objects are null.
        dst.user_steps = new t_stepup_statusData();
        SetValue_t_stepup_status(src.user_steps, ref dst.user_steps);
	}

	private static void SetValueArray_m_gacha(m_gacha[] src, ref List<m_gachaData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_m_gacha(src2, ref dst2); });
	}

    /// <summary>
    /// Rebuilds GachaList from scratch in the order friend, rare, step-up. Each array is converted
    /// into its own scratch list so none of them overwrites another.
    /// </summary>
    public static void SetValueArray_m_gacha_list(m_gacha[] friend, m_gacha[] rare, m_gacha[] stepup)
    {
        DataGacha.Data.GachaList = new List<m_gachaData>();
        List<m_gachaData> work = new List<m_gachaData>();
        SetValueArray_m_gacha(friend, ref work);
        DataGacha.Data.GachaList.AddRange(work);

        work = new List<m_gachaData>();
        SetValueArray_m_gacha(rare, ref work);
        DataGacha.Data.GachaList.AddRange(work);

        work = new List<m_gachaData>();
        SetValueArray_m_gacha(stepup, ref work);
        DataGacha.Data.GachaList.AddRange(work);
    }
    #endregion//user_m_gacha_set_value

    #region user_m_gacha_step_set_value
	/// <summary>
	/// The details object and the items list are created fresh before conversion.
	/// </summary>
	private static void SetValue_m_gacha_step(m_gacha_step src, ref m_gacha_stepData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.step, out dst.step)) { throw new System.Exception(); }
		dst.details = new m_gacha_detailData(); SetValue_m_gacha_detail(src.details, ref dst.details);
		dst.items = new List<m_gacha_itemData>(); SetValueArray_m_gacha_item(src.items, ref dst.items);

        // Must run after items are parsed, since it reads the integer weights and writes the
        // derived probabilities.
        CalculationProbability(dst);
	}
	private static void SetValueArray_m_gacha_step(m_gacha_step[] src, ref List<m_gacha_stepData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_m_gacha_step(src2, ref dst2); });
	}

    /// <summary>
    /// 出現確率を変換する
    /// どこまでやるか明確じゃないので現時点では生の値を切り替えるだけ
    /// </summary>
    private static void CalculationProbability(m_gacha_stepData data)
    {
        // Runs three independent passes that normalize weights into probabilities and group them
        // by key. Example: character rarity 5 weight 3, character rarity 4 weight 7 and item type
        // 2 weight 10 total 20. That gives 0.15, 0.35 and 0.5 under keys -5, -4 and 2, in that
        // order.
        int totalProb = 0; //当選確率(origin+up)
        int totalProbOrigin = 0; //当選確率（変化無し）
        int totalProbExtra = 0; //まずは項目有無の判定を入れて実施

        //合計値を求める
        for (int i = 0; i < data.items.Count; i++)
        {
            totalProb += data.items[i].probability;
            totalProbOrigin += data.items[i].original_probability;
            // The extra total counts only items whose extra is 1.
            if(data.items[i].extra == 1)
                totalProbExtra += data.items[i].extra_probability;
        }
        //0以外だった時のレアリティ合計値を（クライアント側の整理が付いてないので基本true）
        Dictionary<int, GachaProb> sum = new Dictionary<int, GachaProb>();
        // A zero total skips the pass, so each item_probability stays 0 and the probability list
        // keeps its old value, which is null for a new step.
        if (totalProb != 0)
        {
            //レアリティごとの当選確率を計算
            for (int i = 0; i < data.items.Count; i++)
            {
                data.items[i].item_probability = data.items[i].probability / (float)totalProb;
                var rare = GetRarityFrom_m_gacha_itemData(data.items[i]);
                var type = data.items[i].item_type_id;
                // Characters (type 101) are keyed by negative rarity, so they group per rarity
                // without colliding with positive type ids. Other types group by type alone,
                // whatever their rarity.
                var key = type == 101 ? rare * -1 : type;
                if (sum.ContainsKey(key))
                    sum[key].Probability += data.items[i].item_probability;
                else
                    sum[key] = new GachaProb(data.items[i].item_probability, key, sum.Count);
            }
            data.probability = new List<GachaProb>(sum.Values);
            // Dictionary order is unspecified, so sorting by Index restores the order in which
            // keys were first seen.
            data.probability.Sort((a, b) => { return a.Index - b.Index; });
        }
        // A new dictionary for the next pass, so buckets do not mix between passes.
        sum = new Dictionary<int, GachaProb>();
        if (totalProbOrigin != 0)
        {
            //レアリティごとの当選確率を計算
            for (int i = 0; i < data.items.Count; i++)
            {
                data.items[i].item_prob_original = data.items[i].original_probability / (float)totalProbOrigin;
                var rare = GetRarityFrom_m_gacha_itemData(data.items[i]);
                var type = data.items[i].item_type_id;
                var key = type == 101 ? rare * -1 : type;
                if (sum.ContainsKey(key))
                    sum[key].Probability += data.items[i].item_prob_original;
                else
                    sum[key] = new GachaProb(data.items[i].item_prob_original, key, sum.Count);
            }
            data.prob_original = new List<GachaProb>(sum.Values);
            data.prob_original.Sort((a, b) => { return a.Index - b.Index; });
        }
        sum = new Dictionary<int, GachaProb>();
        // The extra pass divides only by the extra total and visits only extra items.
        if (totalProbExtra != 0)
        {
            //レアリティごとの当選確率を計算
            for (int i = 0; i < data.items.Count; i++)
            {
                // Non-extra items keep item_prob_extra at 0.
                if(data.items[i].extra != 1)
                {
                    continue;
                }
                data.items[i].item_prob_extra = data.items[i].extra_probability / (float)totalProbExtra;
                var rare = GetRarityFrom_m_gacha_itemData(data.items[i]);
                var type = data.items[i].item_type_id;
                var key = type == 101 ? rare * -1 : type;
                if (sum.ContainsKey(key))
                    sum[key].Probability += data.items[i].item_prob_extra;
                else
                    sum[key] = new GachaProb(data.items[i].item_prob_extra, key, sum.Count);
            }
            data.prob_extra = new List<GachaProb>(sum.Values);
            data.prob_extra.Sort((a, b) => { return a.Index - b.Index; });
        }
    }

    /// <summary>
    /// レアリティ情報を調べる。処理コストは考慮していない
    /// </summary>
    public static int GetRarityFrom_m_gacha_itemData(m_gacha_itemData data)
    {
        // Resolves the item through DataMaster.ItemTypeFind and returns that record's m_rare_id.
        // An unresolved item logs with LogErrorContinue and returns 1, and so does any type the
        // switch does not list.
        var obj = new DataMaster.ItemTypeFind(data.item_type_id, data.item_id);
        switch (obj.Type)
        {
            case DataMaster.ItemTypeFind.eType.Char:
                return obj.CharData.m_rare_id;
            case DataMaster.ItemTypeFind.eType.Currency:
                return obj.CurrencyData.m_rare_id;
            case DataMaster.ItemTypeFind.eType.Item:
                return obj.ItemData.m_rare_id;
            case DataMaster.ItemTypeFind.eType.SkillActive:
                return obj.SkillActiveData.m_rare_id;
            case DataMaster.ItemTypeFind.eType.SkillPassive:
                return obj.SkillPassiveData.m_rare_id;
            case DataMaster.ItemTypeFind.eType.None:
                LanritecDebug.LogErrorContinue("ガチャアイテムのレアリティ取得に失敗 : type=" + data.item_type_id + " id=" + data.item_id, _tagLog);
                break;
        }
        return 1; //とりあえずアイテム以外は基本エラーが出ても知らない
    }


    #endregion//user_m_gacha_step_set_value

    #region user_m_gacha_detail_set_value
	/// <summary>
	/// All seven values must parse as int.
	/// </summary>
	private static void SetValue_m_gacha_detail(m_gacha_detail src, ref m_gacha_detailData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.id, out dst.id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.type, out dst.type)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.item_type_id, out dst.item_type_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.item_id, out dst.item_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.num, out dst.num)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.round, out dst.round)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.extra_round, out dst.extra_round)) { throw new System.Exception(); }
	}
    #endregion//user_m_gacha_detail_set_value

    #region user_m_gacha_item_set_value
	/// <summary>
	/// All nine values must parse as int; the derived float fields are filled later.
	/// </summary>
	private static void SetValue_m_gacha_item(m_gacha_item src, ref m_gacha_itemData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.pickup, out dst.pickup)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.item_type_id, out dst.item_type_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.item_id, out dst.item_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.num, out dst.num)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.probability, out dst.probability)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.original_probability, out dst.original_probability)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.extra, out dst.extra)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.extra_probability, out dst.extra_probability)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.for_event, out dst.for_event)) { throw new System.Exception(); }
	}
	/// <summary>
	/// Delegates each prize row to SetValue_m_gacha_item.
	/// </summary>
	private static void SetValueArray_m_gacha_item(m_gacha_item[] src, ref List<m_gacha_itemData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_m_gacha_item(src2, ref dst2); });
	}
    #endregion//user_m_gacha_item_set_value

    #region UserStepUpStepログイン時の取得
    /// <summary>
    /// ステップアップガチャのデータ取得_ログイン時
    /// </summary>
	public static void SetValue_t_stepup_status(t_stepup_status src, ref t_stepup_statusData dst)
	{
		// Both members are recreated on every call. src itself must not be null, though its
		// current and next may be.
		dst.current = new t_stepData(); SetValue_t_step(src.current, ref dst.current);
		dst.next = new t_stepData(); SetValue_t_step(src.next, ref dst.next);
	}
    #endregion//UserStepUpStepログイン時の取得

    #region user_t_step_set_value
	/// <summary>
	/// A null pointer returns at once, leaving round and step at the 0 values of the newly created
	/// object.
	/// </summary>
	private static void SetValue_t_step(t_step src, ref t_stepData dst)
	{
        //何もデータが入ってない場合は処理から除外する
        if(src == null)
        {
            return;
        }

        if (!LanritecUtilSmallThings.Str2int(src.round, out dst.round, true)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.step, out dst.step, true)) { throw new System.Exception(); }
	}
    #endregion//user_t_step_set_value

    #region m_store_items_set_value
	/// <summary>
	/// A product type outside 1 to 3 logs and throws after id and product_code are already written.
	/// </summary>
	private static void SetValue_m_store_items(m_store_items src, ref m_store_itemsData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.id, out dst.id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2str(src.product_code, out dst.product_code)) { throw new System.Exception(); }
        int type = 0;
		if (!LanritecUtilSmallThings.Str2int(src.product_type, out type)) { throw new System.Exception(); }
        switch (type)
        {
            case 1:
                dst.product_type = ProductType.Consumable;
                break;
            case 2:
                dst.product_type = ProductType.NonConsumable;
                break;
            case 3:
                dst.product_type = ProductType.Subscription;
                break;
            default:
                LanritecDebug.LogError("プロダクトの種類が未対応", _tagLog);
                throw new System.Exception();
        }
		if (!LanritecUtilSmallThings.Str2int(src.kind, out dst.kind)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.start, out dst.start)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.end, out dst.end)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.limit, out dst.limit)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.sale_state, out dst.sale_state)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.count, out dst.count)) { throw new System.Exception(); }
		// reward is given a fresh list before conversion.
		dst.reward = new List<t_rewardData>(); SetValueArray_t_reward(src.reward, ref dst.reward);
		if (!LanritecUtilSmallThings.Str2str(src.icon_name, out dst.icon_name)) { throw new System.Exception(); }
		// A null expire is stored as -1; any other value must parse as int.
		if (src.expire == null)
        {
            dst.expire = -1;
        }
        else if (!LanritecUtilSmallThings.Str2int(src.expire, out dst.expire))
        {
            throw new System.Exception();
        }
	}
	private static void SetValueArray_m_store_items(m_store_items[] src, ref List<m_store_itemsData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_m_store_items(src2, ref dst2); });
	}
    /// <summary>
    /// Converts directly into DataStore.Data.StoreItems.
    /// </summary>
    public static void SetValueArray_m_store_items_store(m_store_items[] src)
    {
        SetValueArray_m_store_items(src, ref DataStore.Data.StoreItems);
    }
    #endregion//m_store_items_set_value

    #region bbs_comment_set_value
    /// <summary>
    /// Converts each post inline, without a separate per-item method.
    /// </summary>
    public static void SetValue_bbs_comment(bbs_comment[] src, ref List<bbs_commentData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src_2, dst_2) => {
			if (!LanritecUtilSmallThings.Str2int(src_2.comment_id, out dst_2.comment_id)) { throw new System.Exception(); }
			if (!LanritecUtilSmallThings.Str2str(src_2.comment, out dst_2.comment)) { throw new System.Exception(); }
			if (!LanritecUtilSmallThings.Str2int(src_2.time_diff, out dst_2.time_diff, true)) { throw new System.Exception(); }
            // The poster record is converted only when its is_already is non-null; otherwise
            // profile_data is left as it was.
            if (src_2.profile_detail.is_already != null)
            {
                dst_2.profile_data = new help_userData();
                SetValue_help_user(src_2.profile_detail, ref dst_2.profile_data);
            }
		});
	}
    #endregion//bbs_comment_set_value

    #region helper_help_user_set_value
	/// <summary>
	/// dst must already exist, because this method assigns into its fields without creating it.
	/// </summary>
	public static void SetValue_help_user(help_user src, ref help_userData dst)
	{
        // The help character is parsed only when its id is non-null. If it is absent,
        // dst.help_char keeps its earlier value, which is null for a new object.
        if (src.help_char.id != null)
        {
            var help_char = new t_charData();
            SetValue_t_char(src.help_char, ref help_char);
            dst.help_char = help_char;
        }
        // The profile is always recreated and parsed.
        dst.profile_data = new profileData(); SetValue_profile(src.profile_data, ref dst.profile_data);
		if (!LanritecUtilSmallThings.Str2int(src.is_already, out dst.is_already)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.get_friend_point, out dst.get_friend_point)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.helper_type, out dst.helper_type)) { throw new System.Exception(); }
		// Skill rows are parsed into a scratch list, and each row gets its own scaled skill
		// values.
		List<t_skillData> skill_list = new List<t_skillData>(); SetValueArray_t_skill(src.skills, ref skill_list);
        // Without a help character, the skills are stored in response order.
        if (dst.help_char == null)//フレンドリクエスト登録済み一覧ではskillを登録しない
        {
            dst.skills = skill_list;
        }
        else
        {
            // With a help character, one entry per help_char.Skill slot is appended in slot order.
            // Find returns null for a slot with no matching Id, and an existing list grows rather
            // than being cleared.
            if (dst.skills == null)dst.skills = new List<t_skillData>();
            //help_charで指定されている順でスキルをリストに登録する。
            foreach (var t_skill_id in dst.help_char.Skill)
            {
                dst.skills.Add(skill_list.Find(s => s.Id == t_skill_id));
            }
        }
        //スキル情報も詰めた後の戦闘力向上の為のステータス取得
        ///help でプロフを開いた際にhelp_charがNULLの場合がある
        /// その場合はプロフィールキャラのデータを使用する
        if(dst.help_char == null && dst.profile_data != null)
        {
            // The fallback shares profile_char itself, so the Lerp computed below is also visible
            // through profile_data. Skills were already stored in response order in this case.
            if(dst.profile_data.profile_char != null)
            {
                dst.help_char = dst.profile_data.profile_char;
            }
        }
        if (dst.help_char != null)
        {
            // dst.skills must be non-null here, which both branches above ensure.
            dst.CharData = DataUserInfo.GetCharDtatRef(dst.help_char, dst.skills.ToArray());
            // A borrowed character may have a null Lerp, which is why it is created before the
            // stat pass.
            if (dst.help_char.Lerp == null)//応援キャラはlvupでないエラー対策
                dst.help_char.Lerp = new LerpCharData();
            // Stats are computed as a player character, so evolution gates and MaxAwake apply.
            ApiDef.GetLerpCharData(dst.help_char.CharId, dst.help_char.Level,
                    dst.help_char.EvolutionId, dst.help_char.AwakeId, dst.help_char, ref dst.help_char.Lerp);
        }
	}
	/// <summary>
	/// Delegates each record to SetValue_help_user.
	/// </summary>
	private static void SetValueArray_help_user(help_user[] src, ref List<help_userData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_help_user(src2, ref dst2); });
	}
    /// <summary>
    /// Converts into DataQuest.Data.HelperData, with no UI refresh.
    /// </summary>
    public static void SetValueArray_help_user_helpers(help_user[] json)
    {
        SetValueArray_help_user(json, ref DataQuest.Data.HelperData);
    }
    /// <summary>
    /// Loads the saved friend preferences once, when they are still null, then converts the list
    /// and refreshes the friend UI.
    /// </summary>
    public static void SetValueArray_help_user_friends(help_user[] src)
    {
        if(DataUserInfo.Data.FriendsPrefList == null)
        {
            // Reads the stored class under PlayerPrefsMgr.eKey.FriendList.
            DataUserInfo.Data.FriendsPrefList = PlayerPrefsMgr.GetClass<UIFriendManager.FriendsPrefData>(PlayerPrefsMgr.eKey.FriendList);
        }
        SetValueArray_help_user(src, ref DataUserInfo.Data.Friends);
        //フレンド一覧の反映
        UIFriendManager.UpdatedList();
    }
    /// <summary>
    /// Converts into DataUserInfo.Data.Blocks.
    /// </summary>
    public static void SetValueArray_help_user_blocks(help_user[] src)
    {
        SetValueArray_help_user(src, ref DataUserInfo.Data.Blocks);
    }
    /// <summary>
    /// Converts incoming friend requests into DataUserInfo.Data.OthersRequests.
    /// </summary>
    public static void SetValueArray_help_user_others_requests(help_user[] src)
    {
        SetValueArray_help_user(src, ref DataUserInfo.Data.OthersRequests);
    }
    /// <summary>
    /// Converts the user's own sent requests into DataUserInfo.Data.MyRequests.
    /// </summary>
    public static void SetValueArray_help_user_my_requests(help_user[] src)
    {
        SetValueArray_help_user(src, ref DataUserInfo.Data.MyRequests);
    }
    /// <summary>
    /// Converts profile search results into DataUserInfo.Data.ProfileSearchResult.
    /// </summary>
    public static void SetValueArray_help_search(help_user[] src)
    {
        SetValueArray_help_user(src, ref DataUserInfo.Data.ProfileSearchResult);
    }
    #endregion//helper_help_user_set_value

    #region user_m_banner_set_value
	/// <summary>
	/// scene is always recreated; url is parsed with an extra true argument, unlike the other
	/// strings.
	/// </summary>
	private static void SetValue_m_banner(m_banner src, ref m_bannerData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.id, out dst.id)) { throw new System.Exception(); }
		dst.scene = new m_sceneData(); SetValue_m_scene(src.scene, ref dst.scene);
		if (!LanritecUtilSmallThings.Str2str(src.asset_bundle_id, out dst.asset_bundle_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2str(src.description, out dst.description)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2str(src.url, out dst.url, true)) { throw new System.Exception(); }
	}
	/// <summary>
	/// Delegates each banner to SetValue_m_banner.
	/// </summary>
	private static void SetValueArray_m_banner(m_banner[] src, ref List<m_bannerData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_m_banner(src2, ref dst2); });
	}
    /// <summary>
    /// Converts directly into DataUserInfo.Data.Banners.
    /// </summary>
    public static void SetValueArray_m_banner(m_banner[] json)
    {
        SetValueArray_m_banner(json, ref DataUserInfo.Data.Banners);
    }
    #endregion//user_m_banner_set_value

    #region m_scene_set_value
	/// <summary>
	/// A null scene name returns early, leaving dst's fields unchanged; otherwise both strings must
	/// convert.
	/// </summary>
	private static void SetValue_m_scene(m_scene src, ref m_sceneData dst)
	{
		if (src.scene == null) { return; }
		if (!LanritecUtilSmallThings.Str2str(src.scene, out dst.scene)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2str(src.param, out dst.param)) { throw new System.Exception(); }
	}
	private static void SetValueArray_m_scene(m_scene[] src, ref List<m_sceneData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_m_scene(src2, ref dst2); });
	}
    /// <summary>
    /// Converts into DataQuest.Data.GetItemScene.
    /// </summary>
    public static void SetValueArray_m_scene_GetItem(m_scene[] json)
    {
        SetValueArray_m_scene(json, ref DataQuest.Data.GetItemScene);
    }
    /// <summary>
    /// EntryPoint is always a new object, so its fields are null when the raw scene name is null.
    /// </summary>
    public static void SetValueArray_m_scene_EntryPoint(m_scene json)
    {
        DataUserInfo.Data.EntryPoint = new m_sceneData();
        SetValue_m_scene(json, ref DataUserInfo.Data.EntryPoint);
    }
    #endregion//m_scene_set_value

    #region user_m_shop_set_value
	/// <summary>
	/// reset_cost is set only when its item_id is non-null, so a missing cost leaves the previous
	/// value in place.
	/// </summary>
	private static void SetValue_shop(shop src, ref shopData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.id, out dst.id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.group, out dst.group)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.type, out dst.type)) { throw new System.Exception(); }
		if (src.reset_cost.item_id != null) { dst.reset_cost = new shop_priceData(); SetValue_shop_price(src.reset_cost, ref dst.reset_cost); }
		if (!LanritecUtilSmallThings.Str2int(src.start, out dst.start)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.end, out dst.end)) { throw new System.Exception(); }
		// renewal_time is parsed as long, with an extra true argument.
		if (!LanritecUtilSmallThings.Str2long(src.renewal_time, out dst.renewal_time, true)) { throw new System.Exception(); }
		SetValueArray_shop_item(src.items, ref dst.items);
		SetValueArray_use_currency(src.main_currency, ref dst.main_currency);
	}
	private static void SetValueArray_shop(shop[] src, ref List<shopData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_shop(src2, ref dst2); });
	}
    /// <summary>
    /// Full replacement of DataStore.Data.ShopData.
    /// </summary>
    public static void SetValueArray_shop_info(shop[] json)
    {
        SetValueArray_shop(json, ref DataStore.Data.ShopData);
    }
    /// <summary>
    /// 更新・追加
    /// </summary>
    /// <param name="json"></param>
    public static void SetValueArray_shop_info_update(shop json)
    {
        // Parses a single shop, removes every entry with the same id and appends the new one, so
        // an updated shop moves to the end and a new shop is simply added.
        var json2 = new shopData();
        SetValue_shop(json, ref json2);
        DataStore.Data.ShopData.RemoveAll(s => s.id == json2.id);
        DataStore.Data.ShopData.Add(json2);
    }
    #endregion//user_m_shop_set_value

    #region user_m_shop_item_set_value
	/// <summary>
	/// price is always recreated and parsed, so a missing price would throw.
	/// </summary>
	private static void SetValue_shop_item(shop_item src, ref shop_itemData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.id, out dst.id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.item_type_id, out dst.item_type_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.item_id, out dst.item_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.num, out dst.num)) { throw new System.Exception(); }
		dst.price = new shop_priceData(); SetValue_shop_price(src.price, ref dst.price);
		if (!LanritecUtilSmallThings.Str2int(src.sale, out dst.sale)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.soldout, out dst.soldout)) { throw new System.Exception(); }
		// rewards becomes an empty list when its source array is null, empty, or its first entry
		// has no item_id.
		SetValueArray_t_reward(src.rewards, ref dst.rewards);
	}
	private static void SetValueArray_shop_item(shop_item[] src, ref List<shop_itemData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_shop_item(src2, ref dst2); });
	}
    #endregion//user_m_shop_item_set_value

    #region user_shop_price_set_value
	/// <summary>
	/// All three values must parse as int.
	/// </summary>
	private static void SetValue_shop_price(shop_price src, ref shop_priceData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.item_type_id, out dst.item_type_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.item_id, out dst.item_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.num, out dst.num)) { throw new System.Exception(); }
	}
    #endregion//user_shop_price_set_value

    #region user_m_use_currency_set_value
	/// <summary>
	/// Both ids must parse as int.
	/// </summary>
	private static void SetValue_use_currency(use_currency src, ref use_currencyData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.item_type_id, out dst.item_type_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.item_id, out dst.item_id)) { throw new System.Exception(); }
	}
	private static void SetValueArray_use_currency(use_currency[] src, ref List<use_currencyData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_use_currency(src2, ref dst2); });
	}
    #endregion//user_m_use_currency_set_value

    #region campaign_set_value
    /// <summary>
    /// Missions are converted together with the campaign's own badge flags.
    /// </summary>
    private static void SetValue_campaign(campaign src, ref campaignData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.campaign_id, out dst.campaign_id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.start, out dst.start)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.end, out dst.end)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.type, out dst.type)) { throw new System.Exception(); }
        SetValueArray_mission(src.missions, ref dst.missions, ref dst.missionPoti);
        SetValueArray_campaign_ad(src.ads, ref dst.ads);
        if (!LanritecUtilSmallThings.Str2str(src.img, out dst.img)) { throw new System.Exception(); }
    }
    /// <summary>
    /// The tutorial start flag is refreshed once, after the whole campaign list is converted.
    /// </summary>
    private static void SetValueArray_campaign(campaign[] src, ref List<campaignData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_campaign(src2, ref dst2); });
        // start_tutorial_flagの書き換え処理。
        DataUserInfo.Data.SetStartTutorial();
    }
    /// <summary>
    /// Converts directly into DataCampaign.Data.CampaignList.
    /// </summary>
    public static void SetValueArray_campaign(campaign[] json)
    {
        SetValueArray_campaign(json, ref DataCampaign.Data.CampaignList);
    }
    #endregion//campaign_set_value

    #region campaign_ad_set_value
    /// <summary>
    /// src.scene must be present. Its scene name decides whether dst.scene is a parsed object or
    /// null.
    /// </summary>
    private static void SetValue_campaign_ad(campaign_ad src, ref campaign_adData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.campaign_ad_id, out dst.campaign_ad_id)) { throw new System.Exception(); }
        if (src.scene.scene != null) { dst.scene = new m_sceneData(); SetValue_m_scene(src.scene, ref dst.scene); }
        else dst.scene = null;
    }
    private static void SetValueArray_campaign_ad(campaign_ad[] src, ref List<campaign_adData> dst)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_campaign_ad(src2, ref dst2); });
    }
    #endregion//campaign_ad_set_value

    #region set_mission_list
    /// <summary>
    /// rewards goes through SetValueArray_t_reward; scene is always a new object, even when the raw
    /// scene name is null.
    /// </summary>
    private static void SetValue_mission(mission src, ref missionData dst)
    {
        if (!LanritecUtilSmallThings.Str2int(src.id, out dst.id)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.kind, out dst.kind)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.require, out dst.require)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.achieved, out dst.achieved)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.reached, out dst.reached)) { throw new System.Exception(); }
        if (!LanritecUtilSmallThings.Str2int(src.get_reward, out dst.get_reward)) { throw new System.Exception(); }
        SetValueArray_t_reward(src.rewards, ref dst.rewards);
        dst.scene = new m_sceneData(); SetValue_m_scene(src.scene, ref dst.scene);
    }
    /// <summary>
    /// Converts the missions, then rebuilds the badge flags from scratch, which requires poti to
    /// have at least five entries.
    /// </summary>
    private static void SetValueArray_mission(mission[] src, ref List<missionData> dst, ref bool[] poti)
    {
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_mission(src2, ref dst2); });
        // Every flag is reset to false first, so missions claimed since the last call clear their
        // badges.
        System.Array.Clear(poti, 0, poti.Length);
        foreach(missionData data in dst )
        {
            // A finished but unclaimed mission sets flag 0 and also the flag at its kind when kind
            // is below 5. Example: kind 2 sets flags 0 and 2, while kind 100 sets only flag 0 and
            // logs an error.
            if(data.reached == 1 && data.get_reward == 0)
            {
                poti[0] = true;
                if (data.kind < 5)
                {
                    poti[data.kind] = true;
                }
                else
                {
                    LanritecDebug.LogError("ミッション種別が不正値",_tagLog);
                }
            }
        }
    }
    /// <summary>
    /// Converts into DataMission.Data.MissionList and rebuilds DataMission.Data.MissionPoti.
    /// </summary>
    public static void SetValueArray_mission_list(mission[] json)
    {
        SetValueArray_mission(json, ref DataMission.Data.MissionList, ref DataMission.Data.MissionPoti);
    }

    #endregion//set_mission_list

    #region user_m_quest_book_list_set_value
	/// <summary>
	/// Both values must parse as int.
	/// </summary>
	private static void SetValue_char_book_list(char_book_list src, ref char_book_listData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.m_char_id, out dst.m_char_id)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.is_enable, out dst.is_enable)) { throw new System.Exception(); }
	}
	private static void SetValueArray_char_book_list(char_book_list[] src, ref List<char_book_listData> dst)
	{
		LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_char_book_list(src2, ref dst2); });
	}
    /// <summary>
    /// Converts directly into DataUserInfo.Data.EnemyBook.
    /// </summary>
    public static void SetValueArray_char_book_list(char_book_list[] json)
    {
        SetValueArray_char_book_list(json, ref DataUserInfo.Data.EnemyBook);
    }
    #endregion//user_m_quest_book_list_set_value

    #region user_tutorial_set_value
    /// <summary>
    /// progress lands as Define.eTutorial through Str2enum. Every flag is cleared before the list
    /// is applied, so a flag missing from the response ends false.
    /// </summary>
    private static void SetValue_tutorial(tutorial src, ref tutorialData dst)
    {
        if (!LanritecUtilSmallThings.Str2enum(src.progress, out dst.progress)) { throw new System.Exception(); }
        dst.flag_awake = dst.flag_skill = dst.flag_present = dst.flag_friend = dst.flag_mission =
        dst.flag_shop = dst.flag_multi = dst.flag_campaign = dst.flag_ougi = dst.flag_crystal = false;
        if (src.flags != null)
        {
            foreach (var index in src.flags)
            {
                int num;
                // Each entry must parse as int; unknown numbers match no case and are ignored.
                if (!LanritecUtilSmallThings.Str2int(index, out num)) { throw new System.Exception(); }
                switch(num) {
                    case 1:
                        dst.flag_awake = true; break;
                    case 2:
                        dst.flag_skill = true; break;
                    case 3:
                        dst.flag_present = true; break;
                    case 4:
                        dst.flag_friend = true; break;
                    case 5:
                        dst.flag_mission = true; break;
                    case 6:
                        dst.flag_shop = true; break;
                    case 7:
                        dst.flag_multi = true; break;
                    case 8:
                        dst.flag_campaign = true; break;
                    case 9:
                        dst.flag_ougi = true; break;
                    case 10:
                        dst.flag_crystal = true; break;
                }
            }
        }

        // start_tutorial_flagの書き換え処理。
        DataUserInfo.Data.SetStartTutorial();
    }
    /// <summary>
    /// Creates the tutorial object on first use, because SetValue_tutorial writes into it without
    /// creating it.
    /// </summary>
    public static void SetValue_tutorial_info(tutorial json)
    {
        if(DataUserInfo.Data.Tutorial == null)
        {
            DataUserInfo.Data.Tutorial = new tutorialData();
        }
        SetValue_tutorial(json, ref DataUserInfo.Data.Tutorial);
    }
    #endregion//user_tutorial_set_value

    #region user_common_flag_list_set_value
    /// <summary>
    /// Both values must parse as int.
    /// </summary>
    private static void SetValue_flag_list(flag_list src, ref flag_listData dst)
	{
		if (!LanritecUtilSmallThings.Str2int(src.flag_no, out dst.flag_no)) { throw new System.Exception(); }
		if (!LanritecUtilSmallThings.Str2int(src.value, out dst.value)) { throw new System.Exception(); }
	}
	private static void SetValueArray_flag_list(flag_list[] src, ref List<flag_listData> dst)
	{
        LanritecApi.SetListValue(src, ref dst, true, (src2, dst2) => { SetValue_flag_list(src2, ref dst2); });
	}
    /// <summary>
    /// Converts directly into DataUserInfo.Data.CommonFlagList.
    /// </summary>
    public static void SetValueArray_flag_list(flag_list[] src)
    {
        SetValueArray_flag_list(src, ref DataUserInfo.Data.CommonFlagList);
    }
    #endregion //user_common_flag_list_set_value

    #endregion//SetValue

    /// <summary>
    /// スタミナ更新
    /// </summary>
    /// <returns>次の秒までの残り割合(0～1)、完全回復済みの場合は1</returns>
    public static float UpdateStamina(bool staminaUpdate)
    {
        // A StaminaRecoveryTime of 0 means stamina is already full. The method then returns 1
        // without touching any counter, and refreshes the UI only when the caller asks for it.
        bool stamina_update = false;
        if (DataUserInfo.Data.User.StaminaRecoveryTime == 0)
        {
            stamina_update = true;
        }
        if (stamina_update)
        {
            if (staminaUpdate) UIUserInfo.RenewStamina(staminaUpdate);
            return 1f;//すでにスタミナ回復状態
        }

        //1000倍しないと誤差が発生するので、注意
        long actTime = DataUserInfo.Data.User.StaminaRecoveryTime * 1000 - LanritecApi.GetNowTimeConvServer();

        // The millisecond remainder within the current second; it is 0 or negative once the
        // recovery time has passed.
        long duration = actTime % 1000;
        // Whole seconds left until full recovery, truncated toward zero.
        long remainAll = (actTime / 1000);
        int stamina_time = DataUserInfo.Data.User.StaminaFullRecovRemainTime;
        int stamina_now = DataUserInfo.Data.User.Stamina;
        // One stamina point recovers every 300 seconds.
        int base_stamina_time = 300;
        // Once the time has passed, stamina is raised to the maximum only if it is below it, so a
        // value above the maximum is kept. Both countdowns become 0, and 1 is returned.
        if (remainAll <= 0)
        {
            //最大値補正
            if (DataUserInfo.Data.User.Stamina < DataUserInfo.Data.User.StaminaMax)
            {
                DataUserInfo.Data.User.Stamina = DataUserInfo.Data.User.StaminaMax;
            }
            DataUserInfo.Data.User.StaminaNextRecovRemainTime = 0;
            DataUserInfo.Data.User.StaminaFullRecovRemainTime = 0;
            duration = 0;
        }
        else
        {
            // Stamina = max - (remaining-1)/300 - 1 with integer division. Example: max 100 with
            // 601 s left gives 100-2-1 = 97, and the next point in 601 % 300 = 1 s; with 600 s
            // left it gives 98 and 0.
            DataUserInfo.Data.User.Stamina = (int)(DataUserInfo.Data.User.StaminaMax - (remainAll - 1) / base_stamina_time - 1);
            DataUserInfo.Data.User.StaminaNextRecovRemainTime = (int)(remainAll % (base_stamina_time));
            //時刻で制御
            DataUserInfo.Data.User.StaminaFullRecovRemainTime = (int)remainAll;
        }
        // A changed stamina value forces a UI refresh even when the caller passed false.
        if (stamina_now != DataUserInfo.Data.User.Stamina)
        {
            staminaUpdate = true;
        }

        // The display is refreshed when the full-recovery countdown changed or an update was
        // requested.
        if (stamina_time != DataUserInfo.Data.User.StaminaFullRecovRemainTime || staminaUpdate)
            UIUserInfo.RenewStamina(staminaUpdate);

        // Returns the fraction of the current second still to run. Example: 250 ms left gives
        // 0.25; an exact second boundary or a finished recovery gives 1.
        return duration == 0 ? 1f : (float)duration / 1000f;
    }

    #endregion
}
