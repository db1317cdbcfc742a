/*
 * Plays the login bonus sequence as a per-frame state machine. Init loads the bonus's character,
 * titles and reward icons from asset bundles and sets up each card slot; Update then drives the
 * states through fade, slide-in, bubble, stamp, second bubble, slide-out and fade-in. Each state
 * method starts an animator clip on first entry (is_init false) and sets is_wait, polls until
 * AnimationEnd clears it or a tap arrives, then resets is_init before switching. After slide-out,
 * further reward entries from check_idx restart Init in place, and FadeIn hides the object and
 * sets shared flags.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UILoginBonus : MonoBehaviour
{
	/// <summary>
	/// Marks that the current state's entry work has run; each state clears it when leaving so the
	/// next state starts its animation on its first frame.
	/// </summary>
	bool is_init = false;
	/// <summary>
	/// Set when a state starts an animation and cleared by AnimationEnd or PushSkip; states wait
	/// for it before advancing.
	/// </summary>
	bool is_wait = false;

	[SerializeField] Animator _loginAnim;
	[SerializeField] List<LoginBonusItem> _itemList;
	[SerializeField] LoginBonusItem _focus;
	[SerializeField] UILabel _message;
	[SerializeField] UISprite _backMask;
	[SerializeField] GameObject _window;
	[SerializeField] GameObject _chara;
	[SerializeField] CharaAnime _charaAnime;
	[SerializeField] UITexture _titleU;
	[SerializeField] UITexture _titleD;
	[SerializeField] UISprite _titleSeason;
	[SerializeField] UILabel _titleSeasonTxt;

	[SerializeField] GameObject _fukidashi;

	[SerializeField] GameObject _skipButton;

	/// <summary>
	/// Base index into the login bonus localized text, parsed from the bonus's text asset; the
	/// message table entries are added to it.
	/// </summary>
	int message_offset = 0;
	/// <summary>
	/// Zero-based index of the card slot being stamped or highlighted; set to now_order - 1 in Init
	/// and advanced in Fukidashi2.
	/// </summary>
	int _focusIdx = 1;
	int _messageIdx = 0;
	/// <summary>
	/// Position in DataUserInfo.Data.LoginRewardList where SlideOut resumes looking for the next
	/// bonus, so each entry is played once per chain.
	/// </summary>
	public int check_idx = 0;

	/// <summary>
	/// True when Init was called with is_get false; the sequence then skips the first bubble and
	/// the stamp, and SlideOut doesn't save progress.
	/// </summary>
	bool is_check_mode = false;
	/// <summary>
	/// True only on a frame where Escape was released while the skip button was hidden; Fukidashi2
	/// and HankoNext treat it like a tap.
	/// </summary>
	bool is_backKey = false;

    /// <summary>
    /// 各データに紐づく文字データの添え字情報です
    /// </summary>
    enum eLoginData
    {
        /// <summary>
        /// Init splits the bonus's text asset on commas and reads each field at these positions, so
        /// the field order in the asset must match.
        /// </summary>
        MESSAGE_OFFSET = 0,
        CHARA_FILE_NAME = 1,
        TOP_TITLE_FILE_NAME = 2,
        MIDDLE_TITLE_FILE_NAME = 3,
        BOTTPM_TITLE_NAME = 4,
        CHARA_OFFSET_X = 5,
        CHARA_OFFSET_Y = 6,
        FACE_OFFSET_X = 7,
        FACE_OFFSET_Y = 8,
    }

    enum eState
    {
        /// <summary>
        /// INIT and INIT2 both idle in Update; INIT makes Init begin with FADE_OUT, while INIT2 is
        /// held during a chained Init, which then picks SLIDE_IN.
        /// </summary>
        INIT,
        INIT2,
        FADE_OUT,
        SLIDE_IN,
        FUKIDASI,
        FUKIDASI_OUT,
        HANKO,
        FUKIDASI2,
        HANKO_NEXT,
        SLIDE_OUT,
        FADE_IN,
    }

    eState _state = eState.INIT;
    /// <summary>
    /// State to return to once FUKIDASI_OUT's bubble-closing clip finishes.
    /// </summary>
    eState _workStae = eState.INIT;

    /// <summary>
    /// Rows are indexed by _focusIdx and list offsets from message_offset shown in turn before the
    /// stamp; row 0 has two entries, so slot 0 gets two bubbles. Only seven rows exist, so
    /// _focusIdx must stay below 7.
    /// </summary>
    int[][] first_message_idx = new int[][] 
    {
        new int[] {0,1},
        new int[]{3},
        new int[]{3},
        new int[]{3},
        new int[]{3},
        new int[]{3},
        new int[]{5},
    };

    /// <summary>
    /// Same layout as the first table, used by Fukidashi2 after the stamp; every row here has one
    /// entry.
    /// </summary>
    int[][] second_message_idx = new int[][] 
    {
        new int[] { 2 }, 
        new int[]{4},
        new int[]{4},
        new int[]{4},
        new int[]{4},
        new int[]{4},
        new int[]{6},
    };

    public bool IsReceived(int i, int order)
    {
        // The stored value is the last order saved for this bonus id, or -1 if none; e.g. saved 3
        // against reward order 3 gives true, saved 2 gives false.
        int tmp = PlayerPrefs.GetInt("loginBonus" + DataUserInfo.Data.LoginRewardList[i].id, -1);
        if (tmp >= 0)
        {
            if (tmp < DataUserInfo.Data.LoginRewardList[i].order)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return false;
        }
    }

    void Update()
    {
        // Cleared every frame so a back key press counts for one frame only.
        is_backKey = false;

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // While skipping is possible, Escape acts as the skip button; otherwise it is flagged
            // for the state methods.
            if (_skipButton.activeSelf)
            {
                PushSkip();
            }
            else
            {
                is_backKey = true;
            }
        }

        switch (_state)
        {
            case eState.INIT:
                break;
            case eState.FADE_OUT:
                FadeOut();
                break;
            case eState.SLIDE_IN:
                SlideIn();
                break;
            case eState.FUKIDASI:
                Fukidashi();
                break;
            case eState.FUKIDASI_OUT:
                FukidashiOut();
                break;
            case eState.HANKO:
                Hanko();
                break;
            case eState.FUKIDASI2:
                Fukidashi2();
                break;
            case eState.HANKO_NEXT:
                HankoNext();
                break;
            case eState.SLIDE_OUT:
                SlideOut();
                break;
            case eState.FADE_IN:
                FadeIn();
                break;
            default:
                break;
        }
    }

    public IEnumerator Init(int id, int now_order, bool is_get)
    {
        // Rebind resets the animator so a chained Init replays clips from a clean pose; the bubble
        // is collapsed and hidden until a bubble state shows it.
        _skipButton.SetActive(false);

        _loginAnim.Rebind();
        _fukidashi.transform.localScale = Vector3.zero;
        _fukidashi.gameObject.SetActive(false);
        is_init = false;
        is_check_mode = !is_get;

        int idx = 0;

        // Example: now_order 3 gives _focusIdx 2. In check mode now_order is raised to 4 for the
        // slot loop, so slots 1 to 3 show as fixed and slot 4 as focused, because nothing is
        // stamped and Fukidashi2 moves the focus one ahead.
        _focusIdx = now_order - 1;

        if (is_check_mode)
        {
            now_order++;
        }

        for (int i = 0; i < DataMaster.mLoginBonus.Count; ++i)
        {
            if (DataMaster.mLoginBonus[i].id == id)
            {
                // The bonus's own bundle is loaded first because its text asset names the
                // character and title bundles loaded next; three "_mepachi" variants of the
                // character bundle are loaded with it.
                yield return ABLoaderLoginBonusItem.CrLoadAssetBundle(DataMaster.mLoginBonus[i].asset_bundle_name);
                TextAsset txt = LanritecAssetBundleLoader.GetAssetDic(DataMaster.mLoginBonus[i].asset_bundle_name)[DataMaster.mLoginBonus[i].asset_bundle_name + ".txt"] as TextAsset;
                string[] split = txt.text.Split(',');

                yield return ABLoaderLoginBonusItem.CrLoadAssetBundle(split[(int)eLoginData.CHARA_FILE_NAME]);
                yield return ABLoaderLoginBonusItem.CrLoadAssetBundle(split[(int)eLoginData.CHARA_FILE_NAME] + "_mepachi01");
                yield return ABLoaderLoginBonusItem.CrLoadAssetBundle(split[(int)eLoginData.CHARA_FILE_NAME] + "_mepachi02");
                yield return ABLoaderLoginBonusItem.CrLoadAssetBundle(split[(int)eLoginData.CHARA_FILE_NAME] + "_mepachi03");
                // An empty title field skips both loading and assigning that texture, so the
                // widget keeps whatever texture it already had.
                if (split[(int)eLoginData.MIDDLE_TITLE_FILE_NAME] != string.Empty)
                {
                    yield return ABLoaderLoginBonusItem.CrLoadAssetBundle(split[(int)eLoginData.MIDDLE_TITLE_FILE_NAME]);
                }
                if (split[(int)eLoginData.TOP_TITLE_FILE_NAME] != string.Empty)
                {
                    yield return ABLoaderLoginBonusItem.CrLoadAssetBundle(split[(int)eLoginData.TOP_TITLE_FILE_NAME]);
                }
                message_offset = int.Parse(split[(int)eLoginData.MESSAGE_OFFSET]);

                _charaAnime.SetCharaTexture(
                    split[(int)eLoginData.CHARA_FILE_NAME], 
                    int.Parse(split[(int)eLoginData.CHARA_OFFSET_X]), 
                    int.Parse(split[(int)eLoginData.CHARA_OFFSET_Y]),
                    int.Parse(split[(int)eLoginData.FACE_OFFSET_X]), 
                    int.Parse(split[(int)eLoginData.FACE_OFFSET_Y]));

                if (split[(int)eLoginData.MIDDLE_TITLE_FILE_NAME] != string.Empty)
                {
                    _titleU.mainTexture = LanritecAssetBundleLoader.GetAssetDic(split[(int)eLoginData.MIDDLE_TITLE_FILE_NAME])[split[(int)eLoginData.MIDDLE_TITLE_FILE_NAME] + ".png"] as Texture;
                    _titleU.MakePixelPerfect();
                }
                if (split[(int)eLoginData.TOP_TITLE_FILE_NAME] != string.Empty)
                {
                    _titleD.mainTexture = LanritecAssetBundleLoader.GetAssetDic(split[(int)eLoginData.TOP_TITLE_FILE_NAME])[split[(int)eLoginData.TOP_TITLE_FILE_NAME] + ".png"] as Texture;
                    _titleD.MakePixelPerfect();
                }
                // The season sprite and label are shown only when the bottom field has text, and
                // that text is used as the label directly.
                if (split[(int)eLoginData.BOTTPM_TITLE_NAME] != string.Empty)
                {
                    _titleSeason.enabled = true;
                    _titleSeasonTxt.enabled = true;

                    _titleSeasonTxt.text = split[(int)eLoginData.BOTTPM_TITLE_NAME];
                }
                else
                {
                    _titleSeason.enabled = false;
                    _titleSeasonTxt.enabled = false;
                }


                // Only the first master row with this id is used.
                break;
            }
        }

        for (int i1 = 0; i1 < DataMaster.mLoginBonusReward.Count; ++i1)
        {
            if (DataMaster.mLoginBonusReward[i1].m_login_bonus_id == id)
            {
                int order = DataMaster.mLoginBonusReward[i1].order;
                int value = 0;

                idx = Mathf.Max(idx, DataMaster.mLoginBonusReward[i1].order);

                yield return ABLoaderLoginBonusItem.CrLoadAssetBundle(DataMaster.mLoginBonusReward[i1].material_name);

                // The value is taken from the first reward item matching both bonus id and reward
                // id, and stays 0 if none match.
                for (int i2 = 0; i2 < DataMaster.mLoginBonusRewardItems.Count; ++i2)
                {
                    if (DataMaster.mLoginBonusRewardItems[i2].m_login_bonus_id == id
                        && DataMaster.mLoginBonusRewardItems[i2].m_login_bonus_reward_id == DataMaster.mLoginBonusReward[i1].id)
                    {
                        value = DataMaster.mLoginBonusRewardItems[i2].value;
                        break;
                    }
                }

                // Orders above the slot count have no slot and are skipped; order is one-based, so
                // slot order - 1 is filled.
                if (order > _itemList.Count)
                {
                    continue;
                }

                // Slots before now_order are fixed, the now_order slot is focused, and later ones
                // are not yet reached; the last slot uses the Last variants instead.
                if (now_order > order)
                {
                    _itemList[order - 1].SetUp(ABLoaderLoginBonusItem.GetCharaTexture(DataMaster.mLoginBonusReward[i1].material_name), value, order, LoginBonusItem.eState.Fix);
                }
                else if (now_order == order)
                {
                    if (order == _itemList.Count)
                    {
                        _itemList[order - 1].SetUp(ABLoaderLoginBonusItem.GetCharaTexture(DataMaster.mLoginBonusReward[i1].material_name), value, order, LoginBonusItem.eState.LastFocus);
                    }
                    else
                    {
                        _itemList[order - 1].SetUp(ABLoaderLoginBonusItem.GetCharaTexture(DataMaster.mLoginBonusReward[i1].material_name), value, order, LoginBonusItem.eState.Focus);
                    }
                }
                else
                {
                    if (order == _itemList.Count)
                    {
                        _itemList[order - 1].SetUp(ABLoaderLoginBonusItem.GetCharaTexture(DataMaster.mLoginBonusReward[i1].material_name), value, order, LoginBonusItem.eState.Last);
                    }
                    else
                    {
                        _itemList[order - 1].SetUp(ABLoaderLoginBonusItem.GetCharaTexture(DataMaster.mLoginBonusReward[i1].material_name), value, order, LoginBonusItem.eState.NotYet);
                    }
                }
            }
        }

        if (is_check_mode)
        {
            now_order--;
        }

        // A first call starts with the fade; a chained call from SlideOut, with the state at
        // INIT2, goes straight to sliding in.
        if (_state == eState.INIT)
        {
            _state = eState.FADE_OUT;
        }
        else
        {
            _state = eState.SLIDE_IN;
        }

        _messageIdx = 0;
        is_init = false;
        _window.SetActive(false);
        _chara.SetActive(false);

        // _focusIdx must index a slot, so now_order must be between 1 and the slot count.
        _focus = _itemList[_focusIdx];

        gameObject.SetActive(true);
    }

    void FadeOut()
    {
        if (!is_init)
        {
            is_init = true;
            is_wait = true;

            _loginAnim.Play("FadeOut", 0, 0.0f);
        }
        else
        {
            if (!is_wait)
            {
                _state = eState.SLIDE_IN;
                is_init = false;
            }
        }
    }

    void SlideIn()
    {
        if (!is_init)
        {
            is_init = true;
            is_wait = true;

            _loginAnim.Play("SlideIn", 0, 0.0f);
            _window.SetActive(true);
            _chara.SetActive(true);
        }
        else
        {
            if (!is_wait)
            {
                // Check mode goes straight to the post-stamp bubble with skip hidden; otherwise
                // the skip button appears for the first bubble.
                if (is_check_mode)
                {
                    _state = eState.FUKIDASI2;
                    _skipButton.SetActive(false);
                }
                else
                {
                    _state = eState.FUKIDASI;
                    _skipButton.SetActive(true);
                }

                is_init = false;
            }
        }
    }

    void Fukidashi()
    {
        if (!is_init)
        {
            _fukidashi.gameObject.SetActive(true);

            is_init = true;
            is_wait = true;

            _loginAnim.Play("Fukidashi", 0, 0.0f);

            // The message id is message_offset plus the table entry for this slot and bubble step.
            _message.text = LocalizeText.GetLocalizeText(eLocalizeText.LocLoginBonus, message_offset + first_message_idx[_focusIdx][_messageIdx]);
        }
        else
        {
            if (!is_wait)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    // Post-increment compares the old step: with row {0,1} at step 0, 1 <= 0
                    // fails, so the step becomes 1 and the bubble closes and reopens with the
                    // second message; at step 1 the test passes and the stamp follows with the
                    // step reset. Only a mouse release advances here.
                    if (first_message_idx[_focusIdx].Length - 1 <= _messageIdx++)
                    {
                        _state = eState.HANKO;
                        is_init = false;

                        _messageIdx = 0;
                    }
                    else
                    {
                        _state = eState.FUKIDASI_OUT;
                        _workStae = eState.FUKIDASI;
                        is_init = false;
                    }
                }
            }
        }
    }

    void FukidashiOut()
    {
        if (!is_init)
        {
            _fukidashi.gameObject.SetActive(true);

            is_init = true;
            is_wait = true;

            // Plays the bubble-closing clip; once it ends the state returns to _workStae.
            _loginAnim.Play("Fukidashi2", 0, 0.0f);
        }
        else
        {
            if (!is_wait)
            {
                _state = _workStae;
                is_init = false;
            }
        }
    }

    void Fukidashi2()
    {
        if (!is_init)
        {
            is_init = true;
            is_wait = true;

            _fukidashi.gameObject.SetActive(true);
            _loginAnim.Play("Fukidashi", 0, 0.0f);

            // The text uses the slot index before it advances; focus then moves to the next slot
            // and highlights it. On the last slot there is no next slot, so is_wait is cleared at
            // once instead of waiting for the clip.
            _message.text = LocalizeText.GetLocalizeText(eLocalizeText.LocLoginBonus, message_offset + second_message_idx[_focusIdx][_messageIdx]);

            if (_focusIdx < _itemList.Count - 1)
            {
                _focus = _itemList[++_focusIdx];
                _focus.SetFocusMode();
            }
            else
            {
                is_wait = false;
            }
        }
        else
        {
            if (!is_wait)
            {
                // Uses the advanced _focusIdx; since every row has one entry, the first poll after
                // the clip moves to HANKO_NEXT without a tap.
                if (second_message_idx[_focusIdx].Length - 1 <= _messageIdx++)
                {
                    _state = eState.HANKO_NEXT;
                    is_init = false;

                    _messageIdx = 0;
                }
                else
                {
                    if (Input.GetMouseButtonUp(0) || is_backKey == true)
                    {
                        _state = eState.FUKIDASI_OUT;
                        _workStae = eState.FUKIDASI2;
                        is_init = false;
                    }
                }
            }
        }
    }

    void Hanko()
    {
        if (!is_init)
        {
            is_init = true;
            is_wait = true;

            // Starts the slot's stamp, passing whether it is the last slot; this state waits on
            // the slot's own is_wait rather than the animator's.
            _focus.SetStartStamp(_focusIdx == _itemList.Count - 1);
        }
        else
        {
            if (!_focus.is_wait)
            {
                _state = eState.FUKIDASI_OUT;
                _workStae = eState.FUKIDASI2;
                is_init = false;
            }
        }
    }

    void HankoNext()
    {
        if (!is_init)
        {
            // No animation here; the state only waits for a tap or the back key before sliding
            // out.
            is_init = true;                
        }
        else
        {
            if (Input.GetMouseButtonUp(0) || is_backKey == true)
            {
                _state = eState.SLIDE_OUT;
                is_init = false;
            }
        }
    }

    void SlideOut()
    {
        if (!is_init)
        {
            is_init = true;
            is_wait = true;

            _loginAnim.Play("SlideOut", 0, 0.0f);
        }
        else
        {
            if (!is_wait)
            {
                _state = eState.FADE_IN;

                _window.SetActive(false);
                _chara.SetActive(false);

                is_init = false;

                // Searches from check_idx for the next entry with type 2 or more. Finding one
                // holds the state at INIT2, blocks UI events, saves its order under "loginBonus"
                // plus its id unless in check mode, and starts Init for it, which later sets
                // SLIDE_IN. If none is found the state stays FADE_IN.
                for (int i = check_idx; i < DataUserInfo.Data.LoginRewardList.Count; ++i)
                {
                    if (DataUserInfo.Data.LoginRewardList[i].type >= 2)
                    {
                        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
                        _state = eState.INIT2;
                        is_wait = true;

                        if (!is_check_mode)
                        {
                            PlayerPrefs.SetInt("loginBonus" + DataUserInfo.Data.LoginRewardList[i].id.ToString(), DataUserInfo.Data.LoginRewardList[i].order);
                        }

                        check_idx = i + 1;

                        // is_get is the inverse of the current check mode, so a chain keeps the
                        // mode it started in.
                        StartCoroutine(Init(DataUserInfo.Data.LoginRewardList[i].id, DataUserInfo.Data.LoginRewardList[i].order, is_check_mode ? false : true));
                        break;
                    }
                }

            }
        }
    }

    void FadeIn()
    {
        if (!is_init)
        {
            is_init = true;
            is_wait = true;

            _loginAnim.Play("FadeIn", 0, 0.0f);
        }
        else
        {
            if (!is_wait)
            {
                is_init = false;
                _state = eState.INIT;

                // Check mode releases the interrupt flag and UI events; normal mode sets the
                // interrupt flag and leaves UI rejection as it was.
                if (is_check_mode == true)
                {
                    DataCommon.Data.Common.is_interupt = false;
                    MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
                }
                else
                {
                    DataCommon.Data.Common.is_interupt = true;
                }
                
                gameObject.SetActive(false);
            }
        }
    }

    public void AnimationEnd()
    {
        // Clears is_wait so the current state advances on its next poll.
        is_wait = false;
    }

    public void PushSkip()
    {
        // Jumps from any state to SLIDE_OUT, dropping any running bubble or stamp step.
        is_wait = false;
        _state = eState.SLIDE_OUT;
        is_init = false;
        _skipButton.SetActive(false);
    }
}
