/*
 * Holds the weighted tables and sprite names that decide how a gacha result is dressed up on
 * screen. Every table's first index is the gacha type minus one, so only types 1 to 4 are valid;
 * the second index is a rarity, a ten-pull tier or a drawn value. LotNum turns one row of
 * percentage weights into an index, and the Get*SprName methods map such an index to a sprite
 * name, as GachaBall.OnChangeColor does with GetBallSprName.
 */
using UnityEngine;

public static class GachaDirectionLot
{
	//Returnで使う配列ここから===================================================
	private static readonly string[,] SPRNAME_CHARA = new string[,] {
		{//ガチャ1と3はだめだめキャラ
			"chara_nml_rare",
			"chara_bun_rare",
			"chara_mai",
			"chara_mai"
		},
		{//ガチャ２は同人で常時通常
			"chara_nml_nml",
			"chara_bun_nml",
			"chara_mai",
			"chara_mai"
		},
		{//ガチャ４はイベントキャラ
			"chara_nml_evt",
			"chara_bun_evt",
			"chara_mai",
			"chara_mai"
		},
		{//ガチャ41、ガチャ42はダダダダキャラ
			"chara_nml_rare",
			"chara_bun_rare",
			"chara_mai",
			"chara_mai"
		},
	};

	private static readonly string[] SPRNAME_FUKIDASHI = new string[] {
		"fukidasi_sita_bl",
		"fukidasi_sita_rd",
		"fukidasi_sita_gld",
		"fukidasi_sita_rb"
	};

	/// <summary>
	/// Five names for ball IDs 0 to 4, matching the five columns of LOTTBL_BALL; IDs 3 and 4 share
	/// one sprite.
	/// </summary>
	private static readonly string[] SPRNAME_BALL = new string[] {
		"gacya_tama_bl",
		"gacya_tama_rd",
		"gacya_tama_gld",
		"gacya_tama_rb",
		"gacya_tama_rb"
	};
    //========================================================


    //lotTbl使用
    private static readonly int[,][] LOTTBL_CHARA01 = new int[,][] {
		{
			new int[] { 100, 00, 00, 00 },
			new int[] { 100, 00, 00, 00 },
			new int[] { 000, 100, 00, 00 },
			new int[] { 000, 000, 100, 00 },
			new int[] { 000, 000, 100, 00 },
		},
		{
			new int[] { 100, 00, 00, 00 },
			new int[] { 000, 100, 00, 00 },
			new int[] { 000, 100, 00, 00 },
			new int[] { 000, 000, 100, 00 },
			new int[] { 000, 000, 100, 00 },
		},
		{
			new int[] { 100, 00, 00, 00 },
			new int[] { 100, 00, 00, 00 },
			new int[] { 000, 100, 00, 00 },
			new int[] { 000, 000, 100, 00 },
			new int[] { 000, 000, 100, 00 },
		},
		{
			new int[] { 100, 00, 00, 00 },
			new int[] { 100, 00, 00, 00 },
			new int[] { 000, 100, 00, 00 },
			new int[] { 000, 000, 100, 00 },
			new int[] { 000, 000, 100, 00 },
		}
	};

	/// <summary>
	/// Row 4 here yields index 3, which no row of LOTTBL_CHARA01 can reach; every row has a single
	/// 100 entry, so each draw from these rows is fixed.
	/// </summary>
	private static readonly int[,][] LOTTBL_CHARA10 = new int[,][] {
		{
			new int[] { 100, 00, 00, 00 },
			new int[] { 100, 00, 00, 00 },
			new int[] { 000, 100, 00, 00 },
			new int[] { 000, 000, 100, 00 },
			new int[] { 000, 000, 000, 100 },
		},                          
		{                           
			new int[] { 100, 00, 00, 00 },
			new int[] { 000, 100, 00, 00 },
			new int[] { 000, 100, 00, 00 },
			new int[] { 000, 000, 100, 00 },
			new int[] { 000, 000, 000, 100 },
		},                          
		{                           
			new int[] { 100, 00, 00, 00 },
			new int[] { 100, 00, 00, 00 },
			new int[] { 000, 100, 00, 00 },
			new int[] { 000, 000, 100, 00 },
			new int[] { 000, 000, 000, 100 },
		},                          
		{                           
			new int[] { 100, 00, 00, 00 },
			new int[] { 100, 00, 00, 00 },
			new int[] { 000, 100, 00, 00 },
			new int[] { 000, 000, 100, 00 },
			new int[] { 000, 000, 000, 100 },
		}
	};

	/// <summary>
	/// Every row sums to 100. For rarity 3 the row is {10,30,60,0,0}: dice 0 to 9 gives ball 0, 10
	/// to 39 gives ball 1, and 40 to 99 gives ball 2.
	/// </summary>
	private static readonly int[,][] LOTTBL_BALL = new int[,][] {
		{
			new int[] { 80, 20, 00, 00, 00 },
			new int[] { 30, 70, 00, 00, 00 },
			new int[] { 10, 30, 60, 00, 00 },
			new int[] { 01, 05, 10, 84, 00 },
			new int[] { 01, 00, 00, 00, 99 },
		},
		{
			new int[] { 80, 20, 00, 00, 00 },
			new int[] { 30, 70, 00, 00, 00 },
			new int[] { 10, 30, 60, 00, 00 },
			new int[] { 01, 05, 10, 84, 00 },
			new int[] { 01, 00, 00, 00, 99 },
		},
		{
			new int[] { 80, 20, 00, 00, 00 },
			new int[] { 30, 70, 00, 00, 00 },
			new int[] { 10, 30, 60, 00, 00 },
			new int[] { 01, 05, 10, 84, 00 },
			new int[] { 01, 00, 00, 00, 99 },
		},
		{
			new int[] { 80, 20, 00, 00, 00 },
			new int[] { 30, 70, 00, 00, 00 },
			new int[] { 10, 30, 60, 00, 00 },
			new int[] { 01, 05, 10, 84, 00 },
			new int[] { 01, 00, 00, 00, 99 },
		}
	};

	/// <summary>
	/// Item balls come out as ID 0 for dice 0 to 98 and as ID 1 for dice 99.
	/// </summary>
	private static readonly int[] LOTTBL_BALL_ITEM = new int[] {
		99, 01, 00, 00, 00
	};


	//Returnで使う配列ここまで===================================================

    //lotTblのテーブルから、重み付きランダム関数でIndexを取得
	private static int LotNum(int[] lotTbl)
	{
		int num = 0;
		// Random.Range with ints excludes the maximum, so dice is 0 to 99. The loop adds weights
		// until the running total exceeds dice: with {80,20,...}, dice 79 stops at index 0, while
		// dice 80 goes on to a total of 100 and index 1. A row must total more than 99, or num
		// runs past its end.
		int dice = UnityEngine.Random.Range(0, 100);
		int point = lotTbl[num];
		while (point <= dice) {
			point += lotTbl[++num];
		}

		return num;
	}

    //引数で指定した限定ガチャキャラを引く
	public static int LotChara_One(ApiDef.eGachaType gachaType, int result)
	{
		int gachaIndex = (int)gachaType - 1;
		//送られてくるレアリティはdb.mstsystem_lotteryのidを参照しているので、
		--result;

		// After the decrement, result 1 to 5 selects row 0 to 4.
		return LotNum(LOTTBL_CHARA01[gachaIndex, result]);
	}

    //10連でピックアップキャラを引く
    //10キャラ最初に全部登場するキャラを決める時使ったものにひたすら合わせるために引数で受け取る
	public static int LotChara_Ten(ApiDef.eGachaType gachaType, int cnt_N, int cnt_R, int cnt_SR, int cnt_SSR, int cnt_UR)
	{
		int gachaIndex = (int)gachaType - 1;
		// Checks run from the strongest case to the weakest, so the narrower SSR==1 test must come
		// before the broader SSR>=1 test. One SSR with two SR gives tier 3. Two SSR with one SR
		// falls through to tier 2. No SR or SSR with 3 N and 7 R gives tier 1.
		int selectTbl = 0;

		//Select_Ten_Chara_Tbl
		if (cnt_UR >= 1) {
			selectTbl = 4;
		} else if (cnt_SSR >= 2 && cnt_SR >= 2) {
			selectTbl = 4;
		} else if (cnt_SSR == 1 && cnt_SR >= 2) {
			selectTbl = 3;
		} else if (cnt_SSR >= 1 || cnt_SR >= 2) {
			selectTbl = 2;
		} else if (cnt_N < cnt_R) {
			selectTbl = 1;
		} else {
			selectTbl = 0;
		}

		return LotNum(LOTTBL_CHARA10[gachaIndex, selectTbl]);
	}

	public static string GetCharaSprName(ApiDef.eGachaType gachaType, int value)
	{
		int gachaIndex = (int)gachaType - 1;
		return SPRNAME_CHARA[gachaIndex, value];
	}

	public static string GetFukidashiSprName(int value)
	{
		return SPRNAME_FUKIDASHI[value];
	}

	public static int LotBall(ApiDef.eGachaType gachaType, int rarity)
	{
		int gachaIndex = (int)gachaType - 1;
		//送られてくるレアリティはdb.mstsystem_lotteryのidを参照しているので、
		--rarity;
		return LotNum(LOTTBL_BALL[gachaIndex, rarity]);
	}

	public static int LotBallItem()
	{
		return LotNum(LOTTBL_BALL_ITEM);
	}

	public static string GetBallSprName(int value)
	{
		return SPRNAME_BALL[value];
	}


    //フェイクボールは送られてきたレアリティを１つ下げる
	public static int LotFakeRare(int ball, int rarity)
	{
        return rarity - 1;
	}
}
