/*
 * Handles the menu screen's buttons. Each one except take-over first asks the UI event manager
 * whether input is accepted. It then switches menu content, opens a window prefab under the
 * UIRoot-tagged object, plays the opening movie, opens a browser page or shows achievements. The
 * movie path runs on GameManager and keeps UI events blocked until the background music is back.
 */
using UnityEngine;
using System.Collections;

public class UIMenuContent_Menu : MonoBehaviour
{
	private UIMenuManager _mMgr;
	[SerializeField]
	private GameObject _btnTxtWindowPref;
	[SerializeField]
	private GameObject _heroDexWindowPref;
	[SerializeField]
	private GameObject _currencyInfoWindowPref;

    void Awake()
    {
        _mMgr = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIMenuManager>();
    }
    
	void Start()
    {
    
    }
    
    public void OnPushTakeOver()
    {
        _mMgr.ChangeContent(UIMenuManager.eContent.TakeOver, false);
    }

	public void OnPushHelp()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}

		GameObject obj = GameObject.FindGameObjectWithTag("UIRoot");
		// Help and info share one window prefab; WindowType picks which content it shows.
		UIMenuWindow commonBtn = NGUITools.AddChild(obj, _btnTxtWindowPref).GetComponent<UIMenuWindow>();
		commonBtn.WindowType = UIMenuWindow.eType.Help;
	}

	public void OnPushInfo()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}

		GameObject obj = GameObject.FindGameObjectWithTag("UIRoot");
		UIMenuWindow commonBtn = NGUITools.AddChild(obj, _btnTxtWindowPref).GetComponent<UIMenuWindow>();
		commonBtn.WindowType = UIMenuWindow.eType.Info;
	}

	public void OnPushPurchase()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		UIMenuWindow commonBtn = NGUITools.AddChild(GameObject.FindGameObjectWithTag("UIRoot"), _currencyInfoWindowPref).GetComponent<UIMenuWindow>();
	}

	public void OnPushHeloDex()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}

		GameObject obj = GameObject.FindGameObjectWithTag("UIRoot");
		CharaSelectWindow heroWindow = NGUITools.AddChild(obj, _heroDexWindowPref).GetComponent<CharaSelectWindow>();
		heroWindow.Init(CharaSelectWindow.sTitleType.HeroDex, true);
	}

	public void OnPushMovie()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}

		GameManager.Instance.StartCoroutine(CrPlayOpening());
	}

	IEnumerator CrPlayOpening()
	{
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		// Holds the current BGM's clip reference from the list before the movie so it can be put
		// back afterwards; if the list held none, the BGM is downloaded again behind a loading
		// indicator.
		var idx = (int)LanritecSndChannel.Instance.GetCurrentBgm();
		var bgm_clip_save = SnkpSndData.Instance.AudioClipList[idx];

		var bgm = LanritecSndChannel.Instance.GetCurrentBgm();

		LanritecSndChannel.Instance.StopCurrentBgm(0);
		// Waits one frame after stopping the BGM before the movie starts.
		yield return null;
		yield return StartCoroutine(Tut04_Opening.CrOpeningMovie());

		if (bgm_clip_save == null)
		{
			Loading.StartConnecting(false);
			yield return GameManager.Instance.StartCoroutine(SoundUtil.CrBgmDownload(bgm));
			Loading.FinishConnecting();
		}
		else
		{
			SnkpSndData.Instance.AudioClipList[idx] = bgm_clip_save;
			bgm_clip_save = null;
		}
		LanritecSndChannel.Instance.PlayBGM(bgm, LanritecSndChannel.eSwicthBgm.Stop);
		// UI events stay rejected for one more second after the music restarts.
		yield return new WaitForSeconds(1);
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
	}

	public void OnPushQA()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}

		LanritecUtilSmallThings.BootBrowser("https://www.support.example/inquiry/");
	}

	//-------------------------------------------
	// GooglePlayつなげ

	[SerializeField]
	private GameObject _jissekibtn;

	private bool IsPushJisseki = false;
	public void OnPushJisseki()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}

		if (SingletonMonoBehaviour<GooglePlayManager>.Instance != null)
		{
			SingletonMonoBehaviour<GooglePlayManager>.Instance.ShowAchievement();
			// Starts polling in Update for the connection dropping once the achievement screen has
			// opened.
			IsPushJisseki = true;
		}
	}

	void Update()
	{
		if (IsPushJisseki == true)
		{
			// On disconnect, writes 1 to the "GPGS CHECK" PlayerPrefs key once and stops polling.
			if (SingletonMonoBehaviour<GooglePlayManager>.Instance.IsConnected() == false)
			{
				PlayerPrefs.SetInt("GPGS CHECK", 1);
				IsPushJisseki = false;
			}
		}
	}
}
