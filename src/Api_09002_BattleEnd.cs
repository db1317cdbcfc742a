/*
 * Reports the outcome of a battle to the server and stores what it returns. CrApiComm turns the
 * battle result into a form body, attaches a new instance of this component to the GameManager
 * object, and starts request 9002 on "battle/end" with that instance as its own callback.
 * OnAnalyzeJson deserializes the reply into _resJson and turns its error_code into
 * res.ApiResponse. OnAnalyzeData then reads _resJson and copies rewards, coin counts and the
 * updated user, character, item, present, map and extra data into DataBattle.BattleEnd and the
 * ApiDef stores. CrApiComm yields until the wait from CrIsDone has finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/**
 * @class	Api_09002_BattleEnd
 * @brief	戦闘終了
 * @detail	入力パラメータ
 *			userid : ユーザID
 *			token : トークン
 *			nonce : ナンス
 *			quest_id : クエストID
 *			battle_result : 戦闘結果( 1：勝利、2：敗北、3：リタイア)
 *			star : スター獲得数(バトル結果が、1の場合のみ1以上がセットされる）
 *			char_hp[<t_char_id>] : HP残量
 *			endure_count : 耐久クエスト通過回数
 *			damage_coin_num : ソウル枚数
 *			get_treasure[<int>] : 宝ゲット数の配列（1：金宝、2：青宝、3：白宝)
 *			room_id : ルームID(省略可)
 */
public class Api_09002_BattleEnd : LanritecApi, LanritecApi.LanritecApiCallback
{
	/**
	 * @enum	eResult
	 * @brief	戦闘の結果
	 * @detail	Api_09002_BattleEndで利用する、バトル結果。
	 */
	public enum eResult
	{
		/// <summary>
		/// Win is fixed at 1, which makes Lose 2 and Retire 3. CrApiComm sends the cast int as
		/// battle_result, so inserting or reordering members would change the codes sent to the
		/// server.
		/// </summary>
		Win = 1,
		Lose,
		Retire,
	};

	/// <summary>
	/// Only OnAnalyzeJson assigns this and only OnAnalyzeData reads it. If it is still null when
	/// OnAnalyzeData runs, the first access throws inside that method's try and becomes error
	/// 98005001.
	/// </summary>
	ResJson _resJson;

	/**
	 * @class	ResJson
	 * @brief	戦闘終了レスポンス
	 * @detail	戦闘終了時の報酬や更新されたユーザ情報を受け取る
	 */
	[Serializable]
	class ResJson
	{
		/// <summary>
		/// Numeric values arrive as strings and are parsed later with Str2int. JsonUtility matches
		/// fields to JSON keys by name, so renaming a field silently leaves it at its default.
		/// </summary>
		[Serializable]
		public class HttpBody
		{
			public string error_code;
			public ApiDef.user_levelup_data user_levelup;
			public ApiDef.t_char[] before_chars;
			public string add_char_exp;
			public ApiDef.t_reward star3_reward;
			public ApiDef.t_battle_clear_reward[] clear_reward;
			public ApiDef.t_reward[] extra_endure_reward;
			public string add_coin;
			public string star_add_coin;
			public string extra_add_coin;
			public ApiDef.t_user user;
			public ApiDef.t_currency[] currencies;
			public ApiDef.t_char[] chars;
			public ApiDef.t_item[] items;
			public ApiDef.t_present[] presents;
			public ApiDef.t_battle_clear_reward[] leader_reward;
			public ApiDef.t_reward meet_reward;
			public string[] first_meet_users;
			public string max_first_meet_count;
			public string first_meet_count;
			public ApiDef.m_map[] map;
			public ApiDef.extra_list[] extra;
		}

		public HttpBody data_list;
	}

	void LanritecApiCallback.OnAnalyzeJson( LanritecApiRes res )
	{
		try
		{
			_resJson = JsonUtility.FromJson<ResJson>( res.WwwText );
		}
		catch( Exception ) { }
		// FromJson exceptions are swallowed above. Because each call uses a fresh component whose
		// field starts null, both a throw and a null result end up here with 98003001.
		if( _resJson == null ){ res.ErrorCode = 98003001; return; }

		if( _resJson.data_list.error_code == null ) { res.ErrorCode = 98004001; return; }

		// error_code is written straight into res.ApiResponse through the out argument, so a
		// numeric code such as "0" is stored as 0 with no further mapping.
		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse) == false )
		{
			// TryParse leaves 0 on failure. Storing -1 keeps an unparsable code from reading as
			// the value 0.
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}

	void LanritecApiCallback.OnAnalyzeData( LanritecApiRes res )
	{
		try
		{
			// A fresh BattleEndData replaces the previous one before anything is filled in, so no
			// field from an earlier battle survives. If a later step throws, this new object stays
			// only partly filled.
			DataBattle.BattleEnd = new DataBattle.BattleEndData();

			ApiDef.SetValueArray_user_levelup_data_battle_end( _resJson.data_list.user_levelup );
			ApiDef.SetValue_t_char_before( _resJson.data_list.before_chars );

			// Str2int writes directly into the new BattleEndData. A false return is turned into an
			// exception so that the catch below reports it.
			if( LanritecUtilSmallThings.Str2int( _resJson.data_list.add_char_exp, out DataBattle.BattleEnd.add_char_exp, false ) == false )
				throw new Exception();

			// This tests item_id rather than star3_reward itself, because Unity's serializer fills
			// class-typed fields with an instance even when the key is absent. An absent reward
			// therefore shows up as an object whose item_id is null, and it is skipped.
			if( _resJson.data_list.star3_reward.item_id != null )
				ApiDef.SetValue_t_reward_star3( _resJson.data_list.star3_reward );
			ApiDef.SetValueArray_t_battle_clear_reward( _resJson.data_list.clear_reward );
			ApiDef.SetValue_t_reward_extra( _resJson.data_list.extra_endure_reward );

			// The three coin totals are parsed one by one in this order. The first one that fails
			// stops the rest, and nothing after it, including the user data, is stored.
			if( LanritecUtilSmallThings.Str2int( _resJson.data_list.add_coin, out DataBattle.BattleEnd.add_coin, true ) == false )
				throw new Exception();
			if( LanritecUtilSmallThings.Str2int( _resJson.data_list.star_add_coin, out DataBattle.BattleEnd.star_add_coin, true ) == false )
				throw new Exception();
			if( LanritecUtilSmallThings.Str2int( _resJson.data_list.extra_add_coin, out DataBattle.BattleEnd.extra_add_coin, true ) == false )
				throw new Exception();

			ApiDef.SetValueArray_t_battle_clear_reward_leader( _resJson.data_list.leader_reward );

			if( _resJson.data_list.meet_reward.item_id != null )
				ApiDef.SetValue_t_reward_meet( _resJson.data_list.meet_reward );

			// Each user id string is converted to int by the lambda, and one bad entry throws and
			// aborts the whole method. For example, ["15","27"] becomes 15 and 27, while
			// ["15","x"] ends in 98005001.
			LanritecApi.SetListValueSt<string, int>( _resJson.data_list.first_meet_users, ref DataBattle.BattleEnd.first_meet_users, true, src => {
				int resInt;
				if( LanritecUtilSmallThings.Str2int( src, out resInt, false ) == false )
					throw new Exception();
				return resInt;
			} );
			if( LanritecUtilSmallThings.Str2int( _resJson.data_list.max_first_meet_count, out DataBattle.BattleEnd.max_first_meet_count, true ) == false )
				throw new Exception();
			if( LanritecUtilSmallThings.Str2int( _resJson.data_list.first_meet_count, out DataBattle.BattleEnd.first_meet_count, true ) == false )
				throw new Exception();

			// Account-wide state is updated only after every battle-specific value has parsed, so
			// a parse failure above leaves user, currency, character, item, present, map and extra
			// data untouched.
			ApiDef.SetValue_t_user( _resJson.data_list.user );
			ApiDef.SetValue_t_currency( _resJson.data_list.currencies );
			ApiDef.SetValue_t_char( _resJson.data_list.chars );
			ApiDef.SetValue_t_item( _resJson.data_list.items );
			ApiDef.SetValue_t_present_list( _resJson.data_list.presents );
			ApiDef.SetValueArray_m_map_quest_main_part_update( _resJson.data_list.map );
			ApiDef.SetValueArray_t_extra_list_part_update( _resJson.data_list.extra );
		}
		catch( Exception )
		{
			// Every step runs in one try, so the first failure lands here. Stores already written
			// before it stay as they are.
			res.ErrorCode = 98005001;
			return;
		}
	}

	void LanritecApiCallback.OnFinish( LanritecApiRes res )
	{
	}

	void LanritecApiCallback.OnError( LanritecApiRes res )
	{
	}

	//=============================================================
	// 共通関数など
	//=============================================================

	void Awake()
	{
	}

	/// <summary>
	/// char_hp must be non-null because it is enumerated directly. An empty list sends no char_hp
	/// keys.
	/// </summary>
	public static IEnumerator CrApiComm( int quest_id, eResult battle_result, int star, List<ApiDef.tCharHp> char_hp, int endure_count, int damage_coin_num, int BoxNum_g, int BoxNum_b, int BoxNum_w, string room_id )
	{
		//----------------------------------------
		// GameManager にインスタンス化して参加する
		//----------------------------------------
		var api = GameManager.Instance.gameObject.AddComponent<Api_09002_BattleEnd>();

		//----------------------------------------
		// パラメータ設定
		//----------------------------------------
		Dictionary<string,string> body = new Dictionary<string, string>();

		body["quest_id"]      = quest_id.ToString();
		body["battle_result"] = ((int)battle_result).ToString();
		body["star"]          = star.ToString();
		// Each character becomes its own indexed key. For example, t_char_id 12 with hp 340 sets
		// char_hp[12]=340. A repeated t_char_id overwrites the earlier entry, so the last one
		// wins.
		foreach( var hp in char_hp )
			body[string.Format("char_hp[{0}]",hp.t_char_id)] = hp.hp.ToString();

		body["endure_count"]     = endure_count.ToString();
		body["damage_coin_num"] = damage_coin_num.ToString();
		
		// A treasure count is sent only when it is above zero. Zero or negative counts leave the
		// key out entirely rather than sending 0.
		if( BoxNum_g > 0 )
			body["get_treasure[1]"] = BoxNum_g.ToString();

		if( BoxNum_b > 0 )
			body["get_treasure[2]"] = BoxNum_b.ToString();

		if( BoxNum_w > 0 )
			body["get_treasure[3]"] = BoxNum_w.ToString();

		// room_id is optional. A null or empty string omits the key.
		if( string.IsNullOrEmpty( room_id ) == false )
			body["room_id"] = room_id;

		//----------------------------------------
		// API通信
		//----------------------------------------
		api.StartApiComm( 9002, "battle/end", body, api, debugLog: true, autoRetry: true );

		//----------------------------------------
		// APIを待つ
		//----------------------------------------
		var cr = api.CrIsDone();
		// Running the wait as a GameManager coroutine and yielding it suspends this iterator until
		// the response has been handled.
		yield return GameManager.Instance.StartCoroutine( cr );
		// This re-yields the finished wait's last Current value, so whoever drives this iterator
		// receives that value as its own Current.
		yield return cr.Current;
	}
}
