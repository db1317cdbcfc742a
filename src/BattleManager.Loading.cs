/*
 * Loads every asset the battle needs, fills player and enemy data and moves the manager into its
 * first phase, then plays either a boss entrance or the plain battle-start effect.
 * LoadingAssetBundle is the last step of the coroutine chain that Init starts. It downloads BGM
 * and common SE, then collects character spine names and IDs from one of three sources: the room
 * players, the active deck plus the help unit, or local unit data. It loads those spines and the
 * backgrounds and registers voices before it sets the starting state. It extends
 * LoadAssetBundleSpineName and LoadAssetBundleCharID, which Init has already seeded with enemy
 * entries, so Init must run first. BossStageCutIn times its delayed callbacks from the boss
 * animation length; they hide and reveal units, add and remove cut-in objects and switch to the
 * battle or tutorial state.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static DataBattle;
using static DataMaster;
/// <summary>
/// このゲームのバトルにおける
/// 色々な支配モノクラスです
/// </summary>
public partial class BattleManager : MonoBehaviour
{
    /// <summary>
    /// 管理クラスに必要になるクラスです
    /// ここでデータを更新した時に
    /// 自動でUIが動いたりスクリプトが動いたりしないので、
    /// Syncメソッドの更新処理も吐く必要がある
    /// </summary>

    [System.Serializable]
    public class UnitATKData
    {
        //自分の固有ID・・・・MultiならActorID、Singleならゲスト用の番号
        public int UnitID;
        //自分のユニット
        public GameObject UnitObj;
        //ユニット
        public Unit Unit;
        //ユニットの名前
        public string UnitName;
        //ユニットCODE
        public string UnitCode;
        //カウントダウン時間
        public float CountDownNum;
        //自分が使う技の名前
        public string UnitAttackName;
    }

    //合体技でターゲットが逃げたり死んだりするので居るかどうか気にしておく
    public class CombineTargetClass
    {
        public Unit TargetUnit = null;  //死んでる可能性あるからユニットでターゲット持っておく
        public Vector3 TargetPosition;
    }

    //バトルに必要なアセットバンドルを読み込む
    IEnumerator LoadingAssetBundle()
    {
        // Each stage BGM name that Init collected is parsed into the sound enum. Enum.Parse throws
        // ArgumentException for a name with no matching member, and that exception ends this
        // coroutine.
        for (int i = 0; i < LoadAssetBundleBGMName.Count; i++)
        {
            //BGMをダウンロード
            yield return StartCoroutine(SoundUtil.CrBgmDownload((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), LoadAssetBundleBGMName[i])));
        }
        //BGMをダウンロード
        yield return StartCoroutine(SoundUtil.CrBgmDownload((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), "bgm_005")));
        // These fixed tracks are requested on every battle, in addition to the per-stage list
        // above, so they are ready whatever the stage data holds.
        yield return StartCoroutine(SoundUtil.CrBgmDownload((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), "bgm_006")));
        yield return StartCoroutine(SoundUtil.CrBgmDownload((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), "bgm_035")));
        yield return StartCoroutine(SoundUtil.CrBgmDownload((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), "bgm_038")));
        yield return StartCoroutine(SoundUtil.CrBgmDownload((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), "bgm_038_1")));
        //共通SEをダウンロード
        for (int i = 0; i < VoiceController.LoadAssetBundleCommonSE.Count; i++)
        {
            // Every common SE is downloaded into the CommonSE cache group before any character
            // data is read, one download at a time.
            yield return StartCoroutine(SoundUtil.CrSoundDownload(VoiceController.LoadAssetBundleCommonSE[i], InterfaceABCache.eGroup.CommonSE));
        }

        //キャラの読み込み
        if (!DataCommon.Data.Common.NotCommApi)
        {
            //MultiPlay
            if (isMultiPlay)
            {
                // p_Data is reused for each of the four room slots in the loop below.
                PhotonRoomManager.InRoomPlayerData p_Data;
                // Resolves this client's own actor ID from its seat in the room. If the position
                // matches none of the four cases, MyActorID keeps whatever value it already had.
                switch (r_Mgr.MyMultiPosition)
                {
                    case PhotonRoomManager.PlayerCategory.Host:
                        MyActorID = r_Mgr.HostPlayer.PlayerData.ActorID;
                        break;
                    case PhotonRoomManager.PlayerCategory.Guest1:
                        MyActorID = r_Mgr.GuestPlayer1.PlayerData.ActorID;
                        break;
                    case PhotonRoomManager.PlayerCategory.Guest2:
                        MyActorID = r_Mgr.GuestPlayer2.PlayerData.ActorID;
                        break;
                    case PhotonRoomManager.PlayerCategory.Guest3:
                        MyActorID = r_Mgr.GuestPlayer3.PlayerData.ActorID;
                        break;
                }

                // Slot 0 is the host and slots 1 to 3 are guests, as mapped by GetInRoomData.
                for (int i = 0; i < 4; i++)
                {
                    p_Data = GetInRoomData(i);

                    if (p_Data == null)
                        continue;
                    // A CharId of zero or less marks an empty character slot. For any other ID,
                    // the mChar lookup below must find an entry, or reading spine_name throws
                    // NullReferenceException.
                    if (p_Data.TCharaData.CharId <= 0)
                        continue;

                    //スパインのファイル名をチェック
                    string SpineName = mChar.Find(c => c.id == p_Data.TCharaData.CharId).spine_name;

                    //同じ名前のスパインが無いかチェック
                    if (!LoadAssetBundleSpineName.Contains(SpineName))
                    {
                        //スパインをリストに格納
                        LoadAssetBundleSpineName.Add(SpineName);
                        // The ID is stored only when its spine name is new. If two characters
                        // share a spine, only the first one's ID enters LoadAssetBundleCharID, and
                        // that list later drives voice registration.
                        LoadAssetBundleCharID.Add(p_Data.TCharaData.CharId);
                    }
                }
            }
            //SinglePlay
            else
            {
                // Single play picks the character source by mode: Tutorial1 uses the fixed
                // PlayerID array, and every other mode uses the active deck plus the help unit.
                switch (BattlePrePost.ModeDetail)
                {
                    // チュートリアル１の時はバトルキャラクターを指定
                    case BattlePrePost.eMode.Tutorial1:
                        // PlayerID here is the one-element array Init sets for Tutorial1. These
                        // entries skip the duplicate check used in the other branches.
                        for (int i = 0; i < PlayerID.Length; i++)
                        {
                            LoadAssetBundleSpineName.Add(mChar.Find(c => c.id == PlayerID[i]).spine_name);
                            LoadAssetBundleCharID.Add(mChar.Find(c => c.id == PlayerID[i]).id);
                        }
                        break;
                    // Tutorial2 shares the default path, so it loads the player's real active
                    // deck.
                    case BattlePrePost.eMode.Tutorial2:
                    default:
                        // UserCharId and CharData are read with the same index, so the two arrays
                        // must line up slot for slot.
                        ApiDef.t_deckData mday_d = DataUserInfo.Data.GetActiveDeck();         //現在のデッキＩＤ
                        //現在のデッキから
                        for (int i = 0; i < mday_d.UserCharId.Length; i++)
                        {
                            //IDが 0 以下の場合はデータが無いと判断し飛ばす
                            if (mday_d.UserCharId[i] <= 0)
                                continue;

                            //スパインのファイル名をチェック
                            string SpineName = mChar.Find(c => c.id == mday_d.CharData[i].t_char.CharId).spine_name;

                            //同じ名前のスパインが無いかチェック
                            if (!LoadAssetBundleSpineName.Contains(SpineName))
                            {
                                //スパインをリストに格納
                                LoadAssetBundleSpineName.Add(SpineName);
                                // The second lookup finds the same master entry, so the stored id
                                // equals the deck slot's CharId.
                                LoadAssetBundleCharID.Add(mChar.Find(c => c.id == mday_d.CharData[i].t_char.CharId).id);
                            }
                        }

                        //ヘルプキャラクターを格納
                        if (APIBattleData.HelpUser == null)
                            break;
                        // The help character is added without the duplicate check, so its spine
                        // name and ID can appear twice in the lists.
                        ApiDef.t_charData h_Data = APIBattleData.HelpUser.help_char;
                        LoadAssetBundleSpineName.Add(mChar.Find(c => c.id == h_Data.CharId).spine_name);
                        LoadAssetBundleCharID.Add(mChar.Find(c => c.id == h_Data.CharId).id);
                        break;
                }
            }

        }
        else
        {
            // Local-data mode reads spine names from the unitData table, keyed by mUnitID, instead
            // of the master character list, and keeps them in a separate list.
            List<string> AssetBundleSpineName = new List<string>();

            //プレイヤーIDを上書きするフラグ
            bool isDebugPlayerOn = false;
            //デバッグ用プレイヤーIDが設定されているか探す
            for(int i = 0;i < DebugPlayerID.Length;i++)
            {
                // A single entry other than -1 is enough to switch on the debug override.
                if(DebugPlayerID[i] != -1)
                {
                    //上書きする
                    isDebugPlayerOn = true;
                    break;
                }
            }

            //デバッグ用プレイヤーIDで上書きする
            if(isDebugPlayerOn)
            {
                // The whole array is replaced, so any -1 slots in DebugPlayerID are skipped by the
                // loop below. PlayerID now refers to the same static array.
                PlayerID = DebugPlayerID;
            }

            for (int i = 0; i < PlayerID.Length; i++)
            {
                //設定されていない
                if (PlayerID[i] == -1)
                    continue;
                
                //スパインのファイル名をチェック
                AssetBundleSpineName.Add(unitData.param.Find(c => c.mUnitID == PlayerID[i]).SpineAssetBundle);
                // The stored ID is the mUnitID that was matched, which equals PlayerID[i].
                LoadAssetBundleCharID.Add(unitData.param.Find(c => c.mUnitID == PlayerID[i]).mUnitID);
            }
            //NotCommApiの場合一気に読み込んでおく
            yield return StartCoroutine(ABLoaderSpineChar.CrLoadAssetBundle(AssetBundleSpineName, 0));
        }
        //ダブりチェック無しで全部入れて読み込み
        yield return StartCoroutine(ABLoaderSpineChar.CrLoadAssetBundle(LoadAssetBundleSpineName, 0));

        //背景の読み込み
        for (int i = 0; i < LoadAssetBundleBGName.Count; i++)
        {
            //背景読み込み
            yield return StartCoroutine(ABLoaderStageBG.CrLoadBGAssetBundle(LoadAssetBundleBGName[i]));
        }
        //背景スプライトを決めておく
        SetStageData(APIBattleData.AllBattleData[NowWave].StageBGname);

        //リストの再初期化
        LoadAssetBundleVoiceName = new List<string>();
        //アセットバンドルに登録
        if (!DataCommon.Data.Common.NotCommApi)
        {

            //ボイス登録
            VoiceController.Instance.ClearVoiceData();
            // This loop covers every collected ID, including the enemy IDs Init added, so enemies
            // get voice data too.
            for (int i = 0; i < LoadAssetBundleCharID.Count; i++)
            {
                //キャラデータからボイスファイル名を取得
                string name = mChar.Find(c => c.id == LoadAssetBundleCharID[i]).core_voice_name;
                // Server master data marks a missing voice with null or an empty string.
                if (name != null && name != string.Empty)
                {
                    LoadAssetBundleVoiceName.Add(name);
                    yield return StartCoroutine(SoundUtil.CrSoundDownload(name, InterfaceABCache.eGroup.CharSeVo));
                    // InitVoiceData runs before SetVoiceData for each ID, and only after that ID's
                    // voice bundle has finished downloading.
                    VoiceController.Instance.InitVoiceData(LoadAssetBundleCharID[i]);
                    VoiceController.Instance.SetVoiceData(LoadAssetBundleCharID[i], name);
                }
            }
        }
        else
        {
            VoiceController.Instance.ClearVoiceData();
            for (int i = 0; i < LoadAssetBundleCharID.Count; i++)
            {
                //ユニットデータからボイスファイル名を取得
                string name = unitData.param.Find(c => c.mUnitID == LoadAssetBundleCharID[i]).core_voice_name;
                // Local unit data is checked against the literal text "null" rather than an empty
                // string.
                if (name != null && name != "null")
                {
                    LoadAssetBundleVoiceName.Add(name);
                   yield return StartCoroutine(SoundUtil.CrSoundDownload(name, InterfaceABCache.eGroup.CharSeVo));
                    VoiceController.Instance.InitVoiceData(LoadAssetBundleCharID[i]);
                    VoiceController.Instance.SetVoiceData(LoadAssetBundleCharID[i], name);
                }
            }

        }
            

        // The combine finishing effect is loaded here, during loading, so it is ready before any
        // combine attack can start.
        ParticleController.LoadParticle(Define.BATTLE_PREFAB_UNIT_PATH + "CombineLastEffect");
        for (int i = 0; i > PlayersList.Count;i++)
        {
            ParticleController.LoadParticle(Define.BATTLE_PREFAB_UNIT_PATH + "CombineAuraEffect" + i);
        }

        //背景スプライトを決めておく
        SetStageData(APIBattleData.AllBattleData[NowWave].StageBGname);

        //プレイヤーの音楽を流す
        LanritecSndChannel.Instance.PlayBGM((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), APIBattleData.AllBattleData[NowWave].StageBGM, true), LanritecSndChannel.eSwicthBgm.Fade,LanritecSndGroup.eSubGroup.Non,0.0f);

        //プレイヤーデータ格納
        InitPlayerData();

        //エネミーデータ格納
        InitEnemyData();

        //メインカメラを有効にしておく
        GameObject.FindWithTag("MainCamera").SetActive(this);

        //ユニット呼び込んでいるの判定
        if (isMultiPlay)
        {
            //最初に相手のユニットを確認して、各ユニットのステートを確認しておく
            if (p_Mgr.GetisMasterClient)
                for (int i = 0; i < 4; i++)
                {
                    // Jasonデータを変更するので一度データの受け取りをチェック
                    PhotonRoomManager.InRoomPlayerData p_Data = GetInRoomData(i);
                    if (p_Data == null)
                    {
                        MultiPlayersState[i] = State.None;
                        continue;
                    }

                    //サブかどうか調べる
                    if (p_Data.isHostSubPlayer != 0)
                    {
                        // A host sub-player slot is marked HostSubUnit and never reaches the
                        // disconnect checks below.
                        MultiPlayersState[i] = State.HostSubUnit;
                        continue;
                    }
                    else if (p_Data.ActorID != 0 && p_Data.isDisconnect == 1)
                    {
                        //ホストが切断している場合はエラーを送る
                        if (i == 0)
                        {
                            // Only the master client reaches this check. If the host slot is
                            // disconnected, every client receives the error RPC, and yield break
                            // skips the state change, FinishConnecting and all later setup.
                            GetComponent<PhotonView>().RPC("SendBattleError", PhotonTargets.All);
                            yield break;
                        }
                        else
                        {
                            MultiPlayersState[i] = State.LineDisconnected;
                        }
                    }
                    else if (p_Data.ActorID != 0 && p_Data.isDisconnect == 0)
                    {
                        // A slot with an actor that is still connected waits in YetInit until it
                        // finishes its own initialisation.
                        MultiPlayersState[i] = State.YetInit;
                    }
                    else if (p_Data.ActorID == 0)
                    {
                        // An actor ID of zero means nobody holds this seat.
                        MultiPlayersState[i] = State.None;
                    }
                    else
                    {
                        MultiPlayersState[i] = State.None;
                    }
                }

            // Non-master clients skip the slot survey but still reach this call. Multiplayer goes
            // through ChangeStatePhase, while single play assigns _state directly below.
            ChangeStatePhase(State.PhaseStart);

            //フェイドインも時保存
            if(!isFadeInNow)
                isFadeInNow = true;
        }
        else
        {
            // Single play sets the field directly and never calls ChangeStatePhase.
            _state = State.PhaseStart;
        }
        //自分以外のユニットのUICanvasと、奥義ゲージを削っておく
        p_Con.SetEnableUIAllUnit(false);

        //連打オーバーヒート無を確認
        p_Con.CheckTransformButtonMode(false);

        //バトルロード画面終了
        GameManager.BattleInitEndFlg = true;

        // Pairs with Loading.StartConnecting in Awake and closes the connecting indicator once
        // loading is done.
        Loading.FinishConnecting();

        // Checked only after room states are settled. The result records whether the master is
        // alone in the room.
        if (isMultiPlay)
            CheckIsAloneMulti();


        yield break;
    }

    /// <summary>
    /// Opens the current wave. The CineSco tween is played at the start and again when the entrance
    /// ends. On a boss stage, the boss entrance is staged with timed callbacks measured from
    /// AnimationTime. For example, with AnimationTime 3 and a cut-in: the cut-in spines appear at
    /// 3, the SE plays at 3.5, the boss BGM starts at 5, and cleanup plus the state change happen
    /// at 7, because DesTime is 4. Without a cut-in, cleanup happens at 3. Non-boss waves show the
    /// battle-start effect at once and enter the battle or tutorial state.
    /// </summary>
    private void BossStageCutIn()
    {
        GameObject CineSco;
        CineSco = GameObject.FindGameObjectWithTag("CineSco");
        if (CineSco != null)
        {
            CineSco.GetComponent<UIPlayTween>().Play(true);
        }

        if (APIBattleData.AllBattleData[NowWave].isBossStage)
        {
            //プレイヤーの攻撃を一時的に禁止する
            ChangeStatePhase(State.ProductionWaitBossPhaseStart, false);

            // AnimationTime ends up holding the length taken from the last boss in EnemysList.
            // DesTime stays 0 unless some boss has a cut-in effect.
            float AnimationTime = 0.0f;
            float DesTime = 0.0f;
            GameObject BossCutInSpineObj = null;
            List<GameObject> BossCutInSpineObjs = new List<GameObject>();
            bool BossCutInFlg = false;

            foreach (GameObject Enemy in EnemysList)
            {
                // The int 0 joined with "0_" and the motion name gives "00_transform". Enemies
                // whose spine has that animation take the transform entrance; the rest take the
                // win-motion entrance.
                if (Enemy.GetComponent<SpineManager>().CheckAnimationName((0) + "0_" + SpineManager.eUnitMotion.transform.ToString()))
                {
                    if (Enemy.GetComponent<Unit>().isBoss)
                    {
                        //カットインまで符合と安全のためエネミーを見えなくしておく
                        DisableEnemyUnit(Enemy);
                        Enemy.GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.transform, false);
                        // The entrance length for a transforming boss is its
                        // SpecialAppearanceTime.
                        AnimationTime = Enemy.GetComponent<Unit>()._spineManager.SpecialAppearanceTime;

                        //登場演出クラスを選択する。（とりあえず、InfアステロイドとアーマーG
                        if (ABLoaderSpineChar.isSpecialAppearance(Enemy.GetComponent<Unit>().Param.UnitMID))
                        {
                            //今読み込んであるスプライトで、画像を変更するっ！
                            ABLoaderSpineChar.ChangeSpineEffectData(Enemy.gameObject, Enemy.GetComponent<Unit>().Param.UnitMID, ABLoaderSpineChar.eEffectState.effect2, null);
                            // For special-appearance bosses, the effect layer plays the transform
                            // motion alongside the unit motion.
                            Enemy.GetComponent<Unit>()._spineManager.SetEffectAnimation(SpineManager.eEffectMotion.transform, false);
                        }

                        //ボスのカットインがあるかどうかの判定
                        if (ABLoaderSpineChar.isBossCutInEffect(Enemy.GetComponent<Unit>().Param.UnitMID))
                        {
                            BossCutInFlg = true;
                            DesTime = 4.0f;
                        }
                    }
                }
                else
                {
                    if (Enemy.GetComponent<Unit>().isBoss)
                    {
                        //これが無いとボスが突っ立った形で現れちゃう
                        DisableEnemyUnit(Enemy);
                        Enemy.GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.win, false);
                        // For bosses without a transform, the entrance length is their win
                        // animation time.
                        AnimationTime = Enemy.GetComponent<Unit>()._spineManager.WinAnimationTIme;

                        //ボスのカットインがあるかどうかの判定
                        if (ABLoaderSpineChar.isBossCutInEffect(Enemy.GetComponent<Unit>().Param.UnitMID))
                        {
                            BossCutInFlg = true;
                            DesTime = 4.0f;
                        }
                    }
                }
            }
            // One frame after the transform animation was set, the skeletons of transforming
            // bosses are shown again.
            StartCoroutine(LanritecUtil.Instance.DelayFrame(1, () =>
            {
                foreach (GameObject Enemy in EnemysList)
                {
                    if (Enemy.GetComponent<SpineManager>().CheckAnimationName((0) + "0_" + SpineManager.eUnitMotion.transform.ToString()) && Enemy.GetComponent<Unit>().isBoss)
                    {
                        Enemy.GetComponent<SpineManager>().EnableUnitSkeleton();
                    }
                }
            }));


            //ボスのカットインがある場合のみ音の演出をする
            if (BossCutInFlg)
            {
                //多分メインじゃないとダメだこれ。  音をフェードアウトをする
                LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.BGM, 0.0f, -0.25f);

                // At AnimationTime + 2 seconds, StageBGM2 is played if the wave has one.
                // Otherwise, the BGM group volume that was faded out above is restored to the
                // stage BGM's volume from the sound table.
                StartCoroutine(LanritecUtil.Instance.DelayAction(AnimationTime + 2.0f, () =>
                {
                    if (APIBattleData.AllBattleData[NowWave].StageBGM2 != null && APIBattleData.AllBattleData[NowWave].StageBGM2 != string.Empty)
                    {
                        //ボスBGMを鳴らしてやる
                        LanritecSndChannel.Instance.PlayBGM((LanritecSndEnum.eName)System.Enum.Parse(typeof(LanritecSndEnum.eName), APIBattleData.AllBattleData[NowWave].StageBGM2, true), LanritecSndChannel.eSwicthBgm.Fade, LanritecSndGroup.eSubGroup.Non, 0.0f);
                    }
                    else
                    {
                        LanritecSndChannel.Instance.ChangeMainGroupVolume(LanritecSndGroup.eMainGroup.BGM, SnkpSndData.Instance.SoundInfoData.param[SnkpSndData.Instance.GetSndInfoIndex(APIBattleData.AllBattleData[NowWave].StageBGM)].Volume, 0.5f);
                    }
                }));

                //カットイン前にSE鳴らす
                StartCoroutine(LanritecUtil.Instance.DelayAction(AnimationTime + 0.5f, () =>
                {
                    // This SE plays half a second after AnimationTime.
                    LanritecSndChannel.Instance.PlaySE("se_ui_bt_027");
                }));
            }

            //ボスが見え始めた地点のコルーチン
            StartCoroutine(LanritecUtil.Instance.DelayAction(AnimationTime, () =>
            {
                //カットインスパインがあるならそつをだすぜ
                foreach (GameObject Enemy in EnemysList)
                {
                    // BossCutInFlg is shared across all bosses. Once any boss has a cut-in effect,
                    // every boss gets its own cut-in object here.
                    if (Enemy.GetComponent<Unit>().isBoss && BossCutInFlg)
                    {
                        LanritecSndChannel.Instance.PlaySE("bgm_035");
                        Enemy.GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.rush, false);

                        //カットイン読み込み
                        BossCutInSpineObj = GameObject.Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UNIT_PATH + "BossCutInSpine")) as GameObject;
                        // Each cut-in object is stored so the cleanup callback can destroy it
                        // later.
                        BossCutInSpineObjs.Add(BossCutInSpineObj);
                        //スプライトとアニメーションの変更
                        ABLoaderSpineChar.ChangeSpineEffectData(BossCutInSpineObj, Enemy.GetComponent<Unit>().Param.UnitMID, ABLoaderSpineChar.eEffectState.effect3, Enemy);
                        //カメラのレイヤー変更　、と、UI上に移動させる
                        Camera.main.GetComponent<CameraController>().BattleUnitUICamera.depth = 12.0f;
                        // The UI camera's depth is raised to 12, and the cut-in is parented to
                        // that camera at local z 20 with scale 3, so it draws over the
                        // battlefield.
                        BossCutInSpineObj.transform.parent = Camera.main.GetComponent<CameraController>().BattleUnitUICamera.transform;
                        BossCutInSpineObj.transform.localPosition = new Vector3(0.0f, 0.0f, 20.0f);
                        BossCutInSpineObj.transform.localScale = new Vector3(3.0f, 3.0f, 3.0f);
                    }
                }
            }));

            //トランスフォームが終わり次第、各エネミーユニットのステータスを戻す
            StartCoroutine(LanritecUtil.Instance.DelayAction(AnimationTime + DesTime, () =>
            {
                // Cut-in objects already destroyed elsewhere are skipped by the null check.
                foreach (GameObject cutInObj in BossCutInSpineObjs)
                {
                    if (cutInObj != null)
                    {
                        Destroy(cutInObj);
                    }
                }

                // Puts the UI camera back to depth 10, undoing the raise to 12 made for the
                // cut-in.
                Camera.main.GetComponent<CameraController>().BattleUnitUICamera.depth = 10.0f;
                // This reveals the enemies hidden with DisableEnemyUnit at the start of the
                // entrance.
                EnableEnemyAllUnit();

                //戻しておく
                GameObject CineSco;
                CineSco = GameObject.FindGameObjectWithTag("CineSco");
                if (CineSco != null)
                {
                    CineSco.GetComponent<UIPlayTween>().Play(true);
                }


                // The battle-start effect is placed at a fixed world position and scale. A
                // separate delayed callback removes it after two seconds.
                BattleStartCutIn = Instantiate(Resources.Load(Define.BATTLE_PREFAB_UI_PATH + "Eff_Battlestart"), Vector3.zero, Quaternion.identity) as GameObject;
                BattleStartCutIn.transform.position = new Vector3(0.25f, 1.5f, 0.0f);
                BattleStartCutIn.transform.localScale = new Vector3(1.25f, 1.25f, 1.0f);

                //0.2秒後に揺れ始めるSE
                StartCoroutine(LanritecUtil.Instance.DelayAction(0.2f, () =>
                {
                    LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_008_s);
                }));

                //2秒後にバトルスタート演出を消す
                StartCoroutine(LanritecUtil.Instance.DelayAction(2.0f, () =>
                {
                    // The null check covers the case where the effect is already gone when the
                    // delay runs out.
                    if (BattleStartCutIn != null)
                    {
                        Destroy(BattleStartCutIn);
                    }
                }));

                //ボス待機モーションの為
                for (int i = 0; i < BossList.Count; i++)
                {
                    // Bosses are returned to their looping wait motion after their one-shot
                    // entrance motion.
                    BossList[i].GetComponent<SpineManager>().SetUnitAnimation(SpineManager.eUnitMotion.wait, true);
                }

                // On boss stages, only Tutorial2 and Tutorial3 enter the Tutorial state. The
                // non-boss branch below also includes Tutorial1.
                if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial3)
                {
                    ChangeStatePhase(State.Tutorial, false);
                }
                else
                {
                    ChangeStatePhase(State.BattlePhase, false);
                }

                // The player UI is re-enabled only after the entrance. LoadingAssetBundle disabled
                // the per-unit UI earlier.
                p_Con.SetUIEnable(true);

                p_Con.SetEnableUIAllUnit(true);

                //プレイヤー等キャラの時の処理　（表示等）
                EnablePlayerUnitCanvasUI(false);

                EnableAllUnitBaffUI(true);
            }));
        }
        else
        {
            // A stage with no boss shows the battle-start effect at once, with the same placement
            // as the boss path.
            BattleStartCutIn = Instantiate(Resources.Load(Define.BATTLE_PREFAB_UI_PATH + "Eff_Battlestart"), Vector3.zero, Quaternion.identity) as GameObject;
            BattleStartCutIn.transform.position = new Vector3(0.25f, 1.5f, 0.0f);
            BattleStartCutIn.transform.localScale = new Vector3(1.25f, 1.25f, 1.0f);
            
            //0.2秒後に揺れ始めるSE
            StartCoroutine(LanritecUtil.Instance.DelayAction(0.2f, () =>
            {
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_008_s);
            }));

            //2秒後にバトルスタート演出を消す
            StartCoroutine(LanritecUtil.Instance.DelayAction(2.0f, () =>
            {
                if (BattleStartCutIn != null)
                {
                    Destroy(BattleStartCutIn);
                }
            }));

            // All three tutorial modes enter the Tutorial state here.
            if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1 || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial2 || BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial3)
            {
                ChangeStatePhase(State.Tutorial, false);
            }
            else
            {
                ChangeStatePhase(State.BattlePhase, false);
            }
            p_Con.SetUIEnable(true);

            p_Con.SetEnableUIAllUnit(true);

            //プレイヤー等キャラの時の処理　（表示等）
            EnablePlayerUnitCanvasUI(false);

            EnableAllUnitBaffUI(true);
        }
    }
}
