/*
 * Builds the battle's starting units for a partial BattleManager and prepares turn order, random
 * seeds and hate data. Player units come from one of four sources: multiplayer room slots, the
 * active deck plus an optional help character, tutorial IDs, or a local PlayerID list. For each
 * player unit it instantiates UnitPrefab, loads Spine data, copies whichever cut-in assets exist,
 * adds an icon button under SpBtnListObj and a timeline icon, and appends the unit to PlayersList,
 * whose final count selects the starting-position table. InitBattleTimeLine and InitHateData read
 * PlayersList and EnemysList, so they rely on the two init methods having filled them. Exceptions
 * in those init methods are logged and set _state to State.Error instead of propagating.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using static DataCommon;
using static DataDefine;
using static DataUserInfo;

using static ApiDef;
using static DataBattle;


public partial class BattleManager : MonoBehaviour
{
	// プレイヤーユーザー情報の初期化
	private void InitPlayerData() {
		try{
			// Starting value for the unit count; each branch below overwrites it before use (0 for
			// multiplayer, 1 for the tutorial, deck size or PlayerID length otherwise).
			int length = 1;
			if(!DataCommon.Data.Common.NotCommApi) {
				// Api対戦をする時

				if(isMultiPlay) {
					// マルチプレイ時
					if(r_Mgr == null) r_Mgr = GameObject.FindWithTag("RoomManager").GetComponent<PhotonRoomManager>();
					length = 0;
					// Scans four room slots. A slot with no data or CharId 0 is skipped, but the
					// slot index i still drives UI_OrderNum and icon position, so empty slots
					// leave gaps in the numbering.
					for(int i = 0; i < 4; i++) {

						PhotonRoomManager.InRoomPlayerData data = GetInRoomData(i);
						if(data == null) continue;

						if(data.TCharaData.CharId != 0) {

							// Every player unit is a fresh copy of UnitPrefab at the origin; its
							// real position is assigned after all units exist.
							UnityEngine.GameObject tmpU = UnityEngine.Object.Instantiate(UnitPrefab, Vector3.zero, Quaternion.identity) as UnityEngine.GameObject;
							Unit tU = tmpU.GetComponent<Unit>();

							tU.Param.UnitMID = data.TCharaData.CharId;
							tU.UnitTID = data.TCharaData.Id;
							tU.ActorID = data.ActorID;
							tU.isHostSubUnit = data.isHostSubPlayer;
							ABLoaderSpineChar.SetSpineData(tmpU,tU.Param.UnitMID);
							// Assets are looked up by the master-data spine name for this
							// character ID; if no master entry matches, dereferencing the result
							// throws and the outer catch sets the error state.
							var tb = ABLoaderSpineChar.GetAssetDic(DataMaster.mChar.Find(c => c.id == tU.Param.UnitMID).spine_name);
							tU.isEnemy = false;
							// Each cut-in asset is optional: a missing key leaves the Unit field
							// at whatever the prefab holds.
							if(tb.ContainsKey("SpCutIn.png")) {
								tU.SpCutInCharaTexture = tb["SpCutIn.png"] as Texture2D;
							}
							if(tb.ContainsKey("hensin_fukidasi.png")) {
								tU.HenshinFukidashiTexture = tb["hensin_fukidasi.png"] as Texture2D;
							}
							if(tb.ContainsKey("hensin_fukidasi_flash.png")) {
								tU.HenshinFukidashiSiroTexture = tb["hensin_fukidasi_flash.png"] as Texture2D;
							}
							if(tb.ContainsKey("wazamei.png")) {
								tU.SPCutInWazaTexture = tb["wazamei.png"] as Texture;
							}
							if(tb.ContainsKey("kojo.png")) {
								tU.SPCutInKojoTexture = tb["kojo.png"] as Texture;
							}
							if(tb.ContainsKey("CBSpritePrefab.prefab")) {
								tU.CBCutInPrefab = tb["CBSpritePrefab.prefab"] as GameObject;
							}
							if(tb.ContainsKey("CutIn_1.png")) {
								tU.CBCutInDefaultTexture = tb["CutIn_1.png"] as Texture2D;
							}
							if(tb.ContainsKey("btl_bg_sp.png")) {
								tU.SPBgTexture = tb["btl_bg_sp.png"] as Texture;
							}

							// アイコン生成
							UnityEngine.GameObject spBtn = NGUITools.AddChild(SpBtnListObj, SpBtnPrefab);
							spBtn.GetComponent<UISpButton>()._ctrlUnit = tmpU.GetComponent<Unit>();
							DataCommon.Data.SetIcon_Chara(ref spBtn.GetComponent<UISpButton>().CharIconTexture,tU.Param.UnitMID);
							// The x offset of -i is only a starting value; the UIGrid Reposition
							// after all branches lays the buttons out.
							spBtn.transform.localPosition = new UnityEngine.Vector3(0 - i,0,0);
							p_Con.UnitIconList.Add(spBtn);
							// ユニット番号
							tU.UI_OrderNum = i;

							UnityEngine.Vector3 t_pos = Define.TIMELINE_FIRSTPOS_PL;
							if(tb.ContainsKey("timeline_icon_p.png")) {
								tU.MakePosIconObj(tb["timeline_icon_p.png"] as Texture, t_pos );
							}

							PlayersList.Add(tmpU);

							// Counts units actually created; empty slots do not increase it.
							length++;
						}
					}

				}else{
					
					ApiDef.t_deckData activeDeck;
					// The tutorial has no deck: length 1 makes the loop build a single unit from
					// PlayerID[0].
					if(BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1) {
						activeDeck = null;
						length = 1;
					}else{
						activeDeck = DataUserInfo.Data.GetActiveDeck();
						//現在のユーザのデッキ登録情報
						length = activeDeck.UserCharId.Length;
						// With a help user, the last deck slot is left out of the loop and the
						// help character takes index length. Example: 4 deck slots plus a helper
						// gives loop indices 0–2 and the helper gets UI_OrderNum 3.
						if(APIBattleData.HelpUser != null) {
							// ヘルプがいるならその分ループを減らす
							length--;
						}
					}

					for(int i = 0; i < length; i++) {

						// Deck slots with an ID of 0 or less are empty and skipped; the mode check
						// comes first so activeDeck, which is null in the tutorial, is never
						// indexed there.
						if(BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1 && activeDeck.UserCharId[i] <= 0) continue; // Tutorialの時はPlayerIDで決定する

						UnityEngine.GameObject tmpU = UnityEngine.Object.Instantiate(UnitPrefab, Vector3.zero, Quaternion.identity) as UnityEngine.GameObject;
						Unit tU = tmpU.GetComponent<Unit>();

						if(BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1) {
							
							tU.Param.UnitMID = activeDeck.CharData[i].t_char.CharId;
							tU.UnitTID = activeDeck.CharData[i].t_char.Id;
							// ActorID 0 marks a unit not tied to a network player.
							tU.ActorID = 0;
						}else{
							// In the tutorial only the master ID is set; UnitTID keeps its prefab
							// value.
							tU.Param.UnitMID = PlayerID[i];
						}

						ABLoaderSpineChar.SetSpineData(tmpU,tU.Param.UnitMID);

						var tb = ABLoaderSpineChar.GetAssetDic(DataMaster.mChar.Find(c => c.id == tU.Param.UnitMID).spine_name);
						tU.isEnemy = false;
						// カットインパーツ取得
						if(tb.ContainsKey("SpCutIn.png")) {
							tU.SpCutInCharaTexture = tb["SpCutIn.png"] as Texture2D;
						}
						if(tb.ContainsKey("hensin_fukidasi.png")) {
							tU.HenshinFukidashiTexture = tb["hensin_fukidasi.png"] as Texture2D;
						}
						if(tb.ContainsKey("hensin_fukidasi_flash.png")) {
							tU.HenshinFukidashiSiroTexture = tb["hensin_fukidasi_flash.png"] as Texture2D;
						}
						if(tb.ContainsKey("CBSpritePrefab.prefab")) {
							tU.CBCutInPrefab = tb["CBSpritePrefab.prefab"] as GameObject;
						}
						if(tb.ContainsKey("CutIn_1.png")) {
							tU.CBCutInDefaultTexture = tb["CutIn_1.png"] as Texture2D;
						}
						
						if(tb.ContainsKey("wazamei.png")) {
							tU.SPCutInWazaTexture = tb["wazamei.png"] as Texture;
						}
						if(tb.ContainsKey("kojo.png")) {
							tU.SPCutInKojoTexture = tb["kojo.png"] as Texture;
						}
						if(tb.ContainsKey("btl_bg_sp.png")) {
							tU.SPBgTexture = tb["btl_bg_sp.png"] as Texture;
						}
						
						// アイコン生成
						UnityEngine.GameObject spBtn = NGUITools.AddChild(SpBtnListObj, SpBtnPrefab);
						spBtn.GetComponent<UISpButton>()._ctrlUnit = tmpU.GetComponent<Unit>();
						DataCommon.Data.SetIcon_Chara(ref spBtn.GetComponent<UISpButton>().CharIconTexture,tU.Param.UnitMID);
						spBtn.transform.localPosition = new UnityEngine.Vector3(0-i,0,0);
						p_Con.UnitIconList.Add(spBtn);

						// ユニット番号
						tU.UI_OrderNum = i;

						UnityEngine.Vector3 t_pos = Define.TIMELINE_FIRSTPOS_PL;
						if(tb.ContainsKey("timeline_icon_p.png")) {
							tU.MakePosIconObj(tb["timeline_icon_p.png"] as Texture, t_pos );
						}
						
						// ユニット配列に登録
						PlayersList.Add(tmpU);
					}
					
					// HelpChar分の処理 
					if( BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1 && APIBattleData.HelpUser != null) {
						
						UnityEngine.GameObject tmpU = UnityEngine.Object.Instantiate(UnitPrefab, Vector3.zero, Quaternion.identity) as UnityEngine.GameObject;
						Unit tU = tmpU.GetComponent<Unit>();
						// The helper's character comes from the battle API data rather than the
						// deck and is flagged with isFriendUnit.
						ApiDef.t_charData HelpCharData = APIBattleData.HelpUser.help_char;
						
						tU.Param.UnitMID = HelpCharData.CharId;
						tU.UnitTID = HelpCharData.Id;
						tU.ActorID = 0;
						tU.isFriendUnit = true;
						
						ABLoaderSpineChar.SetSpineData(tmpU,tU.Param.UnitMID);
						var tb = ABLoaderSpineChar.GetAssetDic(DataMaster.mChar.Find(c => c.id == tU.Param.UnitMID).spine_name);
						tU.isEnemy = false;
						// カットインパーツ取得
						if(tb.ContainsKey("SpCutIn.png")) {
							tU.SpCutInCharaTexture = tb["SpCutIn.png"] as Texture2D;
						}
						
						if(tb.ContainsKey("CBSpritePrefab.prefab")) {
							tU.CBCutInPrefab = tb["CBSpritePrefab.prefab"] as GameObject;
						}
						if(tb.ContainsKey("CutIn_1.png")) {
							tU.CBCutInDefaultTexture = tb["CutIn_1.png"] as Texture2D;
						}
						
						if(tb.ContainsKey("hensin_fukidasi.png")) {
							tU.HenshinFukidashiTexture = tb["hensin_fukidasi.png"] as Texture2D;
						}
						if(tb.ContainsKey("hensin_fukidasi_flash.png")) {
							tU.HenshinFukidashiSiroTexture = tb["hensin_fukidasi_flash.png"] as Texture2D;
						}

						if(tb.ContainsKey("wazamei.png")) {
							tU.SPCutInWazaTexture = tb["wazamei.png"] as Texture;
						}
						
						if(tb.ContainsKey("kojo.png")) {
							tU.SPCutInKojoTexture = tb["kojo.png"] as Texture;
						}

						if(tb.ContainsKey("btl_bg_sp.png")) {
							tU.SPBgTexture = tb["btl_bg_sp.png"] as Texture;
						}

						// アイコン生成
						UnityEngine.GameObject spBtn = NGUITools.AddChild(SpBtnListObj, SpBtnPrefab);
						spBtn.GetComponent<UISpButton>()._ctrlUnit = tmpU.GetComponent<Unit>();
						DataCommon.Data.SetIcon_Chara(ref spBtn.GetComponent<UISpButton>().CharIconTexture,tU.Param.UnitMID);
						// The helper's icon uses +length on x while deck icons use -i; the later
						// grid Reposition decides the final layout.
						spBtn.transform.localPosition = new UnityEngine.Vector3(length,0,0);
						p_Con.UnitIconList.Add(spBtn);

						// ユニット番号
						tU.UI_OrderNum = length;

						UnityEngine.Vector3 t_pos = Define.TIMELINE_FIRSTPOS_PL;
						if(tb.ContainsKey("timeline_icon_p.png")) {
							tU.MakePosIconObj(tb["timeline_icon_p.png"] as Texture, t_pos );
						}
						
						// ユニット配列に登録
						PlayersList.Add(tmpU);
					}
				}
			}else{
				// Api対戦をしない時
				length = PlayerID.Length;
				// Local mode without the API: PlayerID is the roster, and -1 marks an empty slot.
				for(int i = 0; i < length; i++) {
					// Api対戦をしない時
					if(PlayerID[i] == -1) continue;
					
					UnityEngine.GameObject tmpU = UnityEngine.Object.Instantiate(UnitPrefab, Vector3.zero, Quaternion.identity) as UnityEngine.GameObject;
					Unit tU = tmpU.GetComponent<Unit>();
					tU.Param.UnitMID = PlayerID[i];
					tU.ActorID = 0;

					ABLoaderSpineChar.SetSpineData(tmpU, tU.Param.UnitMID );
					// Without the API, the asset dictionary is keyed by character ID instead of
					// spine name.
					var tb = ABLoaderSpineChar.GetAssetDic(tU.Param.UnitMID);
					tU.isEnemy = false;
					// カットインパーツ取得
					if(tb.ContainsKey("SpCutIn.png")) {
						tU.SpCutInCharaTexture = tb["SpCutIn.png"] as Texture2D;
					}
					if(tb.ContainsKey("CBSpritePrefab.prefab")) {
						tU.CBCutInPrefab = tb["CBSpritePrefab.prefab"] as GameObject;
					}
					if(tb.ContainsKey("CutIn_1.png")) {
						tU.CBCutInDefaultTexture = tb["CutIn_1.png"] as Texture2D;
					}
					
					if(tb.ContainsKey("hensin_fukidasi.png")) {
						tU.HenshinFukidashiTexture = tb["hensin_fukidasi.png"] as Texture2D;
					}
					if(tb.ContainsKey("hensin_fukidasi_flash.png")) {
						tU.HenshinFukidashiSiroTexture = tb["hensin_fukidasi_flash.png"] as Texture2D;
					}
	
					if(tb.ContainsKey("wazamei.png")) {
						tU.SPCutInWazaTexture = tb["wazamei.png"] as Texture;
					}
					
					if(tb.ContainsKey("kojo.png")) {
						tU.SPCutInKojoTexture = tb["kojo.png"] as Texture;
					}
					
					if(tb.ContainsKey("btl_bg_sp.png")) {
						tU.SPBgTexture = tb["btl_bg_sp.png"] as Texture;
					}
					
					// アイコン生成
					UnityEngine.GameObject spBtn = NGUITools.AddChild(SpBtnListObj, SpBtnPrefab);
					// No SetIcon_Chara call in this branch, so the button keeps the prefab's icon
					// texture.
					spBtn.GetComponent<UISpButton>()._ctrlUnit = tmpU.GetComponent<Unit>();
					
					spBtn.transform.localPosition = new UnityEngine.Vector3(0-i,0,0);
					p_Con.UnitIconList.Add(spBtn);
					
					// ユニット番号
					tU.UI_OrderNum = i;
					
					UnityEngine.Vector3 t_pos = Define.TIMELINE_FIRSTPOS_PL;
					// Falls back to the enemy timeline icon; if neither key exists the indexer
					// throws and the catch sets the error state.
					if(tb.ContainsKey("timeline_icon_p.png")) {
						tU.MakePosIconObj(tb["timeline_icon_p.png"] as Texture, t_pos );
					}else {
						tU.MakePosIconObj(tb["timeline_icon_e.png"] as Texture, t_pos );
					}
					
					// ユニット配列に登録
					PlayersList.Add(tmpU);
				}
			}
				// 共通処理  グリッドコンポネントの再配置を行わないと表示された時に表示されない
			SpBtnListObj.GetComponent<UIGrid>().Reposition();

			// プレイヤーキャラ初期位置状態決め
			switch(PlayersList.Count) {
				// Only counts 1 to 4 have position tables; any other count leaves
				// PlayerFirstPosition as it was.
				case 1: PlayerFirstPosition = PlayerPositionType1;break;
				case 2: PlayerFirstPosition = PlayerPositionType2;break;
				case 3: PlayerFirstPosition = PlayerPositionType3;break;
				case 4: PlayerFirstPosition = PlayerPositionType4;break;
			}

			// Each unit is placed 10 units left of its slot while UnitDefaultPos keeps the slot
			// itself. Example: slot (2,0,0) spawns at (-8,0,0) with default (2,0,0).
			for(int i = 0; i < PlayersList.Count; i++) {
				PlayersList[i].transform.position = new Vector3(PlayerFirstPosition[i].x -10f,
				                                                PlayerFirstPosition[i].y, 
				                                                PlayerFirstPosition[i].z);

				PlayersList[i].GetComponent<Unit>().UnitDefaultPos = PlayerFirstPosition[i];
			}

		}catch(Exception ex) {
			if(ex != null) {
				// Units created before the failure stay in PlayersList and on the icon list; only
				// the state flag records the error.
				LanritecDebug.LogError("プレイヤーデータ初期化失敗 InitPlayerData Error:" + ex.ToString(), "?");
				_state = State.Error;
				return;
			}
		}
	}
	// 敵キャラ初期化
	private void InitEnemyData() {
		try{
			// A new list on every call, so enemies from an earlier wave are no longer referenced
			// here; this method does not destroy them.
			EnemysList = new List<GameObject>(); EnemysList.Clear();
			// Builds only the current wave, indexed by NowWave.
			for(int i = 0; i < AllWaveEnemys[NowWave].Count; i++) {
				UnityEngine.GameObject tmpU = UnityEngine.Object.Instantiate(EnemyPrefab, Vector3.zero, Quaternion.identity) as UnityEngine.GameObject;
				// A null instance ends the method without setting State.Error, leaving a partial
				// enemy list.
				if(tmpU == null) {
					LanritecDebug.LogError("UnitPrefab Instantiate is null !", "?");
					return;
				}
				ABLoaderSpineChar.SetSpineData(tmpU, AllWaveEnemys[NowWave][i].UnitMID );

				tmpU.GetComponent<Unit>().Param.UnitMID = AllWaveEnemys[NowWave][i].UnitMID;
				tmpU.GetComponent<Unit>().EnemyLerpData = AllWaveEnemys[NowWave][i].Lerp;
				tmpU.GetComponent<Unit>().isEnemy = true;
				tmpU.GetComponent<Unit>().EnemySkillLerpData = AllWaveEnemys[NowWave][i].LerpSkill;

				// Enemies are mirrored horizontally, unlike player units.
				tmpU.GetComponent<SpineManager>().FlipX(true);

				if(AllWaveEnemys[NowWave][i].isBoss) {
					tmpU.GetComponent<Unit>().isBoss =true;
				}
				// ユニット配列に登録
				EnemysList.Add(tmpU);
					
				Dictionary<string,UnityEngine.Object> tb;
				
				// 差分名で取得
				if(!DataCommon.Data.Common.NotCommApi) {
					string diffName = DataMaster.mChar.Find(c => c.id == AllWaveEnemys[NowWave][i].UnitMID).spine_name;
					tb = ABLoaderSpineChar.GetAssetDic(diffName);
				}else{
					tb = ABLoaderSpineChar.GetAssetDic(AllWaveEnemys[NowWave][i].UnitMID);
				}
				
				UnityEngine.Vector3 t_pos = Define.TIMELINE_FIRSTPOS_EN;
				// Unlike the player icon, this key is required; if it is missing the indexer
				// throws and the catch sets the error state.
				tmpU.GetComponent<Unit>().MakePosIconObj(tb["timeline_icon_e.png"] as Texture, t_pos );
			}
			
			// 敵位置を補正
			SetEnemyPositionData();

		}catch(Exception ex) {
			if(ex != null) {
				LanritecDebug.LogError("エネミーデータ初期化失敗 InitEnemyData Error:" + ex.ToString(), "?");
				_state = State.Error;
				return;
			}
		}
	}

	// バトルターンの初期化（残りはPlayerController内
	private void InitBattleTimeLine(bool isPlayerInit = true)
	{
		// 再初期化処理
		if(!isPlayerInit) {
			// On re-initialisation each player's CountDownNum is copied into UnitTimeLine before
			// the list is cleared, so the player's countdown progress is kept across the rebuild.
			foreach(UnitATKData uData in UnitAttackDatas) {
				if(!uData.Unit.isEnemy) {
					uData.Unit.UnitTimeLine = uData.CountDownNum;
				}
			}
		}
		// Both collections are emptied so InitAttackCountDown can register every unit again
		// without duplicates.
		UnitAttackDatas.Clear();
		UnitAttackCoroutines.Clear();

		// Totals are rebuilt from scratch: players' AntiFast and Fast, enemies' AntiFast only.
		PlayersAntiFastAll = 0f;
		EnemysAntiFastAll = 0f;
		PlayersFastAll = 0f;
		for(int i = 0; i < PlayersList.Count; i++) {
			PlayersAntiFastAll += PlayersList[i].GetComponent<Unit>().Param.AntiFast;
			PlayersFastAll += PlayersList[i].GetComponent<Unit>().Param.Fast;
		}
		for(int i = 0; i < EnemysList.Count; i++) {
			EnemysAntiFastAll += EnemysList[i].GetComponent<Unit>().Param.AntiFast;
		}
		
		// プレイヤーカウントダウン初期化
		foreach(UnityEngine.GameObject p in PlayersList) {
			// Players receive the caller's flag, while enemies below always get true, so only
			// players see a re-initialisation.
			InitAttackCountDown( p, isPlayerInit );
		}
		
		// 敵カウントダウン初期化
		foreach(UnityEngine.GameObject e in EnemysList) {
			InitAttackCountDown( e, true );
		}

		// UnitUniqueIDを一度ユニット情報と関連付け
		NumberlingUnitCode();

		// In multiplayer only the master client chooses seeds and view IDs and sends them by RPC
		// to all clients, itself included; other clients set nothing here.
		if(isMultiPlay) {
			if(p_Mgr.GetisMasterClient) {

				// The int overload of Random.Range excludes its maximum, so each seed lies between
				// 1 and 998.
				RundumDamageSeed  = UnityEngine.Random.Range(1,999);
				RundumHealSeed    = UnityEngine.Random.Range(1,999);
				RundumCriticalSeed = UnityEngine.Random.Range(1,999);
				RundumLotUnitSeed = UnityEngine.Random.Range(1,999);
				RundumEnchantSeed  = UnityEngine.Random.Range(1,999);
				RundumEnemyMotionSeed  = UnityEngine.Random.Range(1,999);
				RundumEnemyAttackTypeSeed = UnityEngine.Random.Range(1,999);
				RundumEnemyAttackTypeAttributeSeed = UnityEngine.Random.Range(1,999);

				// 乱数の同期
				base.GetComponent<PhotonView>().RPC("InitGestPlayer", PhotonTargets.All,
				                                    RundumDamageSeed,
				                                    RundumHealSeed,
				                                    RundumCriticalSeed,
				                                    RundumEnchantSeed,
				                                    RundumLotUnitSeed,
				                                    RundumEnemyMotionSeed,
				                                    RundumEnemyAttackTypeSeed,
				                                    RundumEnemyAttackTypeAttributeSeed
				                                    );


				// One PhotonView ID per unit, in the same order as PlayersList and EnemysList, so
				// every client can match IDs to units by index.
				int[] t_p = new int[PlayersList.Count];
				for(int i = 0; i < PlayersList.Count; i++) {
					t_p[i] = PhotonNetwork.AllocateViewID();
				}
				int[] t_e = new int[EnemysList.Count];
				for(int i = 0; i < EnemysList.Count; i++) {
					t_e[i] = PhotonNetwork.AllocateViewID();
				}
				// 作成したpviewのIDをみんなで同期する
				base.GetComponent<PhotonView>().RPC("SetTimeLineIConViewID",PhotonTargets.All,t_p, t_e);
			}
		}else{

			// Single player: seeds are chosen locally and nothing is synchronised.
			RundumDamageSeed  = UnityEngine.Random.Range(1,999);
			RundumHealSeed    = UnityEngine.Random.Range(1,999);
			RundumCriticalSeed = UnityEngine.Random.Range(1,999);
			RundumLotUnitSeed = UnityEngine.Random.Range(1,999);
			RundumEnchantSeed  = UnityEngine.Random.Range(1,999);
			RundumEnemyMotionSeed  = UnityEngine.Random.Range(1,999);
			RundumEnemyAttackTypeSeed = UnityEngine.Random.Range(1,999);
			RundumEnemyAttackTypeAttributeSeed = UnityEngine.Random.Range(1,999);
		}
	}

	// ヘイトコントローラの初期化
	private void InitHateData() {
		// Without a hate controller, hate setup is skipped entirely.
		if(h_Con != null) {
			h_Con.ClearHateData();
			
			// Old entries are cleared first, then each enemy is registered against the full player
			// list.
			foreach(GameObject e_go in EnemysList) {
				h_Con.AddUnit(e_go, PlayersList);
			}
		}
	}

}
