/*
 * Runs an awakening effect sequence through public steps that spawn and show effects, switch
 * camera motion blur on or off and play a sound. EffectFinish arms a wait; the next mouse-button
 * release seen in Update then closes the sequence by replaying AwakeEnd and removing the spawned
 * effects.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class MaxAwake : MonoBehaviour {
	public GameObject EffectParent1;
	public GameObject EffectParent2;

	public GameObject Effect1;
	public GameObject Effect2;
	public GameObject Effect3;
	GameObject _eff1Ref;
	GameObject _eff2Ref;

	public Animator anim;
	public bool isFinishWait = false;
	
	public GameObject TouchJammer;

	void Update()
	{
		// The flag is cleared before closing, so one release calls CloseMaxAwake only once.
		if (isFinishWait == true && Input.GetMouseButtonUp(0)) {
			isFinishWait = false;
			CloseMaxAwake ();
						
		}
	}

	public void StartEffect()
	{
		TouchJammer.SetActive (true);
	}

	public void EnableMotionBlur()
	{
		MotionBlur mb = Camera.main.GetComponent<MotionBlur> ();
		mb.enabled = true;
	}

	public void NotEnableMotionBlur()
	{
		MotionBlur mb = Camera.main.GetComponent<MotionBlur> ();
		mb.enabled = false;
	}
	
	public void CreateEffect1()
	{
		_eff1Ref = NGUITools.AddChild (EffectParent1,Effect1);
	}
	
	public void CreateEffect2()
	{
		_eff2Ref = NGUITools.AddChild (EffectParent2,Effect2);
	}

	public void CreateEffect3()
	{
		Effect3.GetComponent<UISpriteAnimation> ().Reset();
		Effect3.GetComponent<UISpriteAnimation> ().enabled = true;
		Effect3.GetComponent<UISprite> ().enabled = true;
		// CreateEffect2 must have run first, because this reaches into the spawned _eff2Ref for
		// its card_kira child.
		_eff2Ref.transform.FindChild ("card_kira").GetComponent<ParticleSystemRenderer> ().sortingOrder = 3;
	}

	public void CardImpact()
	{
		// カードギューン
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_020);
	}

	public void EffectFinish()
	{
		isFinishWait = true;
		TouchJammer.SetActive (false);
	}

	public void CloseMaxAwake()
	{
		anim.gameObject.SetActive (true);
		// Starts AwakeEnd on layer 0 from normalized time 0, so the ending plays from its start
		// even if that state was already running.
		anim.Play ("AwakeEnd",0,0.0f);
		Destroy (_eff1Ref);
		Destroy (_eff2Ref);
		Effect3.GetComponent<UISpriteAnimation> ().enabled = false ;
		Effect3.GetComponent<UISprite> ().enabled = false ;
	}
}
