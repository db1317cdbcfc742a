/*
 * Runs one battle unit's motions: it looks up skill data, wires Spine animation events to
 * handlers, plays the transform effect, refreshes the HP/SP/buff UI every frame, and moves the
 * unit with iTween to its attack spot and back. Each Start... method picks a destination, a run or
 * dash loop and the name of an "oncomplete" method, which iTween invokes by name on this object
 * when the move finishes. That method then calls Attack, SpAttack or MoveEnd. Before an attack,
 * the shared _attackTargetObjs list of lists is emptied and refilled through SetAbilityTarget.
 * Sorting order and the "SPObject" layer are raised on the way out, and EndMoveUnitAttackAnimation
 * puts them back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public partial class Unit : MonoBehaviour
{
    /// <summary>
    /// Returns the first entry in the user's own skill list whose SkillId matches. When none
    /// matches it logs an error and returns null, so callers must handle null.
    /// </summary>
    private ApiDef.t_skillData GetTSkill(int tSkillID)
    {
        var skill = DataUserInfo.Data.SkillList.Find(x => x.SkillId == tSkillID);
        if (skill == null) LanritecDebug.LogError("スキルデータ取得失敗 tSkillID:" + tSkillID);
        return skill;
    }
    /// <summary>
    /// Same lookup as GetTSkill, but over the helper user's skills in the current battle data. It
    /// also logs and returns null on a miss.
    /// </summary>
    private ApiDef.t_skillData GetTFriendSkill(int tSkillID)
    {
        var skill = b_Mgr.APIBattleData.HelpUser.skills.Find(x => x.SkillId == tSkillID);
        if (skill == null) LanritecDebug.LogError("スキルデータ取得失敗 tSkillID:" + tSkillID);
        return skill;
    }

    /// <summary>
    /// Each call adds the handlers again with +=, so calling it a second time on the same unit
    /// makes every event run its handler twice.
    /// </summary>
    public void InitSpineEventDelegate()
    {
        _spineManager.AnimationHitEvent += Hit;
        _spineManager.AnimationSPHitEvent += Hit;
        _spineManager.AnimationSeEvent += SE;

        // Enemies end both the S attack and the rush through AttackEnd. Players send rush end to
        // RushAttackEnd and get no S-attack-end handler.
        if(isEnemy) {
            _spineManager.AnimationSAttackEndEvent += this.AttackEnd;
            _spineManager.AnimationRushEndEvent += this.AttackEnd;
        } else {
            _spineManager.AnimationRushEndEvent += this.RushAttackEnd;
        }
        _spineManager.AnimationSpAttackEndEvent += this.SpAttackEnd;
        _spineManager.AnimationDamageEndEvent += this.DamageEnd;

        _spineManager.AnimationDownEndEvent += this.DownEnd;

        _spineManager.AnimationWinEndEvent += this.WinEnd;

        _spineManager.AnimationSkillEndEvent += this.ActiveSkillEvent;
    }

    /// <summary>
    /// キャラの変身開始
    /// </summary>
    public void TransformStart(bool isTransformMotion = false)
	{
		// Seconds between starting the transform effect and the delayed TransformEnd call.
		const float EMERGE_TIME = 2.5f;

        // This flag ties TransformStart to the TransformEnd it schedules. It is true only when the
        // transform motion was played here. In that case the delayed TransformEnd just clears the
        // flag and skips the skeleton swap. Without the motion, TransformEnd swaps the skeleton
        // and returns the unit to its idle flow through MoveEnd.
        isCallTransformStart = false;
        if (isTransformMotion)
        {
			// Played once (loop false) on the unit track, separately from the effect track started
			// below.
			_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.transform, false);
			isCallTransformStart = true;
		}

		//変身演出の開始
		ABLoaderSpineChar.ChangeSpineEffectData(this.gameObject, Param.UnitMID, ABLoaderSpineChar.eEffectState.effect0);
		// The effect data must be loaded by ChangeSpineEffectData first, so that the transform
		// effect animation exists on the effect track.
		_spineManager.SetEffectAnimation(SpineManager.eEffectMotion.transform, false);

		//一定時間後に、演出の終了
		StartCoroutine(LanritecUtil.Instance.DelayAction(
			EMERGE_TIME,
			(Action)(() => {
				this.TransformEnd();
			})
		));

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_019_s, LanritecSndGroup.eSubGroup.Non);
	}

    /// <summary>
    /// キャラの変身終了
    /// </summary>
    public void TransformEnd(float delay_time = 0)
	{
		// Two seconds after TransformEnd is called, the effect's sorting order is set to 999. This
		// happens whichever branch below runs.
		const float EASE_OUT_TIME = 2.0f;

        StartCoroutine(LanritecUtil.Instance.DelayAction(
            EASE_OUT_TIME,
            (Action)(() => {
                _spineManager.SetOrderInLayerEffect(999);
            })
        ));

        if (!isCallTransformStart)
        {
			//Playerの変身
			ABLoaderSpineChar.ChangeSpineData(this.gameObject, Param.UnitMID, true);
            if (isEnemy == true)
            {
                _spineManager.FlipX(true);
            }
            _spineManager.ResetCallBack();
            MoveEnd(); //戻って終わる
        }
        else
        {
            isCallTransformStart = false;
        }
	}

	/// <summary>
	/// A coroutine, so it does nothing unless passed to StartCoroutine. It waits the length
	/// SpineManager reports for the transform animation, then loops the wait motion.
	/// </summary>
	public System.Collections.IEnumerator TransformEndAndChangeWaitMotion()
	{        
		var delay_time = _spineManager.TransformAnimationTime;
		yield return new WaitForSeconds(delay_time);

		//変身Animationの再生終了時にwait Animation開始
		_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.wait, true);
    }

    /// <summary>
    /// Runs every frame and copies current HP, max HP and the SP value into the sliders.
    /// </summary>
    private void Update()
    {
        _hpSlider.value = Param.HP;             //HP
        _hpSlider.maxValue = Param.MAXHP;       //HPMAX
        // The buff icon check and the HP/SP colour change run only while isReqUpdateBuffIcon is
        // set. Sorting runs only while isReqSortBuffIcon is set. Neither flag is cleared in this
        // method.
        if (isReqUpdateBuffIcon == true)
        {
          CheckBuffIcon();                      //状態異常　
          SetConditionColor();                  //UI　HP　SP色変更
        }
        if (isReqSortBuffIcon == true)
        {
          BuffIconSort();                       //状態異常　UI表示
        }
        _spSlider.value = _spCont;              //SP
        // Only enemy units show the attack name text.
        if (isEnemy) _atkName.text = UnitAttackName;            //攻撃名
    }

    /// <summary>
    /// ユニット走行アニメ
    /// </summary>
    // 第一引数 MovePos 移動位置
    // 第二引数 move_time ムーブタイム
    // 第三引数 isFirstMove 最初の動きか
    public void AppearanceMoveUnitAnimation(Vector3 MovePos, float move_time, bool isFirstMove = true)
    {
        // Faces the unit before running: enemies are flipped on X, players are not.
        if (isEnemy)
        {
            this.GetComponent<SpineManager>().FlipX(true);
        }
        else
        {
            this.GetComponent<SpineManager>().FlipX(false);
        }
        _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.run, true);

        Hashtable args = new Hashtable();

        // Only the first appearance move registers AppearanceMoveEnd. Later moves finish without
        // calling MoveEnd or advancing the battle state.
        if(isFirstMove)
        {
            args.Add("oncomplete", "AppearanceMoveEnd");    //移動終了時
        }
        args.Add("easetype", iTween.EaseType.linear);       //線形
        args.Add("x", MovePos.x);
        args.Add("y", MovePos.y);
        args.Add("z", MovePos.z);
        args.Add("time", move_time);

        // iTween moves the object in a straight line at constant speed to MovePos over move_time
        // seconds.
        iTween.MoveTo(gameObject, args);
    }
    /// <summary>
    /// Invoked by name by iTween when the first appearance move finishes. It ends the move, then
    /// asks the battle manager to advance its state if one is set.
    /// </summary>
    private void AppearanceMoveEnd()
    {
        MoveEnd();
        if (b_Mgr != null)
        {
            //登場の移動終了時に状態移行
            b_Mgr.SetChangeNextState();
        }
    }

    /// <summary>
    /// 通常攻撃　シャドウスキル　変身技
    /// Start移動
    /// </summary>
    public void StartMoveUnitAttackAnimation(GameObject AttackObj, Unit_Base.eAttackMoveCategory _AMoveCategory, UnitAbility ability)
    {
        // The destination stays at Vector3.zero for any PosType other than STEP_MOVE, SHORT_ATTACK
        // and ALL. The unit then moves to the world origin.
        Vector3 _using_vec = Vector3.zero;
        string _tweenEndMethod = string.Empty;
        // Every move lasts 0.25 seconds, except the enemy SP attack, which sets 0.5 below.
        float _moveTime = 0.25f;
        UnitAbility.ePos _move_pos = ability.PosType;
        // Arc path with three points (start, raised midpoint, end). It is filled only for player
        // short attacks.
        Vector3[] _short_attack_route = new Vector3[3];

        ///------Attack情報をセットする-----///

        if (AttackObj == null) AttackObj = b_Mgr.GetNextAttackEnemy();

        //AttackTargetの初期化
        foreach (List<GameObject> list in _attackTargetObjs)
        {
            // Both the inner lists and the outer list are emptied, so no targets from the previous
            // attack carry over into SetAbilityTarget.
            list.Clear();
        }
        _attackTargetObjs.Clear();

        if (!isEnemy)
        {
            // Players always target with AtkAbility. Enemies choose an ability by AttackSetType.
            // The second argument is 0 for normal abilities, 1 for SAtkAbility and 2 for SpAbility
            // throughout this file. The move itself is driven by the ability parameter's PosType,
            // not by the ability chosen here.
            SetAbilityTarget(AtkAbility, 0);
        }
        else
        {
            switch (AttackSetType)
            {
                case eAttackSetType.StAttack:  
                    SetAbilityTarget(AtkAbility, 0);
                    break;
                case eAttackSetType.RushAttack: 
                    SetAbilityTarget(SAtkAbility, 1);
                    break;
                case eAttackSetType.SpAttack:
                    _moveTime = 0.5f;
                    SetAbilityTarget(SpAbility, 2);
                    break;
                default:
                    SetAbilityTarget(AtkAbility, 0);
                    break;
            }
        }

        // Raises this unit's sorting order by one so it draws over the units it passes.
        // EndMoveUnitAttackAnimation resets it to 0.
        _spineManager.SetOrderInLayerUnit(_spineManager.GetOrderInLayerUnit() + 1);  //スタートユニットのオーダーレイヤーを前に
        b_Mgr.EnableUnitCanvasUI(this.gameObject, false); //スタートユニットのCanvasUIを消す

        //t_attackTargetObjsのキャラクターのsortinglayerを前に
        b_Mgr.UnitLayerChangeTargetsObjs(this.gameObject);

        //味方の通常攻撃のみ発生
        if (!isEnemy && _AMoveCategory != Unit_Base.eAttackMoveCategory.SPAttackMove) p_Con.EnableRushGageIn(AttackObj);

        if (isEnemy)
        {
            b_Mgr.EnableTargetUnitCanvasUI(this.gameObject, true);
        }

        if(!isEnemy) TurnCirecle.SetActive(false);

        switch (_move_pos)
        {
            // STEP_MOVE: one world unit forward from the current position, +x for players and -x
            // for enemies.
            case UnitAbility.ePos.STEP_MOVE:
                _using_vec = this.transform.position;
                if (isEnemy == false) _using_vec.x += 1; //味方の東側
                else _using_vec.x -= 1; //敵の西側
                break;
            case UnitAbility.ePos.SHORT_ATTACK:
                _using_vec = AttackObj.transform.position;
                if (isEnemy == false) {
                    // Stops where the two box colliders touch. For example, a target width of 2
                    // and an own width of 1 put the player 1 + 0.5 = 1.5 units left of the
                    // target's centre. Shooters stop a further ShooterOffsetPos back.
                    _using_vec.x -= AttackObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2; //目の前
                    if (_UnitType == Unit_Base.eUnitType.Shooter) _using_vec.x -= ShooterOffsetPos; //目の前
                    _short_attack_route[0] = this.transform.position;
                    // Midpoint of the straight line, lifted 0.5 in y, makes a hop. For example,
                    // moving from (-4,0,0) to (2,0,0) passes through (-1,0.5,0).
                    var _mid_vec = new Vector3((this.transform.position.x + _using_vec.x) / 2, (this.transform.position.y + _using_vec.y) / 2, (this.transform.position.z + _using_vec.z) / 2);
                    _short_attack_route[1] = new Vector3(_mid_vec.x, _mid_vec.y + 0.5f, _mid_vec.z);
                    _short_attack_route[2] = _using_vec;
                }
                else
                {
                    // Enemies approach from the other side, so the same offsets are added to x
                    // instead of subtracted.
                    _using_vec.x += AttackObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2; //目の前
                    if (_UnitType == Unit_Base.eUnitType.Shooter) _using_vec.x += ShooterOffsetPos;
                }
                break;
            // ALL: fixed world positions, (-0.5,0,0) for players and (2,0,0) for enemies, with
            // sorting order dropped back to 0.
            case UnitAbility.ePos.ALL:
                if (isEnemy == false) _using_vec = new Vector3(-0.5f, 0, 0);
                else _using_vec = new Vector3(2, 0, 0);
                _spineManager.SetOrderInLayerUnit(0);
                break;
        }

        // _isInverse becomes true when the destination lies left of the unit. Equal x leaves it
        // false. Enemies also flip their sprite to face the way they move. Players keep their
        // facing and instead pick the backward dash below.
        bool _isInverse = false;
        if (isEnemy)
        {
            if (_using_vec.x > this.gameObject.transform.position.x)
            {
                this.GetComponent<SpineManager>().FlipX(false);
                _isInverse = false;
            }
            else if (_using_vec.x < this.gameObject.transform.position.x)
            {
                this.GetComponent<SpineManager>().FlipX(true);
                _isInverse = true;
            }
        }
        else
        {
            if (_using_vec.x > this.gameObject.transform.position.x)
            {
                _isInverse = false;
            }
            else if (_using_vec.x < this.gameObject.transform.position.x)
            {
                _isInverse = true;
            }
        }

        switch (_AMoveCategory)
        {
            case Unit_Base.eAttackMoveCategory.NormalAttackMove:
            default:
                if (!isEnemy)
                {
                    // Players dash forward. When moving backward they use dash2, but only if the
                    // skeleton has an animation named "14_dash2"; otherwise they use dash. Enemies
                    // always use the looping run.
                    if (!_isInverse) _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
                    else
                    {
                        if (_spineManager.CheckAnimationName("14_dash2", false)) _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash2, true);
                        else _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
                    }
                }
                else
                {
                    _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.run, true);
                }
                // NormalAttackMove and any unlisted category end in
                // StartMoveUnitAttackAnimationEnd.
                _tweenEndMethod = "StartMoveUnitAttackAnimationEnd";
                break;
            case Unit_Base.eAttackMoveCategory.SPAttackMove:
                // The SP approach also starts the afterimage effect and ends in
                // StartMoveUnitSpAttackAnimationEnd.
                StartStepZanzou(true);
                if (!isEnemy)
                {
                    if (!_isInverse) _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
                    else
                    {
                        if(_spineManager.CheckAnimationName("14_dash2", false)) _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash2, true);
                        else _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
                    }
                }
                else
                {
                    _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.run, true);
                }
                _tweenEndMethod = "StartMoveUnitSpAttackAnimationEnd";
                break;
        }

        Hashtable args = new Hashtable();
        args.Add("oncomplete", _tweenEndMethod);    //移動終了時 攻撃
        args.Add("easetype", iTween.EaseType.linear);       //線形
        // Only player short attacks follow the arc path. Every other move goes in a straight line
        // to x/y/z.
        if(_move_pos == UnitAbility.ePos.SHORT_ATTACK && !isEnemy) {
            args.Add("path", _short_attack_route);
        } else {
            args.Add("x", _using_vec.x);
            args.Add("y", _using_vec.y);
            args.Add("z", _using_vec.z);
        }
        args.Add("time", _moveTime);

        iTween.MoveTo(gameObject, args);
    }

    /// <summary>
    /// Called by iTween. It attacks AttackTargetObj, which this method does not set from the
    /// AttackObj argument.
    /// </summary>
    private void StartMoveUnitAttackAnimationEnd()
    {
        MoveEnd();
        this.Attack(AttackTargetObj);
    }

    public void StartMoveUnitSpAttackAnimationEnd()
    {
        SPAttackStartFunction();
    }

    /// <summary>
    /// Stops the target's "move" tween for a combo special, starts SpAttack and shows the special
    /// camera. It then moves this unit and its SP targets onto the "SPObject" layer.
    /// EndMoveUnitAttackAnimation restores "Character" for SPAttackMove.
    /// </summary>
    public void SPAttackStartFunction()
    {
        if (isComboSpecial && AttackTargetObj != null)
        {
            AttackTargetObj.GetComponent<Unit>().TweenMoveStop("move");
        }

        b_Mgr.isNowPlayerAttack = false;

        SpAttack();

        //SPAttackObjectをオンにする
        Camera.main.GetComponent<CameraController>().SpecialCamera.gameObject.SetActive(true);

        if(!isEnemy) LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_011_s, LanritecSndGroup.eSubGroup.Non);
        else LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_spn_common_011_2_s, LanritecSndGroup.eSubGroup.Non);

        // レイヤーの変更
        foreach (Transform tr in transform) tr.gameObject.layer = LayerMask.NameToLayer("SPObject");
		_spineManager.SetOrderInLayerUnit(_spineManager.GetOrderInLayerUnit() + 1);

		// True when any SpAbility parameter targets FRIEND. One such parameter is enough.
		bool _isSelf = false;
        for (int i = 0; i < SpAbility.UnitAbilityParams.Count; i++)
        {
            var param = SpAbility.UnitAbilityParams[i];
            if (param.TargetType == Ability_Base.eTargetType.FRIEND) //対象は自分またはは味方
            {
                _isSelf = true;
                break;
            }
        }
        var _uniqueTargets = new List<GameObject>();
        for (int i = 0; i < _attackTargetObjs.Count; i++)
        {
            for (int j = 0; j < _attackTargetObjs[i].Count; j++) //重複を除く
            {
                if (_uniqueTargets.Contains(_attackTargetObjs[i][j])) continue;
                // When _isSelf is set, units on the attacker's own side are skipped: a player
                // attacker drops non-enemies and an enemy attacker drops enemies. Duplicates
                // across the target lists are added once.
                if (_isSelf)
                {
                    if (!isEnemy) { if (!_attackTargetObjs[i][j].GetComponent<Unit>().isEnemy) continue; }
                    else { if (_attackTargetObjs[i][j].GetComponent<Unit>().isEnemy) continue; }
                }
                _uniqueTargets.Add(_attackTargetObjs[i][j]);
            }
        }
        foreach (GameObject obj in _uniqueTargets)
        {
            // Targets destroyed since they were collected show up as null and are skipped.
            if (obj == null)continue; //消えているオブジェクト

            // レイヤーの変更
            foreach (Transform tr in obj.transform) tr.gameObject.layer = LayerMask.NameToLayer("SPObject");
		}
	}

    /// <summary>
    /// 通常攻撃　シャドウスキル　必殺　変身技
    /// End移動
    /// </summary>
    public void EndMoveUnitAttackAnimation(Unit_Base.eAttackMoveCategory _AMoveCategory)
    {
        // The return trip always ends at UnitDefaultPos and takes 0.25 seconds. Sorting order goes
        // back to 0 first.
        Vector3 _using_vec = UnitDefaultPos;
        string _tweenEndMethod = string.Empty;
        _spineManager.SetOrderInLayerUnit(0);
        bool _isInverse = false;
        Vector3[] _short_attack_route = new Vector3[3];

        if (isEnemy == false)
        {
            // Players always return along the hopping arc, whatever PosType brought them out.
            // Enemies go in a straight line.
            _short_attack_route[0] = this.transform.position;
            var _mid_vec = new Vector3((this.transform.position.x + UnitDefaultPos.x) / 2, (this.transform.position.y + UnitDefaultPos.y) / 2, (this.transform.position.z + UnitDefaultPos.z) / 2);
            _short_attack_route[1] = new Vector3(_mid_vec.x, _mid_vec.y + 0.5f, _mid_vec.z);
            _short_attack_route[2] = UnitDefaultPos;
            if (UnitDefaultPos.x > this.gameObject.transform.position.x)
            {
                _isInverse = false;
            }
            else if (UnitDefaultPos.x < this.gameObject.transform.position.x)
            {
                _isInverse = true;
            }
        }
        else
        {
            // Enemies turn to face their home position while running.
            // EndMoveUnitAttackAnimationEnd restores their normal facing on arrival.
            if (UnitDefaultPos.x > this.gameObject.transform.position.x)
            {
                this.GetComponent<SpineManager>().FlipX(false);
            }
            else if (UnitDefaultPos.x < this.gameObject.transform.position.x)
            {
                this.GetComponent<SpineManager>().FlipX(true);
            }
        }

        // Calls the manager to reset unit layers and enemy units and to hide the player canvas UI
        // after the attack.
        b_Mgr.AllUnitLayerChange(true);
        b_Mgr.EnableEnemyAllUnit();

        b_Mgr.EnablePlayerUnitCanvasUI(false);

        switch (_AMoveCategory)
        {
            case Unit_Base.eAttackMoveCategory.NormalAttackMove:
            default:
                if (!isEnemy)
                {
                    if (!_isInverse) _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
                    else
                    {
                        if (_spineManager.CheckAnimationName("14_dash2", false)) _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash2, true);
                        else _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
                    }
                }
                else
                {
                    _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.run, true);
                }
                _tweenEndMethod = "EndMoveUnitAttackAnimationEnd";
                break;
            case Unit_Base.eAttackMoveCategory.SPAttackMove:
                if (!isEnemy)
                {
                    if (!_isInverse) _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
                    else
                    {
                        if (_spineManager.CheckAnimationName("14_dash2", false)) _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash2, true);
                        else _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
                    }
                }
                else
                {
                    _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.run, true);
                }
                // Both categories finish in EndMoveUnitAttackAnimationEnd. SPAttackMove also
                // undoes SPAttackStartFunction's changes.
                _tweenEndMethod = "EndMoveUnitAttackAnimationEnd";

                // レイヤーの変更　つける
                foreach (GameObject obj in b_Mgr.PlayersList)
                {
                    // Direct children of every player and enemy go back to "Character", including
                    // the units SPAttackStartFunction moved to "SPObject".
                    foreach (Transform tr in obj.transform) tr.gameObject.layer = LayerMask.NameToLayer("Character");
                }
                foreach (GameObject obj in b_Mgr.EnemysList)
                {
                    foreach (Transform tr in obj.transform) tr.gameObject.layer = LayerMask.NameToLayer("Character");
                }

                Camera.main.GetComponent<CameraController>().SpecialCamera.gameObject.SetActive(false);
                break;
        }
        Hashtable args = new Hashtable();
        args.Add("oncomplete", _tweenEndMethod);    //移動終了時
        args.Add("easetype", iTween.EaseType.linear);       //線形
        if (!isEnemy) {
            args.Add("path",_short_attack_route);
        } else {
            args.Add("x", _using_vec.x);
            args.Add("y", _using_vec.y);
            args.Add("z", _using_vec.z);
        }
        args.Add("time", 0.25f);

        iTween.MoveTo(gameObject, args);
    }

    /// <summary>
    /// Called by iTween on arrival. It restores the resting facing (players unflipped, enemies
    /// flipped) before MoveEnd.
    /// </summary>
    private void EndMoveUnitAttackAnimationEnd()
    {
        if(isEnemy == false)
        {
            this.GetComponent<SpineManager>().FlipX(false);
        }
        else
        {
            this.GetComponent<SpineManager>().FlipX(true);
        }

        MoveEnd();
    }
    /// <summary>
    /// Same facing reset and MoveEnd as EndMoveUnitAttackAnimationEnd.
    /// </summary>
    private void EndMoveUnitTransformAttackAnimationEnd()
    {
        if (isEnemy == false)
        {
            this.GetComponent<SpineManager>().FlipX(false);
        }
        else
        {
            this.GetComponent<SpineManager>().FlipX(true);
        }

        MoveEnd();
    }

    /// <summary>
    /// 連携アニメ
    /// </summary>
    public void StartComboDashUnitAnimation(GameObject TargetObj)
    {
        // Combo dash: this unit rushes to a target the caller chooses. Only the player direction
        // is handled: x offsets are subtracted and the sprite is unflipped.
        AttackTargetObj = TargetObj;

        //AttackTargetの初期化
        foreach (List<GameObject> list in _attackTargetObjs)
        {
            list.Clear();
        }
        _attackTargetObjs.Clear();

        // Targets come from SAtkAbility in slot 1, after the previous targets are cleared.
        SetAbilityTarget(SAtkAbility, 1);
        StartStepZanzou(true);
        // The target's "move" tween is stopped so it holds still while this unit arrives. It is
        // put into Damage only when SAtkAbility hits as ATTACK.
        TargetObj.GetComponent<Unit>().TweenMoveStop("move");
        if(SAtkAbility.HitType == UnitAbility.eHit.ATTACK) TargetObj.GetComponent<Unit>().UnitState = Unit_Base.eUnitState.Damage;

        // Switches the battle into the rush attack phase before the move starts. ComboDashEnd runs
        // on arrival.
        b_Mgr.ChangeStatePhase(BattleManager.State.PlayerRushAttackPhase); // Stateの変更 ダッシュ攻撃中

        Vector3 _using_vec = TargetObj.transform.position;
        _using_vec.x -= TargetObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2; //目の前
        if (_UnitType == Unit_Base.eUnitType.Shooter) _using_vec.x -= ShooterOffsetPos;

        this.GetComponent<SpineManager>().FlipX(false);
        _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);

        Hashtable args = new Hashtable();
        args.Add("oncomplete", "ComboDashEnd");    //移動終了時 攻撃
        args.Add("easetype", iTween.EaseType.linear);       //線形
        args.Add("x", _using_vec.x);
        args.Add("y", _using_vec.y);
        args.Add("z", _using_vec.z);        
        args.Add("time", 0.25f);

        iTween.MoveTo(gameObject, args);
    }

    /// <summary>
    /// 必殺技の　ラッシュと発動中のモーションとそのスタート位置への移動
    /// </summary>
    public void StartSPDashUnitAnimation(GameObject TargetObj)
    {
        // SP dash. Unlike StartMoveUnitAttackAnimation, it does not clear or refill
        // _attackTargetObjs, and it reads SAtkAbility's HitType for the target's Damage state.
        Vector3 _using_vec;
        Vector3[] _short_attack_route = new Vector3[3];
        UnitAbility.ePos _move_pos = SpAbility.PosType;
        AttackTargetObj = TargetObj;

        StartStepZanzou(true);

        TargetObj.GetComponent<Unit>().TweenMoveStop("move");

        if (SAtkAbility.HitType == UnitAbility.eHit.ATTACK) TargetObj.GetComponent<Unit>().UnitState = Unit_Base.eUnitState.Damage;
        // This unit enters SpAttack state, and the battle enters SPAttackPhase, before the move.
        _unitState = Unit_Base.eUnitState.SpAttack;
        b_Mgr.ChangeStatePhase(BattleManager.State.SPAttackPhase); // Stateの変更

        switch (_move_pos)
        {
            case UnitAbility.ePos.STEP_MOVE:
                _using_vec = this.transform.position;
                if (isEnemy == false) _using_vec.x += 1; //味方の東側
                else _using_vec.x -= 1; //敵の西側
                break;
            default:
                // Attackers stop where the colliders touch. Every other unit type also backs off
                // ShooterOffsetPos. Facing then turns toward the target, and equal x leaves it as
                // it was.
                if (_UnitType == Unit_Base.eUnitType.Attacker)
                {
                    _using_vec = TargetObj.transform.position;
                    if (isEnemy == false)
                        _using_vec.x -= TargetObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2; //目の前
                    else 
                        _using_vec.x += TargetObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2; //目の前
                }
                else
                {
                    _using_vec = TargetObj.transform.position;
                    if (isEnemy == false)
                    {
                        _using_vec.x -= TargetObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2; //目の前
                        _using_vec.x -= ShooterOffsetPos;
                    }
                    else
                    {
                        _using_vec.x += TargetObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2; //目の前
                        _using_vec.x += ShooterOffsetPos;
                    }
                }

                if (TargetObj.gameObject.transform.position.x > this.gameObject.transform.position.x)
                {
                    this.GetComponent<SpineManager>().FlipX(false);
                }
                else if (TargetObj.gameObject.transform.position.x < this.gameObject.transform.position.x)
                {
                    this.GetComponent<SpineManager>().FlipX(true);
                }
                break;
            // With ALL, only the last parameter decides the point. It is (0,0,0) if that parameter
            // targets Ally with range All, SelectPlus1 or SelectPlus2, and (-1,0,0) otherwise.
            // With no parameters it stays (0,0,0).
            case UnitAbility.ePos.ALL:
                _using_vec = new Vector3(0, 0, 0);
                for(int i=0; i<SpAbility.UnitAbilityParams.Count; i++)
                {
                    Ability_Base.AbilityParam param = SpAbility.UnitAbilityParams[i];
                    if(param.TargetType == Ability_Base.eTargetType.Ally && ((param.RangeType == Ability_Base.eRange.All)||(param.RangeType == Ability_Base.eRange.SelectPlus1)||(param.RangeType == Ability_Base.eRange.SelectPlus2)))
                    {
                        _using_vec = new Vector3(0, 0, 0);
                    }
                    else
                    {
                        _using_vec = new Vector3(-1, 0, 0);
                    }
                }
                // ALL uses the hopping arc, with the same raised midpoint as the other arcs, and
                // an unflipped sprite at sorting order 0.
                _short_attack_route[0] = this.transform.position;
                var _mid_vec = new Vector3((this.transform.position.x + _using_vec.x) / 2, (this.transform.position.y + _using_vec.y) / 2, (this.transform.position.z + _using_vec.z) / 2);
                _short_attack_route[1] = new Vector3(_mid_vec.x, _mid_vec.y + 0.5f, _mid_vec.z);
                _short_attack_route[2] = _using_vec;
                this.GetComponent<SpineManager>().FlipX(false);
                _spineManager.SetOrderInLayerUnit(0);
                break;
        }

        // Here enemies also choose between dash and dash2 by direction, unlike
        // StartMoveUnitAttackAnimation, where enemies run.
        bool _isInverse = false;

        if (_using_vec.x > this.gameObject.transform.position.x)
        {
            _isInverse = false;
        }
        else if (_using_vec.x < this.gameObject.transform.position.x)
        {
            _isInverse = true;
        }

        if (!_isInverse)
        {
            _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
        }
        else
        {
            if (_spineManager.CheckAnimationName("14_dash2", false)) _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash2, true);
            else _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.dash, true);
        }

        Hashtable args = new Hashtable();
        args.Add("oncomplete", "SPDashEnd");    //移動終了時 攻撃
        args.Add("easetype", iTween.EaseType.linear);       //線形
        if (_move_pos == UnitAbility.ePos.ALL)
        {
            args.Add("path", _short_attack_route);
        }
        else
        {
            args.Add("x", _using_vec.x);
            args.Add("y", _using_vec.y);
            args.Add("z", _using_vec.z);
        }
        args.Add("time", 0.25f);

        iTween.MoveTo(gameObject, args);
    }

    /// <summary>
    /// 発動アニメ・発動エフェクト
    /// </summary>
    public void StartActiveSkill(UnitAbility ability)
    {
        // Plays the skill motion once. ActiveSkillEvent, subscribed to the skill end event,
        // continues when that motion ends.
        _unitState = Unit_Base.eUnitState.Skill;
        _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.skill, false);

		//発動スキルの演出開始
		ABLoaderSpineChar.ChangeSpineEffectData(this.gameObject, Param.UnitMID, ABLoaderSpineChar.eEffectState.effect1);

        // Only the first parameter is read, so UnitAbilityParams must not be empty. Targeting Ally
        // or ALL shows the skillup effect; anything else shows skilldown.
        if ((ability.UnitAbilityParams[0].TargetType == Ability_Base.eTargetType.Ally) || ability.UnitAbilityParams[0].TargetType == Ability_Base.eTargetType.ALL)
        {
            _spineManager.SetEffectAnimation(SpineManager.eEffectMotion.skillup, false);
        }
        else
        {
            _spineManager.SetEffectAnimation(SpineManager.eEffectMotion.skilldown, false);
        }
    }

    /// <summary>
    /// Runs when the skill animation ends. It refills targets from the active skill's ability in
    /// slot 0 and applies the hit with the skhit tag.
    /// </summary>
    public void ActiveSkillEvent()
    {
        SpineManager.TagName _spineTag = SpineManager.TagName.skhit;
        _unitState = Unit_Base.eUnitState.Skill;
        SetEnableTurnIcon(false);

        //AttackTargetの初期化
        foreach (List<GameObject> list in _attackTargetObjs)
        {
            list.Clear();
        }
        _attackTargetObjs.Clear();
        SetAbilityTarget(this.UseActiveSkill.UseAbility, 0);

        HitAbility(_spineTag);

        // The state is assigned directly here, while other phase changes in this file go through
        // ChangeStatePhase.
        b_Mgr.state = BattleManager.State.PlayerActiveSkillPhase;
        _baseSkill.StartSkillEffect(this.UseActiveSkill.CameraType);

		// Every player and every enemy applies its reserved conditions once the skill has hit.
		for (int i=0; i < b_Mgr.PlayersList.Count; i++)
		{
			b_Mgr.PlayersList[i].GetComponent<Unit>().AddRsvCondition();
		}
		for (int i = 0; i < b_Mgr.EnemysList.Count; i++)
		{
			b_Mgr.EnemysList[i].GetComponent<Unit>().AddRsvCondition();
		}

		MoveEnd();

        // After the skill effect time, the attack button is disabled and the phase moves to
        // PlayerAttackEndPhase. The attack phase is reset only outside multiplayer.
        StartCoroutine(LanritecUtil.Instance.DelayAction(
            UseActiveSkill.SkillEffectTime,
            (Action)(() => {
                p_Con.SetAttackButton(PlayerController.eAttackButtonState.Disable, true);
                b_Mgr.ChangeStatePhase(BattleManager.State.PlayerAttackEndPhase); // 攻撃終了フェイズ
                if (!b_Mgr.isMultiPlay) b_Mgr.ResetUnitAttackPhase(Unit_Base.eAttackMoveCategory.NormalAttackMove, !isEnemy);
            })
        ));
	}
}
