public class LanritecSndGroup{
	public static float[]	MainGroupVolume     =	new float[]{1.0f,1.0f,1.0f};

	public static LanritecSndGroup.SubGroup[] SubGroupList =	new LanritecSndGroup.SubGroup[]{
		new LanritecSndGroup.SubGroup(eSubGroup.BGM,		eMainGroup.BGM,		1f,		2,	0, true , true),	// BGM
		new LanritecSndGroup.SubGroup(eSubGroup.SE_ui,		eMainGroup.SE,		1f,		2,	1, false, false),	// UI
		new LanritecSndGroup.SubGroup(eSubGroup.SE_spn_chara, eMainGroup.SE,   1f,   4, 1, true , false),   // 味方キャラ
		new LanritecSndGroup.SubGroup(eSubGroup.SE_ui_battle, eMainGroup.SE,   1f,   8, 1, true, false),    // 戦闘UI
		new LanritecSndGroup.SubGroup(eSubGroup.SE_spn_enemy, eMainGroup.SE,   1f,   4, 1, true, false),    // 敵キャラ
		new LanritecSndGroup.SubGroup(eSubGroup.SE_spn_common , eMainGroup.SE,   1f,   8, 1, true, false),    // 効果音共用バンク
		new LanritecSndGroup.SubGroup(eSubGroup.SE_story,   eMainGroup.SE,      1f,    2,1, true, false),   // ストーリー
		new LanritecSndGroup.SubGroup(eSubGroup.VO_story,	eMainGroup.VOICE,	1f,		2,	1, true , false),	// ボイス-ストーリー
		new LanritecSndGroup.SubGroup(eSubGroup.VO_min, eMainGroup.VOICE,   1f,   2,1, true, false),   // ボイス-ミネットヴィーネ
		new LanritecSndGroup.SubGroup(eSubGroup.VO_eco, eMainGroup.VOICE,   1f,   2,1, true, false),   // ボイス-エコリス
		new LanritecSndGroup.SubGroup(eSubGroup.VO_mur, eMainGroup.VOICE,   1f,   2,1, true, false),   // ボイス-ムリエラ
		new LanritecSndGroup.SubGroup(eSubGroup.VO_tor, eMainGroup.VOICE,   1f,   2,1, true, false),  // ボイス-トーリノ
		new LanritecSndGroup.SubGroup(eSubGroup.VO_nag, eMainGroup.VOICE,   1f,   2,1, true, false),  // ボイス-ナギサクロウ
		new LanritecSndGroup.SubGroup(eSubGroup.VO_usa, eMainGroup.VOICE,   1f,   2,1, true, false),   // ボイス-宇佐配ねね
		new LanritecSndGroup.SubGroup(eSubGroup.VO_gak , eMainGroup.VOICE,   1f,   2, 1, true, false),    // ボイス-学生
		new LanritecSndGroup.SubGroup(eSubGroup.VO_sec, eMainGroup.VOICE,   1f,   2,1, true, false),   // ボイス-セクトル
		new LanritecSndGroup.SubGroup(eSubGroup.VO_bos, eMainGroup.VOICE,   1f,   2,1, true, false),   // ボイス-ボス
		new LanritecSndGroup.SubGroup(eSubGroup.VO_sub1 , eMainGroup.VOICE,   1f,   2, 1, true, false),    // ボイス-サブキャラ１
		new LanritecSndGroup.SubGroup(eSubGroup.VO_sub2 , eMainGroup.VOICE,   1f,   2, 1, true, false),    // ボイス-サブキャラ２
		new LanritecSndGroup.SubGroup(eSubGroup.VO_sub3 , eMainGroup.VOICE,   1f,   2, 1, true, false),    // ボイス-サブキャラ３
		new LanritecSndGroup.SubGroup(eSubGroup.VO_gacha , eMainGroup.VOICE,   1f,   2, 1, true, false),    // ボイス-ガチャボス
		new LanritecSndGroup.SubGroup(eSubGroup.VO_dam , eMainGroup.VOICE,   1f,   2, 1, true, false),    // ボイス-ダムシルト

		new LanritecSndGroup.SubGroup(eSubGroup.VO_update , eMainGroup.VOICE ,   1f,   2, 1, true, false),    // ボイス-update ねね

	};

	public 	static	float PitchStep = 0.01f;							// 1 セント = 1 / 100 音 

	/**
	 *  サブグループが範囲内かどうかをチェック
	 */
	public static bool CheckRangeSubGroup(LanritecSndGroup.eSubGroup subGrp){

		bool	retFlag	= true;

		if( 	((int)subGrp <= (int)LanritecSndGroup.eSubGroup.Non ) || 
			((int)subGrp >= (int)LanritecSndGroup.eSubGroup.Num )
		){

			retFlag	= false;
		}

		return retFlag;

	}

	/**
	 *  メイングループが範囲内かどうかをチェック
	 */
	public static bool CheckRangeMainGroup(LanritecSndGroup.eMainGroup mainGrp){

		bool	retFlag	= true;

		if( 	((int)mainGrp <= (int)LanritecSndGroup.eMainGroup.Non ) || 
			((int)mainGrp >= (int)LanritecSndGroup.eMainGroup.Num )
		){

			retFlag	= false;
		}

		return retFlag;

	}

	public class SubGroup {
		public	LanritecSndGroup.eSubGroup	Name;				// サブグループの名前
		public	LanritecSndGroup.eMainGroup	ParentGrp;			// 親グループ

		public	float			GrpVol;									// グループのボリューム

		public	int			ChannelNum;							// サブグループのチャンネル数
		public	int			TopChannelPos;							// サブグループの親から見たチャンネルの開始位置
		public	int			ChannelBuffer;							// サブグループチャンネル割り当て時に確保した開始位置からのバッファ数
		public	bool			EveryLoadFlag;							// シーン遷移時に解放対象にするフラグ 
		public	bool			AutoReleaseFlag;						// 曲終了時に自動的にバンクを解放する設定のフラグ 

		/**
		 *  コンストラクタ
		 */
		public	SubGroup(LanritecSndGroup.eSubGroup name ,LanritecSndGroup.eMainGroup parentGrp, float vol ,int ch , int buff , bool load , bool release){

			Name                = name;
			GrpVol			= vol;
			ChannelNum          = ch;
			TopChannelPos       = 0;
			ParentGrp	    = parentGrp;
			ChannelBuffer       = buff;
			EveryLoadFlag       = load;
			AutoReleaseFlag     = release;
		}


		/**
		 *  親グループのボリュームを返す
		 */
		public	float GetParentVol(){
			return	LanritecSndGroup.MainGroupVolume[(int)this.ParentGrp];
		}

		/**
		 *  親グループがBGMかどうかをチェック
		 */
		public	bool IsParentBGM(){

			bool	retFlag	=false;

			if(this.ParentGrp == LanritecSndGroup.eMainGroup.BGM){
				retFlag	= true;
			}

			return retFlag;

		}

	}


	/*
	 * メイングループ
	 */
	public enum eMainGroup
	{
		Non		= -1,

		BGM		= 0,
		SE      = 1,
		VOICE	= 2,
		Num             ,

	}

	/*
	 * サブグループ
	 */
	public enum eSubGroup
	{
		Non		= -1,

		BGM		= 0	,		// ＢＧＭ
		SE_ui				,	// ＵＩ(決定・カーソル・マス使用など)
		SE_spn_chara		,	// キャラ召喚＆使用音
		SE_ui_battle		,	// 戦闘UI(自チャージ・敵チャージ・援護シャージ・勝利・MISS表示など)
		SE_spn_enemy		,	// 敵キャラ音
		SE_spn_common		,	// キャラの効果音のうち共通のもの
		SE_story 			,	// ストーリーSE
		VO_story	  ,	// ボイス-ストーリー
		VO_min		  ,	// ボイス-ミネットヴィーネ
		VO_eco		  ,	// ボイス-エコリス
		VO_mur		  ,	// ボイス-ムリエラ
		VO_tor		  ,	// ボイス-トーリノ
		VO_nag		  ,	// ボイス-ナギサクロウ
		VO_usa		  ,	// ボイス-宇佐配ねね
		VO_gak		  ,	// ボイス-学生
		VO_sec		  ,	// ボイス-セクトル
		VO_bos		  ,	// ボイス-ボス
		VO_sub1       ,  // ボイス-サブキャラ１
		VO_sub2       ,  // ボイス-サブキャラ２
		VO_sub3       ,  // ボイス-サブキャラ３
		VO_gacha      ,  // ボイス-ガチャボス
		VO_dam        ,  // ボイス-ダムシルト
		VO_update     ,  // ボイス-updateねね
		Num			  ,

	}
}
