/*
 * Holds game-wide shared state in one instance reached through the static Data field, which each
 * constructor call overwrites. It carries the icon atlas arrays plus per-screen state for quests,
 * multiplayer and the move from battle to results. The icon methods take a sprite and a master id,
 * look up an atlas number in the master tables, and write that atlas and a zero-padded sprite name
 * onto the sprite. They return false without touching the sprite when the lookup fails. The frame
 * and kira methods map an item type and rarity to a sprite name string.
 */
using UnityEngine;

/// <summary>
/// 共通、グローバル扱いなデータ構造
/// </summary>
public class DataCommon
{
    /// <summary>
    /// 自分を持つ
    /// </summary>
    public static DataCommon Data;

    /// <summary>
    /// Commonデータ
    /// </summary>
    public CommonData Common = new CommonData();

    /// <summary>
    /// アイコンアトラス　アイテム
    /// </summary>
    public UIAtlas[] IconAtlaArray_Item = new UIAtlas[0];
    /// <summary>
    /// アイコンアトラス　キャラ
    /// </summary>
    public UIAtlas[] IconAtlaArray_Chara = new UIAtlas[0];
    /// <summary>
    /// アイコンアトラス　パッシブスキル
    /// </summary>
    public UIAtlas[] IconAtlaArray_PSkill = new UIAtlas[0];
    /// <summary>
    /// アイコンアトラス　アクティブスキル
    /// </summary>
    public UIAtlas[] IconAtlaArray_ASkill = new UIAtlas[0];
    /// <summary>
    /// ログインボーナス用のキャラアトラス
    /// </summary>
    public UIAtlas[] CharaAtlaArray_LoginBonus = new UIAtlas[0];
  
    /// <summary>
    /// クエスト情報
    /// </summary>
    public QuestData Quest = new QuestData();
    
    /// <summary>
    /// マルチ情報
    /// </summary>
    public MultiData Multi = new MultiData();

    /// <summary>
    /// バトルからリザルトへ遷移するときに使用
    /// </summary>
    public ToBattleEndData ToBattleEnd = new ToBattleEndData();

    /// <summary>
    /// コンストラクタ
    /// </summary>
    public DataCommon()
    {
        // 自分を持つ
        DataCommon.Data = this;
        // デフォルトクエスト
        this.Quest.MapId = 1;
    }

    /// <summary>
    /// アイコン設定  アイテム
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="mId"></param>
    /// <param name="itemType"></param>
    /// <returns></returns>
    public bool SetIcon_Item(ref UISprite sprite, int mId, int itemType)
    {
        // SKILL_LIMIT is folded into SKILL_SLOT before the switch, so both codes take the same
        // branch and produce a sprite name that embeds SKILL_SLOT's code rather than
        // SKILL_LIMIT's.
        if (itemType == ApiDef.eItem.SKILL_LIMIT)
        {
            itemType = ApiDef.eItem.SKILL_SLOT;
        }

        switch (itemType)
        {
            // The skill cases call through the static Data instance rather than this, so they read
            // that instance's skill atlas arrays.
            case ApiDef.eItem.SKILL_PASSIVE:
                // パッシブスキル
                return DataCommon.Data.SetIcon_Skill(ref sprite, mId, ApiDef.eSkillMaster.Passive);
            case ApiDef.eItem.SKILL_ACTIVE:
                // アクティブスキル
                return DataCommon.Data.SetIcon_Skill(ref sprite, mId, ApiDef.eSkillMaster.Active);
            case ApiDef.eItem.CHARA:
                // キャラクター
                return SetIcon_Chara(ref sprite, mId);
            // The literal type codes 50 through 54 skip the master lookup and always use item
            // atlas 0, so the item atlas array must hold at least one entry before these are
            // requested.
            case 50:
            case 51:
            case 52:
            case 53:
            case 54:
                sprite.atlas = IconAtlaArray_Item[0];
                // The name is the item prefix, the type padded to three digits, an underscore and
                // the id padded to five digits; type 52 with id 42 gives the prefix followed by
                // 052_00042, and longer numbers are printed in full.
                sprite.spriteName = Define.CMN_ICON_ITEM_SPR_NAME + itemType.ToString("000") + "_" + mId.ToString("00000");
                return true;

            // イベント
            case ApiDef.eItem.EVENT_CURRENCY:
            // Event currency and event character icons follow the same fixed atlas 0 rule as the
            // literal codes above.
            case ApiDef.eItem.EVENT_CHARACTOR:
                sprite.atlas = IconAtlaArray_Item[0];
                sprite.spriteName = Define.CMN_ICON_ITEM_SPR_NAME + itemType.ToString("000") + "_" + mId.ToString("00000");
                return true;

            // Every other type goes through the item master; this includes SKILL_SLOT, and so
            // SKILL_LIMIT, because GetFrameName lists SKILL_SLOT beside these labels in one switch
            // and C# forbids duplicate case values.
            default:
                // アイテム
                DataMaster.Item data = DataMaster.GetItemData(itemType, mId);
                // A missing master record returns false before any assignment, leaving the
                // sprite's previous atlas and name in place.
                if (data == null)
                {
                    return false;
                }

                // An atlas number at or beyond the array length is logged and rejected; with two
                // item atlases loaded, numbers 0 and 1 pass and 2 fails.
                if (this.IconAtlaArray_Item.Length <= data.icon_atlas_no)
                {
                    LanritecDebug.LogErrorContinue("アトラスナンバー不正:" + data.icon_atlas_no, "IconSet_Item");
                    return false;
                }

                sprite.atlas = IconAtlaArray_Item[data.icon_atlas_no];
                sprite.spriteName = Define.CMN_ICON_ITEM_SPR_NAME + itemType.ToString("000") + "_" + mId.ToString("00000");

                return true;
        }
    }

    /// <summary>
    /// アイコン設定　キャラ
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="mId"></param>
    /// <returns></returns>
    public bool SetIcon_Chara(ref UISprite sprite, int mId)
    {
        // Id 0 has no master record, so it bypasses the lookup and keeps atlas 0, giving the
        // character prefix followed by 00000.
        int atlasNo = 0;

        // とりあえず 0の場合は強制的に atlasNo 0を使用
        if (mId != 0)
        {
            DataMaster.Char mst = DataMaster.GetCharaInfo(mId);
            if (mst == null)
            {
                return false;
            }

            if (this.IconAtlaArray_Chara.Length <= mst.icon_atlas_no)
            {
                LanritecDebug.LogErrorContinue("アトラスナンバー不正:" + mst.icon_atlas_no, "IconSet_Chara");
                return false;
            }

            atlasNo = mst.icon_atlas_no;
        }

        // This is reached only with a checked atlas number or with id 0; the id 0 path indexes
        // atlas 0 directly, so the character atlas array must not be empty.
        sprite.atlas = IconAtlaArray_Chara[atlasNo];
        sprite.spriteName = Define.CMN_ICON_CHARA_SPR_NAME + mId.ToString("00000");

        return true;
    }

    /// <summary>
    /// アイコン設定　スキル
    /// </summary>
    /// <param name="sprite"></param>
    /// <param name="type"></param>
    /// <param name="mId"></param>
    /// <returns></returns>
    public bool SetIcon_Skill(ref UISprite sprite, int mId, ApiDef.eSkillMaster type)
    {
        // Any type other than Passive is handled as an active skill. Both branches follow the
        // character rules: id 0 uses atlas 0 with the suffix 00000, and a missing record or
        // out-of-range atlas number returns false with the sprite untouched.
        if (type == ApiDef.eSkillMaster.Passive)
        {
            // パッシブスキル
            if (mId != 0)
            {
                DataMaster.SkillPassive mst = DataMaster.GetPassiveSkillInfo(mId);
                if (mst == null)
                {
                    return false;
                }

                if (this.IconAtlaArray_PSkill.Length <= mst.icon_atlas_no)
                {
                    LanritecDebug.LogErrorContinue("アトラスナンバー不正:" + mst.icon_atlas_no, "IconSet_Skill");
                    return false;
                }

                sprite.atlas = IconAtlaArray_PSkill[mst.icon_atlas_no];
                sprite.spriteName = Define.CMN_ICON_SKILL_P_SPR_NAME + mId.ToString("00000");
            }
            else
            {
                sprite.atlas = IconAtlaArray_PSkill[0];
                sprite.spriteName = Define.CMN_ICON_SKILL_P_SPR_NAME + "00000";
            }
        }
        else
        {
            // アクティブスキル
            if (mId != 0)
            {
                DataMaster.SkillActive mst = DataMaster.GetActiveSkillInfo(mId);
                if (mst == null)
                {
                    return false;
                }

                if (this.IconAtlaArray_ASkill.Length <= mst.icon_atlas_no)
                {
                    LanritecDebug.LogErrorContinue("アトラスナンバー不正:" + mst.icon_atlas_no, "IconSet_Skill");
                    return false;
                }

                sprite.atlas = IconAtlaArray_ASkill[mst.icon_atlas_no];
                sprite.spriteName = Define.CMN_ICON_SKILL_A_SPR_NAME + mId.ToString("00000");
            }
            else
            {
                sprite.atlas = IconAtlaArray_ASkill[0];
                sprite.spriteName = Define.CMN_ICON_SKILL_A_SPR_NAME + "00000";
            }
        }

        // True means the sprite now holds an atlas and a name; whether that atlas contains a
        // sprite of that name is not checked here.
        return true;
    }


    /// <summary>
    /// アイテムの枠を取得する
    /// </summary>
    /// <param name="itemType"></param>
    /// <param name="itemRarety"></param>
    /// <returns></returns>
    public string GetFrameName(int itemType, int itemRarety)
    {
        // The same SKILL_LIMIT folding as in SetIcon_Item, so both codes share one frame result.
        if (itemType == ApiDef.eItem.SKILL_LIMIT)
        {
            itemType = ApiDef.eItem.SKILL_SLOT;
        }

        switch (itemType)
        {

            // The listed types return the string "_" whatever their rarity, and type 5 always
            // returns frame_5.
            case 50:
            case 51:
            case 52:
            case 53:
            case 54:
            case ApiDef.eItem.SKILL_SLOT:
            case ApiDef.eItem.CHARA:
            case ApiDef.eItem.SKILL_PASSIVE:
            case ApiDef.eItem.SKILL_ACTIVE:
            case ApiDef.eItem.EVENT_CURRENCY:
            case ApiDef.eItem.EVENT_CHARACTOR:
            case 1:
            case 9:
                return "_";

            case 5:
                return "frame_5";
        }

        // All remaining types build the name from rarity alone, so rarity 3 gives frame_3; rarity
        // is not range-checked.
        return "frame_" + itemRarety.ToString();
    }
    /// <summary>
    /// Maps an item type and rarity to a kira sprite name, with the same SKILL_LIMIT folding and
    /// the same "_" result for the listed types as GetFrameName, except that types 2 and 5 each use
    /// their own rarity table.
    /// </summary>
    public string GetKiraName(int itemType, int itemRarety)
    {
        if (itemType == ApiDef.eItem.SKILL_LIMIT)
        {
            itemType = ApiDef.eItem.SKILL_SLOT;
        }

        int rarety = itemRarety;

        switch (itemType)
        {
            case 1:
            case 50:
            case 51:
            case 52:
            case 53:
            case 54:
            case ApiDef.eItem.SKILL_SLOT:
            case ApiDef.eItem.CHARA:
            case ApiDef.eItem.SKILL_PASSIVE:
            case ApiDef.eItem.SKILL_ACTIVE:
            case ApiDef.eItem.EVENT_CURRENCY:
            case ApiDef.eItem.EVENT_CHARACTOR:
            case 9:
                return "_";

            // Type 2 gets a kira name only at rarity FOUR or FIVE; every lower or unknown rarity
            // returns "_".
            case 2:
                switch (rarety)
                {
                    case ApiDef.eCharRarity.ONE:
                        return "_";
                    case ApiDef.eCharRarity.TWO:
                        return "_";
                    case ApiDef.eCharRarity.THREE:
                        return "_";
                    case ApiDef.eCharRarity.FOUR:
                        return "kira_4";
                    case ApiDef.eCharRarity.FIVE:
                        return "kira_5";
                    default:
                        return "_";

                }


            // Type 5 shifts upward: TWO gives kira_3, THREE and FOUR both give kira_4, FIVE gives
            // kira_5, and ONE or unknown values give "_". Both nested switches return on every
            // path, so neither falls through to the final return.
            case 5:
                switch (rarety)
                {
                    case ApiDef.eCharRarity.ONE:
                        return "_";
                    case ApiDef.eCharRarity.TWO:
                        return "kira_3";
                    case ApiDef.eCharRarity.THREE:
                        return "kira_4";
                    case ApiDef.eCharRarity.FOUR:
                        return "kira_4";
                    case ApiDef.eCharRarity.FIVE:
                        return "kira_5";
                    default:
                        return "_";

                }
        }

        // Other types echo the raw rarity, so rarity 4 gives kira_4.
        return "kira_" + itemRarety.ToString();
    }

    /// <summary>
    /// Commonデータのクラス
    /// </summary>
    public class CommonData
    {
        /// <summary>
        /// 強制通信しない？
        /// </summary>
		public readonly bool NotCommApi = false;
        /// <summary>
        /// 割り込みON?
        /// </summary>
        public bool is_interupt = false;
    }

    /// <summary>
    /// Holds the selected quest with its support, target and extra-stage state; the DataCommon
    /// constructor replaces the MapId default of 0 with 1.
    /// </summary>
    public class QuestData
    {
        /// <summary>
        /// クエスト情報
        /// </summary>
        public int MapId = 0;
        public int StageId = 0;
        public int QuestId = 0;
        public int StoryID = 0;
        public int EndingID = 0;
        public int DifficultyId = 0;
        public int GroupId = 0;
        /// <summary>
        /// 新規マップ
        /// 一度アクセスしたマップはfalse
        /// </summary>
        public bool IsNewQuest;
        /// <summary>
        /// Null means no support user is chosen, and both id properties below then return 0.
        /// </summary>
        public ApiDef.help_userData HelpUserData = null;
        /// <summary>
        /// ターゲット情報
        /// </summary>
        public TargetItemData TargetItem = new TargetItemData();
        public int TargetDifficultId = 0;
        public int TargetQuestId = 0;
        public int TargetGroupId = 0;


        /// <summary>
        /// エクストラステージデータ
        /// </summary>
        public ApiDef.extra_listData ExtraQuestData = null;

        /// <summary>
        /// 応募していいをターゲットをリセット
        /// </summary>
        public bool IsResetTarget = true;

        /// <summary>
        /// Returns 0 when no support user is set; otherwise it dereferences profile_data, so
        /// HelpUserData must carry it, just as HelpCharID needs help_char.
        /// </summary>
        public int HelpUserID
        {
            get
            {
                return HelpUserData != null ? HelpUserData.profile_data.UserId : 0;
            }
        }
        public int HelpCharID
        {
            get
            {
                return HelpUserData != null ? HelpUserData.help_char.CharId : 0;
            }
        }

        public class TargetItemData
        {
            public int ItemType;
            public int ItemId;
            public int Num;
            public int Requie;
            /// <summary>
            /// Zeroes all four fields, returning the target to its empty state.
            /// </summary>
            public void Reset()
            {
                ItemType = 0;
                ItemId = 0;
                Num = 0;
                Requie = 0;
            }
        }


    }




    /// <summary>
    /// Multiplayer search options; WatchId starts null until assigned.
    /// </summary>
    public class MultiData
    {
        /// <summary>
        /// マルチの近くに探しに行く
        /// </summary>
        public bool IsNearSearch = false;
        /// <summary>
        /// 監視対象のプレイヤー
        /// </summary>
        public string WatchId;
        /// <summary>
        /// フレンドのみ
        /// </summary>
        public bool IsFriendOnly = false;
    }

    /// <summary>
    /// バトルからリザルトへ遷移するときに使用するする情報
    /// </summary>
    public class ToBattleEndData
    {
        /// <summary>
        /// The hp list is created once with the object and nothing here clears it, so reusing the
        /// same object without clearing keeps earlier entries.
        /// </summary>
        public int quest_id;
        public Api_09002_BattleEnd.eResult battle_result;
        public int star;
        /// <summary>
        /// キャラのHP情報
        /// </summary>
        public System.Collections.Generic.List<ApiDef.tCharHp> hp = new System.Collections.Generic.List<ApiDef.tCharHp>();
        public int endure_count;
        public int damage_coin_num;
        public int BoxNum_g;
        public int BoxNum_b;
        public int BoxNum_w;
        public string room_id;
    }


}
