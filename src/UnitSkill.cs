using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ユニットスキルClass
/// </summary>
public class UnitSkill : MonoBehaviour {
	
	// プレイヤーコントローラー
	private PlayerController p_Con;
	
	/// <summary>
	/// アクティブスキルリスト
	/// </summary>
	public List<ActiveSkillParam> ActiveSkillList = new List<ActiveSkillParam> ();
	
	/// <summary>
	/// パッシブスキルリスト
	/// </summary>
	public List<PassiveSkillParam> PassiveSkillList = new List<PassiveSkillParam> ();
	
	
	/// <summary>
	/// Awake this instance.
	/// 初期処理.
	/// </summary>
	void Awake(){
		
	}
	
	/// <summary>
	/// Start this instance.
	/// 初期化.
	/// </summary>
	void Start () {
		
		p_Con = GameObject.FindGameObjectWithTag ("PlayerController").GetComponent <PlayerController> ();
		if(p_Con == null){
			LanritecDebug.LogError (name + " PlayerController取得失敗", "SpInit");
			return;
		}
	}
	
	/// <summary>
	/// Gets the base atk up.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The base atk up.</returns>
	/// <param name="target">Target.</param>
	public int GetBaseAtkUp(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.ATK_UP, Skill_Base.eSkillCategory.W_UP, Skill_Base.eSkillCategory.T_UP);
		return up;
	}
	
	/// <summary>
	/// Gets the base def up.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The base def up.</returns>
	/// <param name="target">Target.</param>
	public int GetBaseDefUp(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DEF_UP, Skill_Base.eSkillCategory.W_UP, Skill_Base.eSkillCategory.T_UP);
		return up;
	}
	
	/// <summary>
	/// Gets the base vit up.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The base vit up.</returns>
	/// <param name="target">Target.</param>
	public int GetBaseVitUp(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.HP_UP);
		return up;
	}
	
	/// <summary>
	/// Gets the base spd up.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The base spd up.</returns>
	/// <param name="target">Target.</param>
	public int GetBaseSpdUp(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.SPD_UP, Skill_Base.eSkillCategory.T_UP);
		return up;
	}
	
	/// <summary>
	/// Gets the atk up.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The atk up.</returns>
	/// <param name="target">Target.</param>
	public int GetAtkUp(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.PINCH_DMG_UP, Skill_Base.eSkillCategory.PINCH_W_UP, Skill_Base.eSkillCategory.PINCH_T_UP);
		return up;
	}
	
	/// <summary>
	/// Gets the def up.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The def up.</returns>
	/// <param name="target">Target.</param>
	public int GetDefUp(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.PINCH_DEF_UP, Skill_Base.eSkillCategory.PINCH_W_UP, Skill_Base.eSkillCategory.PINCH_T_UP);
		return up;
	}
	
	/// <summary>
	/// Gets the spd up.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The spd up.</returns>
	/// <param name="target">Target.</param>
	public int GetSpdUp(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1,
			Skill_Base.eSkillCategory.PINCH_SPD_UP,
			Skill_Base.eSkillCategory.PINCH_T_UP);
		return up;
	}
	
	/// <summary>
	/// Gets the dmg up fire.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The dmg up fire.</returns>
	/// <param name="target">Target.</param>
	public int GetDmgUpFire(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DMG_UP_ATTR_FIRE);
		return up;
	}
	
	/// <summary>
	/// Gets the dmg up water.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The dmg up water.</returns>
	/// <param name="target">Target.</param>
	public int GetDmgUpWater(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DMG_UP_ATTR_WATER);
		return up;
	}
	
	/// <summary>
	/// Gets the dmg up wood.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The dmg up wood.</returns>
	/// <param name="target">Target.</param>
	public int GetDmgUpWood(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DMG_UP_ATTR_WOOD);
		return up;
	}
	
	/// <summary>
	/// Gets the dmg up light.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The dmg up light.</returns>
	/// <param name="target">Target.</param>
	public int GetDmgUpLight(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DMG_UP_ATTR_LIGHT);
		return up;
	}
	
	/// <summary>
	/// Gets the dmg up dark.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The dmg up dark.</returns>
	/// <param name="target">Target.</param>
	public int GetDmgUpDark(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DMG_UP_ATTR_DARK);
		return up;
	}
	
	/// <summary>
	/// Gets the weak boost.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The weak boost.</returns>
	/// <param name="target">Target.</param>
	public int GetWeakBoost(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.WEAK_BOOST);
		return up;
	}
	
	/// <summary>
	/// Gets the rgst up fire.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst up fire.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstUpFire(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DMG_CUT_ATTR_FIRE);
		return up;
	}
	
	/// <summary>
	/// Gets the rgst up water.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst up water.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstUpWater(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DMG_CUT_ATTR_WATER);
		return up;
	}
	
	/// <summary>
	/// Gets the rgst up wood.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst up wood.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstUpWood(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DMG_CUT_ATTR_WOOD);
		return up;
	}
	
	/// <summary>
	/// Gets the rgst up light.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst up light.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstUpLight(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DMG_CUT_ATTR_LIGHT);
		return up;
	}
	
	/// <summary>
	/// Gets the rgst up dark.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst up dark.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstUpDark(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.DMG_CUT_ATTR_DARK);
		return up;
	}
	
	/// <summary>
	/// Gets the rgst reflect.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst reflect.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstReflect(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.REFRECT_JAMMER);
		return up;
	}
	
	/// <summary>
	/// Gets the revive.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The revive.</returns>
	/// <param name="target">Target.</param>
	public int GetRevive(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.RESURRECTION);
		return up;
	}
	
	public void SetReviveEnd(Skill_Base.eTargetType target) {
		List<PassiveSkillParam> o = GetSkills(Skill_Base.eSkillCategory.RESURRECTION, Skill_Base.eTargetType.Fr_Single);
		foreach(PassiveSkillParam p in o) {
			p.SkillPow = 0;
		}
	}
	/// <summary>
	/// Gets the SP charge.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The SP charge.</returns>
	/// <param name="target">Target.</param>
	public int GetSPCharge(Skill_Base.eTargetType target){
		int up = 0;
		up = GetSkillPow(target, -1, Skill_Base.eSkillCategory.SP_CHARGE_UP);
		return up;
	}
	
	/// <summary>
	/// Gets the rgst burn.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst burn.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstBurn(Skill_Base.eTargetType target){
		int rgst = 0;
		rgst = GetSkillPow(target, -1, Skill_Base.eSkillCategory.RESIST_BURN);
		return rgst;
	}
	
	/// <summary>
	/// Gets the rgst freeze.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst freeze.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstFreeze(Skill_Base.eTargetType target){
		int rgst = 0;
		rgst = GetSkillPow(target, -1, Skill_Base.eSkillCategory.RESIST_FREEZ);
		return rgst;
	}
	
	/// <summary>
	/// Gets the rgst stun.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst stun.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstStun(Skill_Base.eTargetType target){
		int rgst = 0;
		rgst = GetSkillPow(target, -1, Skill_Base.eSkillCategory.RESIST_STUN);
		return rgst;
	}
	
	/// <summary>
	/// Gets the rgst curse.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst curse.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstCurse(Skill_Base.eTargetType target){
		int rgst = 0;
		rgst = GetSkillPow(target, -1, Skill_Base.eSkillCategory.RESIST_CURSE);
		return rgst;
	}
	
	/// <summary>
	/// Gets the rgst debuf.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The rgst debuf.</returns>
	/// <param name="target">Target.</param>
	public int GetRgstDebuf(Skill_Base.eTargetType target){
		int rgst = 0;
		rgst = GetSkillPow(target, -1, Skill_Base.eSkillCategory.RESIST_DEBUF);
		return rgst;
	}
	
	/// <summary>
	/// Gets the over heal.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The over heal.</returns>
	/// <param name="target">Target.</param>
	public int GetOverHeal(Skill_Base.eTargetType target){
		int heal = 0;
		heal = GetSkillPow(target, -1, Skill_Base.eSkillCategory.OVER_HEALING);
		return heal;
	}
	
	/// <summary>
	/// Gets the first hate.
	/// ver3.1.0 スキル効果の集計を合成へ移行
	/// </summary>
	/// <returns>The first hate.</returns>
	/// <param name="target">Target.</param>
	public int GetFirstHate(Skill_Base.eTargetType target){
		int first = 100;
		// デコイ
		first += GetSkillPow(target, -1, Skill_Base.eSkillCategory.FIRST_DECOY);
		// 潜伏
		first -= GetSkillPow(target, -1, Skill_Base.eSkillCategory.FIRST_HIDE);
		return first;
	}

	/// <summary>
	/// スキルを取得
	/// </summary>
	/// <returns>The skills.</returns>
	/// <param name="cat">Cat.</param>
	/// <param name="target">Target.</param>
	public List<PassiveSkillParam> GetSkills(Skill_Base.eSkillCategory cat,Skill_Base.eTargetType target){
		List<PassiveSkillParam> list = new List<PassiveSkillParam > ();
		foreach (PassiveSkillParam p in PassiveSkillList) {
			if (p.SkillCategory == cat && p.TargetType == target && IsActive (p)) {
				list.Add (p);
			}
		}
		return list;
	}
	/// <summary>
	/// スキルパワーを取得
	/// pram_idx 	0以上：パラメータ番号指定 0未満：SkillPow指定
	/// cats: 可変長引数
	/// </summary>
	/// <returns>The skill pow.</returns>
	/// <param name="target">Target.</param>
	/// <param name="param_idx">Parameter. 0以上：パラメータ番号指定 0未満：SkillPow指定</param>
	/// <param name="cats">Cats.</param>
	public int GetSkillPow(Skill_Base.eTargetType target, int param_idx, params Skill_Base.eSkillCategory[] cats){
		int returnPow = 0;
		foreach (PassiveSkillParam p in PassiveSkillList) {
			foreach(Skill_Base.eSkillCategory cat in cats) {
				if (p.SkillCategory == cat && p.TargetType == target && IsActive (p)) {
					if(param_idx < 0) {
						returnPow += p.SkillPow;
					} else {
						returnPow += p.SkillParamsNum[param_idx];
					}
				}
			}
		}
		return (int)returnPow;
	}
	/// <summary>
	/// スキル有効判定 ver3.1.0
	/// 
	/// </summary>
	/// <returns>The active.</returns>
	/// <param name="p">P.</param>
	public bool IsActive(PassiveSkillParam p){
		switch (p.SkillCategory) {
		case Skill_Base.eSkillCategory.PINCH_DMG_UP:
		case Skill_Base.eSkillCategory.PINCH_DEF_UP:
		case Skill_Base.eSkillCategory.PINCH_W_UP:
		case Skill_Base.eSkillCategory.PINCH_SPD_UP:
		case Skill_Base.eSkillCategory.PINCH_T_UP:
			//HPの値はパラメータ0で取得
			if (gameObject.GetComponent<Unit> ().Param.MAXHP * p.SkillParamsNum [0] / 100 < gameObject.GetComponent<Unit> ().Param.HP) {
				return false;
			}
			break;
		}
		
		return true;
	}
	
	/// <summary>
	/// Converts the skill to ability.
	/// MasterにIDで対応しているので、IDを優先的に記載。
	/// もし、IDが存在しない場合、すべてに値は入らないよう指定
	/// </summary>
	/// <param name="ability">Ability.</param>
	/// <param name="skill">Skill.</param>
	public static void ConvSkillToAbility(ref UnitAbility ability, ActiveSkillParam skill){
		for (int i = 0; i < skill.SkillParamsNum.Count; i ++) {
		// 効果IDは0以上であること
			if (skill.SkillParamsNum [i] >= 0) {
			// 効果IDからMasterのアビリティを取得し、効果を追加
				DataMaster.Ability dataMasterAbility = DataMaster.mAbility.Find (delegate(DataMaster.Ability a) {
					return a.id == skill.SkillParamsNum [i];
				});
				if (dataMasterAbility == null) {
					continue;
				}
				
				Ability_Base.AbilityParam ap = new Ability_Base.AbilityParam ();
				ap.AbilityCategory = (Ability_Base.eAbilityType)System.Enum.Parse (typeof(Ability_Base.eAbilityType), dataMasterAbility.ability_category);
				ap.AbilityEffectName = dataMasterAbility.ability_effect_name;
				ap.RangeType = (Ability_Base.eRange)System.Enum.Parse (typeof(Ability_Base.eRange), dataMasterAbility.range_type);
				ap.TargetType = (Ability_Base.eTargetType)System.Enum.Parse (typeof(Ability_Base.eTargetType), dataMasterAbility.target_type);
				if(dataMasterAbility.attr_type == string.Empty){
					ap.TargetAttr = Unit_Base.eAttribute.None;
				}else{
					ap.TargetAttr = (Unit_Base.eAttribute)System.Enum.Parse (typeof(Unit_Base.eAttribute), dataMasterAbility.attr_type);
				}

			//ver3.2.3 アビリティレベルの対応
				//xyzwの計算
				ApiDef.LerpActiveSkill apiAS = ApiDef.LerpActiveSkillLevel(dataMasterAbility.id,skill.SkillLv,DataMaster.GetActiveSkillInfo(skill.SkillID).skill_max_level);
				ap.x = apiAS.x;
				ap.y = apiAS.y;
				ap.z = apiAS.z;
				ap.w = apiAS.w;
				
				ap.ability_id = skill.SkillParamsNum [i];
				
				ability.UnitAbilityParams.Add (ap);
			}
		}
		ability.RemNum = skill.SkillCount;
		ability.DefaultRemNum = skill.SkillCount;
	}
	
	/// <summary>
	/// スキルエフェクトを表示する
	/// </summary>
	/// <param name="_CameraType">Camera type.</param>
	public void StartSkillEffect(Skill_Base.eSkillCameraType _CameraType){
		
		// 攻撃対象のアビリティを取得
		List<GameObject> TargetObjects = new List<GameObject>();
		foreach(Ability_Base.AbilityParam obj in gameObject.GetComponent<Unit>().UseActiveSkill.UseAbility.UnitAbilityParams ){
			for(int i = 0; i < gameObject.GetComponent<Unit>()._attackTargetObjs.Count; i++){
				for(int j = 0; j < gameObject.GetComponent<Unit>()._attackTargetObjs[i].Count; j++){
					if(!TargetObjects.Contains(gameObject.GetComponent<Unit>()._attackTargetObjs[i][j])){
						if(obj.AbilityCategory == Ability_Base.eAbilityType.HEAL 
							&& gameObject.GetComponent<Unit>().isEnemy == false 
							&& gameObject.GetComponent<Unit>()._attackTargetObjs[i][j].GetComponent<Unit>().isEnemy == false){
							continue;
						}
						if(obj.AbilityCategory == Ability_Base.eAbilityType.HEAL 
							&& gameObject.GetComponent<Unit>().isEnemy == true
							&& gameObject.GetComponent<Unit>()._attackTargetObjs[i][j].GetComponent<Unit>().isEnemy == true){
							continue;
						}
						TargetObjects.Add(gameObject.GetComponent<Unit>()._attackTargetObjs[i][j]);
					}
				}
			}
		}
		switch(_CameraType){
		// 使用プレイヤーに焦点
		case Skill_Base.eSkillCameraType.AimingActivePlayer:
			Camera.main.GetComponent<CameraController>().ActiveSkillCameraPos = p_Con.GetActiveUnit ().transform.position;
			Camera.main.GetComponent<CameraController>().ActiveSkillOrthographicSize = 3.0f;
			break;
			
		// 使用プレイヤーと対象（対象が1体時のみ）の間
		case Skill_Base.eSkillCameraType.AimingBetweenActiveUnitAndTarget:
			Vector3 bet;
			bet = new Vector3();
			bet = p_Con.GetActiveUnit().transform.position;
			bet.x = (p_Con.GetActiveUnit().transform.position.x + TargetObjects[0].transform.position.x)/2;
			Camera.main.GetComponent<CameraController>().ActiveSkillCameraPos = bet
				;
			Camera.main.GetComponent<CameraController>().ActiveSkillOrthographicSize = 3.0f;
			break;
			
		// 攻撃対象に焦点
		case Skill_Base.eSkillCameraType.AimingTargetEnemy:
			Camera.main.GetComponent<CameraController>().ActiveSkillCameraPos = TargetObjects[0].transform.position;
			Camera.main.GetComponent<CameraController>().ActiveSkillOrthographicSize = 3.0f;
			break;
			
		// 攻撃を受けている全てのプレイヤーに焦点
		case Skill_Base.eSkillCameraType.AimingAllPlayer:
			if(!gameObject.GetComponent<Unit>().isEnemy){
				Camera.main.GetComponent<CameraController>().ActiveSkillCameraPos = new Vector3(-3.5f,0,0);
			}else{
				Camera.main.GetComponent<CameraController>().ActiveSkillCameraPos = new Vector3(3.5f,0,0);
			}
			Camera.main.GetComponent<CameraController>().ActiveSkillOrthographicSize = 3.5f;
			break;
	
		// 攻撃を受けている全ての敵に焦点
		case Skill_Base.eSkillCameraType.AimingAllEnemy:
			if(!gameObject.GetComponent<Unit>().isEnemy){
				Camera.main.GetComponent<CameraController>().ActiveSkillCameraPos = new Vector3(3.5f,0,0);
			}else{
				Camera.main.GetComponent<CameraController>().ActiveSkillCameraPos = new Vector3(-3.5f,0,0);
			}
			Camera.main.GetComponent<CameraController>().ActiveSkillOrthographicSize = 3.5f;
			break;
			
			// フィールド全域に焦点
		case Skill_Base.eSkillCameraType.AimingAll:
			Camera.main.GetComponent<CameraController>().ActiveSkillCameraPos = new Vector3(0,0,0);
			Camera.main.GetComponent<CameraController>().ActiveSkillOrthographicSize = Camera.main.GetComponent<CameraController>().ChangeCameraOrthographicSize;
			break;
		}
	}
	
	public void AllSkillCountRecovery () {
		Unit unit = gameObject.GetComponent<Unit> ();
		
		for (int i = 0; i < unit.activeSkillAbility.Count; i++) {
			unit.activeSkillAbility [i].RemNum = unit.activeSkillAbility [i].DefaultRemNum;
		}
	}
	
	/// <summary>
	/// アクティブスキルデータ保存クラス
	/// </summary>
	public class ActiveSkillParam {
		// 属性
		private Skill_Base.eSkillCameraType _SkillCameraType;
		private Skill_Base.eSkillActionType _SkillActionType;
		// value
		public int SkillID;
		public int SkillLv;
		public int SkillCount;
		public List<int> SkillParamsNum;
		public int SkillEffectTime;

		// get set value
		public Skill_Base.eSkillCameraType SkillCameraType {
			get {
				return _SkillCameraType;
			}
			set {
				_SkillCameraType = value;
			}
		}

		public Skill_Base.eSkillActionType SkillActionType {
			get {
				return _SkillActionType;
			}
			set {
				_SkillActionType = value;
			}
		}
		
	}
	
	/// <summary>
	/// スキルクラス
	/// ver3.1.1 枠使用数を廃止
	/// </summary>
	public class PassiveSkillParam {
		// 属性
		[SerializeField] private Skill_Base.eSkillCategory _SkillCategory;
		private Skill_Base.eTargetType _TargetType;
		// value
		public int SkillID;
		public List<int> SkillParamsNum;
		public int SkillPow;
		public int PowType;

		// get set value
		public Skill_Base.eSkillCategory SkillCategory {
			get {
				return _SkillCategory;
			}
			set {
				_SkillCategory = value;
			}
		}

		public Skill_Base.eTargetType TargetType {
			get {
				return _TargetType;
			}
			set {
				_TargetType = value;
			}
		}
	}
}
