/*
 * Applies HP changes to a battle unit: ability damage and heals, damage and heals from active
 * conditions, and rolls that queue new conditions. ReduceHP and the ability HealHP first build a
 * base value from the attacker's stats, chosen by the hit tag. They then apply multipliers and a
 * random ±1–9% swing, write Param.HP, and spawn floating text under _CnvsDamageObj. Every roll
 * first reseeds UnityEngine.Random from a seed held by b_Mgr and then calls that manager's
 * matching Add method, so results depend on the order of calls. Heals go through AddHP, which caps
 * HP but never lowers it.
 */
using System;
using System.Collections;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public partial class Unit : MonoBehaviour {
    /// <summary>
    /// Nets the unit's active debuff resistance from conditions whose Time is still above zero:
    /// each ResistDebuffUp adds its Pow1 and each ResistDebuffDown subtracts it. LotAbility
    /// subtracts the result from the success threshold of debuffs.
    /// </summary>
    public int GetResistDebuffBuff() {
        float buff = 0.0f;
        foreach (var sortBuffDebuff in this._baseCondition.UnitConditionParams) {
            if (sortBuffDebuff.UnitBuffDebuff == Condition_Base.eConditionType.ResistDebuffUp &&
                sortBuffDebuff.Time > 0) {
                buff += sortBuffDebuff.Pow1;
            }
        }

        foreach (var sortBuffDebuff in this._baseCondition.UnitConditionParams) {
            if (sortBuffDebuff.UnitBuffDebuff == Condition_Base.eConditionType.ResistDebuffDown &&
                sortBuffDebuff.Time > 0) {
                buff -= sortBuffDebuff.Pow1;
            }
        }
        // The cast truncates toward zero. For example, Up 15.5 with Down 5 gives 10, and a net of
        // -2.7 gives -2.
        return (int)buff;
    }

    /// <summary>
    /// Callers divide this w component by 100 and use it as a percentage of attack power. With
    /// AtkPower 500 and w 40 the base is 200.
    /// </summary>
    public float GetOffsetAtk(Ability_Base.AbilityParam AbilityParam) {
        return AbilityParam.w;
    }

    /// <summary>
    /// Raises HP by value, capped at the larger of MAXHP + OverHeal and MAXHP plus over_num percent
    /// of MAXHP.
    /// </summary>
    public void AddHP(int value, int over_num) {
        int hp = Param.HP + value;
        // The percentage uses integer division, so MAXHP 999 with over_num 15 allows 149 extra.
        // With MAXHP 1000, OverHeal 0 and over_num 20 the cap is 1200.
        int limitHp = Mathf.Max(Param.MAXHP + Param.OverHeal, Param.MAXHP + Param.MAXHP * over_num / 100);
        hp = Mathf.Min(hp, limitHp);
        // HP can only rise or stay the same. A negative value leaves it unchanged, and so does a
        // unit already above the cap: HP 1300 with cap 1200 stays 1300 instead of dropping to
        // 1200.
        Param.HP = Mathf.Max(hp, Param.HP);
    }

    /// <summary>
    /// Flat heal with no percentage overheal allowance. The text shows the requested amount even
    /// when the cap absorbs part of it.
    /// </summary>
    public void HealHP(int heal) {
        AddHP(heal, 0);

        var text = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "Damage/Heal"));
        text.transform.localScale *= 1.0f;
        text.GetComponent<Text>().text = heal.ToString();
        // worldPositionStays is false, so the text keeps its prefab layout relative to the damage
        // canvas.
        text.transform.SetParent(_CnvsDamageObj.transform, false);
        // The jitter draws from UnityEngine.Random's global state, which is not reseeded here.
        text.transform.localPosition = new Vector3(UnityEngine.Random.Range(-20f, 20f), UnityEngine.Random.Range(-30f, 10f), 0);
        // Every heal and damage method in this class sets this flag, except AddHP.
        isReqUpdateBuffIcon = true;
    }

    /// <summary>
    /// Heals this unit from an attacker's ability. rhit tags use RAtkPower and all other listed
    /// tags use AtkPower, each scaled by w/100. Tags not listed, such as the combine tags, leave
    /// the heal at 0.
    /// </summary>
    public void HealHP(GameObject AttackUnit, Ability_Base.AbilityParam AbilityParam, SpineManager.TagName _HitCategory) {
        Unit AttackUnitClass = AttackUnit.GetComponent<Unit>();
        int heal = 0;
        int baseDamageCalcDesign = 0;


        switch(_HitCategory) {
        case SpineManager.TagName.rhit:
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.RAtkPower * (AttackUnitClass.GetOffsetAtk(AbilityParam) / 100.0f));
            break;
        case SpineManager.TagName.rhit_last:
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.RAtkPower * (AttackUnitClass.GetOffsetAtk(AbilityParam) / 100.0f));
            break;
        case SpineManager.TagName.sthit:
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.AtkPower * (AttackUnitClass.GetOffsetAtk(AbilityParam) / 100.0f));
            break;
        case SpineManager.TagName.sthitlast:
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.AtkPower * (AttackUnitClass.GetOffsetAtk(AbilityParam) / 100.0f));
            break;
        case SpineManager.TagName.sphit:
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.AtkPower * (AttackUnitClass.GetOffsetAtk(AbilityParam) / 100.0f));
            // During a special hit, a unit that is not the active unit plays the win motion while
            // being healed.
            if (p_Con.GetActiveUnit() != gameObject) {
                _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.win, false);
            }

            break;
        case SpineManager.TagName.sphit_last:
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.AtkPower * (AttackUnitClass.GetOffsetAtk(AbilityParam) / 100.0f));
            if (p_Con.GetActiveUnit() != gameObject) {
                _spineManager.SetUnitAnimation(SpineManager.eUnitMotion.win, false);
            }

            break;
        case SpineManager.TagName.skhit:
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.AtkPower * (AttackUnitClass.GetOffsetAtk(AbilityParam) / 100.0f));
            break;
        }
        heal = baseDamageCalcDesign;

        //“sthit"通常攻撃ならタイミングによる修正はかけない。
        if(_HitCategory != SpineManager.TagName.sthit && _HitCategory != SpineManager.TagName.sthitlast) {
            // Applies the attacker's timing rate from its last timing, rounded up. For example,
            // 200 at rate 1.25 gives 250.
            heal = Mathf.CeilToInt(heal * b_Mgr.GetTimingDamageRate(AttackUnitClass.lastTiming));
        } else
        {
            // heal is already an int, so the ceiling changes nothing here.
            heal = Mathf.CeilToInt(heal);
        }

        // Reseeds from the heal seed before the coin flip. Range(0, 2) with int arguments returns
        // 0 or 1, so each branch has even odds.
        UnityEngine.Random.InitState(b_Mgr.RundumHealSeed);
        b_Mgr.AddRundumHealSeed();

        if (UnityEngine.Random.Range(0, 2) == 0) {
            // Reseeds again before the size roll, so the flip and the amount each use their own
            // seed value.
            UnityEngine.Random.InitState(b_Mgr.RundumHealSeed);
            b_Mgr.AddRundumHealSeed();
            // The int overload of Range excludes the upper bound. A heal of 200 draws from
            // Range(2, 18), adding 2 to 17. For a heal of 10 both bounds round up to 1, and Range
            // returns 1.
            heal += UnityEngine.Random.Range(Mathf.CeilToInt(heal * 0.01f), Mathf.CeilToInt(heal * 0.09f));
        } else
        {
            UnityEngine.Random.InitState(b_Mgr.RundumHealSeed);
            b_Mgr.AddRundumHealSeed();
            // Same roll but subtracted, so a heal of 200 ends between 183 and 198.
            heal -= UnityEngine.Random.Range(Mathf.CeilToInt(heal * 0.01f), Mathf.CeilToInt(heal * 0.09f));
        }

        // The ability's x component is passed as the overheal percentage above MAXHP.
        AddHP(heal, (int)AbilityParam.x);

        var text = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "Damage/Heal"));
        text.transform.localScale *= 1.0f;
        // Shows the rolled heal, not the HP actually gained after the cap.
        text.GetComponent<Text>().text = heal.ToString();
        text.transform.SetParent(_CnvsDamageObj.transform, false);
        // This jitter uses the Random state left by the last reseed.
        text.transform.localPosition = new Vector3(UnityEngine.Random.Range(-20f, 20f), UnityEngine.Random.Range(-30f, 10f), 0);

        var healEff = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_Kaifuku"));
        healEff.transform.position = transform.position;
        // Scales the heal effect through the unit's UnitCondition, with a size flag set to true
        // and this unit's enemy flag.
        this.GetComponent<UnitCondition>().SetParticleScale(healEff,this.GetComponent<UnitCondition>().CalcParticleSize(true), isEnemy);
        // Assigning parent keeps the world position, so the localPosition on the next line sets
        // the final placement relative to the unit.
        healEff.transform.parent = this.transform;
        healEff.transform.localPosition = new Vector3(0.5f, 1.0f, 0.0f);
        isReqUpdateBuffIcon = true;
    }


    /// <summary>
    /// Computes ability damage to this unit, applies it to Param.HP, applies reflect damage to the
    /// attacker, spawns the text, and returns the applied damage.
    /// </summary>
    public int ReduceHP(GameObject AttackUnit, Ability_Base.AbilityParam AbilityParam, SpineManager.TagName _HitCategory, bool is_barrier_effect) {
        Unit AttackUnitClass = AttackUnit.GetComponent<Unit>();
        int damage = 0;
        int reflect = 0;
        int baseDamageCalcDesign = 0;
        switch(_HitCategory) {
        case SpineManager.TagName.rhit:
            // Basic and ranged hit tags use the raw attack stat. Only the special and skill tags
            // scale by w/100.
            baseDamageCalcDesign = AttackUnitClass.Param.RAtkPower;
            break;
        case SpineManager.TagName.rhit_last:
            baseDamageCalcDesign = AttackUnitClass.Param.RAtkPower;
            break;
        case SpineManager.TagName.sthit:
            baseDamageCalcDesign = AttackUnitClass.Param.AtkPower;
            break;
        case SpineManager.TagName.sthitlast:
            baseDamageCalcDesign = AttackUnitClass.Param.AtkPower;
            break;
        case SpineManager.TagName.sphit:
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.AtkPower * (AttackUnitClass.GetOffsetAtk(AbilityParam) / 100.0f));
            break;

        case SpineManager.TagName.sphit_last:
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.AtkPower * (AttackUnitClass.GetOffsetAtk(AbilityParam) / 100.0f));
            break;
        case SpineManager.TagName.cmhit:
            // A combine hit uses 80% of AtkPower plus CAtkpower. For example, 500 and 300 give 400
            // + 300 = 700.
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.AtkPower * 0.8f + AttackUnitClass.Param.CAtkpower);
            break;
        case SpineManager.TagName.cmhit_last:
            //合体攻撃時の最後の全体ヒットは合体に参加したメンバー分の攻撃力の合計によってダメージを計算します。
            int sumCAtk = 0;
            int sumAtk = 0;
            // Sums the stats of every unit in the manager's combine list, truncating each 80%
            // share on its own. Atk 501 and 300 with CAtk 100 and 200 give 400 + 240 + 300 = 940.
            foreach (var sortCombinePlayerUnit in b_Mgr.CombineAttackPlayersUnits) {
                sumCAtk += sortCombinePlayerUnit.Key.Param.CAtkpower;
                //通常攻撃の８０％
                sumAtk += (int)(sortCombinePlayerUnit.Key.Param.AtkPower * 0.8f);
            }
            baseDamageCalcDesign = sumCAtk + sumAtk;
            break;
        case SpineManager.TagName.skhit:
            baseDamageCalcDesign = (int)(AttackUnitClass.Param.AtkPower * (AttackUnitClass.GetOffsetAtk(AbilityParam) / 100.0f));
            break;
        }

        //属性有利不利
        float rate = 0.0f;
        // A multiplier that enters the damage product with the buffs below. It uses this unit's
        // attribute together with both Unit components.
        rate = Unit_Base.ReturnAttributeRate(Param.UnitAttribute, AttackUnit.GetComponent<Unit>(), GetComponent<Unit>());

        //攻撃力バフ
        float offensivePowerBuff = AttackUnitClass.GetAttackBuff();

        //防御力バフ
        float defensePowerBuff = GetDefenseBuff();

        float timingBias = 1.0f;
        //スペシャルタイミングが成されていた場合は修正をかける。
        if (_HitCategory == SpineManager.TagName.sphit ||
            _HitCategory == SpineManager.TagName.sphit_last ||
            _HitCategory == SpineManager.TagName.rhit ||
            _HitCategory == SpineManager.TagName.rhit_last) {
            // Only special and ranged hits get the timing rate. Basic, skill and combine hits keep
            // 1.0.
            timingBias = b_Mgr.GetTimingDamageRate(AttackUnitClass.lastTiming);
        }

        float criticalBias = 1.0f;
        // Reads the attacker's isCritical flag at the time of this hit.
        if (AttackUnit.GetComponent<Unit>().isCritical) {
            //クリティカルが成されていた場合は倍率をかける
            criticalBias = Define.CRITICAL_DAMAGE_RATE;
        }


        // The boosted attack minus defense scaled by the defense buff, rounded up. Base 1000 ×
        // timing 1.2 with all other factors at 1, against defense 200, gives 1000. The result can
        // be zero or negative until the clamp below.
        damage = Mathf.CeilToInt((baseDamageCalcDesign * timingBias * offensivePowerBuff * criticalBias * rate)
                                 - (GetDefense() * defensePowerBuff));

        //合体攻撃中のスキル攻撃はダメージ補正をかけない。
        if(b_Mgr.isNowCombineAttack && (_HitCategory == SpineManager.TagName.rhit || _HitCategory == SpineManager.TagName.rhit_last)) {

        } else
        {
            // The random swing is skipped only for ranged hits during a combine attack. In that
            // case the damage seed is not advanced either.
            UnityEngine.Random.InitState(b_Mgr.RundumDamageSeed);
            b_Mgr.AddRundmDamageSeed();
            if(UnityEngine.Random.Range(0, 2) == 0)
            {
                // Uses the same two-reseed pattern as the heal: flip first, then amount. 1000
                // damage moves by 10 to 89.
                UnityEngine.Random.InitState(b_Mgr.RundumDamageSeed);
                b_Mgr.AddRundmDamageSeed();
                damage += UnityEngine.Random.Range(Mathf.CeilToInt(damage * 0.01f), Mathf.CeilToInt(damage * 0.09f));
            } else {
                UnityEngine.Random.InitState(b_Mgr.RundumDamageSeed);
                b_Mgr.AddRundmDamageSeed();
                damage -= UnityEngine.Random.Range(Mathf.CeilToInt(damage * 0.01f), Mathf.CeilToInt(damage * 0.09f));
            }
        }

        //ダメージカットの計算
        damage = damage * (100 - GetDamageCut()) / 100;
        // Runs after the damage cut percentage. A cut of 30 turns 1000 into 700. The clamp then
        // guarantees at least 1 damage before the barrier sees it.
        damage = Mathf.Clamp(damage, 1, 9999999);
        // Everything below uses the value BarrierEffect returns, including reflect and HP loss.
        damage = BarrierEffect(damage, is_barrier_effect);

        //反射ダメージの計算
        reflect = damage * GetReflectDamage(GetOffReflect()) / 100;
        // Reflect that would reach or pass the attacker's HP is cut to HP - 1. An attacker with 50
        // HP facing 80 reflect takes 49 and keeps 1.
        if (AttackUnitClass.Param.HP <= reflect) {
            reflect = AttackUnitClass.Param.HP - 1;
        }
        // The attacker's HP is lowered directly, without AddHP or any text on this line.
        AttackUnitClass.Param.HP -= reflect;

        //ダメージが決まる前に処理をしている箇所が存在しているため、以下の処理を導入する。
        if (b_Mgr.IsEnemyMustDie()) {
            // Forces a lethal hit after reflect has been computed, so reflect still uses the
            // damage before this override.
            damage = Param.HP;
        }

        //実際のダメージ時の処理
        Param.HP = Param.HP - damage;

        // Adds the damage to the attacker's ability for this hit tag, as a running total.
        UnitAbility target_ability = AttackUnit.GetComponent<Unit>().GetHitAbility(_HitCategory);
        target_ability.TotalDamage += damage;

        GameObject dmg;
        // This check only picks the text prefab and marker. -1 gives the large text at 0.8 scale,
        // 1 gives the high text at full scale, and any other value gives the medium text.
        int damageWaepon = Unit_Base.ReturnAttributeCompatibility(AttackUnit.GetComponent<Unit>().Param.UnitAttribute, Param.UnitAttribute);
        bool expect = false;
        if (damageWaepon == -1) {
            dmg = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "Damage/Damage_L"));
            dmg.transform.localScale *= 0.8f;

            // The marker appears only on enemy targets. The attacker's first-hit flags are cleared
            // only then, so hits on player units leave the flags set.
            if (AttackUnit.GetComponent<Unit>().SkAttackHitFlg || AttackUnit.GetComponent<Unit>().FirstStAttackHitFlg) {
                if (isEnemy) {
                    GameObject expectParticle = null;
                    expectParticle = Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_Nigate"), transform.position, Quaternion.identity) as GameObject;
                    expectParticle.transform.parent = dmg.transform;
                    // The offset comes from the text's world x minus 100, applied as a local
                    // position under the text.
                    expectParticle.transform.localPosition = new Vector3(dmg.transform.position.x - 100, dmg.transform.position.y, 0);
                    expectParticle.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    expect = true;

                    AttackUnit.GetComponent<Unit>().FirstStAttackHitFlg = false;
                    AttackUnit.GetComponent<Unit>().SkAttackHitFlg = false;
                }

            }
        } else if (damageWaepon == 1) {
            dmg = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "Damage/Damage_H"));
            dmg.transform.localScale *= 1.0f;

            if (AttackUnit.GetComponent<Unit>().SkAttackHitFlg || AttackUnit.GetComponent<Unit>().FirstStAttackHitFlg) {
                if (isEnemy) {
                    GameObject expectParticle = null;
                    expectParticle = Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_Tokui"), transform.position, Quaternion.identity) as GameObject;
                    expectParticle.transform.parent = dmg.transform;
                    expectParticle.transform.localPosition = new Vector3(dmg.transform.position.x - 100, dmg.transform.position.y, 0);
                    expectParticle.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    expect = true;
                    AttackUnit.GetComponent<Unit>().FirstStAttackHitFlg = false;
                    AttackUnit.GetComponent<Unit>().SkAttackHitFlg = false;
                }
            }
        } else {
            // In the neutral case the flags are cleared and expect is set for any target, but the
            // text only moves for enemies.
            if (AttackUnit.GetComponent<Unit>().SkAttackHitFlg || AttackUnit.GetComponent<Unit>().FirstStAttackHitFlg) {
                expect = true;
                AttackUnit.GetComponent<Unit>().FirstStAttackHitFlg = false;
                AttackUnit.GetComponent<Unit>().SkAttackHitFlg = false;
            }

            dmg = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "Damage/Damage_M"));
            dmg.transform.localScale *= 0.8f;
        }

        dmg.GetComponent<Text>().text = damage.ToString();
        dmg.transform.SetParent(_CnvsDamageObj.transform, false);

        //先制攻撃・奇襲時は表示位置を変更する。
        if (expect && isEnemy) {
            // Marked hits on enemies use a fixed spot derived from the BoxCollider size × 5. All
            // other hits get random jitter.
            dmg.transform.localPosition = new Vector3(-(GetComponent<BoxCollider>().size.x * 5.0f), GetComponent<BoxCollider>().size.y * 5.0f, 0);
        } else {
            dmg.transform.localPosition = new Vector3(UnityEngine.Random.Range(-10f, 40f), UnityEngine.Random.Range(-20f, 15f), 0);
        }

        // Moves the damage canvas, the text's new parent, onto the UnitUI layer.
        dmg.transform.parent.gameObject.SetLayer(LayerMask.NameToLayer("UnitUI"), true);

        if (reflect > 0) {
            // The reflect number goes on the attacker's canvas at the prefab's default position.
            var reflectDmg = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "Damage/Damage_M"));
            reflectDmg.GetComponent<Text>().text = reflect.ToString();
            reflectDmg.transform.SetParent(AttackUnitClass._CnvsDamageObj.transform, false);
        }

        if (!isEnemy) {
            // Player units earn SP from damage taken, scaled by their MAXHP.
            AddPlayerSPGauge(GetPlayerDefenseSP(damage));
        }

        // This runs before the overkill step, so a tutorial unit kept at 1 HP records no overkill.
        if (b_Mgr.IsTutoEnemyNotDeath(isEnemy) && Param.HP <= 0) {
            Param.HP = 1;
        }

        isReqUpdateBuffIcon = true;

        if (Param.HP <= 0) {
            // Stores the excess below zero and then clamps. HP -150 adds 150 to OverKillDamage and
            // leaves HP 0.
            OverKillDamage += -Param.HP;
            Param.HP = 0;
        }

        if(isEnemy)
        {
            // The tally and the return value are the full damage, which can exceed the HP the
            // target had left.
            b_Mgr.TotalDamage += damage;
        }

        return damage;
    }

    /// <summary>
    /// Rolls whether ability p puts a condition on this unit. On success the condition goes into
    /// rsvCondition with the caster id and ability type; it is not applied here.
    /// </summary>
    public void LotAbility(Ability_Base.AbilityParam p, int unit_id, int ability_type, bool force = false) {
        //任意の属性以外なら無視
        if (p.TargetAttr != 0 && p.TargetAttr != this.Param.UnitAttribute)
            return;

        int lotsDenominator = 0;

        float time = 0.0f;
        float pow1 = 0.0f;
        float pow2 = 0.0f;

        // A new param on every call, so each queued entry is a separate object. Categories not
        // listed keep None and queue nothing.
        Condition_Base.UnitConditionParam conditionParam = new Condition_Base.UnitConditionParam();
        conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.None;

        switch(p.AbilityCategory) {
        case Ability_Base.eAbilityType.Burn:
            // Status ailments use w minus the matching resistance as the threshold, with y as
            // pow1. w 60 against RegistBurn 20 gives 40.
            lotsDenominator = (int)(p.w) - this.Param.RegistBurn;
            time = p.x;
            pow1 = p.y;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.Burn;
            break;
        case Ability_Base.eAbilityType.Curse:
            lotsDenominator = (int)(p.w) - this.Param.RegistCurse;
            time = p.x;
            pow1 = p.y;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.Curse;
            break;
        case Ability_Base.eAbilityType.Freezing:
            lotsDenominator = (int)(p.w) - this.Param.RegistFreeze;
            time = p.x;
            pow1 = p.y;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.Freezing;
            break;
        case Ability_Base.eAbilityType.Stan:
            lotsDenominator = (int)(p.w) - this.Param.RegistStun;
            time = p.x;
            pow1 = p.y;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.Stan;
            break;
        case Ability_Base.eAbilityType.DamageDebuff:
            // Debuffs start from 100 and subtract the specific resistance, the condition net and
            // the general ResistDebuff. 10, 15 and 5 give 70.
            lotsDenominator = 100 - this.Param.RegistDamageDebuff - GetResistDebuffBuff() - this.Param.ResistDebuff;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.DamageDebuff;
            break;
        case Ability_Base.eAbilityType.SpeedDebuff:
            lotsDenominator = 100 - this.Param.RegistSpeedDebuff - GetResistDebuffBuff() - this.Param.ResistDebuff;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.SpeedDebuff;
            break;
        case Ability_Base.eAbilityType.DefenseDebuff:
            lotsDenominator = 100 - this.Param.RegistDefenseDebuff - GetResistDebuffBuff() - this.Param.ResistDebuff;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.DefenseDebuff;
            break;
        case Ability_Base.eAbilityType.KnockBackDebuff:
            lotsDenominator = 100 - GetResistDebuffBuff() - this.Param.ResistDebuff;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.KnockBackDebuff;
            break;
        case Ability_Base.eAbilityType.CriticalDebuff:
            lotsDenominator = 100 - this.Param.RegistCriticalDebuff - GetResistDebuffBuff() - this.Param.ResistDebuff;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.CriticalDebuff;
            break;

        case Ability_Base.eAbilityType.SpeedBuff:
            // Buffs and the other beneficial effects always use 100. Which of y, z and w fill pow1
            // and pow2 differs between categories.
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.SpeedBuff;
            break;
        case Ability_Base.eAbilityType.DamageBuff:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.DamageBuff;
            break;
        case Ability_Base.eAbilityType.DefenseBuff:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.DefenseBuff;
            break;
        case Ability_Base.eAbilityType.CriticalBuff:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.CriticalBuff;
            break;
        case Ability_Base.eAbilityType.KnockBackBuff:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.KnockBackBuff;
            break;
        case Ability_Base.eAbilityType.Barrier:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.Barrier;
            break;
        case Ability_Base.eAbilityType.BuffClear:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.BuffClear;
            break;
        case Ability_Base.eAbilityType.Decoy:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.Decoy;
            break;
        case Ability_Base.eAbilityType.Hide:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.Hide;
            break;
        case Ability_Base.eAbilityType.STRecovery:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.z;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.STRecovery;
            break;
        case Ability_Base.eAbilityType.Reflect:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.y;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.Reflect;
            break;
        case Ability_Base.eAbilityType.Regeneration:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.z;
            pow2 = p.w;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.Regeneration;
            break;
        case Ability_Base.eAbilityType.SPDown:
            lotsDenominator = 100 - this.Param.RegistSPDown;
            time = p.x;
            pow1 = p.w;
            pow2 = p.y;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.SPDown;
            break;
        case Ability_Base.eAbilityType.SPHeal:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.y;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.SPHeal;
            break;

        case Ability_Base.eAbilityType.ResisitDebuffUp:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.y;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.ResistDebuffUp;
            break;
        case Ability_Base.eAbilityType.ResisitDebuffDown:
            lotsDenominator = 100;
            time = p.x;
            pow1 = p.w;
            pow2 = p.y;

            conditionParam.UnitBuffDebuff = Condition_Base.eConditionType.ResistDebuffDown;
            break;
        }

        if (force == true) {
            // force sets the threshold to 100 and, below, the roll to -1, so the condition applies
            // whatever the resistances are.
            lotsDenominator = 100;
        }

        //確率（的な物）が成功したら受け取ったパラメーターをリストに
        if (conditionParam.UnitBuffDebuff != Condition_Base.eConditionType.None && lotsDenominator > 0) {
            int buffDriseLot;

            if (force == false) {
                UnityEngine.Random.InitState(b_Mgr.RundumEnchantSeed);
                b_Mgr.AddRundumEnchantSeed();
                // Draws 0 to 99. The seed advances only when a roll is made, not on forced or
                // skipped calls.
                buffDriseLot = UnityEngine.Random.Range(0, 100);
            } else {
                buffDriseLot = -1;
            }

            // The test is inclusive, so a threshold of 40 passes on 41 of the 100 outcomes, and 99
            // or above always passes. A threshold of 0 or less is already rejected by the check
            // above.
            if (buffDriseLot <= lotsDenominator) {
                conditionParam.Time = time;
                conditionParam.Pow1 = pow1;
                conditionParam.Pow2 = pow2;
                // Pow3 is always reset to 0 for conditions queued here.
                conditionParam.Pow3 = 0;

                conditionParam.enchanter_id = unit_id;
                conditionParam.type = ability_type;
                this.rsvCondition.Add(conditionParam);
            }
        }
    }


    /// <summary>
    /// 状態異常系以外のコンディションに支配権を取られないための処理
    /// 支配権を取る場合、Unitはまとめて処理を出来ないので注意
    /// </summary>
    public int ConditionReduceHP(Condition_Base.UnitConditionParam p) {
        // Only Burn deals damage, as Pow2 percent of MAXHP: MAXHP 2000 with Pow2 5 gives 100.
        // Other types deal 0 but still show a "0" text.
        int damage = 0;

        switch (p.UnitBuffDebuff) {
            case Condition_Base.eConditionType.Burn:
                damage = (int)(Param.MAXHP * p.Pow2 / 100.0f);
                break;
        }

        // Damage greater than the remaining HP leaves 1 HP instead. Damage exactly equal to HP
        // passes to the else branch and brings HP to 0.
        if (Param.HP < damage) {
            if (Param.HP > 0) {
                Param.HP = 1;
            }
        } else
        {
            Param.HP = Param.HP - damage;
        }

        var text = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "Damage/Damage_M"));
        // Shows the computed damage, which can be more than the HP actually lost.
        text.GetComponent<Text>().text = damage.ToString();
        text.transform.SetParent(_CnvsDamageObj.transform, false);
        text.transform.localPosition = new Vector3(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(20f, 25f), 0);

        text.transform.parent.gameObject.SetLayer(LayerMask.NameToLayer("UnitUI"), true);

        // Keeps HP from staying negative if it was already below zero on entry.
        if (Param.HP <= 0) {
            Param.HP = 0;
        }
        isReqUpdateBuffIcon = true;

        return damage;
    }

    /// <summary>
    /// Recovery, Regeneration and PRegeneration heal Pow1 percent of MAXHP. MAXHP 2000 with Pow1 3
    /// gives 60. Other types heal 0.
    /// </summary>
    public int ConditionRegeneHP(Condition_Base.UnitConditionParam p) {
        int heal = 0;

        switch (p.UnitBuffDebuff) {
        case Condition_Base.eConditionType.Recovery:
        case Condition_Base.eConditionType.Regeneration:
        case Condition_Base.eConditionType.PRegeneration:
            heal = (int)(Param.MAXHP * p.Pow1 / 100.0f);
            break;
        }

        // Goes through AddHP with no overheal percentage, so it is capped at MAXHP + OverHeal. The
        // returned value is the computed heal, not the HP actually gained.
        AddHP(heal, 0);

        var text = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_UI_PATH + "Damage/Heal"));
        text.GetComponent<Text>().text = heal.ToString();
        text.transform.SetParent(_CnvsDamageObj.transform, false);
        text.transform.localPosition = new Vector3(UnityEngine.Random.Range(-20f, 20f), UnityEngine.Random.Range(-30f, 10f), 0);
        isReqUpdateBuffIcon = true;

        return heal;
    }

    public float GetPlayerAttackSP() {
        // SP for an attack is (150 + SpGetPoint) times the SP buff. 50 points with a 1.2 buff give
        // 240.
        return (150 + Param.SpGetPoint) * GetSPBuff();
    }

    public float GetPlayerDefenseSP(int damage) {
        // Gives 500 SP per full MAXHP of damage taken. 200 damage on 1000 MAXHP is 0.1, which
        // becomes 100 SP.
        float defenceSp = (float)damage / (float)Param.MAXHP / 2.0f;
        return 1000 * defenceSp;
    }

    public float GetPlayerDeathSP() {
        return 100f;
    }

    public float GetPlayerDefeatSP() {
        // Three quarters of the death SP, which is 75.
        return GetPlayerDeathSP() * 0.75f;
    }

    void KnockBackEnemyUnit(float KnockBackParam) {
        // Stops any running Shake tween first, so it does not fight the knockback move.
        if (Shake != null && Shake.IsPlaying()) {
            Shake.Kill();
        }
        Hashtable ht = new Hashtable();
        // iTween calls the oncomplete handler by name, so this string must match the method name
        // below exactly.
        ht.Add("oncomplete", "KonckBackMoveEnd");
        ht.Add("easetype", iTween.EaseType.easeOutCubic);
        // Moves 2 units along x over 0.5 s. A flipped sprite is pushed toward +x, otherwise toward
        // -x.
        if (_spineManager.GetFlipX()) {
            ht.Add("x", this.transform.position.x + 2.0f);
        } else
        {
            ht.Add("x", this.transform.position.x - 2.0f);
        }
        ht.Add("time", 0.5f);
        iTween.MoveTo(gameObject, ht);
    }

    void KonckBackMoveEnd() {
        // Waits another 0.5 s after the move before returning the unit to Wait and calling
        // DamageEnd.
        StartCoroutine(LanritecUtil.Instance.DelayAction(0.5f, () => {
            _unitState = Unit_Base.eUnitState.Wait;
            DamageEnd();
        }));
    }

}
