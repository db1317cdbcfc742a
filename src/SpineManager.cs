/*
 * Drives two child Spine skeletons, one for the unit and one for an effect, and turns their
 * animation callbacks into C# events. LoadUnitAnimationStateData and LoadEffectAnimationStateData
 * must run first: they fill the animation arrays that SetUnitAnimation, SetEffectAnimation and
 * CheckAnimationName search, and record the durations of certain clips. ResetCallBack subscribes
 * the completion handlers, which map a finished clip name back to an end event and hide the effect
 * renderer. SetUnitAnimation attaches a per-track handler that turns keyframe event names into
 * sounds, hit stops, camera shakes, zooms and hit events. The remaining methods wrap flipping,
 * sorting, tint, alpha, material and time scale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using AnimationState = Spine.AnimationState;
using EventType = Spine.EventType;
using Animation = Spine.Animation;
using GameDataEditor;

public class SpineManager : MonoBehaviour
{
	/// <summary>
	/// Awake assigns this from the child named UnitSkeletonAnimation, so any value set in the
	/// Inspector is replaced.
	/// </summary>
	public GameObject UnitSkeletonObj;
	public GameObject EffectSkeletonObj;

	/// <summary>
	/// Cached in Awake; the Unit ones come from UnitSkeletonObj and the Effect ones from
	/// EffectSkeletonObj.
	/// </summary>
	SkeletonAnimation UnitSkeletonAnimation;
	SkeletonUtility UnitSkeletonUtility;
	SkeletonAnimation EffectSkeletonAnimation;

	MeshRenderer UnitMeshRenderer;
	MeshRenderer EffectMeshRenderer;

	/// <summary>
	/// LoadUnitAnimationStateData fills this with the skeleton's Animation objects, and it stays
	/// null until that load runs. Every unit clip lookup in this class searches it linearly.
	/// </summary>
	Animation[] UnitAnimationNames;
	/// <summary>
	/// Plays the same role for the effect skeleton and is filled by LoadEffectAnimationStateData.
	/// </summary>
	Animation[] EffectAnimationNames;

	/// <summary>
	/// Holds the loop flag of the last SetUnitAnimation call, including a call that returned early
	/// because its clip was not found.
	/// </summary>
	public bool isNowAnimationIsLoop;

	/// <summary>
	/// These are clip durations in seconds, copied by the two Load methods. A field keeps its
	/// previous value when its clip is absent from the skeleton data.
	/// </summary>
	public float RushAnimationTime;
	public float TransformAnimationTime;
	public float DownAnimationTime;
	public float SpecialAppearanceTime;
	public float WinAnimationTIme;
	public float SPAttackAnimationTime;
	public float ActiveSkillMotionTime;
	public float AppearanceEffectAnimationTime;
	public float CutInEffectAnimationTime;

	/// <summary>
	/// Holds the last motion requested. Setting UnitMotion alone does not change the clip that is
	/// playing.
	/// </summary>
	[SerializeField] eUnitMotion _UnitMotion;

	[SerializeField] eEffectMotion _EffectMotion;

	public eUnitMotion UnitMotion {
		get
		{
			return _UnitMotion;
		}
		set
		{
			_UnitMotion = value;
		}


	}

	public eEffectMotion EffectMotion {
		get
		{
			return _EffectMotion;
		}
		set
		{
			_EffectMotion = value;
		}
	}


	/// <summary>
	/// The unit track handler raises this for rhit, rhit_last, sthit and sthit_last keyframes. The
	/// two sthit events are raised only on tracks started as stattack.
	/// </summary>
	public delegate void HitDelegate(TagName _tag);
	public event HitDelegate AnimationHitEvent;

	/// <summary>
	/// Raised for sphit and sphit_last keyframes, and only on tracks started as spattack.
	/// </summary>
	public delegate void SPHitDelegate(TagName _tag);
	public event SPHitDelegate AnimationSPHitEvent;

	/// <summary>
	/// Raised for every keyframe event whose name begins with se, before the scene and battle
	/// checks decide whether the sound actually plays.
	/// </summary>
	public delegate void SEDelegate();
	public event SEDelegate AnimationSeEvent;

	/// <summary>
	/// OnCompleteUnitAnimation raises the end events below, each matched to one clip name.
	/// AnimationMoveEndEvent serves both the run clip and the move clip.
	/// </summary>
	public delegate void AnimationWaitEndDelegate();
	public event AnimationWaitEndDelegate AnimationWaitEndEvent;

	public delegate void AnimationMoveEndDelegate();
	public event AnimationMoveEndDelegate AnimationMoveEndEvent;

	public delegate void AnimationDashEndDelegate();
	public event AnimationDashEndDelegate AnimationDashEndEvent;

	public delegate void AnimationSAttackEndDelegate();
	public event AnimationSAttackEndDelegate AnimationSAttackEndEvent;

	public delegate void AnimationSPAttackEndDelegate();
	public event AnimationSPAttackEndDelegate AnimationSpAttackEndEvent;

	public delegate void AnimationRushEndDelegate();
	public event AnimationRushEndDelegate AnimationRushEndEvent;

	public delegate void AnimationDamageEndDelegate();
	public event AnimationDamageEndDelegate AnimationDamageEndEvent;

	/// <summary>
	/// OnCompleteUnitAnimation invokes this without an argument, so listeners receive instant as
	/// false.
	/// </summary>
	public delegate void AnimationDownEndDelegate(bool instant = false);
	public event AnimationDownEndDelegate AnimationDownEndEvent;

	/// <summary>
	/// OnCompleteUnitAnimation always passes a fixed 0.5 here.
	/// </summary>
	public delegate void AnimationTransformEndDelegate(float _time);
	public event AnimationTransformEndDelegate AnimationTransformEndEvent;

	public delegate void AnimationWinEndDelegate();
	public event AnimationWinEndDelegate AnimationWinEndEvent;

	public delegate void AnimationSkillEndDelegate();
	public event AnimationSkillEndDelegate AnimationSkillEndEvent;

	/// <summary>
	/// Raised after every unit clip completion, whether or not a specific end event matched.
	/// </summary>
	public delegate void AnimationEndDelegate();
	public event AnimationEndDelegate AnimationEndEvent;



	/// <summary>
	/// Each name is also a keyframe event name or prefix: the handler compares event names with
	/// ToString of these values, such as rhit. sthitlast is the one exception, raised for the event
	/// literally named sthit_last.
	/// </summary>
	public enum TagName{
		se = 1,
		vo = 2,
		rhit = 3,
		rhit_last = 4,
		sthit = 5,
		sthitlast = 6,
		sphit = 7,
		sphit_last = 8,
		cmhit = 9,
		cmhit_last = 10,
		skhit = 11,
		just = 12,
		hit_stopL = 13,
		hit_stopM = 14,
		hit_stopS = 15,
		camera_shakeL = 16,
		camera_shakeM = 17,
		camera_shakeS = 18,
		camera_zoomL = 19,
		camera_zoomM = 20,
		camera_zoomD = 21,
		camera_zoomS = 22,
	};

	/// <summary>
	/// The value and name together form the clip name: the value padded to two digits, an
	/// underscore, then the name. For example, stattack = 7 gives 07_stattack and dash2 = 14 gives
	/// 14_dash2, so renumbering a member changes which clip plays.
	/// </summary>
	public enum eUnitMotion {
		transform = 0,
		wait = 1,
		run = 2,
		damage = 3,
		move = 4,
		down = 5,
		win = 6,
		stattack = 7,
		spattack = 8,
		rush = 9,
		dash = 10,
		win2 = 11,
		damage2 = 12,
		skill = 13,
		dash2 = 14,
	};
	/// <summary>
	/// Effect clip names are built the same way; for example, skillup = 3 gives 03_skillup.
	/// </summary>
	public enum eEffectMotion {
		transform = 0,
		spattack = 1,
		skillattack = 2,
		skillup = 3,
		skilldown = 4,
	};

	/// <summary>
	/// Finds both children by exact name and caches their components. Only the unit child is asked
	/// for a SkeletonUtility, and FlipX and FlipY use that as their gate.
	/// </summary>
	void Awake()
	{
		UnitSkeletonObj = transform.FindChild("UnitSkeletonAnimation").gameObject;
		if (UnitSkeletonObj != null) {
			UnitSkeletonAnimation = UnitSkeletonObj.GetComponent<SkeletonAnimation> ();
			UnitSkeletonUtility = UnitSkeletonObj.GetComponent<SkeletonUtility> ();
			UnitMeshRenderer = UnitSkeletonObj.GetComponent<MeshRenderer> ();
		}

		EffectSkeletonObj = transform.FindChild ("EffectSkeletonAnimation").gameObject;
		if (EffectSkeletonObj != null) {
			EffectSkeletonAnimation = EffectSkeletonObj.GetComponent<SkeletonAnimation>();
			EffectMeshRenderer = EffectSkeletonObj.GetComponent<MeshRenderer> ();
		}
	}

	// Use this for initialization
	void Start()
	{
	}
	/// <summary>
	/// Reads all unit animations into UnitAnimationNames and copies the durations of six recognised
	/// clips into the timing fields. 00_transform fills both SpecialAppearanceTime and
	/// TransformAnimationTime.
	/// </summary>
	public void LoadUnitAnimationStateData()
	{
		AnimationStateData data = UnitSkeletonAnimation.skeletonDataAsset.GetAnimationStateData();
		UnitAnimationNames = null;
		UnitAnimationNames = data.skeletonData.Animations.Items;
		for (int i = 0; i < UnitAnimationNames.Length; i++) {
			switch(UnitAnimationNames[i].name)
			{
			case "00_transform":
				SpecialAppearanceTime = UnitAnimationNames [i].duration;
				TransformAnimationTime = UnitAnimationNames [i].duration;
				break;
			case "05_down":
				DownAnimationTime = UnitAnimationNames [i].duration;
				break;
			case "06_win":
				WinAnimationTIme = UnitAnimationNames [i].duration;
				break;
			case "08_spattack":
				SPAttackAnimationTime = UnitAnimationNames [i].duration;
				break;
			case "09_rush":
				RushAnimationTime = UnitAnimationNames [i].duration;
				break;
			case "13_skill":
				ActiveSkillMotionTime = UnitAnimationNames [i].duration;
				break;
			}
		}
	}
	/// <summary>
	/// Reads the effect animations into EffectAnimationNames, then uses the skeleton data asset's
	/// name to pick which timing field to fill. Two asset names fill AppearanceEffectAnimationTime
	/// and one fills CutInEffectAnimationTime, each from its 00_transform clip. For any other
	/// asset, only the array is refreshed.
	/// </summary>
	public void LoadEffectAnimationStateData()
	{
		AnimationStateData data = EffectSkeletonAnimation.skeletonDataAsset.GetAnimationStateData();
		EffectAnimationNames = null;
		EffectAnimationNames = data.skeletonData.Animations.Items;
		if(EffectSkeletonAnimation.skeletonDataAsset.name == "e_skeleton0_data")
		{
			for (int i = 0; i < EffectAnimationNames.Length; i++) {
				if(EffectAnimationNames[i].name == "00_transform")
				{
					AppearanceEffectAnimationTime = EffectAnimationNames [i].duration;
				}		
			}
		}
		else if(EffectSkeletonAnimation.skeletonDataAsset.name == "e_skeleton2_data")
		{
			for (int i = 0; i < EffectAnimationNames.Length; i++) {
				if(EffectAnimationNames[i].name == "00_transform")
				{
					AppearanceEffectAnimationTime = EffectAnimationNames [i].duration;
				}		
			}
		}
		else if(EffectSkeletonAnimation.skeletonDataAsset.name == "e_skeleton3_data")
		{
			for (int i = 0; i < EffectAnimationNames.Length; i++) {
				if(EffectAnimationNames[i].name == "00_transform")
				{
					CutInEffectAnimationTime = EffectAnimationNames [i].duration;
				}		
			}
		}
	}

	/// <summary>
	/// Removing each handler before adding it keeps repeated calls from stacking extra
	/// subscriptions, which would otherwise raise every end event more than once.
	/// </summary>
	public void ResetCallBack()
	{
		if (UnitSkeletonAnimation != null) {
			UnitSkeletonAnimation.state.Complete -= OnCompleteUnitAnimation;
			UnitSkeletonAnimation.state.Complete += OnCompleteUnitAnimation;
		}

		// The effect side is gated on its skeleton existing, the same check used by
		// SetEffectAnimation and the flip methods.
		if (EffectSkeletonAnimation.skeleton != null) {
			EffectSkeletonAnimation.state.Complete -= OnCompleteEffectAnimation;
			EffectSkeletonAnimation.state.Complete += OnCompleteEffectAnimation;
		}
	}

	/// <summary>
	/// Builds the clip name from the motion, confirms it exists in UnitAnimationNames, starts it on
	/// track 0 and attaches a keyframe handler to that track entry. The handler captures _state, so
	/// its hit checks see the motion this entry started with even after UnitMotion changes.
	/// </summary>
	public void SetUnitAnimation(eUnitMotion _state, bool isLoop){
		_UnitMotion = _state;
		isNowAnimationIsLoop = isLoop;
		string stateAnimationname;
		// For example, transform (0) gives 00_transform, damage (3) has one digit and gets a
		// leading 0 to give 03_damage, and skill (13) gives 13_skill.
		if ((int)_state == 0) {
			stateAnimationname = "00_" + _state.ToString ();
		} else {
			if ( ((int)_state).ToString().Length == 1) {
				stateAnimationname =  "0" +  ((int)_state).ToString () + "_" + _state.ToString ();
			} else {
				stateAnimationname =  ((int)_state).ToString () + "_" + _state.ToString ();
			}
		}
		bool isFoundAnimation = false;
		for (int i = 0; i < UnitAnimationNames.Length; i++) {
			if (UnitAnimationNames [i].name == stateAnimationname) {
				isFoundAnimation = true;
				break;
			}
		}
		// An unknown clip only logs a warning. _UnitMotion and the loop flag have already been
		// updated, and the playing animation is left as it is.
		if (!isFoundAnimation) {
			Debug.LogWarning (stateAnimationname + " is NotFound to ThisUnit");
			return;
		}

		TrackEntry trAnimation = UnitSkeletonAnimation.state.SetAnimation (0, stateAnimationname, isLoop);
		// Events are handled in this order: sound prefixes, then the scene and battle gates, then
		// timing input, hit stops, camera effects and hit tags. Most branches return once they
		// have acted. An event name shorter than two characters makes Substring throw.
		trAnimation.Event += delegate(AnimationState state, int trackIndex, Spine.Event e) {
			if (e.Data.name.Substring (0, 2) == TagName.se.ToString ()) {
				if(AnimationSeEvent != null)
				{
					AnimationSeEvent();
				}
				// Before battle setup ends, a sound plays only in SpineSampleScene, although
				// AnimationSeEvent has already been raised by this point.
				if (!GameManager.BattleInitEndFlg) {
					if (LanritecSceneManager.Instance.GetActiveScene().name != "SpineSampleScene") {
						return;
					}
				}
				// This one sound plays only while the owning Unit is in the Skill state, and is
				// skipped when there is no Unit component.
				if (e.Data.name == "se_ui_bt_021_s") {
					if (gameObject.GetComponent<Unit> () == null) {
						return;
					}
					if (gameObject.GetComponent<Unit> ().UnitState == Unit_Base.eUnitState.Skill) {
						LanritecSndChannel.Instance.PlaySE(e.Data.name, LanritecSndGroup.eSubGroup.Non);
					}
					return;
				}

				LanritecSndChannel.Instance.PlaySE(e.Data.name, LanritecSndGroup.eSubGroup.Non);
				return;
			}
			// Voice events bypass the scene and battle gates and play whenever they fire.
			if (e.Data.name.Substring (0, 2) == TagName.vo.ToString ()) {
				LanritecSndChannel.Instance.PlaySE(e.Data.name , LanritecSndGroup.eSubGroup.Non);
				return;
			}

			// Everything from here on affects gameplay, so it is ignored in SpineSampleScene and
			// before battle setup ends.
			if (LanritecSceneManager.Instance.GetActiveScene ().name == "SpineSampleScene") {
				return;
			}
			if (!GameManager.BattleInitEndFlg) {
				return;
			}
			// Timing input opens only for non-enemy units. The Unit's state picks which countdown
			// starts, and CombineAttack starts none.
			if (!gameObject.GetComponent<Unit> ().isEnemy) {    //エネミーは除外
				if (e.Data.name == "just") {
					if(gameObject.GetComponent<Unit>().UnitState == Unit_Base.eUnitState.Skill)
					{
						gameObject.GetComponent<Unit>().StartActiveSkillAttackCountDown();
					}
					else if(gameObject.GetComponent<Unit>().UnitState == Unit_Base.eUnitState.CombineAttack)	//連携
					{
						//何も処理しない

					}
					else if(gameObject.GetComponent<Unit>().UnitState == Unit_Base.eUnitState.Attack)	//通常攻撃
					{
						gameObject.GetComponent<Unit>().StartRushInputCount();
					}
					else	//通常攻撃（特攻？）
					{
						gameObject.GetComponent<Unit>().StartRushSpecialInputCount();
					}
				}
				// just_tuto reports the hit to the battle manager that the Unit references.
				if (e.Data.name == "just_tuto") {
					gameObject.GetComponent<Unit> ().BattleMgr.TutoAttackHit ();
				}
			}
				
			// The last argument to HitStop is 0.25, 0.5 or 1.0 for the S, M and L events. Nothing
			// happens when the Unit has no attack target.
			if (e.Data.name == "hit_stopS") {
				if (gameObject.GetComponent<Unit>().AttackTargetObj != null) {
					StartCoroutine (GetComponent<Unit>().HitStop (gameObject.GetComponent<Unit>().AttackTargetObj, this.gameObject, 0.25f));
				}
				return;
			}
			if (e.Data.name == "hit_stopM") {
				if (gameObject.GetComponent<Unit>().AttackTargetObj != null) {
					StartCoroutine (GetComponent<Unit>().HitStop (gameObject.GetComponent<Unit>().AttackTargetObj, this.gameObject, 0.5f));
				}
				return;
			}
			if (e.Data.name == "hit_stopL") {
				if (gameObject.GetComponent<Unit>().AttackTargetObj != null) {
					StartCoroutine (GetComponent<Unit>().HitStop (gameObject.GetComponent<Unit>().AttackTargetObj, this.gameObject, 1.0f));
				}
				return;
			}
			// Shake strength grows with the suffix. S passes 0.1 as the first three ShakeCamera
			// arguments and 0.25 as the last; M passes 0.25 and 0.5; L passes 0.5 and 1.0. The
			// special camera's background shakes with that last value.
			if (e.Data.name == "camera_shakeS") {
				Camera.main.GetComponent<CameraController>().ShakeCamera (0.1f, 0.1f, 0.1f, 0.25f);
				Camera.main.GetComponent<CameraController>().SpecialCamera.GetComponent<UISPScript>().ShakeSPBG(0.25f);
				return;
			}
			if (e.Data.name == "camera_shakeM") {
				Camera.main.GetComponent<CameraController>().ShakeCamera (0.25f, 0.25f, 0.25f, 0.5f);
				Camera.main.GetComponent<CameraController>().SpecialCamera.GetComponent<UISPScript>().ShakeSPBG(0.5f);
				return;
			}
			if (e.Data.name == "camera_shakeL") {
				Camera.main.GetComponent<CameraController>().ShakeCamera (0.5f, 0.5f, 0.5f, 1.0f);
				Camera.main.GetComponent<CameraController>().SpecialCamera.GetComponent<UISPScript>().ShakeSPBG(1.0f);
				return;
			}
			// Zoom events set SPOrthographicSize on the special camera to 4, 3, 2 or 1 for S, D, M
			// and L respectively.
			if (e.Data.name == "camera_zoomS") {
				Camera.main.GetComponent<CameraController> ().SpecialCamera.GetComponent<UISPScript> ().SPOrthographicSize = 4.0f;
				return;
			}
			if (e.Data.name == "camera_zoomD") {
				Camera.main.GetComponent<CameraController> ().SpecialCamera.GetComponent<UISPScript> ().SPOrthographicSize = 3.0f;
				return;
			}
			if (e.Data.name == "camera_zoomM") {
				Camera.main.GetComponent<CameraController> ().SpecialCamera.GetComponent<UISPScript> ().SPOrthographicSize = 2.0f;
				return;
			}
			if (e.Data.name == "camera_zoomL") {
				Camera.main.GetComponent<CameraController> ().SpecialCamera.GetComponent<UISPScript> ().SPOrthographicSize = 1.0f;
				return;
			}



			// rhit and rhit_last reach AnimationHitEvent whatever motion the track was started
			// with.
			if (e.Data.name == TagName.rhit.ToString ()) {
				if (AnimationHitEvent != null) {
					AnimationHitEvent (TagName.rhit);
				}
				return;
			}

			if (e.Data.name == TagName.rhit_last.ToString ()) {
				if (AnimationHitEvent != null) {
					AnimationHitEvent (TagName.rhit_last);
				}
				return;
			}
			// Straight-attack hits are forwarded only from tracks started as stattack. On any
			// other motion the event is consumed without effect.
			if (e.Data.name == TagName.sthit.ToString ()) {
				if (_state == eUnitMotion.stattack) {
					if (AnimationHitEvent != null) {
						AnimationHitEvent (TagName.sthit);
					}
				} 
				return;
			}


			// This compares against the literal sthit_last rather than TagName.sthitlast's own
			// name, yet listeners still receive TagName.sthitlast.
			if (e.Data.name == "sthit_last") {
				if (_state == eUnitMotion.stattack) {
					if (AnimationHitEvent != null) {
						AnimationHitEvent (TagName.sthitlast);
					}
				}
				return;
			}
			// Special-attack hits go through the separate AnimationSPHitEvent and require a track
			// started as spattack.
			if (e.Data.name == TagName.sphit.ToString ()) {
				if (_state == eUnitMotion.spattack) {
					if (AnimationSPHitEvent != null) {
						AnimationSPHitEvent (TagName.sphit);
					}
				}
				return;
			}
			if (e.Data.name == TagName.sphit_last.ToString ()) {
				if (_state == eUnitMotion.spattack) {
					if (AnimationSPHitEvent != null) {
						AnimationSPHitEvent (TagName.sphit_last);
					}
				}
				return;
			}
		};
	}


	/// <summary>
	/// Plays an effect clip on track 0 of the effect skeleton. Names are built as in
	/// SetUnitAnimation and checked against EffectAnimationNames, so LoadEffectAnimationStateData
	/// must have run first. Without an effect skeleton, nothing changes.
	/// </summary>
	public void SetEffectAnimation(eEffectMotion _state, bool isLoop){
		if (EffectSkeletonAnimation.skeleton == null) {
			return;
		}
				_EffectMotion = _state;
				// Shows the effect renderer, which OnCompleteEffectAnimation hides when a clip
				// finishes. The renderer and _EffectMotion are set before the name check, so both
				// stay set when the clip is not found.
				if(!EffectSkeletonObj.GetComponent<MeshRenderer>().enabled)
				{
					EffectSkeletonObj.GetComponent<MeshRenderer>().enabled = true;
				}
				string stateAnimationname = string.Empty;

				if ((int)_state == 0) {
					stateAnimationname = "00_" + _state.ToString ();
				} else {
					if ( ((int)_state).ToString().Length == 1) {
						stateAnimationname =  "0" +  ((int)_state).ToString () + "_" + _state.ToString ();
					} else {
						stateAnimationname =  ((int)_state).ToString () + "_" + _state.ToString ();
					}
				}

		if (!CheckAnimationName (stateAnimationname, true)) {
			return;
		}

				TrackEntry trAnimation = EffectSkeletonAnimation.state.SetAnimation (0, stateAnimationname, isLoop);
				trAnimation.Event += delegate(AnimationState state, int trackIndex, Spine.Event e) {
					if (e.Data.name == string.Empty) {
						return;
					}
					return;
				};


	}

	/// <summary>
	/// Maps the finished clip back to an end event by comparing state.ToString() with rebuilt clip
	/// names. ("0" + 1).ToString() is the string 01, so the first test is against 01_wait, while
	/// two-digit values use the number directly, as in 10_dash. win2 hits a branch that raises
	/// nothing, and unlisted clips such as damage2 and dash2 raise only AnimationEndEvent.
	/// </summary>
	void OnCompleteUnitAnimation(AnimationState state, int trackIndex, int loopCount){
		if (state.ToString () == ("0" + 1).ToString () + "_" + eUnitMotion.wait.ToString ()) {
			if (AnimationWaitEndEvent != null) {
				AnimationWaitEndEvent ();
			}
		} else if (state.ToString () == ("0" + 2).ToString () + "_" + eUnitMotion.run.ToString ()) {
			if (AnimationMoveEndEvent != null) {
				AnimationMoveEndEvent ();
			}
		} else if (state.ToString () == ("0" + 3).ToString () + "_" + eUnitMotion.damage.ToString ()) {
			if(AnimationDamageEndEvent != null)
			{
				AnimationDamageEndEvent ();
			}
		} else if (state.ToString () == ("0" + 4).ToString () + "_" + eUnitMotion.move.ToString ()) {
			if(AnimationMoveEndEvent != null)
			{
				AnimationMoveEndEvent ();
			}
		} else if (state.ToString () == ("0" + 5).ToString () + "_" + eUnitMotion.down.ToString ()) {
			if(AnimationDownEndEvent != null)
			{
				AnimationDownEndEvent ();
			}
		} else if (state.ToString () == ("0" + 6).ToString () + "_" + eUnitMotion.win.ToString ()) {
			if(AnimationWinEndEvent != null)
			{
				AnimationWinEndEvent ();
			}
		} else if (state.ToString () == ("0" + 7).ToString () + "_" + eUnitMotion.stattack.ToString ()) {
			if(AnimationSAttackEndEvent != null)
			{
				AnimationSAttackEndEvent ();
			}
		} else if (state.ToString () == ("0" + 8).ToString () + "_" + eUnitMotion.spattack.ToString ()) {
			if(AnimationSpAttackEndEvent != null)
			{
				AnimationSpAttackEndEvent ();
			}
		} else if (state.ToString () == ("0" + 9).ToString () + "_" + eUnitMotion.rush.ToString ()) {
			if(AnimationRushEndEvent != null)
			{
				AnimationRushEndEvent ();
			}
		} else if (state.ToString () == 10.ToString () + "_" + eUnitMotion.dash.ToString ()) {
			if(AnimationDashEndEvent != null)
			{
				AnimationDashEndEvent ();
			}
		} else if (state.ToString () == "00" + "_" + eUnitMotion.transform.ToString ()) {
			if (AnimationTransformEndEvent != null) {
				AnimationTransformEndEvent (0.5f);
			}
		} else if (state.ToString () == 11.ToString () + "_" + eUnitMotion.win2.ToString ()) {
			
		} else if (state.ToString () == 13.ToString () + "_" + eUnitMotion.skill.ToString ()) {
			if(AnimationSkillEndEvent != null)
			{
				AnimationSkillEndEvent ();
			}
		}
		if(AnimationEndEvent != null)
		{
			AnimationEndEvent();
		}
	}
	/// <summary>
	/// Hides the effect renderer when an effect clip completes, pairing with SetEffectAnimation,
	/// which turns it back on.
	/// </summary>
	void OnCompleteEffectAnimation(AnimationState state, int trackIndex, int loopCount){
		if(EffectSkeletonObj.GetComponent<MeshRenderer>().enabled)
		{
			EffectSkeletonObj.GetComponent<MeshRenderer>().enabled = false;
		}
	}

	/// <summary>
	/// Flips the unit, and the effect too when it has a skeleton, but only if Awake found a
	/// SkeletonUtility on the unit child. Otherwise the call does nothing.
	/// </summary>
	public void FlipX(bool flipflg){
		if (UnitSkeletonUtility != null) {
			UnitSkeletonAnimation.skeleton.flipX = flipflg;
			if (EffectSkeletonAnimation.skeleton != null) {
				EffectSkeletonAnimation.skeleton.flipX = flipflg;
			}
		}
	}
	/// <summary>
	/// Flips the effect alone, without the SkeletonUtility gate that FlipX uses.
	/// </summary>
	public void FlipXEffect(bool flipflg){
		if (EffectSkeletonAnimation.skeleton != null) {
			EffectSkeletonAnimation.skeleton.flipX = flipflg;
		}
	}
	public bool GetFlipX(){
		return UnitSkeletonAnimation.skeleton.flipX;
	}
	/// <summary>
	/// The vertical flip applies to the unit skeleton only, under the same SkeletonUtility gate as
	/// FlipX.
	/// </summary>
	public void FlipY(bool flipflg){
		if (UnitSkeletonUtility != null) {
			UnitSkeletonAnimation.skeleton.flipY = flipflg;
		}
	}

	/// <summary>
	/// The unit and effect each have their own sorting order and layer pair, so their draw order is
	/// set independently.
	/// </summary>
	public void SetOrderInLayerUnit(int layerNum){
		UnitMeshRenderer.sortingOrder = Mathf.FloorToInt (layerNum);
	}

	public int GetOrderInLayerUnit(){
		return UnitMeshRenderer.sortingOrder;
	}

	public void SetSortingLayerNameUnit(string layerName){
		UnitMeshRenderer.sortingLayerName = layerName;
	}

	public string GetSortingLayerNameUnit(){
		return UnitMeshRenderer.sortingLayerName;
	}

	public void SetOrderInLayerEffect(int layerNum){
		EffectMeshRenderer.sortingOrder = Mathf.FloorToInt (layerNum);
	}

	public int GetOrderInLayerEffect(){
		return EffectMeshRenderer.sortingOrder;
	}

	public void SetSortingLayerNameEffect(string layerName){
		EffectMeshRenderer.sortingLayerName = layerName;
	}

	public string GetSortingLayerNameEffect(){
		return EffectMeshRenderer.sortingLayerName;
	}

	/// <summary>
	/// Copies all four channels into the whole-skeleton tint of the given object's
	/// SkeletonAnimation. A null object is ignored.
	/// </summary>
	public void SetSpineColor(GameObject obj ,Color col){
		if (obj != null) {
			SkeletonAnimation objAnim = obj.GetComponent<SkeletonAnimation>();
			objAnim.skeleton.r = col.r;
			objAnim.skeleton.g = col.g;
			objAnim.skeleton.b = col.b;
			objAnim.skeleton.a = col.a;
		}

	}

	/// <summary>
	/// A ChangeTime of 0 sets the alpha at once. Any other value hands off to ChangeSpineAlpha,
	/// which treats ChangeTime as alpha change per second rather than as a duration.
	/// </summary>
	public void SetSpineAlpha(GameObject obj, float value ,float ChangeTime = 0.0f)
	{
		if (ChangeTime == 0.0f) {
			if(obj != null)
			{	
				SkeletonAnimation objAnim = obj.GetComponent<SkeletonAnimation>();
				objAnim.skeleton.a = value;
			}
		} else {
			StartCoroutine (ChangeSpineAlpha (obj, value, ChangeTime));
		}
	}
	public float GetSpineAlpha(GameObject obj){
		SkeletonAnimation objAnim = obj.GetComponent<SkeletonAnimation>();
		return objAnim.skeleton.a;
	}

	/// <summary>
	/// The direction is fixed once from the starting alpha. Each frame, after end of frame, alpha
	/// moves by ChangeTime * deltaTime and is clamped to the target, which lets the equality test
	/// end the loop. For example, from 0 to 1 with ChangeTime 2, alpha rises 2 per second and stops
	/// at 1 after about half a second. An object without a skeleton ends the coroutine at once.
	/// </summary>
	IEnumerator ChangeSpineAlpha(GameObject obj,float value ,float ChangeTime){
		float time = 0.0f;
		bool isUp = false;
		SkeletonAnimation objAnim = obj.GetComponent<SkeletonAnimation>();
		if (objAnim.skeleton != null) {
			if(value >= objAnim.skeleton.a)
			{
				isUp = true;
			}
		} else {
			yield break;
		}
		while (objAnim.skeleton.a != value) {
			yield return new WaitForEndOfFrame ();
			if(obj != null)
			{	
				if (isUp) {
					objAnim.skeleton.a += ChangeTime * Time.deltaTime;
					if (objAnim.skeleton.a >= value) {
						objAnim.skeleton.a = value;
					}
				} else {
					objAnim.skeleton.a -= ChangeTime * Time.deltaTime;
					if (objAnim.skeleton.a <= value) {
						objAnim.skeleton.a = value;
					}
				}
			}
			time += Time.deltaTime;
		}
	}

	public void SetMaterial(Material mat){
		if (mat != null) {
			UnitSkeletonObj.GetComponent<MeshRenderer> ().material = mat;
		}
	}

	/// <summary>
	/// Reading renderer.material gives this renderer its own material instance, so the shader
	/// change does not reach other objects that share the original material.
	/// </summary>
	public void SetShader(GameObject obj, Shader shd){
		if (shd != null) {
			obj.GetComponent<MeshRenderer> ().material.shader = shd;
		}
	}

	/// <summary>
	/// Sets both skeletons' playback speed together, while GetTimeScale reports only the unit's
	/// value.
	/// </summary>
	public void ChangeTimeScale(float Time){
		UnitSkeletonAnimation.timeScale = Time;
		EffectSkeletonAnimation.timeScale = Time;
	}

	public float GetTimeScale(){
		return UnitSkeletonAnimation.timeScale;
	}

	public void SetZSpacing(float space){
		UnitSkeletonAnimation.zSpacing = space;
	}

	public string ReturnNowAnimationName(){
		return UnitSkeletonAnimation.AnimationName;
	}

	public bool ReturnNowAnimationisLoop(){
		return UnitSkeletonAnimation.loop;
	}

	/// <summary>
	/// Searches the unit list by clip name, or the effect list when isEffectAnimation is true. The
	/// chosen array must already be loaded.
	/// </summary>
	public bool CheckAnimationName(string AnimationName ,bool isEffectAnimation = false){
		if (!isEffectAnimation) {
			for (int i = 0; i < UnitAnimationNames.Length; i++) {
				if (UnitAnimationNames [i].name == AnimationName) {
					return true;
				}
			}
		} else {
			for (int i = 0; i < EffectAnimationNames.Length; i++) {
				if (EffectAnimationNames [i].name == AnimationName) {
					return true;
				}
			}
		}


		return false;
	}

	/// <summary>
	/// Runs the same search as CheckAnimationName but over the unit list only.
	/// </summary>
	public bool CheckMainUnitAnimationName(string AnimationName){
		for (int i = 0; i < UnitAnimationNames.Length; i++) {
			if (UnitAnimationNames [i].name == AnimationName) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Shows or hides the unit skeleton by toggling its MeshRenderer.
	/// </summary>
	public void EnableUnitSkeleton(){
		UnitSkeletonAnimation.GetComponent<MeshRenderer> ().enabled = true;
	}

	public void DisableUnitSkeleton(){
		UnitSkeletonAnimation.GetComponent<MeshRenderer> ().enabled = false;
	}
}
