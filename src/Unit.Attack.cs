/*
 * Drives a battle unit's combat actions: dashing toward a target, starting normal, skill, combined
 * and special attacks, choosing ability targets, and taking hit and condition damage. Movement
 * uses iTween. Each tween's oncomplete names a method on this object, which calls MoveEnd and then
 * starts the next step. Target selection fills _attackTargetObjs with one list per ability
 * parameter, in the same order. LotEnchant and the per-target UI highlight loops read that layout
 * back, so every attack entry point clears the lists before SetAbilityTarget appends new ones.
 * Random target shuffles and enemy motion rolls reseed Unity's Random from counters kept by b_Mgr.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ユニット制御クラス
/// </summary>
public partial class Unit : MonoBehaviour
{
    // 攻撃中心位置アクション
    public void StartSkillDashUnitAnimation( GameObject TargetObj , UnitAbility ability )
    {
        //初期化
        AttackTargetObj = TargetObj;

        // 常にStepMoveとして動作する
        StartStepZanzou( true );
        // Only the target's "move" tween is stopped, so it holds still while this unit dashes in.
        // An ATTACK-type ability also puts the target straight into the Damage state.
        TargetObj.GetComponent<Unit>().TweenMoveStop( "move" );
        if ( ability.HitType == UnitAbility.eHit.ATTACK )
        {
            TargetObj.GetComponent<Unit>().UnitState = Unit_Base.eUnitState.Damage;
        }

        // The effect data is swapped to this unit's own set before the skillattack effect is
        // played on the next line.
        ABLoaderSpineChar.ChangeSpineEffectData     ( this.gameObject, Param.UnitMID, ABLoaderSpineChar.eEffectState.effect1 );
        _spineManager.SetEffectAnimation            ( SpineManager.eEffectMotion.skillattack, false ); 
        _unitState            	    = Unit_Base.eUnitState.Skill	;

        // The inner lists are emptied and then the outer list is cleared, because SetAbilityTarget
        // only appends. Stale entries would shift the index pairing with the ability's parameters.
        // Targets are built from UseActiveSkill.UseAbility; the ability argument only decides the
        // hit type and the position type here.
        foreach( List<GameObject> list in _attackTargetObjs )
        {
            list.Clear();
        }
        _attackTargetObjs.Clear();
        SetAbilityTarget( UseActiveSkill.UseAbility, 0 );

        // Each per-parameter target list is passed to the UI controller together with this unit.
        for( int i = 0; i < _attackTargetObjs.Count; i++ )
        {
            p_Con.SetEnableUICurrentUnit( this.gameObject, _attackTargetObjs[ i ] );
        }

        // The skill effect, the layer change and the switch to PlayerActiveSkillPhase all happen
        // before the dash tween starts.
        _baseSkill.StartSkillEffect( UseActiveSkill.CameraType );

        b_Mgr.UnitLayerChangeTargetsObjs      ( gameObject      );
        b_Mgr.ChangeStatePhase                ( BattleManager.State.PlayerActiveSkillPhase, false );

        Vector3 movePosition = new Vector3( 0 , 0 , 0 );

        switch( ability.PosType )
        {
        	// STEP_MOVE goes one unit forward from the current spot: +1 on x for a player, -1 for
        	// an enemy.
        	case UnitAbility.ePos.STEP_MOVE:
                movePosition = transform.position;
                if ( !isEnemy ) movePosition.x += 1;
                else            movePosition.x -= 1;
                break;
            default:
                // An Attacker stops just short of the target. The gap is half of each
                // BoxCollider's x size. Example: target at x=5 with both widths 1 puts a player at
                // x=4 and an enemy at x=6. Other unit types stop further back by ShooterOffsetPos.
                if( _UnitType == Unit_Base.eUnitType.Attacker )
                {
                    // 近距離
                    movePosition = TargetObj.transform.position;
                    if ( !isEnemy )
                    {
                        movePosition.x -= ( TargetObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2 );                        
                    }
                    else
                    {
                        movePosition.x += ( TargetObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2 );
                    }
                }
                else
                {
                    // 遠距離
                    movePosition = TargetObj.transform.position;
                    if ( !isEnemy )
                    {
                        movePosition.x -= ( TargetObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2 );
                        movePosition.x -= ShooterOffsetPos;
                    }
                    else
                    {
                        movePosition.x += ( TargetObj.GetComponent<BoxCollider>().size.x / 2 + this.GetComponent<BoxCollider>().size.x / 2 );
                        movePosition.x += ShooterOffsetPos;
                    }
                }
                // Faces the target: FlipX(false) when the target is to the right, FlipX(true) when
                // it is to the left. Facing is unchanged when both x values are equal.
                if(TargetObj.gameObject.transform.position.x > this.gameObject.transform.position.x){
                    this.GetComponent<SpineManager>().FlipX(false);
                }else if(TargetObj.gameObject.transform.position.x < this.gameObject.transform.position.x){
                    this.GetComponent<SpineManager>().FlipX(true);
                }                
                break;

        	// ALL sends the unit to the world origin, sets it unflipped and sets its sorting order
        	// to 0.
        	case UnitAbility.ePos.ALL:

                movePosition = new Vector3(0,0,0);
                this.GetComponent<SpineManager>().FlipX(false);
                _spineManager.SetOrderInLayerUnit(0);
                break;
        }

        // moverF is true only when the destination lies left of the current x. An equal x counts
        // as moving right and plays dash.
        bool moverF = false;

        if ( movePosition.x > this.gameObject.transform.position.x )        moverF = false;
        else if ( movePosition.x < this.gameObject.transform.position.x )   moverF = true;

        if( moverF == false )
        {
            _spineManager.SetUnitAnimation  	( SpineManager.eUnitMotion.dash	, true );
        }
        else
        {
			// When moving left, dash2 is used only if an animation with this built name exists;
			// otherwise dash plays.
			if( _spineManager.CheckAnimationName  ( 14.ToString() + "_" + SpineManager.eUnitMotion.dash2.ToString(), false ) )
			{
				_spineManager.SetUnitAnimation  	( SpineManager.eUnitMotion.dash2	, true );
            }
            else
            {
				_spineManager.SetUnitAnimation  	( SpineManager.eUnitMotion.dash	, true );
            }
        }

        // A linear move of 0.25 seconds. When it finishes, iTween calls SkillDashEnd by name on
        // this object, which ends the move and starts ActiveSkill on AttackTargetObj.
        Hashtable ht    = new Hashtable();
        ht.Add( "oncomplete"            ,   "SkillDashEnd"           			);
        ht.Add( "easetype"              ,   iTween.EaseType.linear    			);
        ht.Add( "x"                     ,   movePosition.x          			);
        ht.Add( "y"                     ,   movePosition.y          			);
        ht.Add( "z"                     ,   movePosition.z          			);
        ht.Add( "time"                  ,   0.25f                    			);
        iTween.MoveTo( gameObject, ht );
    }

    // 連携攻撃アクション
    public void StartCombineRushDashUnitAnimation( GameObject TargetObj , Vector3 MovePosition )
    {
        // The caller supplies the destination. The unit always ends up unflipped and plays run,
        // whichever side it is on.
        AttackTargetObj = TargetObj;

        // 常にStepMoveとして動作する
        StartStepZanzou( true );

        isSubComboNow       = true                                          						        ;
        Vector3 movePosition = MovePosition				                      						    ;
        this.GetComponent<SpineManager>().FlipX				( false )  		                            ;

        _spineManager.SetUnitAnimation  	( SpineManager.eUnitMotion.run	, true )					;
        // Requires a child object named UnitSkeletonAnimation under this unit.
        _spineManager.SetSpineAlpha			( transform.FindChild("UnitSkeletonAnimation").gameObject, 1f, 0f )	;

        // The same 0.25-second linear move as the skill dash, ending in CombineComboDashEnd.
        Hashtable ht    = new Hashtable();
        ht.Add( "oncomplete"            ,   "CombineComboDashEnd"              					);
        ht.Add( "easetype"              ,   iTween.EaseType.linear              				);
        ht.Add( "x"                     ,   movePosition.x          							);
        ht.Add( "y"                     ,   movePosition.y          							);
        ht.Add( "z"                     ,   movePosition.z          							);
        ht.Add( "time"                  ,   0.25f                    							);

        iTween.MoveTo( gameObject, ht );
    }

    // 攻撃する位置に到着したらここがコールされる
    private void ComboDashEnd()
    {
        // Reached by name from a tween's oncomplete, and only forwards to RushStart.
        RushStart();
    }

    // 連打始まり
    public void RushStart()
    {
        // コンボ開始
        MoveEnd();
		// MoveEnd runs first because it sets Wait and the wait motion; the rush motion and the
		// ComboAttack state set here override both. If MoveEnd returned early, the voice and rush
		// still start.
		VoiceController.Instance.PlayVoice                  ( Param.UnitMID, VoiceController.eVoiceCategory.RushAttack           );

        _spineManager.SetUnitAnimation  					( SpineManager.eUnitMotion.rush	, false 			 				);
        _unitState                    	    = Unit_Base.eUnitState.ComboAttack		                            				;
    }

    // 連携攻撃位置に到着したらここがコールされる
    private void CombineComboDashEnd()
    {
        // The MoveEnd-then-override order is the same as in RushStart. Here the state is set
        // through the UnitState property instead of the field.
        MoveEnd();
		_spineManager.SetUnitAnimation  	( SpineManager.eUnitMotion.rush	, false 			 );
        UnitState                    	    = Unit_Base.eUnitState.CombineAttack		         ;

        // Only the unit registered as b_Mgr.CombineAttackMainUnit plays this sound effect; the
        // other participating units stay silent.
        if( b_Mgr.CombineAttackMainUnit == this.gameObject )
        {
            LanritecSndChannel.Instance.PlaySE( LanritecSndEnum.eName.se_spn_common_056_s , LanritecSndGroup.eSubGroup.Non );
        }
    }

    // SPアタック突っ込み位置に到着したらここがコールされる
    private void SPDashEnd()
    {
        // Reached by name from a tween's oncomplete. The move is ended before the special attack
        // takes over.
        MoveEnd();
        // コンボ開始
        SPAttackStartFunction();
    }

    // 攻撃する位置に到着したらここがコールされる
    private void SkillDashEnd()
    {
        // MoveEnd sets Wait, and ActiveSkill then switches the state to Skill and picks the attack
        // motion.
        MoveEnd();
        // コンボ開始
        ActiveSkill( AttackTargetObj );
    }

    // ダメージを受けた際の吹っ飛ばされるモーション
    public void DamageEndMoveUnitAnimation( Vector3 MovePos , float move_time )
    {
        // While knocked back, a player is always unflipped and an enemy always flipped, whatever
        // the direction of travel.
        if ( !isEnemy )     GetComponent<SpineManager>().FlipX( false );
        else                GetComponent<SpineManager>().FlipX( true  );

        // Run plays only when IsNotFuttobi is false; otherwise the current motion keeps playing
        // while the unit slides.
        if( !_baseCondition.IsNotFuttobi() )
        {
            _spineManager.SetUnitAnimation( SpineManager.eUnitMotion.run, true  );
        }

        // The travel time comes from the caller's move_time. When it finishes,
        // AnimationDamageEndMove is called by name.
        Hashtable ht    = new Hashtable();
        ht.Add( "oncomplete"            ,   "AnimationDamageEndMove"             );
        ht.Add( "easetype"              ,   iTween.EaseType.linear               );
        ht.Add( "x"                     ,   MovePos.x          );
        ht.Add( "y"                     ,   MovePos.y          );
        ht.Add( "z"                     ,   MovePos.z          );
        ht.Add( "time"                  ,   move_time          );

        iTween.MoveTo( gameObject, ht );
    }

    // 吹き飛び終了
    private void AnimationDamageEndMove()
    {
        // MoveEnd may return early, but the condition animation check runs regardless.
        MoveEnd();
        // スタック状態になることがあるので、そのチェック
        _baseCondition.CheckConditionAnimation();
    }

    // ここはアクションの止め処理がメインのため、外部から呼ぶ
    public void TweenMoveStop( string method )
    {
        // Stops this object's iTween tweens of the given type; the methods here pass "move" to
        // halt position tweens.
        iTween.Stop( gameObject, method );
    }

    // ダメージの後や、移動完了後の処理は必ずこのメソッドが呼ばれる
    public virtual void MoveEnd()
    {

        // もう死んでいるのでリターン
        if( _unitState == Unit_Base.eUnitState.Death )
        {
            // Any of the three early returns leaves the state, the motion and any running move
            // tween as they are. Only a unit that is alive and not under IsNotFuttobi is reset.
            return;
        }

        if( isDead )
        {
            return;
        }

        if( _baseCondition.IsNotFuttobi() )
        {
            return;
        }

        // Wait is the resting state that the action methods overwrite right after calling MoveEnd.
        _unitState = Unit_Base.eUnitState.Wait 										;

        // Comparing against "01_wait" keeps an already playing wait loop from being restarted.
        if ( _spineManager.ReturnNowAnimationName()		!= "01_wait" )		
        {
            _spineManager.SetUnitAnimation  			( SpineManager.eUnitMotion.wait	, true )			        ;
        }
        // Move tweens are stopped last, so a dash cut short here does not keep sliding.
        TweenMoveStop( "move" );
    }

    // ある割合で付与する処理
    private void LotEnchant( UnitAbility ability , int type )
    {
        // List i of _attackTargetObjs is paired with UnitAbilityParams[i], which relies on
        // SetAbilityTarget's layout. Every target rolls its own LotAbility with this unit's
        // UnitID. type is 0 from attack and skill targeting and 2 from SpAttack.
        for( int i = 0 ; i < _attackTargetObjs.Count ; i++ )
        {
            foreach( GameObject target in _attackTargetObjs[ i ] )
            {
                target.GetComponent<Unit>().LotAbility( ability.UnitAbilityParams[ i ] , Param.UnitID , type , false );
            }
        }
    }

    /// <summary>
    /// Sorts in ascending order of HP percent. A unit at 30 comes before one at 80 because 30 - 80
    /// is negative.
    /// </summary>
    private static int CompareByHPRate( GameObject a , GameObject b )
    {
        return a.GetComponent<Unit>().GetHPRate() - b.GetComponent<Unit>().GetHPRate() ;
    }

    /// <summary>
    /// HPが最も減っている味方
    /// </summary>
    private void SelectHealUnit( List<GameObject> list, int add_num , Ability_Base.eTargetType type )
    {
        // Despite the local name, this collects the non-null units on this unit's own side:
        // enemies for an enemy and players for a player. After sorting, the most damaged unit
        // comes first.
        List<GameObject> enemyList = new List<GameObject>();
        if ( isEnemy )
        {
            foreach ( GameObject unit in b_Mgr.EnemysList )
            {
                // 生存状態
                if ( unit != null )
                {
                    enemyList.Add( unit );
                }
            }
        }
        else
        {
            foreach ( GameObject unit in b_Mgr.PlayersList )
            {
                // 生存状態
                if ( unit != null )
                {
                    enemyList.Add( unit );
                }
            }
        }
        enemyList.Sort( CompareByHPRate );

        // Walks the sorted list and takes up to add_num units with HP above 0, stopping when the
        // list runs out. Example: with add_num 2 and rates 0 (HP 0), 20 and 50, the dead unit is
        // skipped and the units at 20 and 50 are picked.
        int num = 0;
		while ( add_num > 0 )
		{
			if ( enemyList.Count <= num ){
				break;		// 対象ユニットがいなくなったら抜ける

			}else if ( enemyList[ num ].GetComponent<Unit>().Param.HP > 0 ){
				// ユニットは死んでいない
	            list.Add( enemyList[ num ] );
	            add_num--;
			}
            num++;
		}
    }

    private int GetHPRate( )
    {
        // An integer percent, truncated. HP 45 of MAXHP 120 gives 4500 / 120 = 37.
        return Param.HP * 100 / Param.MAXHP;
    }

    // 攻撃対象をランダムに選出する
    // 第一ターゲットは攻撃タッチをしたオブジェクト
    // 追加ターゲットは述べ敵味方からランダム
    private void LotUnit( List<GameObject> list , int add_num , Ability_Base.eTargetType type )
    {
		// The first target is AttackTargetObj for any type other than NONE, and this unit itself
		// for NONE on both sides. It is added even when add_num is 0, so add_num counts only extra
		// targets.
		GameObject FirstTarget;
		if( type != Ability_Base.eTargetType.NONE )
		{
			FirstTarget = AttackTargetObj;
			list.Add( FirstTarget );
			
		}else if( isEnemy )
        {
            FirstTarget = this.gameObject;
            list.Add( FirstTarget );
        }
        else
        {
            FirstTarget = this.gameObject;
            list.Add( FirstTarget );
        }

        // 選ばれたユニットがターゲット
        if( add_num <= 0 )
        {
            return;
        }

        // The candidate pool for the extra targets. FirstTarget is left out so it cannot be picked
        // twice.
        List<GameObject> lot_list = new List<GameObject>();

        // 自分の所属エリアを検索
        if ( type == Ability_Base.eTargetType.NONE || type == Ability_Base.eTargetType.ALL )
        {
            // NONE and ALL draw from this unit's own side, while ENEMY and ALL draw from the other
            // side. ALL therefore pools both sides.
            if ( isEnemy )
            {
                foreach ( GameObject unit in b_Mgr.EnemysList )
                {
                    // 自分以外
                    if ( FirstTarget != unit )
                    {
                        lot_list.Add( unit );
                    }
                }
            }
            else
            {
                foreach ( GameObject unit in b_Mgr.PlayersList )
                {
                    // 自分以外
                    if ( FirstTarget != unit )
                    {
                        lot_list.Add( unit );
                    }
                }
            }
        }

        // もう片方のユニットを検索
        if ( type == Ability_Base.eTargetType.ENEMY || type == Ability_Base.eTargetType.ALL )
        {
            if ( isEnemy )
            {
                foreach ( GameObject unit in b_Mgr.PlayersList )
                {
                    // 自分以外
                    if ( FirstTarget != unit )
                    {
                        lot_list.Add( unit );
                    }
                }
            }
            else
            {
                foreach ( GameObject unit in b_Mgr.EnemysList )
                {
                    // 自分以外
                    if ( FirstTarget != unit )
                    {
                        lot_list.Add( unit );
                    }
                }
            }
        }

		// Each position is swapped with a random index. Before every swap, Unity's Random is
		// reseeded from b_Mgr.RundumLotUnitSeed and that counter is advanced, so the same seed
		// sequence always gives the same order.
		for ( int i = 0; i < lot_list.Count; i++ ){

			int rmdSeed = b_Mgr.RundumLotUnitSeed;
			Random.InitState( rmdSeed );
			b_Mgr.AddRundumLotUnitSeed( );
	        // 選出対象からランダムで最大回数分抽出する
			int rnd = Random.Range( 0 , lot_list.Count );
	        GameObject rep = lot_list[ i ];
	        lot_list[ i ] = lot_list[ rnd ];
	        lot_list[ rnd ] = rep;
		}

		// Takes the first add_num living units of the shuffled pool. Dead units are skipped
		// without using up a pick, and the loop ends early if the pool runs out.
		int num = 0;
		while ( add_num > 0 )
		{
			if ( lot_list.Count <= num ){
				break;		// 対象ユニットがいなくなったら抜ける

			}else if ( lot_list[ num ].GetComponent<Unit>().Param.HP > 0 ){
				// ユニットは死んでいない
	            list.Add( lot_list[ num ] );
	            add_num -= 1;
			}
            num++;
		}
	}

    // アビリティのターゲットを指定します。
    private void SetAbilityTarget( UnitAbility ability , int type )
    {
        // 複数回判定済みに
        ability.IsUse = true;

        // One empty list is appended per ability parameter. Because callers clear
        // _attackTargetObjs first, list i belongs to parameter i.
        for( int j = 0 ; j < ability.UnitAbilityParams.Count ; j++ )
        {
            List<GameObject> list = new List<GameObject>();
            _attackTargetObjs.Add( list );
        }

        for( int i = 0 ; i < ability.UnitAbilityParams.Count ; i++ )
        {
            // i着目アビリティ
            Ability_Base.AbilityParam param = ability.UnitAbilityParams[i];

            // ターゲットセット
            if( ( param.TargetType == Ability_Base.eTargetType.ENEMY || param.TargetType == Ability_Base.eTargetType.ALL ) &&
                param.RangeType != Ability_Base.eRange.Self )
            {
                // Opposing side, for ENEMY or ALL unless the range is Self. An All range adds
                // every entry of the other side's list, without the null and HP checks the other
                // paths make.
                if( param.RangeType == Ability_Base.eRange.All )
                {
                    if( isEnemy )
                    {
                        foreach( GameObject obj in b_Mgr.PlayersList )
                        {
                            _attackTargetObjs[i].Add( obj );
                        }	// end:foreach

                    }else{
                        foreach( GameObject obj in b_Mgr.EnemysList )
                        {
                            _attackTargetObjs[i].Add( obj );
                        }	// end:foreach
                    }
                    
                }else{

                    // The integer value of RangeType is used as a count. Recovery passes it
                    // unchanged (the -1 + 1 cancels), and the default passes one less because
                    // LotUnit adds the first target itself. Example: a value of 3 heals up to 3
                    // units, or picks the first target plus up to 2 more. Absorption adds no one
                    // here.
                    switch( param.AbilityCategory )
                    {
                    case Ability_Base.eAbilityType.Recovery:
                        // HPが減ってるユニットを選択する
                        SelectHealUnit(	_attackTargetObjs[i]									, 
                                        (int)param.RangeType - 1 + 1							,
                                        param.TargetType ); 									 
                        break;

                    case Ability_Base.eAbilityType.Absorption:
                        break;
                    default:
                        LotUnit( _attackTargetObjs[i] , (int)param.RangeType - 1 , param.TargetType );
                        break;

                    }
                }   // end:else

            }    // end:if

            // 敵と味方の両方を対象にする場合はここに来る
            // 味方のターゲットセット
            if( param.TargetType == Ability_Base.eTargetType.NONE || param.TargetType == Ability_Base.eTargetType.ALL )
            {
                // Own side, for NONE or ALL. An ALL parameter passes through both blocks, so its
                // list can hold units from both sides and the same unit more than once. A Self
                // range with ENEMY adds no one at all.
                if( param.RangeType == Ability_Base.eRange.Self )
                {
                    _attackTargetObjs[i].Add( this.gameObject );

                }else if( param.RangeType == Ability_Base.eRange.All )
                {
                    if( isEnemy )
                    {
                        foreach( GameObject obj in b_Mgr.EnemysList )
                        {
                            _attackTargetObjs[i].Add( obj );
                        }	// end:foreach

                    }else{
                        foreach( GameObject obj in b_Mgr.PlayersList )
                        {
                            _attackTargetObjs[i].Add( obj );
                        }	// end:foreach
                    }
                    
                }else{
                    switch( param.AbilityCategory )
                    {
                    case Ability_Base.eAbilityType.Recovery:
                    // HPが減ってるユニットを選択する
                        SelectHealUnit(	_attackTargetObjs[i]									, 
                                        (int)param.RangeType - 1 + 1							,
                                        param.TargetType );
                        break;
                        
                    // Revival targets the unit returned by b_Mgr.GetDeadUnitObj(true) when any
                    // unit is dead. Otherwise it falls back to HP-based selection.
                    case Ability_Base.eAbilityType.Rivival:
                        if( b_Mgr.GetDeadUnitNum() != 0 )
                        {
                            _attackTargetObjs[i].Add( b_Mgr.GetDeadUnitObj( true ) );
                            break;
                        }else{
                            SelectHealUnit(	_attackTargetObjs[i]									, 
                                            (int)param.RangeType - 1 + 1							,
                                            param.TargetType );
                            break;
                        }
                    default:
                        LotUnit( _attackTargetObjs[i] , (int)param.RangeType - 1 , param.TargetType );
                        break;
                    }
                }
            }
        }

        // The enchant rolls run only after every parameter's list has been built.
        LotEnchant( ability , type );
    }


    // 攻撃開始
    public virtual void Attack( GameObject TargetObj)
    {
        // A Skill state is kept, so an attack played as part of a skill does not downgrade it.
        if( _unitState != Unit_Base.eUnitState.Skill )
        {
            _unitState = Unit_Base.eUnitState.Attack;
        }

        // ターンアイコンをOFF 
        SetEnableTurnIcon( false );

        // AttackTargetObj must be set before SetAbilityTarget, because LotUnit uses it as the
        // first target.
        AttackTargetObj = TargetObj;
        foreach( List<GameObject> list in _attackTargetObjs )
        {
            list.Clear();
        }
        _attackTargetObjs.Clear();

        if ( !isEnemy )
        {
            // The player path plays no voice. It raises both hit flags, restores AntiNockBack from
            // DefaultParam and always targets with AtkAbility.
            _spineManager.SetUnitAnimation( SpineManager.eUnitMotion.stattack, false );
            FirstStAttackHitFlg = true          ;
            SkAttackHitFlg      = true          ;
            Param.AntiNockBack  = DefaultParam.AntiNockBack;
            SetAbilityTarget( AtkAbility , 0 )	;
        }
        else
        {
            // 敵の攻撃モーションの決定
            switch( AttackSetType )
            {
                // For enemies, AttackSetType decides the motion and the ability: RushAttack uses
                // rush with SAtkAbility, while StAttack and any other value use stattack with
                // AtkAbility.
                case eAttackSetType.StAttack    :
                    VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.NormalAttack  );
                	_spineManager.SetUnitAnimation( SpineManager.eUnitMotion.stattack, false );
                    SetAbilityTarget( AtkAbility , 0 );
                    break;

                case eAttackSetType.RushAttack  :
                    VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.RushAttack    );
                	_spineManager.SetUnitAnimation( SpineManager.eUnitMotion.rush, false );
                    SetAbilityTarget( SAtkAbility , 0 );
                    break;

                default:
                    VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.NormalAttack  );
                	_spineManager.SetUnitAnimation( SpineManager.eUnitMotion.stattack, false );
                    SetAbilityTarget( AtkAbility , 0 );
                    break;
            }
            Param.AntiNockBack = DefaultParam.AntiNockBack;
        }

        // Each target list is handed to the UI highlight, as in the skill dash.
        for( int i = 0 ; i < _attackTargetObjs.Count ; i++ )
        {
            p_Con.SetEnableUICurrentUnit( this.gameObject, _attackTargetObjs[ i ] );
        }

        // With a null AttackTargetObj the facing is left unchanged.
        if( AttackTargetObj != null )
        {
            if(AttackTargetObj.gameObject.transform.position.x > this.gameObject.transform.position.x){
                this.GetComponent<SpineManager>().FlipX(false);
            }else if(AttackTargetObj.gameObject.transform.position.x < this.gameObject.transform.position.x){
                this.GetComponent<SpineManager>().FlipX(true);
            }
        }
    }
    
    public virtual void ActiveSkill( GameObject TargetObj)
    {
        // The target lists are not rebuilt here. The skill uses whatever the last SetAbilityTarget
        // call left, which on the dash path is the UseActiveSkill targeting from
        // StartSkillDashUnitAnimation.
        _unitState = Unit_Base.eUnitState.Skill                                 ;

        // ターンアイコンをOFF 
        SetEnableTurnIcon( false );

        AttackTargetObj = TargetObj                                             ;

        if( AttackTargetObj != null )
        {
            if( AttackTargetObj.gameObject.transform.position.x > this.gameObject.transform.position.x )    
            {
                this.GetComponent<SpineManager>().FlipX( false )                ;
            }
            else if( AttackTargetObj.gameObject.transform.position.x < this.gameObject.transform.position.x )
            {
                this.GetComponent<SpineManager>().FlipX( true )                 ;
            }
        }

		if ( !isEnemy )
		{
			_spineManager.SetUnitAnimation( SpineManager.eUnitMotion.stattack, false );
            Param.AntiNockBack = DefaultParam.AntiNockBack;

		}else{

            // Seeded enemy motion roll: reseed from RundumEnemyMotionSeed, then advance it.
            // Range(0, 10) returns 0 to 9, so the values 0 to 3 (four of ten) choose rush and the
            // rest choose stattack.
            int rmdSeed = b_Mgr.RundumEnemyMotionSeed;
            Random.InitState( rmdSeed );
			b_Mgr.AddEnemyMotionRundumSeed( );
			if( Random.Range( 0 , 10 ) <= 3 )
			{
                VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.RushAttack    );
				_spineManager.SetUnitAnimation( SpineManager.eUnitMotion.rush, false );
			}else{
                VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.NormalAttack  );
				_spineManager.SetUnitAnimation( SpineManager.eUnitMotion.stattack, false );
			}
            Param.AntiNockBack = DefaultParam.AntiNockBack;
		}
    }

    public bool IsSpOK()
    {
        if( isEnemy )
        {
            // On both sides the special is ready once _spCont reaches 1000 and the unit is not
            // cursed. SpAttack resets _spCont to 0.
            if( _spCont >= 1000f && false == _baseCondition.IsCurse() )
            {
                return true     ;
            }

            return false    ;
        }

        if( _spCont >= 1000f && false == _baseCondition.IsCurse() )
        {
            return true     ;
        }

        return false    ;
    }

    // SP攻撃開始
    // ユニットのスペシャルが始まった時にユニット側で呼ばれる
    public virtual void SpAttack()
    {

		// MoveEnd may return early, but the rest of SpAttack runs either way.
		MoveEnd();
        b_Mgr.ChangeStatePhase  ( BattleManager.State.SPAttackPhase, false )   ;
        _unitState              = Unit_Base.eUnitState.SpAttack	            ;

        // スペシャルにクライアント側のアクティブ許可を挟む
        p_Con.SetActiveUnit( gameObject )                                       ;

        // ターンアイコンをOFF 
        SetEnableTurnIcon( false )                                              ;

        // スキルコンボの判定をクリア
        p_Con.UseSpUnit         = null                                          ;

        // オーラの後始末
        if ( isSPChargeMode ){
            // The charge mode and its aura are cleared so they do not remain on screen during the
            // special.
            isSPChargeMode      = false                                         ;
        }

        if ( EffectAura != null ){
            Destroy( EffectAura )                                               ;
        }

        // The target lists are rebuilt from SpAbility with enchant type 2.
        foreach( List<GameObject> list in _attackTargetObjs )
        {
            list.Clear()                                                        ;
        }
        _attackTargetObjs.Clear()                                               ;
        
        SetAbilityTarget( SpAbility , 2 )                                       ;

        for( int i = 0 ; i < _attackTargetObjs.Count ; i++ )
        {
            p_Con.SetEnableUICurrentUnit( this.gameObject, _attackTargetObjs[ i ] );
        }

        // This target facing is overridden by the default facing set further down.
        if( AttackTargetObj != null )
        {
            if(AttackTargetObj.gameObject.transform.position.x > this.gameObject.transform.position.x){
                this.GetComponent<SpineManager>().FlipX(false);
            }else if(AttackTargetObj.gameObject.transform.position.x < this.gameObject.transform.position.x){
                this.GetComponent<SpineManager>().FlipX(true);
            }
        }

        // After the reset, IsSpOK stays false until the gauge fills again. An enemy also hides its
        // SPMaxGauge when it has one.
        _spCont = 0 ;
        if( isEnemy )
        {
            if ( SPMaxGauge != null )
            {
                SPMaxGauge.SetActive( false )                                   ;
            }
        }

        // Default facing for the special: a player unflipped, an enemy flipped.
        if ( isEnemy == false )
        {
            this.GetComponent<SpineManager>().FlipX( false );
        }
        else
        {
            this.GetComponent<SpineManager>().FlipX( true  );
        }
        
        // Parameters are scanned in order and the first match wins. A Damage parameter keeps the
        // default facing. A non-damage parameter aimed at the own side (NONE) with range All,
        // SelectPlus1 or SelectPlus2 turns the unit around. If neither is found, the default
        // facing stays.
        for( int i = 0; i < SpAbility.UnitAbilityParams.Count; i++ )
        {
            Ability_Base.AbilityParam ap = SpAbility.UnitAbilityParams[ i ];
            if( ap.AbilityCategory == Ability_Base.eAbilityType.Damage )
            {
                if ( isEnemy == false ){
                    this.GetComponent<SpineManager>().FlipX( false );
                }else{
                    this.GetComponent<SpineManager>().FlipX( true  );
                }
                break;
            }
            else
            {
                if( ap.TargetType == Ability_Base.eTargetType.NONE && 
                    ( ap.RangeType == Ability_Base.eRange.All || ap.RangeType == Ability_Base.eRange.SelectPlus1 || ap.RangeType == Ability_Base.eRange.SelectPlus2 ) )
                {
                    if ( isEnemy == false ){
                        this.GetComponent<SpineManager>().FlipX( true );
                    }else{
                        this.GetComponent<SpineManager>().FlipX( false  );
                    }
                    break;
                }
            }
        }

        // The voice, the spattack motion and the special effect start together, after the facing
        // is final.
        VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.SPAttack );
		_spineManager.SetUnitAnimation					( SpineManager.eUnitMotion.spattack, false )             ;
        ABLoaderSpineChar.ChangeSpineEffectData         ( gameObject, Param.UnitMID, ABLoaderSpineChar.eEffectState.effect1 );
        _spineManager.SetEffectAnimation                ( SpineManager.eEffectMotion.spattack, false )   		;

        // For enemies the effect is flipped to match the flipped body.
        if( isEnemy )
        {
            _spineManager.FlipXEffect( true );
        }

        Param.AntiNockBack = DefaultParam.AntiNockBack;

        _baseSp.StartSpecialEffect                      ();

            // After 0.5 seconds, the font_01 effect is spawned 0.5 to the left of and 3 above the
            // unit.
            StartCoroutine( LanritecUtil.Instance.DelayAction(0.5f, delegate()
            {
                Instantiate(    ParticleController.LoadParticle( Define.BATTLE_PREFAB_EFFECT_PATH + "font_01" )         , 
                                new Vector3( transform.position.x - 0.5f, transform.position.y + 3f, transform.position.z )   , 
                                Quaternion.identity  );
            }));
    }

    // ダメージを受ける
    public virtual void Damage( GameObject AttackUnit, Ability_Base.AbilityParam AbilityParam, SpineManager.TagName _HitCategory, bool is_barrier_effect = true )
    {
        // wait_time stays 0 unless a last hit asks b_Mgr for a countdown. It is also the value
        // passed to KnockBackEnemyUnit below.
        float wait_time = 0f;

        // isLastATK is reset before the death check, so a dead unit's flag is cleared too.
        isLastATK = false;
        bool is_skill = false;
        // 死亡している場合は何もしない
        if ( isDead )
        {
            // A dead unit takes no voice, motion, HP loss, gauge or effect.
            return;
        }

        // ATKも攻撃した本人じゃなく、自分に動かす。
        // アビリティのATKの場合はモーションがないので動かさない
        if( AttackUnit != this.gameObject )
        {
            // ボイス
            switch( _HitCategory )
            {
            // Voices play only for player units, and once per series per category. Each isFirst
            // flag is cleared after its voice, and this method never sets it again.
            case SpineManager.TagName.rhit:	// 連打カウントは通常攻撃や必殺技の一部
                if( isFirstRhDamage && !isEnemy )
                {
                    VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.Damage2 );
                    isFirstRhDamage = false;
                }
                break;
            // rhit_last and sphit_last take their wait from AddAtkCountDown with false. Every
            // last-hit category sets isLastATK.
            case SpineManager.TagName.rhit_last:	// 連打カウントは通常攻撃や必殺技の一部
                if( isFirstRhDamage && !isEnemy )
                {
                    VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.Damage2 );
                    isFirstRhDamage = false;
                }
                if( _HitCategory != SpineManager.TagName.skhit ){
                    wait_time = b_Mgr.AddAtkCountDown( this , AttackUnit.GetComponent<Unit>() , false );
                }
                isLastATK = true;
                break;
                
            case SpineManager.TagName.sthit:
                if ( isFirstStDamage && !isEnemy ){
                    VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.Damage1 );
                    isFirstStDamage = false;
                }
                break;
            case SpineManager.TagName.sthitlast:
                if ( isFirstStDamage && !isEnemy ){
                    VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.Damage1 );
                    isFirstStDamage = false;
                }
                isLastATK = true;
                break;
                
            case SpineManager.TagName.sphit:
                if ( isFirstSpDamage && !isEnemy ){
                    VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.Damage3 );
                    isFirstSpDamage = false;
                }
                isLastATK = true;
                break;
            case SpineManager.TagName.sphit_last:
                if ( isFirstSpDamage && !isEnemy ){
                    VoiceController.Instance.PlayVoice( Param.UnitMID, VoiceController.eVoiceCategory.Damage3 );
                    isFirstSpDamage = false;
                }
                isLastATK = true;
                if( _HitCategory != SpineManager.TagName.skhit )
                {
                    wait_time = b_Mgr.AddAtkCountDown( this , AttackUnit.GetComponent<Unit>() , false );
                }   // end:if
                break;
                
            // A cmhit only gets the damage motion and the Damage state; nothing else happens in
            // the switch.
            case SpineManager.TagName.cmhit:
                
                break;
            case SpineManager.TagName.cmhit_last:
                isLastATK = true;
                break;
                
            // A KnockBack ability adds its w to the countdown and knocks the unit back by w. A
            // Damage ability calls AddAtkCountDown with true only when the attacker's skhit
            // ability exists and has no KnockBack parameter.
            case SpineManager.TagName.skhit:
                is_skill = true;
                if( AbilityParam.AbilityCategory == Ability_Base.eAbilityType.KnockBack )
                {
                    b_Mgr.AddAtkCountDownValue( this , AbilityParam.w );
                    KnockBackEnemyUnit( AbilityParam.w );
                    
                }else if( AbilityParam.AbilityCategory == Ability_Base.eAbilityType.Damage ){
                    
                    bool isKnockBack = false;
                    UnitAbility HitAbility = AttackUnit.GetComponent<Unit>().GetHitAbility( _HitCategory );
                    if( ( HitAbility ) != null && !isKnockBack )
                    {
                        for ( int i = 0; i < HitAbility.UnitAbilityParams.Count; i++)
                        {
                            if (HitAbility.UnitAbilityParams[i].AbilityCategory == Ability_Base.eAbilityType.KnockBack )
                            {
                                isKnockBack = true;
                            }   // end:if
                        }   // end:for
                        
                        if ( !isKnockBack )
                        {
                            wait_time = b_Mgr.AddAtkCountDown( this , AttackUnit.GetComponent<Unit>() , true );
                        }
                    }   // end:if
                }   // end:if
                break;
                
            }   // end:switch
            
            // If an animation with this built name exists, damage and damage2 are chosen with
            // equal odds. Unity's shared Random is used here without reseeding.
            if( _spineManager.CheckAnimationName  ( 12.ToString() + "_" + SpineManager.eUnitMotion.damage2.ToString(), false ) ){
                if( UnityEngine.Random.Range( 0 , 2 ) == 0 ){
                    _spineManager.SetUnitAnimation( SpineManager.eUnitMotion.damage, false )						;
                }else{
                    _spineManager.SetUnitAnimation( SpineManager.eUnitMotion.damage2 , false)						;
                }
            }else{
                _spineManager.SetUnitAnimation( SpineManager.eUnitMotion.damage, false )						;
            }
            
            // 殴られてのけぞるか、吹き飛んでいるか
            if( _HitCategory == SpineManager.TagName.rhit_last ||
               _HitCategory == SpineManager.TagName.skhit
               )
            {
                // Only rhit_last can reach KnockBackEnemyUnit, because is_skill is true for every
                // skhit. It is also blocked under IsNotFuttobi and during CombineAttackPhase. Both
                // categories still set the KnockBack state.
                if( !_baseCondition.IsNotFuttobi() && !( b_Mgr.state == BattleManager.State.CombineAttackPhase ) && !is_skill )
                {
                    KnockBackEnemyUnit( wait_time );
                }
                _unitState = Unit_Base.eUnitState.KnockBack                 ;
            }
            else
            {
                _unitState = Unit_Base.eUnitState.Damage                    ;
            }
            
        }   // end:if
        
        // Only the Damage category reduces HP. Other categories add 0 to TotalDamage.
        int drop_gauge = 0;
        if( AbilityParam.AbilityCategory == Ability_Base.eAbilityType.Damage )
        {
            drop_gauge                   = ReduceHP( AttackUnit , AbilityParam , _HitCategory , is_barrier_effect );
        }
        
        isDamage                    = true                                  ;
        
        TotalDamage                 += drop_gauge                           ;
        
        // Energy balls come from non-skill hits taken by enemies outside Tutorial1. If the
        // tutorial check fails, the method returns before the damage effect coroutine is
        // restarted. None are spawned in either combine phase.
        if( _HitCategory != SpineManager.TagName.skhit ){
            if ( isEnemy && BattlePrePost.ModeDetail != BattlePrePost.eMode.Tutorial1 )
            {
                if( !b_Mgr.IsTutoEnergyBallOK() )
                {
                    return;
                }
                
                if( b_Mgr.state != BattleManager.State.CombineAttackPhase &&
                   b_Mgr.state != BattleManager.State.CombineAttackFinishPhase )
                {
                    // The ball starts at half the collider height, 0.3 lower on z. It is set up as
                    // TRANSFORM toward p_Con.TransformGaugeObj with 5, and is spawned the same way
                    // whether or not b_Mgr.isMultiPlay is set.
                    GameObject particleObj;
                    if( b_Mgr.isMultiPlay )
                    {
                        particleObj  = Instantiate( ParticleController.LoadParticle( Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_energyball") , transform.position , Quaternion.identity ) as GameObject;
                        if( particleObj != null )
                        {
                            Vector3 ball_pos = transform.position       ;
                            ball_pos.y += ( GetComponent<BoxCollider>().size.y / 2 );
                            ball_pos.z -= 0.3f                         ;
                            particleObj.transform.position = ball_pos   ;
                            particleObj.GetComponent<EnergyBallScript>().SetUp( EnergyBallScript.Type.TRANSFORM , this.gameObject , p_Con.TransformGaugeObj, 5 );
                        }
                        
                        // The gauge is raised by Define.ADD_TRANSFORM_GAUGE even if the ball
                        // failed to spawn. The returned value is stored on the ball when it
                        // exists.
                        float transform_gauge = b_Mgr.AddTransformGauge( Define.ADD_TRANSFORM_GAUGE );
                        if( particleObj != null )
                        {
                            particleObj.GetComponent<EnergyBallScript>().AddTransformValue = transform_gauge;
                        }
                    }
                    else
                    {
                        particleObj  = Instantiate( ParticleController.LoadParticle( Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_energyball") , transform.position , Quaternion.identity ) as GameObject;
                        if( particleObj != null )
                        {
                            Vector3 ball_pos = transform.position           ;
                            ball_pos.y += ( GetComponent<BoxCollider>().size.y / 2 );
                            ball_pos.z -= 0.3f                             ;
                            particleObj.transform.position = ball_pos       ;
                            particleObj.GetComponent<EnergyBallScript>().SetUp( EnergyBallScript.Type.TRANSFORM , this.gameObject , p_Con.TransformGaugeObj , 5 );
                        }
                        float transform_gauge = b_Mgr.AddTransformGauge( Define.ADD_TRANSFORM_GAUGE );
                        if( particleObj != null )
                        {
                            particleObj.GetComponent<EnergyBallScript>().AddTransformValue = transform_gauge;
                        }
                    }
                }
            }
        }
        // Any running DamageEffect is stopped before a new one starts, so repeated hits do not
        // stack the effect.
        if( DamageEffectCoroutine != null )
        {
            StopCoroutine( DamageEffectCoroutine );
        }
        DamageEffectCoroutine = DamageEffect( );
        StartCoroutine( DamageEffectCoroutine );
    }
    
    //ここに追加されたコンディション分の追加ダメージ処理がある
    public virtual void ConditionDamage( Condition_Base.UnitConditionParam p )
    {
        // Dead units take no condition damage.
        if( isDead )
		{
			return;
		}
			int pow;
			pow = 0;
			// 割合ダメージから算出
			pow = ConditionReduceHP( p );

			// 最低1は残して、0HPパターンはない
			if ( Param.HP - pow <= 0 ){
				// Keeps at least 1 HP. Example: HP 50 with pow 80 becomes pow 49, leaving 1 HP. A
				// unit already at 1 HP gets pow 0.
				pow = Param.HP-1;
			}

            // The clamped amount is what DamageDropCoins receives.
            DamageDropCoins( pow )          ;
    }

}
