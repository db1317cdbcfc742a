using UnityEngine;
using Boomlagoon.JSON;

//-----------------------------
//戦闘時の動きを管理する
//-----------------------------

public partial class BattleManager : MonoBehaviour { 

    public enum State
    {
		None,					//何もしていない とりあえずの初期化
		ProductionWaitPhase,	//演出が入る前のロード
		ProductionNoCameraMovePhase,//カメラを動かさない演出前フェイズ
		InitGame,				//ゲーム開始前の状態
		InitFromAssetBundle,

		ProductionWaitPhaseStart,       //演出が入る前のウエイト（ウエイトの時間がアニメーションの時間の為一番後よ）
        ProductionWaitBossPhaseStart,   //演出が入る前のウエイト（ウエイトの時間がアニメーションの時間の為一番後よ）
        PhaseStart,				//1WAVE開始
		TransformStartPhase,	//進化演出

		//当面は変身もstateで行ってみる
		NextPhaseInit,			//1WAVEが終わったら次の前のchange <-進化直後とかか？？？

        BattlePhase,			//戦闘開始待ち

		//プレイヤーの攻撃					
		//キャラクタを振り向かせる
		AttackInitPhase,
		//攻撃に対しての処理としてボタンを配置
		PlayerAttackSelectPhase,
		//プレイヤー通常攻撃
		PlayerAttackPhase,
        //プレイヤー攻撃DAMAGE表示MOVE待ち フェイズ(PlayerAttackPhaseを抜けるタイミングを探るのに使う)
		PlayerAttackWaitPhase,
		//PlayerAttackEndPhase終了後に行う攻撃フェイズ
		PlayerRushAttackInputPhase,

	    // 発動スキル
		PlayerActiveSkillPhase,
		PlayerActiveSkillWaitPhase,

	    // 突撃攻撃
		PlayerRushAttackPhase,
	    // 突撃攻撃(スピリット演出準備時間)
		PlayerRushAttackWaitPhase,


		//PlayerRushAttackEndPhase終了後に行う特別な突撃攻撃フェイズ
		PlayerRushSpecialAttackInputPhase,

		//プレイヤー攻撃終了
		PlayerAttackEndPhase,
        //プレイヤースペシャル攻撃終了
        PlayerSPAttackEndPhase,

		//敵の攻撃
		EnemyAttackSelectPhase,
		//敵通常攻撃
		EnemyAttackPhase,
		//敵の攻撃終了
		EnemyAttackEndPhase,
        //敵のスペシャル攻撃終了
        EnemySPAttackEndPhase,
        //スペシャル攻撃チェンジフェイズ
        EnemySPChagePhase,//アニメーション終了待ち
        //そのターンに行う攻撃が終了しているか
        AttackEndCheckPhase,
        //敵スペシャル攻撃
        SPAttackPhase,
        //スペシャル攻撃判定
        SPAttackEndCheckPhase,

        //合体攻撃カットインフェイズ
        CombineCutInPhase,
        //合体攻撃開始フェイズ
        CombineAttackPhase,
        //合体攻撃の最後の攻撃開始
        CombineAttackFinishStartPhase,
        //合体攻撃の最後の攻撃
        CombineAttackFinishPhase,
        //合体攻撃の最後の攻撃終了
        CombineFinishPhase,
        //合体攻撃終了 BattelPhaseへ戻る
        CombineAttackEndCheckPhase,
        //合体攻撃終了 通常戦闘へ戻る直前
        CombineAttackEndPhase,


		ProductionWaitPhaseEnd,	//演出が入る前のロード
		PhaseEnd,				//やられたことによって次のPhaseへ


		Pause,					//ポーズ

		GameOver,				//アニメーションGameOverのSTATE ハート０状態

		ContinueMode,			//ハートが0になった状態で、試験を受けると試験モード時間が切れる事になるので、其のお知らせと、ハート数を減らして戦闘再開

		ResultApi,				//Result前の経験値加算API用キー表示状態
        ResultApiWait,          //Result前の経験値加算API用キー表示状態_待ち
		ToResult,				//Result表示へ
		Result,					//Losult表示
		GameEnd,				//ゲームを終了させる

		MessageWait,			//捕獲を行う際にユーザーの入力待ちを行う

		Tutorial,				//チュートリアル中
		Error,					//エラーが起こったらこの状態へ
		ErrorEnd,				//エラーが起こって強制終了

		PlayerAttackStartWaitPhase,		//プレイヤー入力まち
		PlayerActiveSkillStartWaitPhase,// アクスキル入力まち
		OtherPlayerLoadEndWait,			// 他プレイヤーの情報読み込み完了まち（マルチ時含む
		HostPlayerStateEndWait,			// ホストプレイヤーの行動待ち

        //合体攻撃待機フェイズ
        CombineAttackWaitPhase,

        LineDisconnected,       // マルチプレイ回線切断
        LineDisconnectedInitPhase,  // マルチプレイ回線切断(INIT
		YetInit,				// マルチイニットの完了までのステート

		HostSubUnit,	// サブユニットのオート攻撃挙動

		ProductionWaitBossPhaseSerch,	// 変身後、ボス演出前のウエイト
		Init,							// ストーリー後に遷移しない
		InvalidState,					// 無効なステート
		HostOnly = None,				// マルチ: ステートなし(null扱い、送らない): 空きスロットに書かれる None の別名
	}

	/// 戦闘終了条件
	public enum BattleEndType {
		Normal_Type = 1,          // 通常
		EnemmyAttackCnt_Type = 2, // 敵の行動回数
		TimeCnt_Type = 3,         // 制限時間
		PlayerAttackCnt_Type = 4, // ターン制（プレイヤー行動回数
	}

	// 演出ストーリーのタイミング
	public enum StoryTimingType {
		WaveStart = 1,
		WaveEnd,
		BossDefeat
	}

	public enum eTutoState
	{
		   Tutorial1
		,  Tutorial2
		,  Tutorial3
		,  Tutorial4
        ,  Tutorial5
        ,  Tutorial6
        ,  Tutorial7
        ,  Tutorial8
        ,  Tutorial9
        ,  Tutorial10
        ,  Tutorial11

        ,  Tutorial12
        ,  Tutorial13
        ,  Tutorial13_2
        ,  Tutorial13_3
        ,  Tutorial13_4
        ,  Tutorial13_5
        ,  Tutorial13_6

        ,  Tutorial14
        ,  Tutorial15
        ,  Tutorial16
        ,  Tutorial16_2
        ,  Tutorial17
        ,  Tutorial17_2

        ,  Tutorial18

        ,  Tutorial19
        ,  Tutorial20
        ,  Tutorial20_2
        ,  Tutorial21
        ,  Tutorial21_2

        ,  Tutorial22
        ,  Tutorial22_2

        ,  Tutorial23
        ,  Tutorial23_3
        ,  Tutorial23_4
        ,  Tutorial24
        ,  Tutorial25
        ,  Tutorial25_2
        ,  Tutorial26

        ,  Tutorial27
        ,  Tutorial27_2

        ,  Tutorial50	// 2回目以降の戦闘開始時のチュートリアル
        ,  Tutorial51	// 合体攻撃の説明
        ,  Tutorial51_2	// 合体攻撃の説明2
        ,  Tutorial51_3	// 合体攻撃の説明3
        ,  Tutorial52	// レベルボーダー降臨開始

        ,  TutorialActiveSkill1	// 発動スキルの説明
        ,  TutorialActiveSkill2	// 発動スキルの説明2
        ,  TutorialActiveSkill3	// 発動スキルの説明3
        ,  TutorialActiveSkill4	// 発動スキルの説明4

        ,  Tutorial53	// 上級降臨開始時のチュートリアル
        ,  Tutorial53_2	// 3ターン撃破したときのチュートリアル
        ,  Tutorial54		// 発動スキルが最初に溜まります

        // 戻り先チュートリアル用
        ,  Tutorial54_2		// 発動スキルリトライ1回目
        ,  Tutorial55			// スピリット装備

        ,  Tutorial56         // 3回以上リトライした時のチュートリアル追加テキスト

        ,  ActionByBase       // ラッシュ入力待ちの範囲の始まり(この値は含まない)
        ,  Tutorial_3_4       // ラッシュ入力待ちの範囲の終わり

	}


	/// <summary> サブ ユニットのポジション </summary>
	public enum PositionType{
		A1 = 0,	
		A2 = 1,	
		A3 = 2,	
		A4 = 3,	
		A5 = 4,
	};
}
