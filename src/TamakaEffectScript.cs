/*
 * Flies an effect object along a Bezier curve from a UI element to a target object, then spawns a
 * skill detail popup. SetUp records the skill, the target and the start position, sets the skill
 * icon and plays a sound. While isSet is true, Update moves the effect each frame; on arrival it
 * adds tamakaPref under the UIRoot object, fills its SkillBox and destroys itself.
 */
using UnityEngine;

public class TamakaEffectScript : MonoBehaviour
{
    public BezierPoint p1;
    public BezierPoint p2;
    public float moveSpeed = 0.2f;
    private float nowTime = 0.0f;
    public UISprite ItemIcon;

    public GameObject ItemIconObj;
    public GameObject EffectTurnObj;
    public GameObject BezierHandleObj;

    public Vector3 BezierParam = Vector3.zero;
    private Camera UIRootCamera;

    private Vector3 UIPos;
    private Vector3 NewStartPos;

    public GameObject tamakaPref;

    private bool isSet = true;

    private ApiDef.t_skillData _skill;
    private GameObject _rootObj;

    private Vector3 TargetPlayerPos;

    public void SetUp(GameObject from, GameObject to, ApiDef.t_skillData skill)
    {
        _rootObj = GameObject.FindWithTag("UIRoot");
        _skill = skill;
        // SetUp must run before the first Update, which uses the camera, start position, target
        // and skill stored here.
        DataCommon.Data.SetIcon_Skill(ref ItemIcon, _skill.SkillId, _skill.Type);
        ItemIconObj = to;
        UIRootCamera = _rootObj.transform.FindChild("Camera").GetComponent<Camera>();
        UIPos = from.transform.position;
        // The start point is in the UI camera's world space, so it is projected to the screen and
        // back through the main camera to put both curve ends in one space.
        NewStartPos = Camera.main.ScreenToWorldPoint(UIRootCamera.WorldToScreenPoint(UIPos));
        transform.position = NewStartPos;
        p1.transform.position = NewStartPos;
        isSet = true;

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_011, LanritecSndGroup.eSubGroup.Non);
    }


    // Use this for initialization
    void Start()
    {
        Init();
    }

    void Init()
    {

        nowTime = 0.0f;

        // Start runs this once, so handle2 ends up 300 units below the inspector value; for
        // example (0,0,0) becomes (0,-300,0).
        BezierParam.y -= 300.0f;
        BezierHandleObj.GetComponent<BezierPoint>().handle2 = BezierParam;
    }

    // Update is called once per frame
    void Update()
    {
        if (!isSet)
        {
            return;
        }
        // Start and end are read again every frame, so the curve follows camera or target movement
        // during the flight.
        NewStartPos = Camera.main.ScreenToWorldPoint(UIRootCamera.WorldToScreenPoint(UIPos));

        transform.position = NewStartPos;
        p1.transform.position = NewStartPos;

        TargetPlayerPos = ItemIconObj.transform.position;
        p2.transform.position = TargetPlayerPos;

        // moveSpeed is the flight time in seconds: with 0.2, after 0.1 s the curve parameter is
        // 0.5, and the check below keeps it at or under 1 here.
        var nowPos = BezierCurve.GetPoint(p1, p2, (nowTime / moveSpeed));
        EffectTurnObj.transform.position = nowPos;

        nowTime += Time.deltaTime;
        if (nowTime > moveSpeed)
        {
            // The last sample can stop short of 1, so the effect is snapped onto the target.
            EffectTurnObj.transform.position = p2.transform.position;
            isSet = false;
            GameObject stockObj = NGUITools.AddChild(_rootObj, tamakaPref);
            if (_skill.Type == ApiDef.eSkillMaster.Active)
            {
                // Active skills get the active skill info and all other types get the passive
                // info, each passed with 1 and the skill's Lerp parameter.
                stockObj.GetComponentInChildren<SkillBox>().SetUpDetailActiveSkill(DataMaster.GetActiveSkillInfo(_skill.SkillId), 1, _skill.Lerp.parameter, true);
            }
            else
            {
                stockObj.GetComponentInChildren<SkillBox>().SetUpDetailPassiveSkill(DataMaster.GetPassiveSkillInfo(_skill.SkillId), 1, _skill.Lerp.parameter, true);
            }
            Destroy(gameObject);
        }

    }
}
