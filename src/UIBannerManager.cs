/*
 * Runs a carousel of event banners from DataUserInfo.Data.Banners. InitBanner builds one banner
 * and one radio toggle per entry, and _bannerIndex tracks the banner on show. Arrow buttons,
 * swipes and the auto-advance timer all change the index and switch on the matching toggle. That
 * toggle's onChange calls OnReleaseBannerBtn, which centers the banner and restarts the timer. A
 * tap without a swipe opens a news window at the current banner's URL.
 */
using static DataCommon;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIBannerManager : MonoBehaviour
{
    [SerializeField]
    private GameObject _newsWindowPrefab;

    [SerializeField]
    private UICenterOnChild _bannerCenter;

    [SerializeField]
    private Transform _bannerRadioBtnsTF;

    [SerializeField]
    private GameObject _bannerItem;

    [SerializeField]
    private GameObject _bannerBtnItem;

    /// <summary>
    /// Seconds each banner stays on screen before CrNextBanner moves to the next one.
    /// </summary>
    [LabelSetAttribute("イベントのバナー送り間隔(秒)")]
    [SerializeField]
    private float _bnnScrollTime = 5f;

    /// <summary>
    /// Index of the banner on show. It equals the sibling index of both the banner and its toggle,
    /// because both are added in the same loop.
    /// </summary>
    private int _bannerIndex = 0;

    private Coroutine _crNextBanner = null;

    /// <summary>ログのタグ</summary>
    private readonly string _tagLog = "EventBanner";

    private Vector2 _tapPos;

    /// <summary>
    /// Horizontal pointer travel, in pixels, between press and release that counts as a swipe
    /// rather than a tap.
    /// </summary>
    private readonly int DRAG_THRESHOLD = 10;

    private void Start()
    {
        InitBanner();
        _crNextBanner = StartCoroutine(CrNextBanner());
    }

    /// <summary>
    /// Destroy時の処理
    /// </summary>
    private void OnDestroy()
    {
        if (_crNextBanner != null)
        {
            StopCoroutine(_crNextBanner);
        }
        _crNextBanner = null;
    }

    /// <summary>
    /// イベントバナー初期化
    /// </summary>
    public void InitBanner()
    {
        if (DataUserInfo.Data.Banners.Count == 0)
        {
            LanritecDebug.LogErrorContinue("イベント情報取得失敗", _tagLog);
            return;
        }

        GameObject item;
        Dictionary<string, UnityEngine.Object> collection = null;

        for (int i = 0; i < DataUserInfo.Data.Banners.Count; i++)
        {
            // バナーの作成
            item = NGUITools.AddChild(_bannerCenter.gameObject, _bannerItem);
            item.name = i.ToString();

            collection = ABLoaderEventNews.GetAssetDic(DataUserInfo.Data.Banners[i].asset_bundle_id);

            UITexture itemTexture = item.GetComponent<UITexture>();
            // Each banner's image is the banner_s.png asset of that banner's bundle. If the image
            // is missing, the method returns, skipping the remaining banners, the grid layout and
            // the first toggle.
            itemTexture.mainTexture = collection["banner_s.png"] as Texture;
            if (itemTexture.mainTexture == null)
            {
                LanritecDebug.LogErrorContinue("バナー読み込み失敗(Id:" + i + ")", _tagLog);
                return;
            }

            // ラジオボタン作成
            item = NGUITools.AddChild(_bannerRadioBtnsTF.gameObject, _bannerBtnItem);
            item.name = i.ToString();

            // ボタン設定
            item.GetComponent<UIToggle>().group = 1;
            EventDelegate onChanged = new EventDelegate(this, "OnReleaseBannerBtn");
            EventDelegate.Set(item.GetComponent<UIToggle>().onChange, onChanged);
            // Passes the toggle itself as the currentBtn argument of OnReleaseBannerBtn.
            item.GetComponent<UIToggle>().onChange[0].parameters[0].obj = item;
        }
        _bannerCenter.gameObject.GetComponent<UIWrapContent>().enabled = true;
        _bannerCenter.gameObject.GetComponent<UIGrid>().Reposition();
        _bannerRadioBtnsTF.GetComponent<UIGrid>().Reposition();

        _bannerRadioBtnsTF.GetChild(0).gameObject.GetComponent<UIToggle>().value = true;
        _bannerCenter.enabled = false;
    }

    /// <summary>バナーの自動スクロール処理をする</summary>
    private IEnumerator CrNextBanner()
    {
        // Fires only once. SendRightBanner then starts a fresh CrNextBanner, which keeps the
        // carousel advancing every _bnnScrollTime seconds.
        yield return new WaitForSeconds(_bnnScrollTime);

        SendRightBanner();
    }

    /// <summary>
    /// ボタンタップ（→）
    /// </summary>
    public void OnReleaseRightBanner()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);

        SendRightBanner();
    }

    /// <summary>
    /// ボタンタップ（→)
    /// </summary>
    private void SendRightBanner()
    {
        // Wraps forward: with 3 banners, index 2 becomes 3, which is not below 3, so it goes back
        // to 0.
        if (++_bannerIndex >= DataUserInfo.Data.Banners.Count)
        {
            _bannerIndex = 0;
        }

        _bannerRadioBtnsTF.GetChild(_bannerIndex).gameObject.GetComponent<UIToggle>().value = true;

        if (_crNextBanner != null)
        {
            StopCoroutine(_crNextBanner);
        }
        _crNextBanner = StartCoroutine(CrNextBanner());
    }

    /// <summary>
    /// ボタンタップ（←)
    /// </summary>
    public void OnReleaseLeftBanner()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }
        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);

        SendLeftBanner();
    }

    /// <summary>
    /// ボタンタップ（←)
    /// </summary>
    private void SendLeftBanner()
    {
        // Wraps backward: from 0 the index becomes -1 and then Count - 1, which is 2 with 3
        // banners.
        if (--_bannerIndex < 0)
        {
            _bannerIndex = DataUserInfo.Data.Banners.Count - 1;
        }

        _bannerRadioBtnsTF.GetChild(_bannerIndex).gameObject.GetComponent<UIToggle>().value = true;

        if (_crNextBanner != null)
        {
            StopCoroutine(_crNextBanner);
        }
        _crNextBanner = StartCoroutine(CrNextBanner());
    }

    /// <summary>
    /// バナーボタン選択処理
    /// </summary>
    public void OnReleaseBannerBtn(GameObject currentBtn)
    {
        // Ignores the off events sent by toggles that lose the group selection.
        if (!currentBtn.GetComponent<UIToggle>().value)
        {
            return;
        }

        if (_bannerIndex != currentBtn.transform.GetSiblingIndex())
        {
            _bannerIndex = currentBtn.transform.GetSiblingIndex();
        }
        _bannerCenter.CenterOn(_bannerCenter.transform.GetChild(_bannerIndex));

        if (_crNextBanner != null)
        {
            StopCoroutine(_crNextBanner);
        }
        _crNextBanner = StartCoroutine(CrNextBanner());
    }

    /// <summary>
    /// ドラック開始
    /// </summary>
    public void OnPushBanner()
    {
        if (_crNextBanner != null)
        {
            StopCoroutine(_crNextBanner);
        }
        // Records the press position. The timer stays stopped until OnReleaseBanner decides
        // between a swipe and a tap.
        _tapPos = Input.mousePosition;
    }

    /// <summary>
    /// プレハブが押された時の処理
    /// </summary>
    public void OnReleaseBanner()
    {
        // A leftward move shows the next banner: pressed at x=300 and released at x=285 gives 15,
        // which is at least 10, so SendRightBanner runs.
        if (_tapPos.x - Input.mousePosition.x >= DRAG_THRESHOLD)
        {
            SendRightBanner();
        }
        else
            if (Input.mousePosition.x - _tapPos.x >= DRAG_THRESHOLD)
        {
            SendLeftBanner();
        }
        else
        {
            // A tap with no swipe. The center component is on only while the tap is handled, and
            // the timer restarts whether or not a window opens.
            _bannerCenter.enabled = true;

            if (MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
            {
                // A news window opens only for banners with a URL. It is placed under this
                // object's parent and told to open that URL first.
                if (!string.IsNullOrEmpty(DataUserInfo.Data.Banners[_bannerIndex].url))
                {
                    GameObject newsWindow = NGUITools.AddChild(transform.parent.gameObject, _newsWindowPrefab);
                    newsWindow.GetComponent<UINewsWindow>().FirstOpenDetailURL = DataUserInfo.Data.Banners[_bannerIndex].url;
                }
                else
                {
                    LanritecDebug.LogError("バナーのURLが空", _tagLog);
                }
            }
            _crNextBanner = StartCoroutine(CrNextBanner());
            _bannerCenter.enabled = false;
        }
    }
}
