/*
 * Drives an orthographic battle camera from the current battle state, every frame. Awake fits the
 * viewport and the zoom targets to the screen's aspect ratio, and Start looks up the tagged
 * PlayerController and BattleManager. LateUpdate reads BattleManager's state, picks a target point
 * and a target orthographic size, eases the transform toward the point and steps Camera.main's
 * size toward the size. A unit-UI camera copies the main camera, or the special camera during SP
 * attacks, unless a shake started by ShakeCamera is running. ChangeCameraZoomLateUpdate sets the
 * zoom target that several states use, from enemy positions, and the two reset methods snap the
 * position without easing.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Only y and z of offset are read: each branch of LateUpdate and both reset methods take y and
    /// z from it, while x comes from a unit, a target or a fixed value.
    /// </summary>
    public Vector3 offset;

    /// <summary>
    /// Set by tag lookup in Start, so it is still null for any call that runs before Start, such as
    /// ResetActiveUnitCameraPos.
    /// </summary>
    private PlayerController p_Con;
    /// <summary>
    /// Set in Start like p_Con; LateUpdate reads its _state and unit lists every frame, so it must
    /// be found before the first LateUpdate.
    /// </summary>
    private BattleManager b_Mgr;

    public Camera SpecialCamera; //SP固有のカメラを取る為に追加
    public Camera CombineCamera; //「合体」固有のカメラを取る為に追加
    public Camera BattleUnitUICamera; //ユニットUI（HP,CT）固有のカメラを取る為に追加

    /// <summary>
    /// The Camera on this GameObject; Awake sets its size and rect, while LateUpdate zooms through
    /// Camera.main instead.
    /// </summary>
    private Camera cam;

    /// <summary>
    /// The state the camera acts on this frame: BattleManager's _state, except that the two wait
    /// states are replaced by UseGestOnlyBeforeState or UseHostOnlyNextState.
    /// </summary>
    private BattleManager.State CameraControlleState;
    /// <summary>
    /// True from ShakeCamera until iTween calls ShakeCameraEnd; while it is true, LateUpdate stops
    /// copying size and position onto BattleUnitUICamera, so the UI camera does not follow the
    /// shake.
    /// </summary>
    private bool isShake;

    /// <summary>
    /// Zoom targets, in world units of half the view height; Awake adds offset_ortho to each of
    /// these seven when the screen is taller than the 960x640 layout, so Default 3.5 becomes 4.0
    /// there. MaxOrthographicSize is the upper clamp in ChangeCameraZoomLateUpdate.
    /// </summary>
    private float MaxOrthographicSize = 4f;
    private float DefaultOrthographicSize = 3.5f;
    private float BossUpOrthographicSize = 3.25f;
    private float UpOrthographicSize = 3f;
    private float UpOrthographicSize2 = 3.5f;
    private float DownOrthographicSize = 3.5f;
    /// <summary>
    /// Zoom target for the overview states (phase start, battle phase, attack select and others);
    /// it is public and ChangeCameraZoomLateUpdate recomputes it within [DefaultOrthographicSize,
    /// MaxOrthographicSize].
    /// </summary>
    public float ChangeCameraOrthographicSize = 3.5f;
    
    /// <summary>
    /// Design resolution: 640 px high at 100 px per unit gives an orthographic size of 640 / 2 /
    /// 100 = 3.2, which Awake applies before any zoom target is reached.
    /// </summary>
    private float width = 960;
    private float height = 640;
    private float pixelPerUnit = 100;
    
    /// <summary>
    /// x position and Lerp speed factor used only in CombineAttackFinishPhase.
    /// </summary>
    public float CombineFinishAttackXPos = 3f;
    public float CombineFinishAttacCameraSpeed = 5f;
    
    /// <summary>
    /// World point and size used in PlayerActiveSkillPhase; offset.y and offset.z are added to the
    /// point, and the size is approached in steps of 0.5.
    /// </summary>
    public Vector3 ActiveSkillCameraPos = new Vector3();
    public float ActiveSkillOrthographicSize = 3f;

    //
    // キットカットの様な危険なパッケージ（大きい広告バナーが上部にあるもの）を使うとカメラのサイズがおかしくなる為下記の条件でカメラサイズを調整する
    // 端末の大きさ÷設計サイズの値がデバイスの表示出来る縦の長さ÷表示設計の縦の長さを比較して
    // 表示設計の縦の長さがデバイスの表示出来る縦の長さより大きい場合はcam.orthographicSizeを設計サイズに合わせる
    // 表示設計の縦の長さがデバイスの表示出来る縦の長さより小さい場合下記の処理をする
    // orthographicSizeの数値に offset_ortho の値を足したものに置き換える
    // キットカット以外の広告も多いので高めの数字としている
    //
    private float offset_ortho = 0.5f;

    /// <summary>
    /// Must run before LateUpdate first reads the zoom targets, since the else branch raises them;
    /// it compares the device aspect (height / width) with the layout's 640 / 960 = 0.667.
    /// </summary>
    private void Awake()
    {
        // Example: a 1920x1080 landscape screen gives 1080 / 1920 = 0.5625, wider than the layout,
        // so the first branch runs; a 2048x1536 screen gives 0.75 and takes the else branch.
        float device = (float)Screen.height / Screen.width;
        float layout = height / width;

        cam = GetComponent<Camera>();
        cam.orthographicSize = height / 2 / pixelPerUnit;
        // BattleUnitUICamera and, below, SpecialCamera are used without null checks, so both must
        // be assigned before Awake runs.
        BattleUnitUICamera.orthographicSize = height / 2 / pixelPerUnit;

        if ( layout > device )
        {
            // With the 1920x1080 example, scale = 640 / 1080 = 0.593 and view = 960 / (1920 ×
            // 0.593) = 0.844; view always equals device / layout, which is below 1 in this branch.
            float scale = height / Screen.height;
            float view = width / (Screen.width * scale);

            // Mathf.Ceil turns any view between 0 and 1 into 1, so each of these rects comes out
            // as (0, 0, 1, 1), the full screen. CombineCamera's rect is not set here.
            cam.rect = new Rect((1f - Mathf.Ceil(view)) / 2, 0, Mathf.Ceil(view), 1);
            BattleUnitUICamera.rect = new Rect((1f - Mathf.Ceil(view)) / 2, 0, Mathf.Ceil(view), 1);
            SpecialCamera.rect = new Rect((1f - Mathf.Ceil(view)) / 2, 0, Mathf.Ceil(view), 1);
        }
        else
        {
            // On screens taller than the layout every stored zoom target grows by offset_ortho
            // (0.5); the literal 3 in PlayerActiveSkillWaitPhase and ActiveSkillOrthographicSize
            // are not raised.
            MaxOrthographicSize = 4f + offset_ortho;
            DefaultOrthographicSize = 3.5f + offset_ortho;
            BossUpOrthographicSize = 3.25f + offset_ortho;
            UpOrthographicSize = 3f + offset_ortho;
            UpOrthographicSize2 = 3.5f + offset_ortho;
            DownOrthographicSize = 3.5f + offset_ortho;
            ChangeCameraOrthographicSize = 3.5f + offset_ortho;
            //
            // キットカットの様な危険なパッケージ（大きい広告バナーが上部にあるもの）を使うとカメラのサイズがおかしくなる為下記の条件でカメラサイズを調整する
            // 残念ながらCanvasScalerの設定では上手くいかないので今回は上記の方法としています。
            //
        }
    }

    /// <summary>
    /// FindWithTag returns null when no active object has the tag, and the GetComponent call on it
    /// then throws, so both tagged objects must exist in the scene.
    /// </summary>
    void Start()
    {
        p_Con = GameObject.FindWithTag("PlayerController").GetComponent<PlayerController>();
        b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();
    }

    /// <summary>
    /// LateUpdate runs after all Update calls, so units have already moved this frame before the
    /// camera follows them. Exactly one branch of the chain runs. Position eases with Vector3.Lerp
    /// at k × Time.deltaTime, which at 60 fps and k = 5 closes about 8% of the remaining distance
    /// per frame. Size steps by a fixed 0.1 per frame, not scaled by time.
    /// </summary>
    void LateUpdate()
    {
        CameraControlleState = b_Mgr._state;
        
        // In these two wait states the camera frames the stored state instead of the wait state
        // itself.
        if(CameraControlleState == BattleManager.State.OtherPlayerLoadEndWait){
            CameraControlleState = b_Mgr.UseGestOnlyBeforeState;
        }else if(CameraControlleState == BattleManager.State.HostPlayerStateEndWait){
            CameraControlleState = b_Mgr.UseHostOnlyNextState;
        }

        // Runs before the state branches, so the UI camera is synced even on frames where a branch
        // returns early; it copies the size as it stands before this frame's zoom step.
        if(!isShake){
            BattleUnitUICamera.GetComponent<Camera>().orthographicSize = Camera.main.orthographicSize;
            BattleUnitUICamera.transform.position = Camera.main.transform.position;
        }

        // Player attack phases: the camera aims beside the first attacker's target and zooms in to
        // UpOrthographicSize.
        if ( CameraControlleState == BattleManager.State.PlayerAttackPhase ||
   　　　CameraControlleState == BattleManager.State.PlayerRushAttackPhase ||
             CameraControlleState == BattleManager.State.PlayerAttackWaitPhase ||
             CameraControlleState == BattleManager.State.PlayerRushAttackWaitPhase ||
             CameraControlleState == BattleManager.State.PlayerRushAttackInputPhase ||
             CameraControlleState == BattleManager.State.PlayerRushSpecialAttackInputPhase
          )
        {
            Vector3 pos = transform.position;
            // Each guard returns from LateUpdate, so on those frames neither position nor zoom
            // changes.
            if (b_Mgr.AttackUnit.Count == 0)
            {
                return;
            }
            if (b_Mgr.AttackUnit[0] == null)
            {
                return;
            }
            if (b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj == null)
            {
                return;
            }
            // The choice uses PlayerController's active unit, not AttackUnit[0]; for a Shooter the
            // camera sits 2 units from the target and 0.2 lower, otherwise 1 unit away at the
            // target's height plus offset.
            if (p_Con.GetActiveUnit().GetComponent<Unit>().UnitType == Unit_Base.eUnitType.Shooter)
            {
                // A non-enemy attacker puts the camera on the target's minus-x side and an enemy
                // attacker on the plus-x side; e.g. a target at x = 4 gives pos.x = 2 for a
                // Shooter.
                if (!b_Mgr.AttackUnit[0].GetComponent<Unit>().isEnemy)
                {
                    pos.x = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.x - 2;
                }
                else
                {
                    pos.x = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.x + 2;
                }

                pos.y = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.y + offset.y - 0.2f;
                pos.z = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.z + offset.z;
                transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
            }
            else
            {
                if (!b_Mgr.AttackUnit[0].GetComponent<Unit>().isEnemy)
                {
                    pos.x = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.x - 1;
                }
                else
                {
                    pos.x = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.x + 1;
                }

                pos.y = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.y + offset.y;
                pos.z = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.z + offset.z;
                transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
            }

            // Steps 0.1 per frame and clamps on reaching the target, so the size never overshoots;
            // going from 3.5 to 3.0 takes 5 frames. The same pattern recurs in the branches below,
            // each with its own target.
            if (Camera.main.orthographicSize > UpOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= UpOrthographicSize)
                {
                    Camera.main.orthographicSize = UpOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize < UpOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= UpOrthographicSize)
                {
                    Camera.main.orthographicSize = UpOrthographicSize;
                }
            }
        }
        else if (CameraControlleState == BattleManager.State.EnemyAttackPhase)
        {
            // Enemy attack phase, with the same three guards as the player attack phases.
            Vector3 pos = transform.position;
            if (b_Mgr.AttackUnit.Count == 0)
            {
                return;
            }
            if (b_Mgr.AttackUnit[0] == null)
            {
                return;
            }
            if (b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj == null)
            {
                return;
            }
            // Enemy attacks with ALL range, through the standard or the rush ability, frame the
            // attacker instead of its target: 3 units to its plus-x side if it is non-enemy,
            // minus-x if enemy, zoomed to ChangeCameraOrthographicSize.
            if ((b_Mgr.AttackUnit[0].AttackSetType == Unit.eAttackSetType.StAttack && b_Mgr.AttackUnit[0].AtkAbility.RangeType == UnitAbility.eRange.ALL)
                || (b_Mgr.AttackUnit[0].AttackSetType == Unit.eAttackSetType.RushAttack && b_Mgr.AttackUnit[0].SAtkAbility.RangeType == UnitAbility.eRange.ALL))
            {
                // Both sub-branches compute the same x; only the Shooter case lowers y by 0.2.
                if (p_Con.GetActiveUnit().GetComponent<Unit>().UnitType == Unit_Base.eUnitType.Shooter)
                {
                    if (!b_Mgr.AttackUnit[0].GetComponent<Unit>().isEnemy)
                    {
                        pos.x = b_Mgr.AttackUnit[0].transform.position.x + 3;
                    }
                    else
                    {
                        pos.x = b_Mgr.AttackUnit[0].transform.position.x - 3;
                    }

                    pos.y = b_Mgr.AttackUnit[0].transform.position.y + offset.y - 0.2f;
                    pos.z = b_Mgr.AttackUnit[0].transform.position.z + offset.z;
                    transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
                }
                else
                {
                    if (!b_Mgr.AttackUnit[0].GetComponent<Unit>().isEnemy)
                    {
                        pos.x = b_Mgr.AttackUnit[0].transform.position.x + 3;
                    }
                    else
                    {
                        pos.x = b_Mgr.AttackUnit[0].transform.position.x - 3;
                    }

                    pos.y = b_Mgr.AttackUnit[0].transform.position.y + offset.y;
                    pos.z = b_Mgr.AttackUnit[0].transform.position.z + offset.z;
                    transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
                }

                if (Camera.main.orthographicSize > ChangeCameraOrthographicSize)
                {
                    Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                    if (Camera.main.orthographicSize <= ChangeCameraOrthographicSize)
                    {
                        Camera.main.orthographicSize = ChangeCameraOrthographicSize;
                    }
                }
                else if (Camera.main.orthographicSize < ChangeCameraOrthographicSize)
                {
                    Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                    if (Camera.main.orthographicSize >= ChangeCameraOrthographicSize)
                    {
                        Camera.main.orthographicSize = ChangeCameraOrthographicSize;
                    }
                }

            }
            else if (b_Mgr.AttackUnit[0].AttackSetType == Unit.eAttackSetType.SpAttack)
            {
                // An enemy SP attack zooms to UpOrthographicSize and moves fast (factor 20) to the
                // player's active unit.
                if (Camera.main.orthographicSize > UpOrthographicSize)
                {
                    Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                    if (Camera.main.orthographicSize <= UpOrthographicSize)
                    {
                        Camera.main.orthographicSize = UpOrthographicSize;
                    }
                }
                else if (Camera.main.orthographicSize < UpOrthographicSize)
                {
                    Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                    if (Camera.main.orthographicSize >= UpOrthographicSize)
                    {
                        Camera.main.orthographicSize = UpOrthographicSize;
                    }
                }
                // Keeps the active unit's x and adds offset to its y and z, unlike the branches
                // that take y and z straight from offset.
                pos = p_Con.GetActiveUnit().transform.position;
                pos.y = pos.y + offset.y;
                pos.z = pos.z + offset.z;
                transform.position = Vector3.Lerp(transform.position, pos, 20 * Time.deltaTime);
            }
            else
            {
                // Other enemy attacks use the same target-relative framing as the player attack
                // phases.
                if (p_Con.GetActiveUnit().GetComponent<Unit>().UnitType == Unit_Base.eUnitType.Shooter)
                {
                    if (!b_Mgr.AttackUnit[0].GetComponent<Unit>().isEnemy)
                    {
                        pos.x = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.x - 2;
                    }
                    else
                    {
                        pos.x = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.x + 2;
                    }

                    pos.y = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.y + offset.y - 0.2f;
                    pos.z = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.z + offset.z;
                    transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
                }
                else
                {
                    if (!b_Mgr.AttackUnit[0].GetComponent<Unit>().isEnemy)
                    {
                        pos.x = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.x - 1;
                    }
                    else
                    {
                        pos.x = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.x + 1;
                    }

                    pos.y = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.y + offset.y;
                    pos.z = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.z + offset.z;
                    transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
                }

                if (Camera.main.orthographicSize > UpOrthographicSize)
                {
                    Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                    if (Camera.main.orthographicSize <= UpOrthographicSize)
                    {
                        Camera.main.orthographicSize = UpOrthographicSize;
                    }
                }
                else if (Camera.main.orthographicSize < UpOrthographicSize)
                {
                    Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                    if (Camera.main.orthographicSize >= UpOrthographicSize)
                    {
                        Camera.main.orthographicSize = UpOrthographicSize;
                    }
                }
            }
        }
        else if (CameraControlleState == BattleManager.State.PhaseStart || CameraControlleState == BattleManager.State.ProductionWaitPhaseStart)
        {
            // Guards on PlayersList rather than AttackUnit, since this state frames the first
            // player.
            if (b_Mgr.PlayersList.Count == 0)
            {
                return;
            }
            if (b_Mgr.PlayersList[0] == null)
            {
                return;
            }
            if (Camera.main.orthographicSize < ChangeCameraOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= ChangeCameraOrthographicSize)
                {
                    Camera.main.orthographicSize = ChangeCameraOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize > ChangeCameraOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= ChangeCameraOrthographicSize)
                {
                    Camera.main.orthographicSize = ChangeCameraOrthographicSize;
                }
            }

            Vector3 pos = transform.position;
                   
            // Framing target: the first listed player while alive; if it is dead, the active unit;
            // if there is none, the first player anyway. The camera sits 2 units to its plus-x
            // side.
            if (!b_Mgr.PlayersList[0].GetComponent<Unit>().isDead)
            {
                pos.x = b_Mgr.PlayersList[0].transform.position.x + 2;
            }
            else if (p_Con.GetActiveUnit() != null)
            {
                pos.x = p_Con.GetActiveUnit().transform.position.x + 2;
            }
            else
            {
                pos.x = b_Mgr.PlayersList[0].transform.position.x + 2;
            }
            // y and z come directly from offset, not from the unit's height, so the camera stays
            // level whichever unit is framed.
            pos.y = offset.y;
            pos.z = offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 13 * Time.deltaTime);
        }
        else if (CameraControlleState == BattleManager.State.PhaseEnd || CameraControlleState == BattleManager.State.ProductionWaitPhaseEnd)
        {
            if (b_Mgr.AttackUnit.Count == 0)
            {
                return;
            }
            if (b_Mgr.AttackUnit[0] == null)
            {
                return;
            }
            if (b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj == null)
            {
                return;
            }

            if (Camera.main.orthographicSize > UpOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= UpOrthographicSize)
                {
                    Camera.main.orthographicSize = UpOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize < UpOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= UpOrthographicSize)
                {
                    Camera.main.orthographicSize = UpOrthographicSize;
                }
            }
            
            // Frames the first attacker's target x quickly (factor 20), with y and z from offset.
            Vector3 pos = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position;
            pos.x = b_Mgr.AttackUnit[0].GetComponent<Unit>().AttackTargetObj.transform.position.x;
            pos.y = offset.y;
            pos.z = offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 20 * Time.deltaTime);
        }
        else if(CameraControlleState == BattleManager.State.TransformStartPhase){
            Vector3 pos = transform.position;
            pos.x = 0;
            pos.y = offset.y;
            pos.z = offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
        }
        else if (CameraControlleState == BattleManager.State.BattlePhase ||
                 CameraControlleState == BattleManager.State.InvalidState ||
                 CameraControlleState == BattleManager.State.AttackEndCheckPhase ||
                 CameraControlleState == BattleManager.State.ProductionWaitPhase)
        {
            // Overview states: zoom to ChangeCameraOrthographicSize and centre on x = 0.
            if (Camera.main.orthographicSize < ChangeCameraOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= ChangeCameraOrthographicSize)
                {
                    Camera.main.orthographicSize = ChangeCameraOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize > ChangeCameraOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= ChangeCameraOrthographicSize)
                {
                    Camera.main.orthographicSize = ChangeCameraOrthographicSize;
                }
            }


            Vector3 pos = transform.position;
            pos.x = 0;
            pos.y = offset.y;
            pos.z = offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
        }
        else if (CameraControlleState == BattleManager.State.PlayerAttackSelectPhase || 
                 CameraControlleState == BattleManager.State.ContinueMode ||
                 b_Mgr.MultiPlayQuestFailedFlg)
        {
            // MultiPlayQuestFailedFlg in this condition is tested only when no earlier branch
            // matched the state. A null active unit stops zoom and movement for the frame,
            // although the framing below does not use the unit.
            if (p_Con.GetActiveUnit() == null)
            {
                return;
            }
            if (Camera.main.orthographicSize < ChangeCameraOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= ChangeCameraOrthographicSize)
                {
                    Camera.main.orthographicSize = ChangeCameraOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize > ChangeCameraOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= ChangeCameraOrthographicSize)
                {
                    Camera.main.orthographicSize = ChangeCameraOrthographicSize;
                }
            }

            Vector3 pos = transform.position;
            pos.x = 0;
            pos.y = offset.y;
            pos.z = offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
        }
        else if (CameraControlleState == BattleManager.State.EnemySPChagePhase || CameraControlleState == BattleManager.State.ProductionWaitBossPhaseStart)
        {
            // A null or empty BossList freezes the camera for the frame; otherwise the camera
            // frames BossList[0], keeping its x, at BossUpOrthographicSize (3.25, or 3.75 on tall
            // screens).
            if (b_Mgr.BossList == null || b_Mgr.BossList.Count == 0)
            {
                return;
            }
            if (Camera.main.orthographicSize > BossUpOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= BossUpOrthographicSize)
                {
                    Camera.main.orthographicSize = BossUpOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize < BossUpOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= BossUpOrthographicSize)
                {
                    Camera.main.orthographicSize = BossUpOrthographicSize;
                }
            }
            Vector3 pos = b_Mgr.BossList[0].transform.position;
            pos.y = pos.y + offset.y;
            pos.z = pos.z + offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 20 * Time.deltaTime);
        }
        else if (CameraControlleState == BattleManager.State.SPAttackPhase)
        {
            // During an SP attack the main camera is not moved here; the UI camera copies
            // SpecialCamera's size and position unless a shake is running or the SP uses the
            // AimingCameraPositionBone camera type.
            if(!isShake && p_Con.GetActiveUnit().GetComponent<UnitSp>().SpData.EffectCameraType !=  Sp_Base.eEffectCameraType.AimingCameraPositionBone){
                BattleUnitUICamera.GetComponent<Camera>().orthographicSize = SpecialCamera.GetComponent<Camera>().orthographicSize;
                BattleUnitUICamera.transform.position = SpecialCamera.transform.position;
            }
        }
        else if (CameraControlleState == BattleManager.State.CombineAttackPhase)
        {
            // Frames 2 units to the minus-x side of the combine main unit's target, 0.2 lower;
            // there are no null checks, so CombineAttackMainUnit and its target must be set in
            // this state.
            Vector3 pos = transform.position;
            pos.x = b_Mgr.CombineAttackMainUnit.GetComponent<Unit>().AttackTargetObj.transform.position.x - 2;
            pos.y = b_Mgr.CombineAttackMainUnit.GetComponent<Unit>().AttackTargetObj.transform.position.y + offset.y - 0.2f;
            pos.z = b_Mgr.CombineAttackMainUnit.GetComponent<Unit>().AttackTargetObj.transform.position.z + offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
            
            if (Camera.main.orthographicSize > UpOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= UpOrthographicSize)
                {
                    Camera.main.orthographicSize = UpOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize < UpOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= UpOrthographicSize)
                {
                    Camera.main.orthographicSize = UpOrthographicSize;
                }
            }
        }
        else if(CameraControlleState == BattleManager.State.CombineAttackFinishStartPhase)
        {
            // Moves to a fixed x = -3 and zooms to UpOrthographicSize.
            Vector3 pos = transform.position;
            pos.x = -3;
            pos.y = offset.y;
            pos.z = offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
            
            if (Camera.main.orthographicSize > UpOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= UpOrthographicSize)
                {
                    Camera.main.orthographicSize = UpOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize < UpOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= UpOrthographicSize)
                {
                    Camera.main.orthographicSize = UpOrthographicSize;
                }
            }
        }
        else if (CameraControlleState == BattleManager.State.CombineAttackFinishPhase)
        {
            // The public x and speed make this framing adjustable from the Inspector; the zoom
            // target is UpOrthographicSize2.
            Vector3 pos = transform.position;
            
            pos.x = CombineFinishAttackXPos;
            pos.y = offset.y;
            pos.z = offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, CombineFinishAttacCameraSpeed * Time.deltaTime);

            if (Camera.main.orthographicSize < UpOrthographicSize2)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= UpOrthographicSize2)
                {
                    Camera.main.orthographicSize = UpOrthographicSize2;
                }
            }
            else if (Camera.main.orthographicSize > UpOrthographicSize2)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= UpOrthographicSize2)
                {
                    Camera.main.orthographicSize = UpOrthographicSize2;
                }
            }
        }
        else if(CameraControlleState == BattleManager.State.CombineFinishPhase)
        {
            // Zooms back to DownOrthographicSize and centres on x = 0.
            if (Camera.main.orthographicSize < DownOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= DownOrthographicSize)
                {
                    Camera.main.orthographicSize = DownOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize > DownOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= DownOrthographicSize)
                {
                    Camera.main.orthographicSize = DownOrthographicSize;
                }
            }

            Vector3 pos = transform.position;
            pos.x = 0;
            pos.y = offset.y;
            pos.z = offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
        }
        else if (CameraControlleState == BattleManager.State.Result ||
                 CameraControlleState == BattleManager.State.NextPhaseInit ||
                 CameraControlleState == BattleManager.State.ResultApiWait ||
                 CameraControlleState == BattleManager.State.ToResult)
        {
            // Result states: DefaultOrthographicSize at x = -3; a null active unit stops the
            // camera for the frame.
            if (p_Con.GetActiveUnit() == null)
            {
                return;
            }
            if (Camera.main.orthographicSize < DefaultOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= DefaultOrthographicSize)
                {
                    Camera.main.orthographicSize = DefaultOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize > DefaultOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= DefaultOrthographicSize)
                {
                    Camera.main.orthographicSize = DefaultOrthographicSize;
                }
            }

            Vector3 pos = transform.position;
            pos.x = -3;
            pos.y = offset.y;
            pos.z = offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
        }
        else if (CameraControlleState == BattleManager.State.MessageWait && b_Mgr.tuto_state == BattleManager.eTutoState.Tutorial18)
        {
            // Only during MessageWait at tutorial step Tutorial18: frames 2 units to the plus-x
            // side of the active unit at DefaultOrthographicSize, keeping the unit's height.
            if (p_Con.GetActiveUnit() == null)
            {
                return;
            }
            if (Camera.main.orthographicSize < DefaultOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= DefaultOrthographicSize)
                {
                    Camera.main.orthographicSize = DefaultOrthographicSize;
                }
            }
            else if (Camera.main.orthographicSize > DefaultOrthographicSize)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= DefaultOrthographicSize)
                {
                    Camera.main.orthographicSize = DefaultOrthographicSize;
                }
            }

            Vector3 pos = p_Con.GetActiveUnit().transform.position;
            pos.x = pos.x + 2;
            pos.y = pos.y + offset.y;
            pos.z = pos.z + offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 5 * Time.deltaTime);
        }
        else if (CameraControlleState == BattleManager.State.PlayerActiveSkillWaitPhase)
        {
            // Uses a literal 3, which Awake does not adjust by offset_ortho, unlike
            // UpOrthographicSize.
            if (Camera.main.orthographicSize > 3)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize - 0.1f;
                if (Camera.main.orthographicSize <= 3)
                {
                    Camera.main.orthographicSize = 3;
                }
            }
            else if (Camera.main.orthographicSize < 3)
            {
                Camera.main.orthographicSize = Camera.main.orthographicSize + 0.1f;
                if (Camera.main.orthographicSize >= 3)
                {
                    Camera.main.orthographicSize = 3;
                }
            }

            // Follows the active unit fast (factor 20) with no null check, so an active unit must
            // exist in this state.
            Vector3 pos = p_Con.GetActiveUnit().transform.position;
            pos.y = pos.y + offset.y;
            pos.z = pos.z + offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 20 * Time.deltaTime);
        }
        else if (CameraControlleState == BattleManager.State.PlayerActiveSkillPhase)
        {
            Vector3 pos = ActiveSkillCameraPos;
            pos.y = pos.y + offset.y;
            pos.z = pos.z + offset.z;
            transform.position = Vector3.Lerp(transform.position, pos, 10 * Time.deltaTime);

            // Steps 0.5 per frame instead of 0.1; going from 3.5 to 3.0 takes a single frame.
            if (Camera.main.orthographicSize != ActiveSkillOrthographicSize)
            {
                if (Camera.main.orthographicSize > ActiveSkillOrthographicSize)
                {
                    Camera.main.orthographicSize = Camera.main.orthographicSize - 0.5f;
                    if (Camera.main.orthographicSize <= ActiveSkillOrthographicSize)
                    {
                        Camera.main.orthographicSize = ActiveSkillOrthographicSize;
                    }
                }
                else if (Camera.main.orthographicSize < ActiveSkillOrthographicSize)
                {
                    Camera.main.orthographicSize = Camera.main.orthographicSize + 0.5f;
                    if (Camera.main.orthographicSize >= ActiveSkillOrthographicSize)
                    {
                        Camera.main.orthographicSize = ActiveSkillOrthographicSize;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Starts an iTween position shake on this GameObject, with per-axis amounts, over ShakeTime
    /// seconds.
    /// </summary>
    public void ShakeCamera(float ShakeX , float ShakeY , float ShakeZ , float ShakeTime , bool isSpineTag = false)
    {
        isShake = true;
        Hashtable args = new Hashtable();
        args.Add("x",ShakeX);
        args.Add("y",ShakeY);
        args.Add("z",ShakeZ);
        args.Add("time",ShakeTime);
        // iTween calls ShakeCameraEnd by name on this GameObject when the shake completes;
        // renaming that method would leave isShake true and BattleUnitUICamera unsynced.
        args.Add("oncomplete","ShakeCameraEnd");
        iTween.ShakePosition(gameObject, args);
    }

    public void ShakeCameraEnd()
    {
        isShake = false;
    }

    /// <summary>
    /// Snaps to x = 0 with y and z from offset, with no Lerp; the next LateUpdate eases on from
    /// here.
    /// </summary>
    public void ResetCameraPos()
    {
        Vector3 pos = transform.position;
        pos.x = 0;
        pos.y = offset.y;
        pos.z = offset.z;
        transform.position = pos;
    }

    /// <summary>
    /// Snaps 3 units to the plus-x side of the active unit, with y and z from offset; does nothing
    /// when there is no active unit.
    /// </summary>
    public void ResetActiveUnitCameraPos()
    {
        if (p_Con.GetActiveUnit() == null)
        {
            return;
        }
        Vector3 pos = p_Con.GetActiveUnit().transform.position;
        pos.x = pos.x + 3;
        pos.y = offset.y;
        pos.z = offset.z;
        transform.position = pos;
    }

    /// <summary>
    /// Sets ChangeCameraOrthographicSize from the enemy with the largest x, so a wider enemy spread
    /// gives a larger zoom target; it reads b_Mgr, so it must be called after Start.
    /// </summary>
    public void ChangeCameraZoomLateUpdate()
    {
        float temp = 0;
        float edgeX = 0;
        Vector3 farEnemyPos = new Vector3();

        Vector3[] enemyPoss = b_Mgr.EnemyPositionData;
        Vector3[] playerPoss = b_Mgr.PlayerFirstPosition;
        for (int i = 0; i < playerPoss.Length; i++)
        {
            temp = playerPoss[i].x;
            if (edgeX == 0 || edgeX > temp)
            {
                edgeX = temp;
            }
        }

        temp = 0;
        edgeX = 0;
        // Picks the enemy with the largest x, with 0 meaning no pick yet, so the first enemy is
        // always taken; an empty array leaves farEnemyPos at the zero vector.
        for (int i = 0; i < enemyPoss.Length; i++)
        {
            temp = enemyPoss[i].x;
            if (edgeX == 0 || edgeX < temp)
            {
                edgeX = temp;
                farEnemyPos = enemyPoss[i];
            }
        }

        // Distance from the fixed point (-4.5, 0, 0), divided by 2.35 and clamped to [Default,
        // Max], gives the size. An enemy at (4, 1, 0) gives sqrt(8.5² + 1²) = 8.56, then 3.64,
        // which lies between 3.5 and 4 and is kept; one at (6, 0, 0) gives 10.5 / 2.35 = 4.47,
        // clamped to 4. An empty array gives 4.5 / 2.35 = 1.91, so Default.
        float result = Vector3.Distance(new Vector3(-4.5f, 0, 0), farEnemyPos);
        if (result / 2.35f <= DefaultOrthographicSize)
        {
            ChangeCameraOrthographicSize = DefaultOrthographicSize;
            return;
        }
        else if (result / 2.35f >= MaxOrthographicSize)
        {
            ChangeCameraOrthographicSize = MaxOrthographicSize;
            return;
        }
        ChangeCameraOrthographicSize = result / 2.35f;
    }
}
