/*
 * Moves an effect object along a Bezier curve from a UI element to a target object, then spawns
 * hit effects at the target and destroys everything after a delay. SetUp must run before the first
 * Update, which reads UIRootCamera, UIPos and ItemIconObj each frame. Both curve ends are
 * re-placed every frame: the start is converted from UI-camera screen space to main-camera world
 * space, and the end follows the target. This lets the curve track objects that move.
 */
using UnityEngine;
using System.Collections.Generic;

public class PowupEffectScript : MonoBehaviour {

	public BezierPoint p1;
	public BezierPoint p2;
	private float nowTime ;
	public float moveSpeed =0.2f;
	public GameObject ItemIconObj;
	public GameObject EffectTurnObj;
	public GameObject BezierHandleObj;
	public Vector3 BezierParam;
	public int BeizerRandumMin = 8;
	public int BeizerRandumMax;
	//　カメラ
	private Camera UIRootCamera;
	private Vector3 UIPos;
	private Vector3 NewStartPos;

	//　ヒットエフェクト
	private List<GameObject> HitEffect;
	private List<GameObject> InsHitEffect;

	private Vector3 TargetPlayerPos;

	private bool isSet = true;

	public void SetUp(GameObject from, GameObject to , List<GameObject> hit_eff)
	{
		ItemIconObj = to;
		UIRootCamera = GameObject.FindWithTag ("UIRoot").transform.FindChild ("Camera").GetComponent<Camera>();
		UIPos = from.transform.position;
		NewStartPos = Camera.main.ScreenToWorldPoint(UIRootCamera.WorldToScreenPoint (UIPos));
		transform.position = NewStartPos;
		p1.transform.position = NewStartPos;
		isSet = true;
		HitEffect = hit_eff;
		InsHitEffect = new List<GameObject> ();
	}

	// Use this for initialization
	void Start () {
		Init ();
	}

	private void Init ()
	{
		nowTime = 0;
		// Offsets the inspector value by a random x in [-500,-300] and y in [-500,500]; for
		// example (0,0,0) might become (-400,120,0), so each flight gets its own handle.
		BezierParam = new Vector3(this.BezierParam.x + Random.Range(-500f,-300f),this.BezierParam.y +  Random.Range(-500f,500f),this.BezierParam.z);
		BezierHandleObj.GetComponent<BezierPoint>().handle2 = BezierParam;
	}
	
	// Update is called once per frame
	void Update () {

		if (!isSet)
			return;

		NewStartPos = Camera.main.ScreenToWorldPoint(UIRootCamera.WorldToScreenPoint (UIPos));
		transform.position = NewStartPos;
		p1.transform.position = NewStartPos;

		TargetPlayerPos = ItemIconObj.transform.position;
		p2.transform.position = TargetPlayerPos;



		// t = nowTime / moveSpeed runs from 0 to about 1, so with moveSpeed 0.2 the flight takes
		// about 0.2 seconds.
		Vector3 pos = BezierCurve.GetPoint(p1, p2, (nowTime / moveSpeed));
		EffectTurnObj.transform.position = pos;
		nowTime += Time.deltaTime;
		
		#region エフェクトアニメタイム
		if (nowTime > moveSpeed)
		{
            EffectTurnObj.transform.position = p2.transform.position;
            // Cleared so this branch runs once; every later Update returns early while the delayed
            // destroy waits.
            isSet = false;
			// ヒットエフェクト起動
			if (HitEffect != null)
			{
				for (int i = 0; i < HitEffect.Count; i++)
				{
					GameObject effObj = HitEffect[i];
					GameObject TurnHitEffectObj = NGUITools.AddChild(this.gameObject, effObj);
					TurnHitEffectObj.transform.position = p2.transform.position;
					InsHitEffect.Add(TurnHitEffectObj);
				}
			}

            // パーティクル演出のアニメーション中、
            // 被アニメーターが消えるのを防ぐため、1.5秒待ちを入れました。
            StartCoroutine(LanritecUtil.Instance.DelayAction(1.5f, ()=>
            {
                for (int i = 0; i < InsHitEffect.Count; i++)
                {
                    Destroy(InsHitEffect[i]);
                }
                Destroy(this.gameObject);
            }));
		}
		#endregion
		
	}


}
