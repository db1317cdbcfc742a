/*
 * Drives a special-move cutin on a secondary camera placed under the main battle camera. Enabling
 * the object takes the active unit from the PlayerController, fills the cutin sprites from that
 * unit's textures and hides unit UI. After a delay it switches backgrounds, lowers the camera
 * depth and shows the target's UI. LateUpdate eases the orthographic size toward
 * SPOrthographicSize and moves the camera toward the active unit, a skeleton bone or an external
 * target. Disabling puts the cutin objects, positions, alphas and camera back to their starting
 * state and restores the battle UI, so each activation begins from the same layout.
 */
using UnityEngine;
using DG.Tweening;

public class UISPScript : MonoBehaviour {

	/// <summary>
	/// The normal BG.
	/// </summary>
	public GameObject NormalBG;
	/// <summary>
	/// The special BG.
	/// </summary>
	public GameObject SpecialBG;
	/// <summary>
	/// The special BG object.
	/// </summary>
	public GameObject SpecialBGObj;
	
	public GameObject SPSpecialCutinFlash;

	/// <summary>
	/// Stays false until the delayed step in OnEnable. While it is false, LateUpdate follows the
	/// active unit and ignores _CameraTargetObject.
	/// </summary>
	private bool StartTargetCamera;

	public GameObject SPActivePlayer;
	private BattleManager b_Mgr;
	private PlayerController p_Con;
	private CameraController c_Con;
	private Camera BattleSpecialCamera;
	private Camera BattleMainCamera;

	/// <summary>
	/// Horizontal distance that LateUpdate keeps the camera to the left of the active unit before
	/// targeting starts. OnEnable sets it to 1 for enemies and 2 for allies.
	/// </summary>
	[HideInInspector]public float SPCameraXpointOffset;
	[SerializeField] private GameObject _CameraTargetObject;
	/// <summary>
	/// Write-only. The target is used only once StartTargetCamera is true, and OnDisable clears it.
	/// </summary>
	public GameObject CameraTargetObject{ set{ _CameraTargetObject = value; } }

	/// <summary>
	/// The SPC amera move speed.
	/// </summary>
	[HideInInspector]public float SPCameraOffsetSpeed= 10f;
	/// <summary>
	/// Target size that LateUpdate steps the camera toward, moving by SPOrthographicSizeSpeed each
	/// frame.
	/// </summary>
	[HideInInspector]public float SPOrthographicSize = 3f;
	private float SPOrthographicSizeSpeed = 0.1f;

	public GameObject SPCutinBG_1;
	public GameObject SPCutinBG_2;
	public GameObject SPKojo;
	public GameObject SPName;

	public GameObject SPCutInObj;

	public GameObject SpCutinBGTop;
	public GameObject SpCutinBGBottom;

	public  bool isSpecialBGSP;
	
	
	/// <summary>
	/// Caches the controllers by tag, plus this object's Camera and the parent's Camera. The parent
	/// must therefore be the main battle camera and also carry the CameraController.
	/// </summary>
	void Awake() {
		
		p_Con = GameObject.FindWithTag("PlayerController").GetComponent<PlayerController>();
		if(p_Con == null) {
			LanritecDebug.LogError("PlayerController is not found", CLASS_NAME);
		}
		
		c_Con = transform.parent.GetComponent<CameraController>();
		if(c_Con == null) {
			LanritecDebug.LogError("CameraController is not found", CLASS_NAME);
		}

		b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();
		if(b_Mgr == null) {
			LanritecDebug.LogError("BattleManager is not found", CLASS_NAME);
		}
		
		BattleSpecialCamera = GetComponent<Camera>();
		BattleMainCamera = transform.parent.GetComponent<Camera>();
	}

	void OnEnable() {
		
		
		// Depth 11 draws the cutin camera on top during the intro; the delayed callback lowers it
		// to 9.
		BattleSpecialCamera.depth = 11;
		SPCameraOffsetSpeed= 5f;
		SPOrthographicSize = 2f;
		
		StartTargetCamera=false;
		// The enemy or ally branch below overwrites this value, so 3 never remains in place.
		SPCameraXpointOffset=3f;

		SPActivePlayer = p_Con.GetActiveUnit();
		
		float time = 1.0f;
		
		//SP背景Textureの画像を読み込む
		if(SPActivePlayer.GetComponent<Unit>().SPBgTexture != null){
			isSpecialBGSP=true;
					
			//画像を更新
			Sprite sp= Sprite.Create(SPActivePlayer.GetComponent<Unit>().SPBgTexture as Texture2D, new Rect(0, 0, 512, 1024),new Vector2(0.5f, 0.5f)); 		
			// The sprite uses a fixed 512 by 1024 rect from the texture's corner, so the
			// background texture must be at least that size. Every child of SpecialBGObj gets the
			// same sprite.
			SpecialBGObj.GetComponent<SpriteRenderer>().sprite=sp;//SPBGに適応。
			
			foreach(Transform t in SpecialBGObj.transform){
				t.GetComponent<SpriteRenderer>().sprite=sp;//SPBGの子供
			}

		}else{
			isSpecialBGSP=false;
		}

		if(isSpecialBGSP){
			// Delay examples: an ally with a background texture waits 1.25 s and an ally without
			// one waits 1.0 s. Any enemy waits 0.5 s, because the enemy branch overrides this
			// value.
			time=1.25f;
		}
	
		//味方と敵でカメラの値調整
		if(p_Con.GetActiveUnit().GetComponent<Unit>().isEnemy == true){
		//敵
			SPCameraXpointOffset=1f;
			// Enemies get no character cutin, line or name, and they get the faster follow speed
			// from the start.
			SPCutInObj.SetActive(false);
			SPKojo.SetActive(false);
			SPName.SetActive(false);
			
			time=0.5f;

			SPCameraOffsetSpeed=10f;
			
			
		}else{
		//味方
			SPCameraXpointOffset=2f;
			SPCutInObj.SetActive(true);
			SPKojo.SetActive(true);


			SpCutinBGTop.SetActive(true);
			SpCutinBGBottom.SetActive(true);
		}


		// Like the background, each cutin sprite reads a fixed rect (1024x640, 660x120, 740x208)
		// from the corner of its texture, so each texture must be at least that large.
		SPCutInObj.GetComponent<SpriteRenderer>().sprite= Sprite.Create(SPActivePlayer.GetComponent<Unit>().SpCutInCharaTexture, new Rect(0, 0, 1024,640),new Vector2(0.5f, 0.5f));  //SPキャラクター
    	SPKojo.GetComponent<SpriteRenderer>().sprite= Sprite.Create(SPActivePlayer.GetComponent<Unit>().SPCutInKojoTexture as Texture2D, new Rect(0, 0, 660,120),new Vector2(0.5f, 0.5f));  //SP文言
		SPName.GetComponent<SpriteRenderer>().sprite= Sprite.Create(SPActivePlayer.GetComponent<Unit>().SPCutInWazaTexture as Texture2D, new Rect(0, 0, 740,208),new Vector2(0.5f, 0.5f));  //SP技文言
        
     	// Unit canvases stay hidden until the delayed step re-enables the target unit's UI.
     	b_Mgr.EnableAllUnitCanvasUI(false);//SPカットイン入ってきたら一旦UI消す。
     	
		if(isSpecialBGSP){
			// Runs separately from the main delay: the special background appears 1 s after
			// enabling, even if the enemy delay of 0.5 s has already passed.
			StartCoroutine(LanritecUtil.Instance.DelayAction(1f, delegate(){
				//SPBackを1秒後から表示
				SpecialBG.SetActive(true);
			}));
		}
		
		
		// After the delay, LateUpdate may switch to _CameraTargetObject, and the cutin camera
		// drops to depth 9.
		StartCoroutine(LanritecUtil.Instance.DelayAction(time, delegate(){
		    StartTargetCamera=true;
			
			BattleSpecialCamera.depth = 9;
			
			SPKojo.SetActive(false);
			
			if(isSpecialBGSP){
				SpecialBGObj.SetActive(true);//SP専用BG
				NormalBG.SetActive(false);
			}else{
				SpecialBGObj.SetActive(false);
				NormalBG.SetActive(true);
			}
			
			//SP範囲距離によってカメラの距離調整
			if(p_Con.GetActiveUnit().GetComponent<Unit>().SpAbility.PosType == UnitAbility.ePos.SHORT_ATTACK) {
				// Short-range moves keep size 2, and ALL or a zero PosType widens it to 3. Any
				// other type keeps the 2 set at the start of OnEnable.
				SPOrthographicSize = 2f;//近距離
			} else if(p_Con.GetActiveUnit().GetComponent<Unit>().SpAbility.PosType ==  UnitAbility.ePos.ALL || p_Con.GetActiveUnit().GetComponent<Unit>().SpAbility.PosType == 0 ){
				SPOrthographicSize = 3f;//全体
			}
					
			SPCameraOffsetSpeed= 10f;
			
			p_Con.EnableDisableUIBottom(false);
			
			// The top UI is hidden only for allies; the bottom UI is hidden for everyone.
			if(SPActivePlayer.GetComponent<Unit>().isEnemy == false){
				p_Con.EnableDisableUITOP(false);
			}
    	
    		SPName.SetActive(true);
		
			b_Mgr.EnableTargetUnitCanvasUI(SPActivePlayer, true);//SPが表示された後にターゲットのUI表示
        }));
	}

	//SP終了
	void OnDisable() {
		// Returns each cutin object to its hidden start: off-screen at x ±10, alpha 0 and special
		// backgrounds off. This lets the next OnEnable and its tweens begin from the same state.
		SPCutInObj.SetActive(false);
    	SPKojo.SetActive(false);
    	SPName.SetActive(false);
    	SpCutinBGTop.SetActive(false);
		SpCutinBGBottom.SetActive(false);
		NormalBG.SetActive(true);
		SpecialBG.SetActive(false);
		SpecialBGObj.SetActive(false);
	
		
		SPCutInObj.transform.localPosition=new Vector3(10,0,0);
		SPKojo.transform.localPosition=new Vector3(-10,0,0);
		SPName.transform.localPosition=new Vector3(10,0,0);
		SpecialBG.transform.localPosition=new Vector3(0,1.25f,0);
		SpCutinBGTop.transform.localPosition=new Vector3(-0.45f,1.96f,0);
		SpCutinBGBottom.transform.localPosition=new Vector3(-0.7f,-1.64f,0);
		
		SPCutInObj.GetComponent<SpriteRenderer>().color=new Color32(255,255,255,0);
		SPKojo.GetComponent<SpriteRenderer>().color=new Color32(255,255,255,0);
		SPName.GetComponent<SpriteRenderer>().color=new Color32(255,255,255,0);
		
		StartTargetCamera=false;
		_CameraTargetObject = null;
		SPActivePlayer=null;
		
		// The size is applied directly here, so the next activation starts at 2.5 and LateUpdate
		// steps it to the new target. For example, reaching 2 takes five frames of 0.1.
		SPOrthographicSize = 2.5f;//メインカメラの値に戻す
        BattleSpecialCamera.orthographicSize = SPOrthographicSize;
        
        transform.localPosition= new Vector3(0, 0, 0);//SPカメラの位置初期化                

		SPCutInObj.GetComponent<SpriteRenderer>().sprite=null;
		
		// Restores enemy UI and the bottom bar and hides player unit canvases, undoing what
		// OnEnable hid.
		b_Mgr.EnableEnemyAllUnit();//UI表示が終わった所で敵UIを表示
		b_Mgr.EnablePlayerUnitCanvasUI(false);
		p_Con.EnableDisableUIBottom(true);//BATTLE中一旦UI表示戻す
	}

	//ＳＰの時に画面を震わさせる
	public void ShakeSPBG(float ShakeTime){
		// Shakes only while SpecialBG is active. DOTween shakes it for ShakeTime seconds with
		// strength 0.15, vibrato 10 and randomness 90, and the shake fades out.
		if(SpecialBG.activeSelf)
			SpecialBG.transform.DOShakePosition(ShakeTime,0.15f,10,90,false,true).SetEase(Ease.Linear);
	}
	
	//カメラがアクティブユニットを追従、サイズを変更する
	void LateUpdate () {
	
	//アクティブユニットのポジションを常時取得して追いかける
		
		Vector3 A_UnitPos = transform.position;
		
		// Steps the size by a fixed 0.1 per frame rather than per second, clamping at the target
		// so it never overshoots. For example, going from 3 to 2 takes ten frames.
		if(BattleSpecialCamera.orthographicSize != SPOrthographicSize) {
			if(BattleSpecialCamera.orthographicSize > SPOrthographicSize) {
				BattleSpecialCamera.orthographicSize = BattleSpecialCamera.orthographicSize - SPOrthographicSizeSpeed;
				if(BattleSpecialCamera.orthographicSize <= SPOrthographicSize) {
					BattleSpecialCamera.orthographicSize = SPOrthographicSize;
				}
			}else
			if(BattleSpecialCamera.orthographicSize < SPOrthographicSize) {
				BattleSpecialCamera.orthographicSize = BattleSpecialCamera.orthographicSize + SPOrthographicSizeSpeed;
				if(BattleSpecialCamera.orthographicSize >= SPOrthographicSize) {
					BattleSpecialCamera.orthographicSize = SPOrthographicSize;
				}
			}
		}
		
		// Each of the three follow modes eases with Lerp by SPCameraOffsetSpeed*deltaTime. For
		// example, 10*0.016 moves 0.16 of the remaining distance per frame; Lerp clamps t at 1, so
		// a long frame snaps straight to the goal.
		if(StartTargetCamera == true && _CameraTargetObject != null){
			
			// Bone mode needs UnitSp and SpineManager on the active unit. It follows the bone on
			// all three axes, 1.2 below the main camera's y offset.
			if(SPActivePlayer.GetComponent<UnitSp>().SpData.EffectCameraType == Sp_Base.eEffectCameraType.AimingCameraPositionBone){
				//指定したボーンに合わせて、カメラ動く為ここでボーンの情報を持ってくる
				A_UnitPos = SPActivePlayer.GetComponent<UnitSp>().CameraPositionBone.GetWorldPosition(SPActivePlayer.GetComponent<SpineManager>().UnitSkeletonObj.transform);
				A_UnitPos.y = A_UnitPos.y + BattleMainCamera.GetComponent<CameraController>().offset.y - 1.2f;	//Yカメラ方向
				A_UnitPos.z = A_UnitPos.z + BattleMainCamera.GetComponent<CameraController>().offset.z;		//Zカメラ方向
				transform.position = Vector3.Lerp(transform.position, A_UnitPos, SPCameraOffsetSpeed * Time.deltaTime);
			}else{
				A_UnitPos.x = _CameraTargetObject.transform.position.x;										//X軸カメラ方向
				A_UnitPos.y = _CameraTargetObject.transform.position.y + BattleMainCamera.GetComponent<CameraController>().offset.y - 0.2f;	//Yカメラ方向
				A_UnitPos.z = _CameraTargetObject.transform.position.z + BattleMainCamera.GetComponent<CameraController>().offset.z;		//Zカメラ方向
				transform.position = Vector3.Lerp(transform.position, A_UnitPos, SPCameraOffsetSpeed * Time.deltaTime);
			}
		}else{
			// Before targeting starts, the camera's x trails the active unit by
			// SPCameraXpointOffset. For example, a unit at x 4 with the ally offset of 2 gives a
			// camera x of 2.
			A_UnitPos.x = p_Con.GetActiveUnit().transform.position.x - SPCameraXpointOffset;		//X軸カメラ方向
			A_UnitPos.y = p_Con.GetActiveUnit().transform.position.y + BattleMainCamera.GetComponent<CameraController>().offset.y - 0.2f;	//Yカメラ方向
			A_UnitPos.z = p_Con.GetActiveUnit().transform.position.z + BattleMainCamera.GetComponent<CameraController>().offset.z;		//Zカメラ方向
			transform.position = Vector3.Lerp(transform.position, A_UnitPos, SPCameraOffsetSpeed * Time.deltaTime);
		}
		
		
		//スペシャルカットインのカメラを常に動かす
	}
	
	//カットインのSpriteのAlpha値を変更する
	public void AlphaChangeSPCutInObj(float value){
			// The float is truncated to a byte, so callers pass 0 to 255. For example, 127.9 gives
			// alpha 127.
			SPCutInObj.GetComponent<SpriteRenderer>().color=new Color32(255,255,255,(byte)value);
	}
	//こじょaｋの文字のAlpha値を変更する
	public void AlphaChangeSPKojo(float value){
		SPKojo.GetComponent<SpriteRenderer>().color=new Color32(255,255,255,(byte)value);
	}
	
	//技の名前のAlpha値を変更する
	public void AlphaChangeSPName(float value){
		SPName.GetComponent<SpriteRenderer>().color=new Color32(255,255,255,(byte)value);
	}
	
	public void AlphaChangeSpecialBGFlash(float value){
		SPSpecialCutinFlash.GetComponent<SpriteRenderer>().color=new Color32(255,255,255,(byte)value);
	}
	
	private const string CLASS_NAME = "UISPScript";
}
