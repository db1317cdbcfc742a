/*
 * Handles the combat visuals and bookkeeping for one unit, as one part of the partial Unit class.
 * It tracks the SP gauge and its ready flag, and tints the Spine skeleton for status conditions.
 * It also plays the hit-stop, damage-flash and afterimage coroutines and rolls critical hits. It
 * turns buff multipliers into percentage icons, diffs them against the last values, then creates
 * or updates the icons and recentres them. Finally it builds the timeline position icon and its
 * label. The buff lists and icon slots filled in Start, and the objects found in Init, must exist
 * before these methods run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;
using static Condition_Base;
using static Skill_Base;
using static Unit_Base;
using System;
using DG.Tweening;

public partial class Unit : MonoBehaviour
{
	/// <summary>
	/// Enemies and the first tutorial mode never gain SP. Gain is added to _spCont and mirrored
	/// into Param.SPGauge. It is capped at 1000, for example 950 + 80 stores 1000. Every call that
	/// reaches the cap sets SpOkFlg again and tells the player controller again that the unit is
	/// SP-ready.
	/// </summary>
	public void AddPlayerSPGauge(float add)
	{
		if (isEnemy)
			return;

		if (BattlePrePost.ModeDetail == BattlePrePost.eMode.Tutorial1)
			return;

		_spCont += add;
		Param.SPGauge = _spCont;

		if (_spCont >= 1000)
		{
			_spCont = 1000;
			Param.SPGauge = 1000f;

			SpOkFlg = true;
			p_Con.SetCharaSpReady(gameObject, true);
        }
	}
	/// <summary>
	/// Clears the ready flag and hides the max-gauge object, which Init assigns only for enemies.
	/// If Param.SPGauge is already at or below zero, the gauge is reset to 0. Otherwise the amount
	/// is subtracted with no lower clamp, so 300 - 500 stores -200, and the next call then resets
	/// it to 0.
	/// </summary>
	public void ReduceSPGauge(float reduce_gauge)
	{
		if(SPMaxGauge != null)
			SPMaxGauge.SetActive(false);
		SpOkFlg = false;

		if (Param.SPGauge <= 0)
		{
			_spCont = 0;
			Param.SPGauge = _spCont;
		}
		else
		{
			_spCont -= reduce_gauge;
			Param.SPGauge = _spCont;
		}
	}



	/// <summary>
	/// Plays the looping win motion and puts the unit in the SpCharge state with an aura. After 2
	/// seconds it returns to the looping wait motion and switches the battle manager back to
	/// BattlePhase.
	/// </summary>
	void EnemySPChargeMode()
	{
		_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.win, true);
		_unitState = eUnitState.SpCharge;
		isSPChargeMode = true;

		CreateAura();
		StartCoroutine(LanritecUtil.Instance.DelayAction(2.0f, () => {
			_unitState = eUnitState.Wait;
			_spineManager.SetUnitAnimation(SpineManager.eUnitMotion.wait, true);
			b_Mgr.state = BattleManager.State.BattlePhase;
		}));
	}

	/// <summary>
	/// The null guard keeps one aura per unit. The aura is parented to the unit, so it follows the
	/// unit, and it sits 0.5 above the unit's origin.
	/// </summary>
	public void CreateAura()
	{
		if (EffectAura == null)
		{
			EffectAura = Instantiate(ParticleController.LoadParticle(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_aura"), transform.position, Quaternion.identity) as GameObject;
			EffectAura.transform.parent = transform;
			EffectAura.transform.localPosition = new Vector3(0, 0.5f, 0);
		}
	}


	public float GetSpCount()
	{
		return _spCont;
	}


	/// <summary>
	/// Slows the attacker, the hit target and this unit's Spine effect clones to 0.1 speed for
	/// HitStopTime seconds, then restores 1.0. The clone list always comes from this unit's UnitSp
	/// component.
	/// </summary>
	public IEnumerator HitStop(GameObject AttackObj, GameObject HitObj, float HitStopTime)
	{
		AttackObj.GetComponent<SpineManager>().ChangeTimeScale(0.1f);
		HitObj.GetComponent<SpineManager>().ChangeTimeScale(0.1f);

		for(int i=0;i<GetComponent<UnitSp>().SpineEffectCloneObjects.Count; i++)
		{
			GetComponent<UnitSp>().SpineEffectCloneObjects[i].GetComponent<SkeletonAnimation>().timeScale = 0.1f;
		}

		yield return new WaitForSeconds(HitStopTime);

		// Unity's overloaded equality makes a destroyed unit compare equal to null. If the unit
		// was destroyed during the wait, the restore steps are skipped.
		if (this == null) {
			yield break;
		}

		AttackObj.GetComponent<SpineManager>().ChangeTimeScale(1f);

		for (int i = 0; i < GetComponent<UnitSp>().SpineEffectCloneObjects.Count; i++)
		{
			GetComponent<UnitSp>().SpineEffectCloneObjects[i].GetComponent<SkeletonAnimation>().timeScale = 1.0f;
		}

		HitObj.GetComponent<SpineManager>().ChangeTimeScale(1f);
	}
	/// <summary>
	/// Passing None, the default, means the tint for the condition last recorded by
	/// SetConditionColor is used. Only Burn, Freezing, Stan and Curse have a tint, and every other
	/// type gives white.
	/// </summary>
	public Color GetConditionColor(eConditionType type = eConditionType.None)
	{
		eConditionType cType;
		if(type == eConditionType.None)
		{
			cType = _lastCondition;
		} else 
		{
			cType = type;
		}
		
		
		switch (cType)
		{
		case eConditionType.Burn:
			return new Color(1.0f, 0.5f, 0.5f);
		case eConditionType.Freezing:
			return new Color(0.5f, 1.0f, 1.0f);
		case eConditionType.Stan:
			return new Color(1.0f, 1.0f, 0.5f);
		case eConditionType.Curse:
			return new Color(0.5f, 0.5f, 0.9f);
		default:
			return Color.white;
		}
	}
	public void SetConditionColor()
	{
		List<UnitConditionParam> paramList = GetComponent<UnitCondition>().UnitConditionParams;
		// Walks the list from the end, so the most recently listed active entry (Time > 0) among
		// the four tinted conditions wins. That entry is recorded in _lastCondition and applied at
		// full alpha.
		for (int i = paramList.Count - 1; i >= 0; i--)
		{
			if (paramList[i].Time > 0f)
			{
				switch (paramList[i].UnitBuffDebuff)
				{
				case eConditionType.Burn:
				case eConditionType.Freezing:
				case eConditionType.Stan:
				case eConditionType.Curse:
					_lastCondition = paramList[i].UnitBuffDebuff;
					Color c = GetConditionColor(paramList[i].UnitBuffDebuff);
					var obj = transform.FindChild ("UnitSkeletonAnimation").gameObject;

					_spineManager.SetSpineColor(obj, new Color(c.r, c.g, c.b, 1));
					return;
				}
			}
		}
		// Reached when no tinted condition is active, so the record is cleared and the skeleton
		// goes back to white.
		_lastCondition = eConditionType.None;
		Color a = GetConditionColor(eConditionType.None);
		var obj2 = transform.FindChild ("UnitSkeletonAnimation").gameObject;
		_spineManager.SetSpineColor(obj2, new Color(a.r, a.g, a.b, 1));
	}

	/// <summary>
	/// A dead unit only clears the update request. Multipliers become signed percentages, for
	/// example 1.25 gives 125 - 100 = 25 and 0.8 gives -20. Decoy, hide, reflection and regen are
	/// stored as raw counts or flags.
	/// </summary>
	public void CheckBuffIcon()
	{
		if (Param.HP <= 0)
		{
			isReqUpdateBuffIcon = false;
			return;
		}

		buff_value[(int)BuffIcon.eBuffIcon.Attack] = Mathf.RoundToInt(GetAttackBuff() * 100) - 100;
		buff_value[(int)BuffIcon.eBuffIcon.Defence] = Mathf.RoundToInt(GetDefenseBuff() * 100) - 100;
		buff_value[(int)BuffIcon.eBuffIcon.Speed] = Mathf.RoundToInt(GetSpeedBuff() * 100) - 100;
		buff_value[(int)BuffIcon.eBuffIcon.Blow] = Mathf.RoundToInt(GetBlowBuff() * 100) - 100;
		buff_value[(int)BuffIcon.eBuffIcon.CriticalChance] = Mathf.RoundToInt(GetCriticalBuff() * 100) - 100;
		buff_value[(int)BuffIcon.eBuffIcon.Decoy] = GetDecoy();
		buff_value[(int)BuffIcon.eBuffIcon.Hide] = GetHide();
		buff_value[(int)BuffIcon.eBuffIcon.Reflection] = GetReflectBuff();
		buff_value[(int)BuffIcon.eBuffIcon.Regen] = IsRegene() ? 1 : 0;


		// Changed slots are pushed to the icons before current_buff_value is overwritten below, so
		// UpdateBuffIcon still gets the previous value.
		for(int i=0; i<buff_value.Count; i++) 
		{
			if (buff_value[i] != current_buff_value[i])
			{
				UpdateBuffIcon(i, buff_value[i], current_buff_value[i]);
			}
		}
			

		for(int i=0; i<buff_value.Count; i++) 
		{
			current_buff_value[i] = buff_value[i];
		}
		BuffIconSort();

		isReqUpdateBuffIcon = false;
	}

	/// <summary>
	/// Counts the occupied icon slots and centres them horizontally at a spacing of 0.5 × 33 local
	/// units. With three icons, ic_right = -(2 × 0.5 / 2) = -0.5, which gives x positions -16.5, 0
	/// and 16.5. Empty slots take no space, and each icon keeps its y position.
	/// </summary>
	public void BuffIconSort()
	{
		float ic_size = 0.5f;
		int ic_max = 0;

		for (int i = 0; i < _buffIcon.Count; i++)
		{
			if (_buffIcon[i] != null)
			{
				ic_max++;
			}
		}

		// Half of the total span, taken as negative, so the row is centred on zero.
		float ic_right = -((ic_max - 1) * ic_size / 2);


		int ic_cnt = 0;



		for (int i = 0; i < _buffIcon.Count; i++)
		{
			if (_buffIcon[i] != null)
			{
				// Moves the parent of the BuffIcon's transform rather than the BuffIcon itself.
				_buffIcon[i].transform.parent.localPosition = new Vector3((ic_right + ic_cnt * ic_size ) * 33f, _buffIcon[i].transform.parent.localPosition.y, 0.0f);
				ic_cnt++;
			}
		}

		isReqSortBuffIcon = false;
	}

	/// <summary>
	/// Height of the box collider scaled by the unit's vertical scale, plus 0.65. Callers multiply
	/// this by 33 for the canvas.
	/// </summary>
	float GetIconHeight()
	{
		return GetComponent<BoxCollider>().size.y * transform.localScale.y + 0.65f;
	}

	/// <summary>
	/// Spawns the icon-in effect under Canvas/Buff above the unit at scale 33. The new BuffIcon is
	/// stored in the slot for its category. _buffIcon is created in Start with three slots, so the
	/// category index must be 0 to 2.
	/// </summary>
	public void CreateBuffIcon(BuffIcon.eBuffCate cate, BuffIcon.eBuffIcon type, int value)
	{

		float scaleFit = 33f;

		GameObject obj = Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_pow_up_in"), transform.position, Quaternion.identity) as GameObject;
		obj.transform.parent = transform.FindChild("Canvas/Buff");
		obj.transform.localPosition = new Vector3(0 * scaleFit, GetIconHeight() * scaleFit, -0f);
		obj.transform.localScale = new Vector3(scaleFit, scaleFit, scaleFit);
		obj.GetComponentInChildren<BuffIcon>().SetUpIcon(this, cate, type, value);

		_buffIcon[(int)cate] = obj.GetComponentInChildren<BuffIcon>();
	}

	/// <summary>
	/// The caller supplies the position. Both lists must be non-empty, because the first type and
	/// value pair is shown at once.
	/// </summary>
	public void CreateBuffLoopIcon(BuffIcon.eBuffCate cate, List<BuffIcon.eBuffIcon> type, List<int> value, Vector3 pos)
	{

		float scaleFit = 33f;

		GameObject obj = Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_pow_up_loop"), transform.position, Quaternion.identity) as GameObject;
		obj.transform.parent = transform.FindChild("Canvas/Buff");

		obj.transform.localPosition = pos;
		obj.transform.localScale = new Vector3(scaleFit, scaleFit, scaleFit);


		obj.GetComponentInChildren<BuffIcon>().SetUpIconLoop(this, cate, type, value);

		_buffIcon[(int)cate] = obj.GetComponentInChildren<BuffIcon>();
		_buffIcon[(int)cate].ChangeIcon(type[0], value[0]);
	}

	/// <summary>
	/// Spawns the icon-out effect showing the given sprite and empties the category slot. The next
	/// UpdateBuffIcon for that category then creates a fresh icon.
	/// </summary>
	public void RemoveBuffIcon(BuffIcon.eBuffCate cate, Sprite sprite)
	{
		float scaleFit = 33f;

		GameObject obj = Instantiate(Resources.Load(Define.BATTLE_PREFAB_EFFECT_PATH + "Eff_pow_up_out"), transform.position, Quaternion.identity) as GameObject;
		obj.transform.parent = transform.FindChild("Canvas/Buff");
		obj.transform.localPosition = new Vector3(0 * scaleFit, GetIconHeight() * scaleFit, -0f);

		obj.transform.localScale = new Vector3(scaleFit, scaleFit, scaleFit);
		obj.GetComponentInChildren<BuffIcon>().UpdateIcon(sprite);

		_buffIcon[(int)cate] = null;
	}



	/// <summary>
	/// Several icon types share one category slot. A live icon in the slot only has its value
	/// changed, and an empty slot gets a newly created icon.
	/// </summary>
	public void UpdateBuffIcon(int type, int now_buff, int current_buff)
	{
		BuffIcon.eBuffCate cate = BuffIcon.GetBuffCategory((BuffIcon.eBuffIcon)type);

		if (_buffIcon[(int)cate] != null)
		{
			_buffIcon[(int)cate].ChangeValueBuff((BuffIcon.eBuffIcon)type, now_buff);
		}
		else
		{
			CreateBuffIcon(cate, (BuffIcon.eBuffIcon)type, now_buff);
			return;
		}


	}

	/// <summary>
	/// Reseeds the global UnityEngine.Random state from the battle manager's seed and advances that
	/// seed. Each roll therefore follows the seed sequence, and every later use of
	/// UnityEngine.Random is affected too.
	/// </summary>
	public void ChecknIsCritical()
	{
		UnityEngine.Random.InitState(b_Mgr.RundumCriticalSeed);
		b_Mgr.AddRundumCriticalSeed();

		isCritical = false;
		// The cast truncates toward zero, unlike the rounding used for the buff icons.
		int buffValue = (int)(GetCriticalBuff() * 100) - 100;
		// The integer Range returns 0 to 99. With Critical 10 and a 1.2 multiplier (+20), rolls 0
		// to 30 are critical, which is 31 of the 100 outcomes.
		if (UnityEngine.Random.Range(0, 100) <= Param.Critical + buffValue)
		{
			isCritical = true;
			return;
		}
		else
		{
			isCritical = false;
		}
	}



	/// <summary>
	/// Waits three frames, then flashes the skeleton with the additive shader and restores the
	/// normal shader and the tint at full brightness.
	/// </summary>
	public IEnumerator DamageEffect()
	{
		float _fadeAlpha = 1;
		float fadeinterval = 0.1f;//点滅の時間

		GameObject UnitSkeletonObj = transform.FindChild("UnitSkeletonAnimation").gameObject;

		for (int i = 0; i < 3; i++) {
			//このメソッドを呼び出した次のフレームから3回繰り返します。
			yield return null;
		}
		//ダメージで白く点滅する

		_spineManager.SetShader(UnitSkeletonObj, AdditiveShader);

		// The tint is read once, so a condition that changes during the flash is replaced by this
		// color at the end.
		Color con_col = GetConditionColor();

		float time = 0;
		_fadeAlpha = 0.5f;
		// Each ramp stops once about 0.05 s has passed, but Lerp divides by the 0.1 s interval.
		// The rise therefore goes from 0.5 to only about 0.75, and the fall from 1 to about 0.75.
		while (time <= 0.05f)
		{
			time += Time.deltaTime;
			_fadeAlpha = Mathf.Lerp(0.5f, 1, time / fadeinterval);
			_spineManager.SetSpineColor(UnitSkeletonObj, new Color(con_col.r * _fadeAlpha, con_col.g * _fadeAlpha, con_col.b * _fadeAlpha, 1.0f));
			yield return null;
		}

		//つまり点滅時1.0fに戻ってから0.5fに戻る
		time = 0;
		while (time <= 0.05f)
		{
			time += Time.deltaTime;
			_fadeAlpha = Mathf.Lerp(1, 0.5f, time / fadeinterval);
			_spineManager.SetSpineColor(UnitSkeletonObj, new Color(con_col.r * _fadeAlpha, con_col.g * _fadeAlpha, con_col.b * _fadeAlpha, 1.0f));
			yield return null;
		}

		_spineManager.SetShader(UnitSkeletonObj, NormalShader);
		_spineManager.SetSpineColor(UnitSkeletonObj, new Color(con_col.r, con_col.g, con_col.b, 1.0f));

		yield return null;
	}

	/// <summary>
	/// Stops any running trail and destroys the seven clone objects, which are left over if a trail
	/// was cut short. A new trail starts only when StartFlg is true.
	/// </summary>
	void StartStepZanzou(bool StartFlg = false)
	{
		if (StepCoroutine != null)
		{
			StopCoroutine(StepCoroutine);
			StepCoroutine = null;
		}

		if (Zanzouobj != null)
		{
			Destroy(Zanzouobj);
		}

		if (Zanzouobj2 != null)
		{
			Destroy(Zanzouobj2);
		}

		if (Zanzouobj3 != null)
		{
			Destroy(Zanzouobj3);
		}

		if (Zanzouobj4 != null)
		{
			Destroy(Zanzouobj4);
		}

		if (Zanzouobj5 != null)
		{
			Destroy(Zanzouobj5);
		}

		if (Zanzouobj6 != null)
		{
			Destroy(Zanzouobj6);
		}

		if (Zanzouobj7 != null)
		{
			Destroy(Zanzouobj7);
		}

		if (StartFlg)
		{
			StepCoroutine = StepZanzou();
			StartCoroutine(StepCoroutine);
		}
	}

	/// <summary>
	/// Every 0.05 s it clones the skeleton child with no parent, at the unit's current world
	/// position, so the clones stay where they were spawned. Each clone has its red channel zeroed
	/// and is drawn at order -1 on the Character layer. Older clones fade in steps. After seven
	/// clones and seven waits (about 0.35 s) all of them are destroyed.
	/// </summary>
	IEnumerator StepZanzou()
	{
		// The facing is read once at the start, so a flip during the trail does not mirror the
		// clones made later.
		bool isFlipXFlg = _spineManager.GetFlipX();

		float DelayTime = 0.05f;
		Zanzouobj = GameObject.Instantiate<GameObject>(transform.FindChild("UnitSkeletonAnimation").gameObject);
		Zanzouobj.transform.position = transform.position;
		Zanzouobj.GetComponent<SkeletonAnimation>().skeleton.a = 0.2f;
		Zanzouobj.GetComponent<SkeletonAnimation>().skeleton.r = 0f;
		if (isFlipXFlg)
		{
			Zanzouobj.transform.localEulerAngles = new Vector3(0, 180, 0);
		}

		Zanzouobj.GetComponent<MeshRenderer>().sortingLayerName = "Character";
		Zanzouobj.GetComponent<MeshRenderer>().sortingOrder = -1;



		

		yield return new WaitForSeconds(DelayTime);

		Zanzouobj.GetComponent<SkeletonAnimation>().skeleton.a = 0.1f;
		Zanzouobj2 = GameObject.Instantiate<GameObject>(transform.FindChild("UnitSkeletonAnimation").gameObject);
		Zanzouobj2.transform.position = transform.position;
		Zanzouobj2.GetComponent<SkeletonAnimation>().skeleton.a = 0.5f;
		Zanzouobj2.GetComponent<SkeletonAnimation>().skeleton.r = 0f;
		Zanzouobj2.GetComponent<MeshRenderer>().sortingLayerName = "Character";
		Zanzouobj2.GetComponent<MeshRenderer>().sortingOrder = -1;
		if (isFlipXFlg)
		{
			Zanzouobj2.transform.localEulerAngles = new Vector3(0, 180, 0);
		}

		yield return new WaitForSeconds(DelayTime);

		Zanzouobj.GetComponent<SkeletonAnimation>().skeleton.a = 0.05f;
		Zanzouobj2.GetComponent<SkeletonAnimation>().skeleton.a = 0.3f;

		Zanzouobj3 = GameObject.Instantiate<GameObject>(transform.FindChild("UnitSkeletonAnimation").gameObject);
		Zanzouobj3.transform.position = transform.position;
		Zanzouobj3.GetComponent<SkeletonAnimation>().skeleton.a = 1f;
		Zanzouobj3.GetComponent<SkeletonAnimation>().skeleton.r = 0f;
		Zanzouobj3.GetComponent<MeshRenderer>().sortingLayerName = "Character";
		Zanzouobj3.GetComponent<MeshRenderer>().sortingOrder = -1;
		if (isFlipXFlg)
		{
			Zanzouobj3.transform.localEulerAngles = new Vector3(0, 180, 0);
		}
		yield return new WaitForSeconds(DelayTime);

		Zanzouobj.GetComponent<SkeletonAnimation>().skeleton.a = 0.005f;
		Zanzouobj2.GetComponent<SkeletonAnimation>().skeleton.a = 0.3f;
		Zanzouobj3.GetComponent<SkeletonAnimation>().skeleton.a = 0.5f;



		Zanzouobj4 = GameObject.Instantiate<GameObject>(transform.FindChild("UnitSkeletonAnimation").gameObject);
		Zanzouobj4.transform.position = transform.position;
		Zanzouobj4.GetComponent<SkeletonAnimation>().skeleton.a = 1f;
		Zanzouobj4.GetComponent<SkeletonAnimation>().skeleton.r = 0f;
		Zanzouobj4.GetComponent<MeshRenderer>().sortingLayerName = "Character";
		Zanzouobj4.GetComponent<MeshRenderer>().sortingOrder = -1;
		if (isFlipXFlg)
		{
			Zanzouobj4.transform.localEulerAngles = new Vector3(0, 180, 0);
		}
		yield return new WaitForSeconds(DelayTime);

		Zanzouobj2.GetComponent<SkeletonAnimation>().skeleton.a = 0.005f;
		Zanzouobj3.GetComponent<SkeletonAnimation>().skeleton.a = 0.03f;
		Zanzouobj4.GetComponent<SkeletonAnimation>().skeleton.a = 0.5f;


		Zanzouobj5 = GameObject.Instantiate<GameObject>(transform.FindChild("UnitSkeletonAnimation").gameObject);
		Zanzouobj5.transform.position = transform.position;
		Zanzouobj5.GetComponent<SkeletonAnimation>().skeleton.a = 1f;
		Zanzouobj5.GetComponent<SkeletonAnimation>().skeleton.r = 0f;
		Zanzouobj5.GetComponent<MeshRenderer>().sortingLayerName = "Character";
		Zanzouobj5.GetComponent<MeshRenderer>().sortingOrder = -1;
		if (isFlipXFlg)
		{
			Zanzouobj5.transform.localEulerAngles = new Vector3(0, 180, 0);
		}
		yield return new WaitForSeconds(DelayTime);

		Zanzouobj3.GetComponent<SkeletonAnimation>().skeleton.a = 0.005f;
		Zanzouobj4.GetComponent<SkeletonAnimation>().skeleton.a = 0.3f;
		Zanzouobj5.GetComponent<SkeletonAnimation>().skeleton.a = 0.7f;


		Zanzouobj6 = GameObject.Instantiate<GameObject>(transform.FindChild("UnitSkeletonAnimation").gameObject);
		Zanzouobj6.transform.position = transform.position;
		Zanzouobj6.GetComponent<SkeletonAnimation>().skeleton.a = 1f;
		Zanzouobj6.GetComponent<SkeletonAnimation>().skeleton.r = 0f;
		Zanzouobj6.GetComponent<MeshRenderer>().sortingLayerName = "Character";
		Zanzouobj6.GetComponent<MeshRenderer>().sortingOrder = -1;
		if (isFlipXFlg)
		{
			Zanzouobj6.transform.localEulerAngles = new Vector3(0, 180, 0);
		}
		yield return new WaitForSeconds(DelayTime);

		Zanzouobj4.GetComponent<SkeletonAnimation>().skeleton.a = 0.005f;
		Zanzouobj5.GetComponent<SkeletonAnimation>().skeleton.a = 0.3f;

		Zanzouobj7 = GameObject.Instantiate<GameObject>(transform.FindChild("UnitSkeletonAnimation").gameObject);
		Zanzouobj7.transform.position = transform.position;
		Zanzouobj7.GetComponent<SkeletonAnimation>().skeleton.a = 1f;
		Zanzouobj7.GetComponent<SkeletonAnimation>().skeleton.r = 0f;
		Zanzouobj7.GetComponent<MeshRenderer>().sortingLayerName = "Character";
		Zanzouobj7.GetComponent<MeshRenderer>().sortingOrder = -1;
		if (isFlipXFlg)
		{
			Zanzouobj7.transform.localEulerAngles = new Vector3(0, 180, 0);
		}

		yield return new WaitForSeconds(DelayTime);

		Zanzouobj5.GetComponent<SkeletonAnimation>().skeleton.a = 0.03f;

		Destroy(Zanzouobj);
		Destroy(Zanzouobj2);
		Destroy(Zanzouobj3);
		Destroy(Zanzouobj4);
		Destroy(Zanzouobj5);
		Destroy(Zanzouobj6);
		Destroy(Zanzouobj7);

		yield break;




	}


	/// <summary>
	/// A null obj means this unit. The recursive call uses the default for needSetChildrens, so
	/// when children are included the whole subtree is relabelled.
	/// </summary>
	public void SetLayer(int layerNo, GameObject obj = null, bool needSetChildrens = true)
	{
		if (obj == null)
		{
			obj = this.gameObject;
		}
		obj.layer = layerNo;
		if (!needSetChildrens)
		{
			return;
		}
		foreach (Transform subT in obj.transform)
		{
			SetLayer(layerNo, subT.gameObject);
		}
	}

	public void SetEnableTurnIcon(bool enable)
	{
	}

	/// <summary>
	/// The timeline bar is looked up on every call, but the icon itself is created only once. Its
	/// texture and frame are sized to their pixels, and it starts hidden.
	/// </summary>
	public void MakePosIconObj(Texture iconTex, Vector3 firstPosition)
	{
		_atkPosBarObj = GameObject.FindGameObjectWithTag("UIRoot").transform.Find("Top UIs/TimeLine").gameObject;
		if (_atkPosIconInstance != null)
		{
			return;
		}
		_atkPosIconInstance = NGUITools.AddChild(_atkPosBarObj.transform.Find("TimeLineGauge").gameObject, _atkPosIconPref);
		_atkPosIconInstance.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = iconTex;
		_atkPosIconInstance.transform.FindChild("Texture").GetComponent<UITexture>().MakePixelPerfect();
		_atkPosIconInstance.transform.FindChild("Icon").GetComponent<UITexture>().MakePixelPerfect();

		//★行動順アイコン処理★位置はゲージの長さと合わせて使用
		firstPosition.x = (float)POSGAUGE_WIDTH - POSGAUGE_DIFF * firstPosition.x - 2.0f + POSGAUGE_OFFSET;
		if (isEnemy)
		{
			firstPosition.y = firstPosition.y - 35;
		}
		else
		{
			//味方の場合野数字だけ上げる（攻撃順アイコンの表示の都合上）
			firstPosition.y = firstPosition.y + 35;		//行動順アイコンのy座標を21→35に変更（数字半分分表示させたい）
		}
		_atkPosIconInstance.transform.localPosition = firstPosition;


		//instans時にキャラクターのアイコンタコを光らせる処理
		int arry = 0;
		// The array is sized to the icon's child count and filled in transform order.
		timeline_icon = new UITexture[_atkPosIconInstance.transform.childCount];
		foreach (Transform subT in _atkPosIconInstance.transform)
		{
			timeline_icon[arry] = subT.GetComponent<UITexture>();
			arry++;
		}

		//タコ光らせ横の変数を代入
		if (isEnemy)
		{
		// Depth is 1000 - x plus 250 for enemies or plus 50 for allies. An icon further left draws
		// on top, and at x 333 an enemy gets 917 while an ally gets 717.
		for (int i = 0; i < timeline_icon.Length; i++)
		{
				timeline_icon[i].depth = 1000 - (int)(firstPosition.x) + 250;
			}
		}
		else
		{
			for (int i = 0; i < timeline_icon.Length; i++)
			{
				timeline_icon[i].depth = 1000 - (int)(firstPosition.x) + 50;
			}
		}

		_atkPosIconInstance.SetActive(false);
	}

	/// <summary>
	/// This and UpdateIconObj use _atkPosIconInstance, so MakePosIconObj must have run first.
	/// </summary>
	public void SetPhotonViewIconID(int PhotonViewID)
	{
		_atkPosIconInstance.GetComponent<PhotonView>().viewID = PhotonViewID;
	}
	public void UpdateIconObj(Texture iconTex)
	{
		_atkPosIconInstance.transform.FindChild("Texture").GetComponent<UITexture>().mainTexture = iconTex;
		_atkPosIconInstance.transform.FindChild("Texture").GetComponent<UITexture>().MakePixelPerfect();
		_atkPosIconInstance.transform.FindChild("Icon").GetComponent<UITexture>().MakePixelPerfect();
	}


	/// <summary>
	/// Only enemies with a non-empty code get a label. It turns on the first child and the Text
	/// object, loading a texture named from the lowercased code or the fixed boss texture. Allies
	/// are left unchanged here.
	/// </summary>
	public void SetIconCode(string charCode)
	{
		if (isEnemy)
		{
			if (!string.IsNullOrEmpty(charCode))
			{
				_atkPosIconInstance.transform.GetChild(0).gameObject.SetActive(true);
				_atkPosIconInstance.transform.FindChild("Text").gameObject.SetActive(true);
				if (!isBoss)
				{
					_atkPosIconInstance.transform.FindChild("Text").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(Define.BATTLE_UI_TEXTURE_PATH + "UI/timeline_txt_" + charCode.ToLower());
					_atkPosIconInstance.transform.FindChild("Text").GetComponent<UITexture>().MakePixelPerfect();
				}
				else
				{
					_atkPosIconInstance.transform.FindChild("Text").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(Define.BATTLE_UI_TEXTURE_PATH + "UI/timeline_txt_boss");
					_atkPosIconInstance.transform.FindChild("Text").GetComponent<UITexture>().MakePixelPerfect();
				}
			}
		}
		else
		{
			if (b_Mgr.isMultiPlay)
			{
			}
		}
	}

	/// <summary>
	/// Uses reference equality to check whether this unit is in the given list. If it is, the same
	/// two objects are shown with the p1 label. An empty list returns without doing anything.
	/// </summary>
	public void SetIconCodePlayerMulti(List<GameObject> MyUnits)
	{
		//MyUnitは、一体だけか，三体だけ無いとおかしい
		if( MyUnits.Count == 0)
		{
			return;
		}

		bool foundMyUnit = false;
		for(int i=0;i<MyUnits.Count; i++)
		{
			if(gameObject == MyUnits[i])
			{
				foundMyUnit = true;
				break;
			}
		}
		if (foundMyUnit)
		{
			_atkPosIconInstance.transform.GetChild(0).gameObject.SetActive(true);
			_atkPosIconInstance.transform.FindChild("Text").gameObject.SetActive(true);
			_atkPosIconInstance.transform.FindChild("Text").GetComponent<UITexture>().mainTexture = Resources.Load<Texture>(Define.BATTLE_UI_TEXTURE_PATH + "UI/timeline_txt_p1");
			_atkPosIconInstance.transform.FindChild("Text").GetComponent<UITexture>().MakePixelPerfect();
		}
		

	}

}
