/*
 * Sets up and plays a unit's special-move presentation. InitData must run first. It finds the
 * player controller and battle manager by tag, fills SpData from either the controller's table or
 * DataMaster, picks up the two Spine child objects and creates a camera anchor. StartSpecialEffect
 * then reads SpData and those objects. It collects targets from the Unit's ability params, spawns
 * effect clones placed according to EffectPosType, and points the special camera's target
 * according to EffectCameraType.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitSp : MonoBehaviour
{

	PlayerController p_Con;												//!< プレイヤーコントローラー
	BattleManager b_Mgr;												//!< バトルマネージャー

	public SpecialData.Param SpData;									//!< スペシャルデータベース
	public GameObject SpineUnitObject;									//!< キャラクターのスパインオブジェクト
	public GameObject SpineEffectObject;								//!< エフェクトのスパインオブジェクト
	public List<GameObject> SpineEffectCloneObjects;					//!< エフェクトの複製
	public GameObject CameraPosObject;									//!< カメラ位置のダミーオブジェクト
	public Spine.Bone CameraPositionBone;								//!< カメラ位置のボーンを探して入れる

	/// <summary>
	///  アップデート
	/// </summary>
	void Update()
	{
	
	}

	/// <summary>
	///  スペシャルの初期化
	/// </summary>
	/// <param name="spID">スペシャルのID</param>
	public void InitData(int spID)
	{
		p_Con = GameObject.FindGameObjectWithTag("PlayerController").GetComponent<PlayerController>();
		if (p_Con == null)
		{
			// An early return here or below leaves SpineUnitObject, SpineEffectObject,
			// SpineEffectCloneObjects and CameraPosObject unassigned, and StartSpecialEffect uses
			// all of them.
			LanritecDebug.LogError(gameObject.name + " PlayerController取得失敗", "SpInit");
			return;
		}

		b_Mgr = GameObject.FindGameObjectWithTag("BattleManager").GetComponent<BattleManager>();
		if (b_Mgr == null)
		{
			LanritecDebug.LogError(gameObject.name + " BattleManager取得失敗", "SpInit");
			return;
		}

		if (DataCommon.Data.Common.NotCommApi)
		{
			// List.Find returns null when no entry has this ID, and that case is caught by the
			// SpData null check further down.
			SpData = p_Con.SpData.param.Find(delegate(SpecialData.Param item) { return item.ID == spID; });
		}
		else
		{
			// In this branch the fields are copied into the existing SpData object, and only when
			// a record with a matching id exists; with no match SpData keeps whatever it held
			// before.
			DataMaster.SpecialEffect data = DataMaster.mSpecialEffect.Find(delegate(DataMaster.SpecialEffect item) { return item.id == spID; });
		
			if (null != data)
			{
				SpData.ID = data.id;
				SpData.Name = data.name;
				SpData.Detail = data.detail;

				LanritecUtilSmallThings.Str2enum<Sp_Base.eEffectPosType>(data.EffectPosType, out SpData.EffectPosType, false);			// 演出の開始位置
				LanritecUtilSmallThings.Str2enum<Sp_Base.eEffectCameraType>(data.EffectCameraType, out SpData.EffectCameraType, false);	// カメラの移動先
				SpData.MethodName = data.method_name;									// 呼び出す演出メソッド名
				// A fresh three-slot array is built on every load, with slots 0 to 2 taken from
				// method_param_1 to method_param_3.
				SpData.MethodParam = new string[3];
				SpData.MethodParam[0] = data.method_param_1;							// 演出に用いるメソッドの引数１
				SpData.MethodParam[1] = data.method_param_2;							// 演出に用いるメソッドの引数２
				SpData.MethodParam[2] = data.method_param_3;							// 演出に用いるメソッドの引数３
			}
		}

		if(SpData == null)
		{
			LanritecDebug.LogError(gameObject.name + " データ取得失敗", "SpInit");
			return;
		}

		// The children are looked up by exact name; StartSpecialEffect needs both, one for the
		// camera bone and one as the template for the clones.
		SpineUnitObject = transform.FindChild("UnitSkeletonAnimation").gameObject;
		SpineEffectObject = transform.FindChild("EffectSkeletonAnimation").gameObject;
		SpineEffectCloneObjects = new List<GameObject>();

		// Created as a child at the unit's local origin; the camera cases later move it to
		// absolute world positions.
		CameraPosObject = new GameObject();
		CameraPosObject.name = "SPCameraObj";
		CameraPosObject.transform.parent = gameObject.transform;
		CameraPosObject.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	///  スペシャルの開始
	/// </summary>
	public void StartSpecialEffect()
	{
		// カメラの位置を決める時の為に、カメラアタッチボーンを取得
		CameraPositionBone = SpineUnitObject.GetComponent<SkeletonAnimation>().skeleton.FindBone("CameraPosBone");
		// Starting from an empty list keeps clone index n equal to target index n in the
		// per-target case below.
		SpineEffectCloneObjects.Clear();

		// Targets come only from ATK_A and Recovery abilities, and Contains stops a unit from
		// being added twice. For ATK_A, a target on the caster's own side is skipped; for example,
		// a player unit (isEnemy false) never collects another non-enemy unit. Recovery keeps
		// same-side targets.
		List<GameObject> targetslist = new List<GameObject>();
		foreach (Ability_Base.AbilityParam abl in this.GetComponent<Unit>().SpAbility.UnitAbilityParams)
		{
			if (abl.AbilityCategory == Ability_Base.eAbilityType.ATK_A
			|| abl.AbilityCategory == Ability_Base.eAbilityType.Recovery	// 回復魔法エフェクト対応とりあえずの対策
			)
			{
				for (int a = 0; a < GetComponent<Unit>()._attackTargetObjs.Count; a++)
				{
					for (int b = 0; b < GetComponent<Unit>()._attackTargetObjs[a].Count; b++)
					{
						if (!targetslist.Contains(GetComponent<Unit>()._attackTargetObjs[a][b]))
						{
							// とりあえずここで敵と敵、または仲間と仲間の組み合わせはcontinue
							if (abl.AbilityCategory == Ability_Base.eAbilityType.ATK_A && !GetComponent<Unit>().isEnemy && !GetComponent<Unit>()._attackTargetObjs[a][b].GetComponent<Unit>().isEnemy) continue;
							if (abl.AbilityCategory == Ability_Base.eAbilityType.ATK_A && GetComponent<Unit>().isEnemy && GetComponent<Unit>()._attackTargetObjs[a][b].GetComponent<Unit>().isEnemy) continue;

							targetslist.Add(GetComponent<Unit>()._attackTargetObjs[a][b]);
						}
					}
				}
			}
		}

		// 演出開始位置の設定
		switch (SpData.EffectPosType)
		{
			// ActiveUnit spawns no clones and leaves the original effect renderer as it is.
			case Sp_Base.eEffectPosType.ActiveUnit:
				break;
			case Sp_Base.eEffectPosType.TargetFriendAll:
				// A single clone is placed at a fixed x on the caster's own side: -3.5 for a
				// player caster, 3.5 for an enemy. TargetEnemyAll below uses the mirrored values.
				SpineEffectCloneObjects.Add(Instantiate(SpineEffectObject)); 
				SpineEffectCloneObjects[0].GetComponent<SkeletonAnimation>().loop = false;
				SpineEffectCloneObjects[0].layer = LayerMask.NameToLayer("SPObject");

				if (!GetComponent<Unit>().isEnemy)
				{
					SpineEffectCloneObjects[0].transform.position = new Vector3(-3.5f, 0, 0);
				}
				else
				{
					SpineEffectCloneObjects[0].transform.position = new Vector3(3.5f, 0, 0);
				}

				if (SpineEffectCloneObjects[0].GetComponent<MeshRenderer>().enabled == false) SpineEffectCloneObjects[0].GetComponent<MeshRenderer>().enabled = true;
				SpineEffectCloneObjects[0].GetComponent<SkeletonAnimation>().timeScale = 1;
				SpineEffectCloneObjects[0].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "01_spattack", false);

				// The template is hidden so that only the clone is drawn.
				SpineEffectObject.GetComponent<MeshRenderer>().enabled = false;
				break;
			case Sp_Base.eEffectPosType.TargetEnemyAll:
				SpineEffectCloneObjects.Add(Instantiate(SpineEffectObject)); 
				SpineEffectCloneObjects[0].GetComponent<SkeletonAnimation>().loop = false;
				SpineEffectCloneObjects[0].layer = LayerMask.NameToLayer("SPObject");
				
				if (!GetComponent<Unit>().isEnemy)
				{
					SpineEffectCloneObjects[0].transform.position = new Vector3(3.5f, 0, 0);
				}
				else
				{
					SpineEffectCloneObjects[0].transform.position = new Vector3(-3.5f, 0, 0);
				}

				if (SpineEffectCloneObjects[0].GetComponent<MeshRenderer>().enabled == false) SpineEffectCloneObjects[0].GetComponent<MeshRenderer>().enabled = true;
				SpineEffectCloneObjects[0].GetComponent<SkeletonAnimation>().timeScale = 1;
				SpineEffectCloneObjects[0].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "01_spattack", false);

				SpineEffectObject.GetComponent<MeshRenderer>().enabled = false;
				break;
			case Sp_Base.eEffectPosType.TargetFrienIndividual:
			case Sp_Base.eEffectPosType.TargetEnemy:
			case  Sp_Base.eEffectPosType.TargetEnemyIndividual:
				// Each collected target gets one clone at its position, so an empty target list
				// spawns nothing.
				for (int n = 0; n < targetslist.Count; n++)
				{
					SpineEffectCloneObjects.Add(Instantiate(SpineEffectObject)); 
					SpineEffectCloneObjects[n].GetComponent<SkeletonAnimation>().loop = false;
					SpineEffectCloneObjects[n].layer = LayerMask.NameToLayer("SPObject");

					SpineEffectCloneObjects[n].transform.position = targetslist[n].transform.position;

					if (SpineEffectCloneObjects[n].GetComponent<MeshRenderer>().enabled == false) SpineEffectCloneObjects[n].GetComponent<MeshRenderer>().enabled = true;

					if (GetComponent<Unit>().isEnemy)
					{
						// Clones are flipped for enemy casters so that the animation faces the
						// other way.
						SpineEffectCloneObjects[n].GetComponent<SkeletonAnimation>().skeleton.flipX = true;
					}

					SpineEffectCloneObjects[n].GetComponent<SkeletonAnimation>().timeScale = 1;
					SpineEffectCloneObjects[n].GetComponent<SkeletonAnimation>().state.SetAnimation(0, "01_spattack", false);

					// A dead target's clone is deactivated rather than skipped, which keeps list
					// indices aligned with targetslist.
					if (targetslist[n].GetComponent<Unit>().isDead) SpineEffectCloneObjects[n].SetActive(false);
				}
				SpineEffectObject.GetComponent<MeshRenderer>().enabled = false;
				break;
		}

		// カメラ移動先の設定
		switch (SpData.EffectCameraType)
		{
			case Sp_Base.eEffectCameraType.AimingActivePlayer:
				// Each camera case assigns CameraTargetObject on the special camera's UISPScript;
				// a type with no case leaves it unchanged.
				Camera.main.GetComponent<CameraController>().SpecialCamera.GetComponent<UISPScript>().CameraTargetObject = p_Con.GetActiveUnit();
				break;
			case Sp_Base.eEffectCameraType.AimingBetweenActiveUnitAndTarget:
				// The anchor keeps the active unit's y and z and takes the midpoint in x. For
				// example, active x = -3 and target x = 4 give 0.5. This needs at least one
				// collected target.
				Vector3 newpos = new Vector3();
				newpos = p_Con.GetActiveUnit().transform.position;
				newpos.x = (p_Con.GetActiveUnit().transform.position.x + targetslist[0].transform.position.x) / 2;
				CameraPosObject.transform.position = newpos;
				Camera.main.GetComponent<CameraController>().SpecialCamera.GetComponent<UISPScript>().CameraTargetObject = CameraPosObject;
				break;
			case Sp_Base.eEffectCameraType.AimingTargetEnemy:
				// The camera aims at the first collected target, which is the first one found in
				// _attackTargetObjs order.
				Camera.main.GetComponent<CameraController>().SpecialCamera.GetComponent<UISPScript>().CameraTargetObject = targetslist[0];
				break;
			case Sp_Base.eEffectCameraType.AimingAllPlayer:
				// Fixed anchor positions by side: -2 for a player caster and 2.5 for an enemy
				// caster. AimingAllEnemy uses 2.5 and -1.5.
				if (!GetComponent<Unit>().isEnemy)
				{
					CameraPosObject.transform.position = new Vector3(-2f, 0, 0);
				}
				else
				{
					CameraPosObject.transform.position = new Vector3(2.5f, 0, 0);
				}
				Camera.main.GetComponent<CameraController>().SpecialCamera.GetComponent<UISPScript>().CameraTargetObject = CameraPosObject;
				break;
			case Sp_Base.eEffectCameraType.AimingAllEnemy:
				if (!GetComponent<Unit>().isEnemy)
				{
					CameraPosObject.transform.position = new Vector3(2.5f, 0, 0);
				}
				else
				{
					CameraPosObject.transform.position = new Vector3(-1.5f, 0, 0);
				}
				Camera.main.GetComponent<CameraController>().SpecialCamera.GetComponent<UISPScript>().CameraTargetObject = CameraPosObject;
				break;
			case Sp_Base.eEffectCameraType.AimingCameraPositionBone:
				// A null CameraPositionBone means no bone with that name was found in the unit
				// skeleton. In that case the camera falls back to the active unit; otherwise it
				// uses the bone's world position taken through the unit skeleton's transform.
				if (CameraPositionBone != null)
				{
					CameraPosObject.transform.position = CameraPositionBone.GetWorldPosition(SpineUnitObject.transform);
					Camera.main.GetComponent<CameraController>().SpecialCamera.GetComponent<UISPScript>().CameraTargetObject = CameraPosObject;
				}
				else
				{
					Camera.main.GetComponent<CameraController>().SpecialCamera.GetComponent<UISPScript>().CameraTargetObject = p_Con.GetActiveUnit();
				}
				break;
		}
	}
}
