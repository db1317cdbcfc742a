/*
 * Handles one unit's part in the battle timeline and its on-screen markers. On a multiplayer
 * disconnect the unit switches to automatic play, and on the master client its running attack is
 * stopped or its queued attack is started, both by RPC. SetName fills the status canvas and, in
 * multiplayer, shows the owning player's name by seat. The position-gauge icon is placed directly
 * by SetPosIconObj or animated by MovePosIconObj, and both derive the draw depth of every
 * timeline_icon from the icon's x, while EmphasisIcon shifts those depths by 1000 and back.
 * CheckTiming turns a press time into lastTiming, and SyncHPSliderRed drains the red HP bar down
 * to the green one.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public partial class Unit : MonoBehaviour {

    /// <summary>
    /// CheckTiming writes these values to lastTiming; it never assigns None.
    /// </summary>
    public enum eTiming
    {
        None,           // なし
        Miss,            // ミス
        Good,            // 普通
        Great,                   // すごい
        Perfect,                   // パーフェクト
    }
    
    /// <summary>
    /// 攻撃命令
    /// </summary>
    public enum eAttackSetType
    {
        None,           // なし

        /// <summary>
        /// 通常攻撃
        /// </summary>
        StAttack,       

        /// <summary>
        /// ラッシュ攻撃
        /// </summary>
        RushAttack,     

        /// <summary>
        /// SP攻撃
        /// </summary>
        SpAttack,       

        /// <summary>
        /// アクティブスキル
        /// </summary>
        ActiveSkill,    
    }

    /// <summary>
    /// 離断データのセット
    /// </summary>
    public void SetMultiDisconnectedData()
    {
        // This is set before the master-client check, so every client marks the unit as automatic,
        // even when the battle is already on its result screen.
        isAutoUnit = true;

        // Only the master client records the disconnect and sends RPCs; they go to
        // PhotonTargets.All, so every client, the master included, runs them.
        if (b_Mgr.p_Mgr.GetisMasterClient)
        {
            // リザルトなら処理しない
            if (b_Mgr.isNowResult) return;
            
            // このプレイヤーの状態を、切断
            b_Mgr.SetStateInMultiPlayersState(b_Mgr.GetPlayerIndex(gameObject), BattleManager.State.LineDisconnected);

            // アクティブだったのなら、ストップ
            if (b_Mgr.isNowPlayerAttack && p_Con.GetActiveUnit() == this.gameObject)
            {
                // コンバインならストップしない
                if (b_Mgr.isNowCombineAttack) return;

                // リザルトならストップしない
                if (b_Mgr.isNowResult) return;

                // 攻撃ストップ
                // [攻撃を止めるメソッド]
                b_Mgr.GetComponent<PhotonView>().RPC("SendStopAttack", PhotonTargets.All, b_Mgr.GetPlayerIndex(gameObject));
            }
                // 次の人だったなら、自動で攻撃
            else if (b_Mgr.GetThisUnitIsTimeLineZero(this))
            {
                // 次に攻撃する人の今負いでないなら、処理をしない
                if (b_Mgr.AttackUnit[0] != this) return;

                // コンバインなら処理しない
                if (b_Mgr.isNowCombineAttack) return;

                // リザルトなら処理しない
                if (b_Mgr.isNowResult) return;
                
                // スキルを発動中なら、処理しない
                if (b_Mgr.isNowActiveSkill) return;

                // SP攻撃中なら、処理しない
                if (p_Con.GetActiveUnit().GetComponent<Unit>().UnitState == Unit_Base.eUnitState.SpAttack) return;

                // 攻撃開始
                int myID = b_Mgr.GetPlayerIndex(gameObject);
                // This point is reached only when this unit is at timeline zero and first in
                // AttackUnit, and no combine attack, result, active skill or SP attack by the
                // active unit is under way. The target is whichever enemy GetNextAttackEnemy
                // picks, turned into its index so it can travel in the RPC beside this player's
                // index.
                int enemyId = b_Mgr.GetEnemyIndex(b_Mgr.GetNextAttackEnemy());

                // マスタークライアントのメソッドを使用
                b_Mgr.GetComponent<PhotonView>().RPC("SetAttackDataToHost", PhotonTargets.All, myID, enemyId, true);
            }
        }
    }

    /// <summary>
    /// ステータスのユニット名と通し番号を取得
    /// </summary>
    public void SetName(string charCode)
    {
        // The attribute icon and both sliders are enabled for enemies and players alike, before
        // the name branch.
        _CnvsObj.transform.Find("Attribute").gameObject.SetActive(true);
        // The sprite is chosen by casting the unit's attribute to int and indexing
        // BATTLE_ICON_TEXTURE_PATH, so Fire (1) takes entry 1 and None (0) takes entry 0; the
        // array needs an entry for each eAttribute value.
        _CnvsObj.transform.Find("Attribute").GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load<Sprite>(Define.BATTLE_ICON_TEXTURE_PATH[(int)Param.UnitAttribute]);
        _hpSlider.gameObject.SetActive(true);
        _spSlider.gameObject.SetActive(true);

        // 敵かどうかで処理を変更
        // 敵なら、NameはプレイヤーNameの下のチェンジスロットのようなところに入れる
        if (isEnemy) _CnvsObj.transform.FindChild("Name").GetComponent<UnityEngine.UI.Text>().text = Param.UnitName + charCode;
        // 自分のプレイヤー
        else
        {
            // マルチプレイでのプレイヤー名表示
            if (b_Mgr.isMultiPlay)
            {
                // プレイヤー名の取得に必要
                GameObject roomMgr = GameObject.FindWithTag("RoomManager");

                // Without an object tagged RoomManager, the player name label is neither filled
                // nor shown.
                if (roomMgr != null)
                {
                    // 順番で処理分け
                    switch (UI_OrderNum)
                    {
                        // 教会での配置が１番の時
                        case 0:
                            // UI_OrderNum 0 to 3 map to the host and guests 1 to 3; any other
                            // value leaves the label text unchanged, yet the label is still shown
                            // and moved below.
                            transform.FindChild("Canvas/PlayerName").GetComponent<UnityEngine.UI.Text>().text = GameObject.FindWithTag("RoomManager").GetComponent<PhotonRoomManager>().HostPlayer.PlayerName;
                            break;

                        // 教会での配置が２番の時
                        case 1:
                            transform.FindChild("Canvas/PlayerName").GetComponent<UnityEngine.UI.Text>().text = GameObject.FindWithTag("RoomManager").GetComponent<PhotonRoomManager>().GuestPlayer1.PlayerName;
                            break;

                        // 教会での配置が３番の時
                        case 2:
                            transform.FindChild("Canvas/PlayerName").GetComponent<UnityEngine.UI.Text>().text = GameObject.FindWithTag("RoomManager").GetComponent<PhotonRoomManager>().GuestPlayer2.PlayerName;
                            break;

                        // 教会での配置が４番の時
                        case 3:
                            transform.FindChild("Canvas/PlayerName").GetComponent<UnityEngine.UI.Text>().text = GameObject.FindWithTag("RoomManager").GetComponent<PhotonRoomManager>().GuestPlayer3.PlayerName;
                            break;
                    }

                    // アクティブにし、調整
                    transform.FindChild("Canvas/PlayerName").gameObject.SetActive(true);
                    // The label sits at a fixed x of 19 and 10 units above the canvas object's
                    // local y, with z set to 0.
                    transform.FindChild("Canvas/PlayerName").gameObject.transform.localPosition = new Vector3(19.0f, _CnvsObj.transform.localPosition.y + 10, 0);
                }
            }
        }
        // Every unit's SP bar is scaled to 1000, while the HP bar follows Param.MAXHP; both are
        // set for enemies too, since the branches above only touch the name.
        _spSlider.maxValue = 1000;	                    // spの最大値
        _hpSlider.maxValue = Param.MAXHP;	// hpの最大値

    }
    /// <summary>
    /// 位置のゲージを移動させる位置
    /// </summary>
    /// <param name="toPos">位置の値</param>
    public void MovePosIconObj(float toPos)
    {
        // nullなら処理を止める
        if (_atkPosIconInstance == null) return;

        // Starting from the icon's current local position keeps its z; with toPos 0 the target x
        // is POSGAUGE_OFFSET minus 2, and each unit of toPos adds POSGAUGE_DIFF.
        Vector3 toNum = _atkPosIconInstance.transform.localPosition;
        toNum.x = (toPos * POSGAUGE_DIFF) - 2 + POSGAUGE_OFFSET;

        // タイムラインの深度変更
        if (!b_Mgr.IsTutoTimelineDepth())
        {
            // 敵なら
            if (isEnemy)
            {
                // Depth falls as x grows: at x 100 an enemy icon gets 1150 and a player icon gets
                // 950. Icons further left therefore draw over those to the right, and an enemy
                // draws 200 above a player at the same x.
                for (int num = 0; num < timeline_icon.Length; ++num) timeline_icon[num].depth = 1000 - (int)toNum.x + 250;
            }
            else
            {
                for (int num = 0; num < timeline_icon.Length; ++num) timeline_icon[num].depth = 1000 - (int)toNum.x + 50;
            }
        }

        // The y is fixed by side, 35 for players and -35 for enemies, whatever it was before.
        if (!isEnemy) toNum.y = 35;
        else toNum.y = -35;

        // Any iTween on the icon is stopped so it cannot keep moving the object while
        // LanritecAnimationScript drives it to the new position.
        iTween.Stop(_atkPosIconInstance);

        // 値の設定
        _atkPosIconInstance.GetComponent<LanritecAnimationScript>().Position = toNum;

        // 一時的に有効にし、1秒後にオフ
        _atkPosIconInstance.GetComponent<LanritecAnimationScript>().enabled = true;

        // Each call schedules its own disable one second later, so with two calls inside a second
        // the first delay turns the script off one second after the first call.
        StartCoroutine(LanritecUtil.Instance.DelayAction(1.0f, ()=> {
            _atkPosIconInstance.GetComponent<LanritecAnimationScript>().enabled = false;
        }));
    }

	/// <summary>
	/// 攻撃時のタイミングを測定
	/// </summary>
    private void CheckTiming(float time)
    {
        // パーフェクトの判定のズレを調整
        float distance = 0;


        // 最小で赤
        if (time >= 0 + distance && time <= 0.4f + distance)
        {
            // The windows are tested in order with both ends inclusive, so a shared bound goes to
            // the earlier branch: 0.4 is Good, 0.5 and 0.6 are Perfect, 0.8 is Great, 0.9 is Good,
            // and anything below 0 or above 0.9 is Miss. Because distance is 0, it shifts nothing.
            lastTiming = Unit.eTiming.Good;
        }
        // 少なめで赤
        else if (time >= 0.4f + distance && time <= 0.6f + distance)
        {
            // Only Perfect shakes the camera. It adds a 0.25 second hit stop between
            // AttackTargetObj and this unit, but only while UnitState is Attack.
            lastTiming = Unit.eTiming.Perfect;

            // エフェクトが入ってないので仮でHIT演出
            Camera.main.GetComponent<CameraController>().ShakeCamera(0.3f, 0.3f, 0.3f, 0.3f);
            if (UnitState == Unit_Base.eUnitState.Attack) StartCoroutine(HitStop(AttackTargetObj, gameObject, 0.25f));
        }
        // 少なめで赤
        else if (time >= 0.6f + distance && time <= 0.8f + distance) 
        {
            lastTiming = Unit.eTiming.Great;
        }
        // 最小で赤
        else if (time >= 0.8f + distance && time <= 0.9 + distance)
        {
            lastTiming = Unit.eTiming.Good;
        }
        // 外しは青
        else 
        {
            // The tutorial rush check below runs after every judgement, Miss included, once
            // lastTiming is set.
            lastTiming = Unit.eTiming.Miss;
        }

        // ラッシュゲージ入手可能かの判定
        //      理由 : ラッシュゲージを取るモーションは最後なので、タイミング処理が終了した後に取りに行く
        if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
        {
            // チュートリアルでしか使われない処理
            b_Mgr.TutorialRushSuccessCheck();
        }
    }



    #region HP Slider	
    /// <summary>
    /// Each frame the red fill drops by the frame time, so a full bar (fill 1) drains in one
    /// second; with red at 0.8 and green at 0.5, it catches up after about 0.3 seconds. The
    /// coroutine ends at once if the red image is gone.
    /// </summary>
    public IEnumerator SyncHPSliderRed()
    {
        while(true)
        {
            // 取ったら終了
            if (_hpRedSlider == null) yield break;

            // 一つ分の塊が1秒で自滅
            _hpRedSlider.fillAmount -= Time.deltaTime;

            // きっかりなったら、補正かけて終了
            if (_hpGreenSlider.fillAmount >= _hpRedSlider.fillAmount)
            {
                // The last step usually overshoots below green, so red is snapped to green; if
                // green is already at or above red, this happens on the first frame.
                _hpRedSlider.fillAmount = _hpGreenSlider.fillAmount;
                yield break;
            }
            else yield return null;
        }
    }
	#endregion	

    /// <summary>
    /// 位置ゲージの印を作る
    /// </summary>
    /// <param name="x">位置</param>
    public void SetPosIconObj(float x,bool isTop = false)
    {
        // Placement is skipped while the icon's LanritecAnimationScript reports isPlaying, leaving
        // the running animation alone.
        if (_atkPosIconInstance == null) return;
        if (_atkPosIconInstance.GetComponent<LanritecAnimationScript>().isPlaying) return;

        // nullなら処理を止める
        if (_atkPosIconInstance == null) return;

        // The icon is shown before the death check, so a dead unit's icon always ends hidden.
        SetIconEnable(true);

        // 死亡してたなら、処理を止める
        if (isDead)
        {
            // アイコン表示OFF
            SetIconEnable(false);
            return;
        }

        // 位置を計算
        Vector3 toNum = _atkPosIconInstance.transform.localPosition;
        // This uses the same x formula as MovePosIconObj but with a floor: a computed x of 12
        // becomes 30. The position is set at once, with no animation.
        toNum.x = (x * POSGAUGE_DIFF) - 2 + POSGAUGE_OFFSET;

        if (toNum.x <= 30) toNum.x = 30;
        _atkPosIconInstance.transform.localPosition = toNum;

        // 一番手前に出すかの処理
        if (isTop)
        {
                // isTop puts every timeline icon at depth 1250 and returns, skipping the tutorial
                // and emphasis rules below.
                for (int num = 0; num < timeline_icon.Length; ++num) timeline_icon[num].depth = 1250;

            return;
        }

        // タイムラインの深度変更(チュートリアル以外)
        if (!b_Mgr.IsTutoTimelineDepth())
        {
            // An emphasized icon keeps the depth EmphasisIcon gave it instead of having it
            // recomputed from x.
            if (isEnemy)
            {
                // エンファシスされてる時は処理を止める
                if (isEmphasis) return;

                // The depth rule matches MovePosIconObj: 1250 minus x for enemies and 1050 minus x
                // for players.
                for (int num = 0; num < timeline_icon.Length; ++num) timeline_icon[num].depth = 1000 - (int)toNum.x + 250;
            }
            else
            {
                // エンファシスされてる時は処理を止める
                if (isEmphasis) return;

                for (int num = 0; num < timeline_icon.Length; ++num) timeline_icon[num].depth = 1000 - (int)toNum.x + 50;
            }
        }
    }

    /// <summary>
    /// 攻撃位置の印OFFにする
    /// </summary>
    public void SetIconEnable(bool enabled)
    {
        // _atkPosIconInstance is not checked for null here; SetPosIconObj calls this only after
        // its own null check.
        _atkPosIconInstance.SetActive(enabled);
    }

    /// <summary>
    /// 位置ゲージの赤アイコンの点滅
    /// </summary>
    /// <param name="isStart">true : 表示 , false : 非表示</param>
    public void StartRedFlashIcon(bool isStart)
    {
        // 浸食を防止
        _atkPosIconInstance.transform.FindChild("Texture").GetComponent<UITexture>().color = Color.white;

        // The texture color is reset to white before the toggle, so switching the TweenColor off
        // leaves the icon white rather than at whatever color the tween had reached.
        _atkPosIconInstance.transform.FindChild("Texture").GetComponent<TweenColor>().enabled = isStart;
    }

    /// <summary>
    /// ターゲットのアイコンを表示
    /// </summary>
    /// <param name="isStart">true : 表示 , false : 非表示</param>
    public void EmphasisIcon(bool isStart)
    {
        // Depths rise by 1000 on true and fall by 1000 on false, so calls must alternate for the
        // depths to return to their earlier values.
        isEmphasis = isStart;

        // 位置ゲージのアイコンを前面に表示
        if(isStart)
        {
            // 位置が固定かつ前面のほうが
            for (int num = 0; num < timeline_icon.Length; ++num) timeline_icon[num].depth = timeline_icon[num].depth + 1000;
            _atkPosIconInstance.transform.FindChild("TargetIcon").gameObject.SetActive(true);

            // 敵のエンファシスの表示を１つのみにするために、処理。
            if (isEnemy)
            {
                // For an enemy, every other enemy that is emphasized is switched off, so at most
                // one enemy stays emphasized. That inner call takes the false branch and goes no
                // deeper. Player units are not limited this way.
                for (int num = 0; num < b_Mgr.EnemysList.Count; ++num)
                {
                    if(b_Mgr.EnemysList[num].GetComponent<Unit>().isEmphasis &&
                        b_Mgr.EnemysList[num] != this.gameObject)
                    {
                        b_Mgr.EnemysList[num].GetComponent<Unit>().EmphasisIcon(false);
                    }
                }
            }
        }
        // 位置ゲージのアイコンを消す
        else
        {
            for (int num = 0; num < timeline_icon.Length; ++num) timeline_icon[num].depth = timeline_icon[num].depth - 1000;
            _atkPosIconInstance.transform.FindChild("TargetIcon").gameObject.SetActive(false);
        }
    }

	/// <summary>
	/// This editor context-menu helper appends one more Stan entry to AtkAbility.UnitAbilityParams
	/// on each use, so repeated uses stack duplicates; it sets w to 100, x to 10, and y and z to 0.
	/// </summary>
	[ContextMenu("通常攻撃にスタン属性追加")]
	public void StunEnchant()
	{
		Ability_Base.AbilityParam ap = new Ability_Base.AbilityParam ();
		ap.AbilityCategory = Ability_Base.eAbilityType.Stan;
		ap.w = 100;
		ap.x = 10;
		ap.y = 0;
		ap.z = 0;
		AtkAbility.UnitAbilityParams.Add (ap);
	}

	/// <summary>
	/// This works like StunEnchant but adds a Burn entry, and also sets y to 3 and z to 1.
	/// </summary>
	[ContextMenu("通常攻撃にやけど属性追加")]
	public void BurnEnchant()
    {
		Ability_Base.AbilityParam ap = new Ability_Base.AbilityParam ();
		ap.AbilityCategory = Ability_Base.eAbilityType.Burn;
		ap.w = 100;
		ap.x = 10;
		ap.y = 3;
		ap.z = 1;
		AtkAbility.UnitAbilityParams.Add (ap);
	}
}
