/*
 * Turns server battle responses into typed static data. SetValue_BattleStart converts the battle
 * section into BattleStart through SetValue_Battle, SetValue_Wave and SetValue_Story, parsing each
 * string field with LanritecUtilSmallThings and throwing a plain Exception on the first value that
 * fails. It also hands the user section to ApiDef and, on restart, the other sections too.
 * SetValue_BattleRaid does the same for the raid-end response, building BattleRaid and updating
 * ApiDef state. The lowercase JSON classes mirror the server fields as strings, while BattleData,
 * WaveData and BattleRaidData hold the parsed values.
 */
using System;

/// <summary>
/// バトル画面で使用するデータ一式
/// </summary>
public class DataBattle
{
	//--------------------------------------------
	// パラメータ
    //--------------------------------------------
    public static BattleData BattleStart;
    public static BattleEndData BattleEnd;
    /// <summary>
    /// Replaced by a fresh object on every SetValue_BattleRaid call.
    /// </summary>
    public static BattleRaidData BattleRaid;


    //--------------------------------------------
    // 関数定義
    //--------------------------------------------
    // 開始時のバトルデータ書き換え
    public static void SetValue_BattleStart( BattleStartJson.Data json , bool restart )
    {
        // バトル
        BattleStart = new BattleData();
        // SetValue_Battle fills the object already assigned to BattleStart, so if a field fails to
        // parse and throws, BattleStart is left holding a partly filled object.
        SetValue_Battle( json.battle , ref BattleStart );
        
        // ユーザー
        ApiDef.SetValue_t_user( json.user );

        // リスタートしたとき用
        if( restart )
        {
            // プレゼント
            ApiDef.SetValue_t_present_list(json.presents);

            // 所持通貨
            ApiDef.SetValue_t_currency( json.currencies );

            // DLCキャラクター
            ApiDef.SetValue_t_char( json.chars );

            // DLCスキル
            ApiDef.SetValue_t_skill( json.skills );

            // 所持アイテム
            ApiDef.SetValue_t_item( json.items );

            // デッキ
            ApiDef.SetValue_t_deck( json.deck );

            //---------------------------------------------
            // マスタデータ
            //---------------------------------------------
            // ミッション
            if (json.map != null)
            {
                // map and extra are applied only on restart and only when present. The other
                // restart sections are passed to ApiDef as received.
                ApiDef.SetValueArray_m_map_quest_main(json.map);
            }

            if( json.extra != null )
            {
                ApiDef.SetValueArray_t_extra_list( json.extra );
            }
        }
    }

    // バトルデータ書き換え用
    private static void SetValue_Battle( battle_data json , ref BattleData data )
    {
        // 戦闘時間
        if( !LanritecUtilSmallThings.Str2int(  json.quest_time_count , out data.QuestTimeCount , false ) ){ throw new Exception(); }

        // ミッション種別ID
        if( !LanritecUtilSmallThings.Str2int(  json.quest_type_id , out data.QuestTypeID , false ) ){ throw new Exception(); }

        // エクストラ戦種別ID
        if( !LanritecUtilSmallThings.Str2int(  json.extra_quest_type_id, out data.ExtraQuestTypeId, false ) ){ throw new Exception(); }

        // ウェーブ情報
		SetValue_Wave( json.all_battle_data , ref data.AllBattleData );

        // 宝箱
		System.Collections.Generic.List< ApiDef.t_battle_rewardData > boxList = new System.Collections.Generic.List< ApiDef.t_battle_rewardData >();
        // Treasure boxes arrive as rows of id and count, which are then spread onto three counters
        // by id.
        ApiDef.SetValueArray_t_battle_reward( json.get_treasure_box, ref boxList );

        foreach ( ApiDef.t_battle_rewardData set in boxList )
        {
            // Ids 1, 2 and 3 set BoxNum_g, BoxNum_b and BoxNum_w; other ids are ignored, and a
            // repeated id keeps the last count. For example, rows (1, 2) and (3, 5) give BoxNum_g
            // 2 and BoxNum_w 5, and leave BoxNum_b at 0.
            switch( set.treasure_box_id )
            {
            case 1:
                data.BoxNum_g  = set.num;
                break;
            case 2:
                data.BoxNum_b = set.num;
                break;
            case 3:
                data.BoxNum_w = set.num;
                break;
                    
            default:
                break;
            }
        }

        // ステージドロップ コイン数量
        if( !LanritecUtilSmallThings.Str2int(  json.stage_drop_coin_num , out data.StageDropCoinNum , false ) ){ throw new Exception(); }

        // クエスト終了タイプ
        if( !LanritecUtilSmallThings.Str2enum<BattleManager.BattleEndType>(  json.quest_end_type , out data.QuestEndType , false ) ){ throw new Exception(); }

        // リバイバルコスト
        if( !LanritecUtilSmallThings.Str2int(  json.revival_dia_num , out data.RevivalDiaNum , false ) ){ throw new Exception(); }

        // 耐久戦報酬リスト
        ApiDef.SetValueArray_reward_endure_list( json.reward_endure , ref data.RewardEndure );

		// ミッションID
        if( !LanritecUtilSmallThings.Str2int(  json.quest_id , out data.QuestId , false ) ){ throw new Exception(); }

        // デッキID
        if( !LanritecUtilSmallThings.Str2int(  json.deck_no , out data.DeckNo , false ) ){ throw new Exception(); }

        // HelpUser is built only when help_user.is_already is non-null; otherwise it stays null,
        // as BattleData initialises it.
        if( json.help_user.is_already != null )
        {
            data.HelpUser = new ApiDef.help_userData();
            ApiDef.SetValue_help_user( json.help_user , ref data.HelpUser );
        }

        // 難易度ID
        if( !LanritecUtilSmallThings.Str2int(  json.difficulty_id , out data.DifficultyId , false ) ){ throw new Exception(); }

        // ステージID
        if( !LanritecUtilSmallThings.Str2int(  json.group_id , out data.GroupId , false ) ){ throw new Exception(); }

        // map_id is parsed last. The JSON's stage_id is not read here, while group_id fills
        // GroupId.
        if( !LanritecUtilSmallThings.Str2int(  json.map_id , out data.MapId , false ) ){ throw new Exception(); }
    }

    // ウェーブ情報書き換え用
    private static void SetValue_Wave( battle_data.battle_wave_data[] json , ref System.Collections.Generic.List<BattleData.WaveData> data )
    {
        // Maps each battle_wave_data to a WaveData through the callback. Every string field is
        // parsed inside it, and a failed parse throws, aborting the whole conversion.
        LanritecApi.SetListValue<battle_data.battle_wave_data,BattleData.WaveData>( json , ref data , false
        , (src,dst)=>
        {
            // 登場する敵を取得
            System.Collections.Generic.List< ApiDef.t_enemyData > ArrayEnemy = new System.Collections.Generic.List<ApiDef.t_enemyData> ();
            ApiDef.SetValueArray_t_enemy( src.wave_enemy_data, ref ArrayEnemy );

            // 上記タイプを格納するためのクラスに情報を格納する
            // 格納用の配列を生成
            dst.WaveEnemyData = new System.Collections.Generic.List< Unit_Base.StageEnemyData > ();
            
            foreach ( ApiDef.t_enemyData set in ArrayEnemy )
            {
                // Each enemy row becomes a StageEnemyData, and is_boss is the only field that
                // needs conversion.
                Unit_Base.StageEnemyData setdata = new Unit_Base.StageEnemyData ();
                
                setdata.UnitMID    = set.char_id;
                setdata.Lv         = set.lv;
                setdata.SkillLevel1 = set.skill_level_1;
                setdata.SkillLevel2 = set.skill_level_2;
                // isBoss is true only when is_boss equals 1; any other value gives false.
                setdata.isBoss     = (set.is_boss == 1 )? true : false ;
                setdata.Lerp       = set.Lerp ;
                setdata.LerpSkill  = set.LerpSkill ;
                
                dst.WaveEnemyData.Add( setdata );
            }

            // ボスステージか
            if( !LanritecUtilSmallThings.Str2bool(  src.is_boss_stage , out dst.isBossStage , false ) ){ throw new Exception(); }

            // ステージ背景名
            if( !LanritecUtilSmallThings.Str2str(  src.stage_bg_name , out dst.StageBGname , false ) ){ throw new Exception(); }

            // 出現する敵表示位置
            if( !LanritecUtilSmallThings.Str2enum<BattleManager.PositionType>(  src.enemy_position_type , out dst.EnemyPositionType , false ) ){ throw new Exception(); }

            // BGM
            if( !LanritecUtilSmallThings.Str2str(  src.stage_bgm , out dst.StageBGM , false ) ){ throw new Exception(); }

            // BGM
            if( !LanritecUtilSmallThings.Str2str( src.stage_bgm2 , out dst.StageBGM2 , true ) ){ throw new Exception(); }
            
            // ストーリー
            SetValue_Story( src.story_data , ref dst.StoryDataList );
        });
    }

    // ストーリー情報書き換え用
    private static void SetValue_Story( battle_data.battle_wave_data.quest_story[] json , ref System.Collections.Generic.List<BattleData.WaveData.StoryData> data )
    {
        // Each story row needs a timing_type that parses as the enum and a story_id that parses as
        // an int; if either fails, the method throws.
        LanritecApi.SetListValue<battle_data.battle_wave_data.quest_story,BattleData.WaveData.StoryData>( json , ref data , false
        , (src,dst)=>
        {
            // タイミングタイプ
            if( !LanritecUtilSmallThings.Str2enum<BattleManager.StoryTimingType>(  src.timing_type , out dst.TimingType , false ) ){ throw new Exception(); }

            // ストーリーID
            if( !LanritecUtilSmallThings.Str2int(  src.story_id , out dst.StoryId , false ) ){ throw new Exception(); }
        });
    }


    // ２連結時のバトルデータ書き換え用
    public static void SetValue_BattleRaid( BattleRaidJson.Data json )
    {
        // バトル
        BattleRaid = new BattleRaidData();
        
        // ユーザー
        ApiDef.SetValueArray_user_levelup_data_battle_raid( json.user_levelup );
        
        // 倍速戦報酬
        ApiDef.SetValueArray_t_raid_clear_reward( json.raid_reward , ref BattleRaid.raid_reward );
        
        // クリアボーナス
        ApiDef.SetValueArray_t_battle_clear_reward( json.raid_bonus , ref BattleRaid.raid_bonus );
        
        // コイン本体
        if( !LanritecUtilSmallThings.Str2int(  json.add_coin , out BattleRaid.add_coin , false ) ){ throw new Exception(); }

        // 倍速戦加算コイン本体
        if( !LanritecUtilSmallThings.Str2int(  json.raid_add_coin , out BattleRaid.raid_add_coin , true ) ){ throw new Exception(); }

        // ユーザー
        ApiDef.SetValue_t_user( json.user );
        
        // 所持通貨
        ApiDef.SetValue_t_currency( json.currencies );
        
        // 所持アイテム
        ApiDef.SetValue_t_item( json.items );

        // プレゼント
        ApiDef.SetValue_t_present_list(json.presents);

        //---------------------------------------------
        // マスタデータ
        //---------------------------------------------
        ApiDef.SetValueArray_t_extra_list_part_update( json.extra );
    }

    //--------------------------------------------
    // クラス定義
    //--------------------------------------------
    [Serializable]
    public class BattleStartJson
    {
        /// <summary>
        /// The server response wraps its payload in data_list.
        /// </summary>
        public Data data_list;
        
        [Serializable]
        public class Data
        {
            /// <summary>
            /// error_code is a string here but an int in BattleStartData.Data.
            /// </summary>
            public string error_code;                    
            /// <summary>
            /// Converted into DataBattle.BattleStart, while the other sections go to ApiDef, most
            /// of them only on restart.
            /// </summary>
            public battle_data          battle;           // バトルデータ
            public ApiDef.t_user        user;             // プレイヤーのユーザー情報
            public ApiDef.t_present[]   presents;         // プレゼント情報一覧データ
            public ApiDef.t_currency[]  currencies;       // 通貨群データ
            public ApiDef.t_char[]      chars;            // DLCキャラクターデータ
            public ApiDef.t_skill[]     skills;           // DLCスキルデータ
            public ApiDef.t_item[]      items;            // アイテムデータ
            public ApiDef.t_deck[]      deck;             // デッキのデータ
            /// <summary>
            /// map and extra are the two sections that are skipped when null.
            /// </summary>
            public ApiDef.m_map[]       map;              // マップデータ
            public ApiDef.extra_list[]  extra;            // エクストラ戦データ

        }
    }

    /// <summary>
    /// Unlike BattleStartJson, this class holds an already converted BattleData.
    /// </summary>
    [Serializable]
    public class BattleStartData
    {
        public Data data_list;
        
        [Serializable]
        public class Data
        {
            public int error_code;
            public BattleData Battle;                     // バトルデータ
        }
    }

    // JSONを元にRAMに展開されたデータを格納するためのテーブル
    [Serializable]
    public class battle_data
    {
        /// <summary>
        /// All scalar values arrive as strings, and SetValue_Battle parses them into the int and
        /// enum fields of BattleData; for example, quest_time_count becomes QuestTimeCount.
        /// </summary>
        public string               quest_time_count;       //  戦闘時間
        public string               quest_type_id;          //  クエスト種別ID
        public string               extra_quest_type_id;    // エクストラ戦種別ID
        public battle_wave_data[]   all_battle_data;        // バトルデータ
        /// <summary>
        /// Rows whose treasure_box_id is 1, 2 or 3 feed the BoxNum counters in BattleData.
        /// </summary>
        public ApiDef.t_battle_reward[]  get_treasure_box;        // ゲットした宝箱
        public string               stage_drop_coin_num;

        public string                            quest_end_type;                 // クエストの終了種別
        public string                            revival_dia_num;                // リバイバルコスト
        public ApiDef.reward_endure_list[]       reward_endure;                  // 耐久戦クリア報酬

        public string                            quest_id;
        public string                            deck_no;
        /// <summary>
        /// Its is_already field decides whether BattleData.HelpUser is filled.
        /// </summary>
        public ApiDef.help_user                         help_user;
        public string                            difficulty_id;

        public string                            map_id;
        /// <summary>
        /// SetValue_Battle does not read this field.
        /// </summary>
        public string                            stage_id;                        // エピソード
        public string                            group_id;                        // ステージ 

        //--------------------------------------------
        // バトルデータ 保有するウェーブ情報
        //--------------------------------------------
        [Serializable]
        public class battle_wave_data
        {
            /// <summary>
            /// Each entry becomes one StageEnemyData in WaveData.WaveEnemyData.
            /// </summary>
            public ApiDef.t_enemy[]         wave_enemy_data;        // ウェーブ内に登場する敵
            /// <summary>
            /// Parsed with Str2bool into WaveData.isBossStage; a value it rejects throws.
            /// </summary>
            public string             is_boss_stage;          // ボスステージか
            public string             stage_bg_name;          // ステージ背景名
            /// <summary>
            /// Parsed into BattleManager.PositionType; a value Str2enum rejects throws.
            /// </summary>
            public string      enemy_position_type;    // 出現する敵表示位置
            public string             stage_bgm;              // BGM
            /// <summary>
            /// Passes true as Str2str's last argument, unlike stage_bgm, which passes false.
            /// </summary>
            public string             stage_bgm2;             // BGM

            public quest_story[]             story_data;             // ストーリー

            //------------------------------------------
            // バトルウェーブデータ 各ウェーブ内に保持しているストーリー情報
            //------------------------------------------
            [Serializable]
            public class quest_story
            {
                /// <summary>
                /// Parsed into BattleManager.StoryTimingType.
                /// </summary>
                public string          timing_type;              // タイミングタイプ
                public string       story_id;                // ストーリーID
            }
        }
    }

    // サーバーから奇麗に読み込んだだけのデータを格納
    [Serializable]
    public class BattleData
    {
        /// <summary>
        /// Filled by SetValue_Battle. A new instance starts with the BoxNum counters at 0 and
        /// HelpUser null.
        /// </summary>
        public int QuestTimeCount;
        public int QuestTypeID;
        public int ExtraQuestTypeId;

        /// <summary>
        /// Starts empty and is filled by SetValue_Wave.
        /// </summary>
        public System.Collections.Generic.List< BattleData.WaveData > AllBattleData = new System.Collections.Generic.List<BattleData.WaveData>();
        public int  BoxNum_w;
        public int  BoxNum_b;
        /// <summary>
        /// Set from treasure_box_id 1, while BoxNum_b comes from 2 and BoxNum_w from 3.
        /// </summary>
        public int  BoxNum_g;
        public int StageDropCoinNum;

        public BattleManager.BattleEndType          QuestEndType;
        public int                                  RevivalDiaNum;
        public System.Collections.Generic.List< ApiDef.reward_endure_listData>  RewardEndure;

        public int  QuestId;
        public int  DifficultyId;
        public int  MapId;
        /// <summary>
        /// Filled from the JSON's group_id.
        /// </summary>
        public int  GroupId;                        // ステージ
        public int  DeckNo;
        public ApiDef.help_userData HelpUser = null;
        
        //--------------------------------------------
        // バトルデータ 保有するウェーブ情報
        //--------------------------------------------
        [Serializable]
        public class WaveData
        {
            /// <summary>
            /// Holds one entry per t_enemy row of the wave.
            /// </summary>
            public System.Collections.Generic.List< Unit_Base.StageEnemyData > WaveEnemyData = new System.Collections.Generic.List< Unit_Base.StageEnemyData >();
            public bool							isBossStage;        // ボスステージか
            public string						StageBGname;        // ステージ背景名
            public BattleManager.PositionType	EnemyPositionType;  // 出現する敵表示位置
            public string 						StageBGM;		    // BGM		
            public string 						StageBGM2;		    // BGM		

            public System.Collections.Generic.List< StoryData >                        StoryDataList;	    // ストーリー

            //------------------------------------------
            // バトルウェーブデータ 各ウェーブ内に保持しているストーリー情報
            //------------------------------------------
            [Serializable]
            public class StoryData
            {
                public BattleManager.StoryTimingType        TimingType;             // タイミングタイプ
                public int                                  StoryId;                // ストーリーID

            }

       }
    }

    //--------------------------------------------
    // バトル終了データ
    //--------------------------------------------
    public class BattleEndData
    {
        // 戦闘終了(ジャッジ完了)した時に返ってくるデータ
        public ApiDef.user_levelup_dataData              user_levelup;          // ユーザーレベルアップ時の経験値データ
        public System.Collections.Generic.List<ApiDef.t_charData>                  before_chars;          // 戦闘前のキャラ
        public int                                  add_char_exp;          // 経験値
        public ApiDef.t_rewardData                       star3_reward;          // スリースター報酬
        public System.Collections.Generic.List< ApiDef.t_battle_clear_rewardData >                clear_reward;          // クリアボーナス
		public System.Collections.Generic.List< ApiDef.t_rewardData >							extra_endure_reward;   // エクストラ戦耐久報酬
        public int                                  add_coin;              // コイン　
        public int                                  star_add_coin;         // スリースター獲得時のコイン加算
        public int                                  extra_add_coin;        // エクストラ戦加算コイン本体
        public System.Collections.Generic.List< ApiDef.t_battle_clear_rewardData >                leader_reward;         // リーダー報酬
        public ApiDef.t_rewardData                       meet_reward;           // はじめましてボーナス
        public System.Collections.Generic.List<int>                       first_meet_users;      // はじめましてプレイヤー一覧
        public int                                  max_first_meet_count;  // はじめましてプレイヤー上限
        public int                                  first_meet_count;      // エンカウントキャラカウント
    }

    //--------------------------------------------
    // バトル倍速終了報指令
    //--------------------------------------------
    [Serializable]
    public class BattleRaidJson
    {
        /// <summary>
        /// Raid-end response that SetValue_BattleRaid turns into BattleRaid; its user, currencies,
        /// items, presents and extra sections are pushed into ApiDef.
        /// </summary>
        public Data data_list;
        
        [Serializable]
        public class Data
        {
            public string error_code;
            /// <summary>
            /// Handed to ApiDef by SetValue_BattleRaid; it is not stored in
            /// BattleRaidData.user_levelup.
            /// </summary>
            public ApiDef.user_levelup_data user_levelup;                  // ユーザーレベルアップ時の経験値データ
            public ApiDef.t_raid_clear_reward[]  raid_reward;                   // 倍速戦報酬
            public ApiDef.t_battle_clear_reward[]  raid_bonus;                    // クリアボーナス
            /// <summary>
            /// add_coin is parsed with false as Str2int's last argument and raid_add_coin with
            /// true; a failed parse of either throws.
            /// </summary>
            public string                      add_coin;                    // コイン加算
            public string                      raid_add_coin;               // 倍速戦加算コイン本体
            public ApiDef.t_user                 user;                        // プレイヤーのユーザー情報
            public ApiDef.t_currency[]           currencies;                  // 通貨群データ
            public ApiDef.t_item[]               items;                       // アイテムデータ
            public ApiDef.t_present[]               presents;                    // プレゼント情報一覧
            /// <summary>
            /// Applied through SetValueArray_t_extra_list_part_update, not the full-list call used
            /// at battle start.
            /// </summary>
            public ApiDef.extra_list[]              extra;                       // エクストラ戦データ
        }
    }

    //--------------------------------------------
    // サーバーから奇麗に読み込んだだけのデータを格納
    //--------------------------------------------
    [Serializable]
    public class BattleRaidData
    {
        public ApiDef.user_levelup_dataData             user_levelup;              //  ユーザーレベルアップ時の経験値データ
        
        /// <summary>
        /// These lists start empty and are filled by ref from raid_reward and raid_bonus.
        /// </summary>
        public System.Collections.Generic.List< ApiDef.t_raid_clear_rewardData > raid_reward = new System.Collections.Generic.List< ApiDef.t_raid_clear_rewardData > ();                       // 倍速戦報酬
        public System.Collections.Generic.List< ApiDef.t_battle_clear_rewardData > raid_bonus = new System.Collections.Generic.List< ApiDef.t_battle_clear_rewardData > (); 		          // クリアボーナス
        public int                                  add_coin;                  // コイン加算
        public int                                  raid_add_coin;             // 倍速戦加算コイン本体
    }
}
