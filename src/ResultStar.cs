/*
 * Shows the achieved stars of a battle result and, for three stars, the first-clear bonus. SetUp
 * counts stars only for a win and only in unbroken order from star 0, then fills the three task
 * labels. After StartScene, Update runs PopupStarStart once to activate the stars and schedule
 * their effects, sounds and bonus reveal as delayed actions. It then runs PopupStarStartWait,
 * which lets a tap finish the reveal at once and, after 1.5 seconds, settles the stars, shows the
 * next button and moves to NEXT_WAIT. _initBonusOpen is shared by the delayed actions and the tap
 * so the bonus opens only once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 戦闘結果タスク達成
/// </summary>
public class ResultStar : MonoBehaviour
{
    private enum eState
    {
        INVALID = 0,
        SLIDE_IN,
        STAR_IN_START,
        STAR_IN,
        NEXT_WAIT,
        END,
    }

    private BattleManager b_Mgr = null;

    [SerializeField]
    private GameObject uiRoot = null;
    [SerializeField]
    private List<GameObject> _starObj = null;
    [SerializeField] 
    private GameObject _starEffObjIn = null;
    [SerializeField]
    private GameObject _starEffKira = null;
    [SerializeField]
    private GameObject _kamihubuki = null;
    [SerializeField]
    private GameObject _flashParts = null;
     [SerializeField]
    private GameObject _initBonusEff = null;
    private List<GameObject> _starEff = null;
    [SerializeField]
    private GameObject _initBonusObj = null;
    [SerializeField]
    private UISprite _initBonusIcon = null;
    [SerializeField]
    private UILabel _initBonusNum = null;
    [SerializeField]
    private List<UILabel> _starLabel = null;
    [SerializeField]
    private GameObject _nextButton = null;

    private float _timer = 0f;
    private int  _starNum = 0;

    private eState _state = eState.INVALID;
    // 箱が出たか
    private bool _initBonusOpen = false;


    /// <summary>
    /// 結果表示初期化
    /// </summary>
    public void SetUp()
    {
        b_Mgr = GameObject.FindWithTag("BattleManager").GetComponent<BattleManager>();

        // 実績はクリア時のみ
        _starEff = new List<GameObject>();
        if (DataCommon.Data.ToBattleEnd.battle_result == Api_09002_BattleEnd.eResult.Win)
        {
            // Counting stops at the first missing star, so stars 0 and 2 without star 1 give
            // _starNum 1. Any result other than Win leaves it 0.
            for (int i = 0; i < 3; ++i)
            {
                if (b_Mgr.IsAchieveStar(i))
                {
                    _starNum++;
                }
                else
                {
                    break;
                }
            }
        }

        _starLabel[0].text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.BattleResultText8);
        _starLabel[1].text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.BattleResultText9);
        _starLabel[2].text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.BattleResultText10);
    }

    /// <summary>
    /// task増え始める
    /// </summary>
    public void StartScene()
    {
        _state = eState.STAR_IN_START;
    }

    void Update()
    {
        if (_state == eState.STAR_IN_START)
        {
            PopupStarStart();
        }
        else if (_state == eState.STAR_IN)
        {
            PopupStarStartWait();
        }
        else if (_state == eState.NEXT_WAIT)
        {
        }
    }


    /// <summary>
    /// アニメーションを1回に回数減らす為
    /// </summary>
    private void PopupStarStart()
    {
        // 出す
        for (int i = 0; i < _starNum; i++)
        {
            // Only the first _starNum star objects are activated, so a three-star clear needs
            // three entries in _starObj.
            _starObj[i].SetActive(true);
        }

        // Each star's in-effect and sound are staggered 0.16 seconds apart, at 0, 0.16 and 0.32
        // seconds. With three stars each one also gets a sparkle effect after 3.5 seconds.
        if (_starNum >= 1)
        {
            // 1つめ
            StartCoroutine(LanritecUtil.Instance.DelayAction(0,
            () =>
            {
                _starEff.Add(NGUITools.AddChild(_starObj[0], _starEffObjIn));
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_019);
            }
            ));

            if (_starNum >= 3)
            {
                StartCoroutine(LanritecUtil.Instance.DelayAction(3.5f,
                () =>
                {
                    NGUITools.AddChild(_starObj[0], _starEffKira);
                }
                ));
            }
        }

        if (_starNum >= 2)
        {
            // 2つめ
            StartCoroutine(LanritecUtil.Instance.DelayAction(0.16f, 
            () =>
            {
                _starEff.Add(NGUITools.AddChild(_starObj[1], _starEffObjIn));
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_019);
            }
            ));
            if (_starNum >= 3)
            {
                StartCoroutine(LanritecUtil.Instance.DelayAction(3.5f,
                () =>
                {
                    NGUITools.AddChild(_starObj[1], _starEffKira);
                }
                ));
            }
        }

        if (_starNum >= 3)
        {
            // 3つめ
            StartCoroutine(LanritecUtil.Instance.DelayAction(0.16f * 2,
            () =>
            {
                _starEff.Add(NGUITools.AddChild(_starObj[2], _starEffObjIn));
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_bt_019);
            }
            ));
            if (_starNum >= 3)
            {
                StartCoroutine(LanritecUtil.Instance.DelayAction(3.5f,
                () =>
                {
                    NGUITools.AddChild(_starObj[2], _starEffKira);
                }
                ));
            }
        }

        // 三つ星の場合始める
        if (_starNum >= 3 && DataBattle.BattleEnd.star3_reward != null)
        {
            // 3つのときのみ初回ボーナスを表示
            DataCommon.Data.SetIcon_Item(ref _initBonusIcon,
                DataBattle.BattleEnd.star3_reward.Item_id,
                DataBattle.BattleEnd.star3_reward.Item_type_id);
            // The reward icon and count are filled now, though the bonus object only becomes
            // active later through the delayed reveal or a tap.
            _initBonusNum.text = DataBattle.BattleEnd.star3_reward.Num.ToString();
            _initBonusIcon.MakePixelPerfect();
        }

        if (_starNum >= 3)
        {
            // The reveal at 1.5 seconds and the flash at 1.25 seconds both check _initBonusOpen,
            // so after a tap has already opened the bonus neither repeats its effect. Without a
            // tap the flash shows first and the box opens 0.25 seconds later.
            StartCoroutine(LanritecUtil.Instance.DelayAction(1.5f,
                () =>
                {
                    if (!_initBonusOpen)
                    {
                        if (DataBattle.BattleEnd.star3_reward != null)
                        {
                            _initBonusObj.SetActive(true);
                        }
                        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_009);
                        NGUITools.AddChild(uiRoot, _kamihubuki);
                        _initBonusOpen = true;
                    }
                }
            ));
            StartCoroutine(LanritecUtil.Instance.DelayAction(1.25f,
                () =>
                {
                    if (!_initBonusOpen)
                    {
                        _flashParts.SetActive(true);
                    }
                }
            ));

        }

        // どちらにせよ出しにいく
        _state = eState.STAR_IN;
    }

    /// <summary>
    /// Runs every frame in STAR_IN, which PopupStarStart enters whatever the star count, even zero,
    /// so the next button still appears.
    /// </summary>
    private void PopupStarStartWait()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // A tap sets the timer to 2, above the 1.5-second limit, so the state leaves STAR_IN
            // on this same frame.
            _timer = 2f;

            // A tap before the delayed reveal runs it here at once with the same sound and
            // confetti, and sets the flag so the delayed actions skip theirs.
            if (_starNum >= 3 && !_initBonusOpen)
            {
                if (DataBattle.BattleEnd.star3_reward != null)
                {
                    _initBonusObj.SetActive(true);
                }
                LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_009);
                NGUITools.AddChild(uiRoot, _kamihubuki);
                // 三つ星を取っていない場合は飛ばしてるので、ここでもフラッシュを出す
                _flashParts.SetActive(true);
                _initBonusOpen = true;
            }
        }

        _timer += Time.deltaTime;
        if (_timer >= 1.5f)
        {
            _state = eState.NEXT_WAIT;
            _timer = 0;
            _nextButton.SetActive(true);
            // Stars are forced to white and full scale, and the bonus object's tweens are
            // disabled, so a skipped animation ends in its final look. Either tween component may
            // be absent.
            for (int i = 0; i < _starNum; i++)
            {
                _starObj[i].GetComponent<UISprite>().color = Color.white;
                _starObj[i].transform.localScale = Vector3.one;
            }
            _initBonusObj.transform.localScale = Vector3.one;

            TweenAlpha ta = _initBonusObj.GetComponent<TweenAlpha>();
            TweenScale ts = _initBonusObj.GetComponent<TweenScale>();

            if (ta != null)
            {
                ta.enabled = false;
            }
            if (ts != null)
            {
                ts.enabled = false;
            }
        }
    }
}
