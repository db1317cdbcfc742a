/*
 * Shows whether the current character's MaxAwake stage is unlocked, the item and coin cost of
 * unlocking it, and descriptions of up to three evo special attacks, and it handles the unlock
 * button. UpdateParam works out a button status of enabled, item shortage, coin shortage or
 * already unlocked, and stores it. The press handler acts on that stored status: it either
 * explains the shortage or calls the awake API. On success the screen is captured into two
 * half-screen textures and the unlock animation plays. A tutorial story runs when the user's
 * tutorial flag for this tab is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラクター情報・コンテンツ 奥義
/// </summary>
public class UICharaContants_Ougi : UICharaContants
{
    //奥義用のパラメータ郡を集約(上の方から 文言・文言の値・奥義開放アイテムなど)
    [SerializeField] private UILabel _name;
    [SerializeField] private UILabel _nameValue;
    [SerializeField] private UILabel _desc;
    [SerializeField] private UILabel _descValue;

    [SerializeField] private UIChara_Parts _ougiItemIcon;

    /// <summary>
    /// Shows the coin cost; UpdateParam hides its parent once the stage is unlocked.
    /// </summary>
    [SerializeField] private UILabel _maxAwakeCoinLabel;
    [SerializeField] private LanritecUIButton _maxAwakeBtn;
    [SerializeField] private UILabel _maxAwakeBtnLabel;

    /// <summary>
    /// Switches between the sealed and released sprite names and is resized to pixel size each
    /// time.
    /// </summary>
    [SerializeField] private UISprite _ougiIcon;

    //容量を食うので、できれば最後に解放する
    private Texture2D m_Texture;

    private Camera CombineCamera = null;
    private Camera CombineCamera2 = null;
    private  Material MainMaterial = null;

    //解放ボタンを押下したときのアニメーションコントローラー
    [SerializeField] Animator _anim;
    /// <summary>
    /// Plays "AwakeAnimation" in StartMaxEffect.
    /// </summary>
    [SerializeField] Animator _anim2;
    [SerializeField] Animator _anim3;
    /// <summary>
    /// Red-dot badge, shown when the manager flags the current character for this tab.
    /// </summary>
    [SerializeField] GameObject _akapoti_Btn;

	// ガイドポップアップ用プレハブ
	[SerializeField]GameObject _guidePopupPref;

	// 奥義解放演出用
	[SerializeField] private UITexture _texTop;
	/// <summary>
	/// _texTop and _texBottom receive the upper and lower halves of the screen captured by
	/// SetCapture.
	/// </summary>
	[SerializeField] private UITexture _texBottom;
	[SerializeField] private GameObject _maxAwake;
	/// <summary>
	/// Set up with the current character before the unlock animation plays.
	/// </summary>
	[SerializeField] private UnitCard _unitCard;

	/// <summary>
	/// Log tag for the zero-requirement error in UpdateParam.
	/// </summary>
	private readonly string _tagLog = "Contants_Ougi";

	/// <summary> 奥義解放に必要なコイン数 </summary>
	private int _requireCoinMaxAwake;

	/// <summary> 奥義解放ボタン状態 </summary>
	private eAwakeBtnStatus _maxAwakeBtnStatus = eAwakeBtnStatus.Enable;

    public override void SetParam()
    {
        // The tutorial runs on GameManager, independent of this component's coroutines.
        if(DataUserInfo.Data.StartTutorialFlag.ougi) GameManager.Instance.StartCoroutine(CrTutorial9790());
        
        _name.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText47);
        _desc.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText145);

        UpdateParam();
    }

    /// <summary> 奥義解放チュートリアル </summary>
	[Header("--- チュートリアル -------")]
	[SerializeField] private GameObject _objUIRoot;
    private IEnumerator CrTutorial9790()
    {
        // UI events stay blocked while the tutorial save call and the story data load run, and are
        // released just before the story starts.
        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		Loading.StartConnecting(false);
        yield return GameManager.Instance.StartCoroutine(Api_23002_TutorialSave.CrApiComm_GeneralPurpose(9));
        Loading.FinishConnecting();
        
        StoryBase.CreateStory();
        yield return GameManager.Instance.StartCoroutine(StoryBase.CrLoadStoryData(9790));
        StoryBase.SetUIObjectParent(_objUIRoot);

        MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
        GameManager.Instance.StartCoroutine(StoryBase.CrStartStory(9790));
    }

    /// <summary> 開放状態によって表示するテキストやボタンが変わる </summary>
    public override void UpdateParam()
    {
        // A MaxAwake of 0 means the stage is not yet unlocked; any other value shows the unlocked
        // layout.
        if (_cMgr.CurrentTChar.MaxAwake == 0)//未開放状態
        {
            _nameValue.text = LocalizeText.GetLocalizeText(eLocalizeText.LocEvoSpAttackName,_cMgr.CurrentMChar.id);
            _ougiIcon.spriteName = "icon_ougi_fuuin";
            _ougiIcon.MakePixelPerfect();

            // The cost comes from the character's awake entry for stage 0 and from the material
            // item tied to that entry's id.
            DataMaster.CharAwake charAwake = DataMaster.GetCharaAwakeData(_cMgr.CurrentTChar.CharId, 0, true);
            DataMaster.CharAwakeItem charAwakeItem = DataMaster.GetCharaAwakeItem(charAwake.id);

            // A zero requirement returns early and leaves the button, the descriptions and the
            // badge unchanged.
            if (charAwakeItem.value == 0)
            {
				LanritecDebug.LogError("奥義解放に必要な数が0",_tagLog);	// logic error
				return;
            }

            _ougiItemIcon.gameObject.SetActive(true);

			// 奥義開放ボタンの状態をセット
			eAwakeBtnStatus maxAwakeBtnStatus = eAwakeBtnStatus.Enable;
            
            // A false return from the icon's SetParam marks the materials as short.
            if (!_ougiItemIcon.SetParam(charAwakeItem.m_item_type_id, charAwakeItem.m_item_id, charAwakeItem.value,null))
			{
				// 素材アイテムが不足
				maxAwakeBtnStatus = eAwakeBtnStatus.ItemShortage;
			}

            _maxAwakeCoinLabel.transform.parent.gameObject.SetActive(true);
			_requireCoinMaxAwake = charAwake.require_value;
            // "#,0" groups thousands, so 12500 shows as 12,500.
            _maxAwakeCoinLabel.text = charAwake.require_value.ToString("#,0");

			// A coin shortage is only recorded when the materials are sufficient, so an item
			// shortage takes precedence.
			if (charAwake.require_value > DataUserInfo.Data.GetCoinNum()
				&& maxAwakeBtnStatus == eAwakeBtnStatus.Enable)
			{
				// コインが不足
				maxAwakeBtnStatus = eAwakeBtnStatus.CoinShortage;
			}

			SetParamMaxAwakeBtn(maxAwakeBtnStatus, LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText146), 24);	// ボタンラベル:アイテムを使って奥義解放
        }
        else
        {
            _ougiIcon.spriteName = "icon_ougi_kaihou";
            _ougiIcon.MakePixelPerfect();

            _nameValue.text = LocalizeText.GetLocalizeText(eLocalizeText.LocEvoSpAttackName,_cMgr.CurrentMChar.id);
            _ougiItemIcon.gameObject.SetActive(false);
            _maxAwakeCoinLabel.transform.parent.gameObject.SetActive(false);
            SetParamMaxAwakeBtn(eAwakeBtnStatus.MaxAwake, LocalizeText.GetLocalizeTextFormat(eLocTextNum.HeroText147), 18);	// ボタンラベル:解放済み
        }

        // Always three lines; a slot with no attack type contributes an empty line.
        _descValue.text = GetOugiDesc(1) + "\n" + GetOugiDesc(2) + "\n" + GetOugiDesc(3);

        if(_cMgr.IsAkapoti(_cMgr.CurrentMChar.id, UICharaManager.eAkapotiFlgIndex.Ougi))_akapoti_Btn.SetActive(true);
        else _akapoti_Btn.SetActive(false);
    }

    private string GetOugiDesc(int no)
    {
	    // no runs from 1 to 3 and indexes the zero-based arrays as no-1.
	    int i = no - 1;
        
        if (_cMgr.CurrentMChar.evo_sp_attack_type[i] > 0)
        {
            // The text key combines character id and slot, so id 1234 slot 2 gives 123402. The
            // format arguments are the interpolated values in the order 3, 0, 1, 2, followed by
            // the ability's hit count.
            return LocalizeText.GetLocalizeTextFormat(
                eLocalizeText.LocEvoSpDesc,
                ((_cMgr.CurrentMChar.id)*100)+no,
                _cMgr.CurrentTChar.Lerp.EvoSpAttack[i][3],
                _cMgr.CurrentTChar.Lerp.EvoSpAttack[i][0],
                _cMgr.CurrentTChar.Lerp.EvoSpAttack[i][1],
                _cMgr.CurrentTChar.Lerp.EvoSpAttack[i][2],
                DataMaster.GetAbilityInfo(_cMgr.CurrentMChar.evo_sp_attack_type[i]).hit_count
                );
        }
        return string.Empty;
    }

    /// <summary>
    /// 奥義解放ボタンのラベルを更新する。
	/// ※　矢印アニメーションを行なっているオブジェクトがラベルにあるので、値変更し続けないこと
    /// </summary>
	/// <param name="status">解放ボタンの状態</param>
    /// <param name="text">解放状況に応じて出すボタン文言</param>
    /// <param name="fontSize">フォントサイズ</param>
	private void SetParamMaxAwakeBtn(eAwakeBtnStatus status, string text = null, int fontSize = 0)
    {
		// Stores the status that OnPushBtn_MaxAwake switches on.
		_maxAwakeBtnStatus = status;

		// A null text leaves the label and its font size unchanged.
		if (text != null)
		{
			_maxAwakeBtnLabel.text = text;
			_maxAwakeBtnLabel.fontSize = fontSize;
		}

		// The button stays enabled in every status so that presses still reach OnPushBtn_MaxAwake,
		// which explains any shortage; statuses other than Enable are only darkened and given an
		// orange-to-yellow label gradient.
		_maxAwakeBtn.isEnabled = true;

		if (status == eAwakeBtnStatus.Enable)
		{
			_maxAwakeBtn.EnableDark = false;
			_maxAwakeBtnLabel.applyGradient = false;
		}
		else
		{
			_maxAwakeBtn.EnableDark = true;
			_maxAwakeBtnLabel.gradientTop = new Color(1, 0.54117647f, 0);
			_maxAwakeBtnLabel.gradientBottom = new Color(0.99215686f, 0.91764706f, 0.3019608f);
			_maxAwakeBtnLabel.applyGradient = true;
		}
    }

	/// <summary> 奥義解放ボタン押下 </summary>
    public void OnPushBtn_MaxAwake()
    {
		if(!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true,false)) return;

        // Acts on the status from the last UpdateParam rather than checking items or coins again.
        switch (_maxAwakeBtnStatus)
		{
			case eAwakeBtnStatus.MaxAwake:
				// Already unlocked, so the press does nothing.
				break;

			case eAwakeBtnStatus.ItemShortage:
				// The balloon is placed 72 units above the button.
				CommonDialogManager.Instance.ShowBalloonPopup(
							gameObject,
							new Vector3(0, 72, 0) + _maxAwakeBtn.transform.localPosition,
							LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocBalloon,130),
							1.5f,
							NGUIText.Alignment.Center);
				break;

			case eAwakeBtnStatus.CoinShortage:
				_cMgr.ShowGuidePopup_Coin(_requireCoinMaxAwake);		// ガイドポップアップを出してコイン不足を案内する
				break;

			case eAwakeBtnStatus.Enable:
				StartCoroutine(ApiMaxAwake(_cMgr.CurrentTChar.Id, false));
				break;
		}
    }

    private void SetCapture()
    {
        // Renders the main camera once into a screen-sized offscreen texture, restores the
        // camera's previous target right away, and then reads the render back from the active
        // RenderTexture.
        int width = Screen.width;
        int height = Screen.height;
        int diff = 0;

        Texture2D texTop = new Texture2D(width, height / 2, TextureFormat.ARGB32, false);

        RenderTexture renderTexture = new RenderTexture(width, height, 999);
        RenderTexture lastTarget = Camera.main.targetTexture;

        Camera.main.targetTexture = renderTexture;
        Camera.main.Render();

        Camera.main.targetTexture = lastTarget;

        RenderTexture.active = renderTexture;
        // The top texture takes the rows starting at half the height and the bottom texture the
        // rows starting at 0; diff is 0, so the offsets change nothing.
        texTop.ReadPixels(new Rect(0, texTop.height + diff, texTop.width, texTop.height - diff), 0, 0);
        texTop.Apply();
        _texTop.mainTexture = texTop;


        // Places the top half at local y 160; the bottom half goes to -160.
        _texTop.transform.localPosition = new Vector3(_texTop.transform.localPosition.x, 160,
            _texTop.transform.localPosition.z);

        Texture2D texBottom = new Texture2D(width, height / 2, TextureFormat.ARGB32, false);
        texBottom.ReadPixels(new Rect(0, 0 + diff, texBottom.width, texBottom.height), 0, 0);
        texBottom.Apply();
        _texBottom.mainTexture = texBottom;

        _texBottom.transform.localPosition = new Vector3(_texBottom.transform.localPosition.x, -160,
            _texBottom.transform.localPosition.z);
    }

	/// <summary> 奥義解放開始演出 </summary>
	private IEnumerator StartMaxEffect()
	{
		yield return ABLoaderCharaCard.CrLoadAssetBundle(_cMgr.CurrentMChar.id);	// 次のとき「ユニット詳細画像→暗転」と一瞬表示されるので、ロード終わってから演出開始

		_pwPanel.UpdateParam();

		_maxAwake.SetActive(true);
		Camera.main.Render();
		_cMgr.UpDownBtn.SetActive(false);

		_unitCard.SetUp(_cMgr.CurrentMChar, _cMgr.CurrentTChar, 0);
		_anim2.Play("AwakeAnimation");
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_027,LanritecSndGroup.eSubGroup.Non);
	}

	/// <summary> 奥義解放APIリクエスト </summary>
	private IEnumerator ApiMaxAwake(int tid,bool useCommonItem)
	{
		Loading.StartConnecting(false);
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		IEnumerator cr = Api_05005_CharAwake.CrApiComm(tid,2,0);
		yield return GameManager.Instance.StartCoroutine(cr);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes) cr.Current;
		Loading.FinishConnecting();

		// Codes without a case below fall back to the common error text.
		eLocTextNum textNum = eLocTextNum.CommonErr1;

		switch (res.HandlingCode)
		{
			case 0: // 正常
				// The capture happens before StartMaxEffect refreshes the panel, so the two halves
				// show the screen as it was before the unlock.
				SetCapture();
				yield return StartCoroutine(StartMaxEffect());
				// UI events are released when StartMaxEffect returns, which happens right after it
				// starts the animation, not when the animation ends.
				MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
				yield break;
			case 5005001:
				textNum = eLocTextNum.CharaErr1; // 素材アイテム不足ダヨ
				break;
			case 5005002:
				textNum = eLocTextNum.CharaErr1; // コインが足りないよ
				break;
			case 5005003:
				textNum = eLocTextNum.CharaErr9; // スタミナが底尽きてますヨ
				break;
			case 5005004:
				textNum = eLocTextNum.CharaErr3; // なんかヘンなカラダなんです
				break;
			case 5005005:
				textNum = eLocTextNum.CharaErr3; // なんかヘンなカラダなんです
				break;
			case 5005006:
				textNum = eLocTextNum.CharaErr4; // 使えないアイテムなんです す
				break;
			case 5005007:
				textNum = eLocTextNum.CharaErr10; // すでに限界突破してますヨ
				break;
		}
		// エラー
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(
            _rootObj,
            CommonDialogManager.eTitleKind.Error,
            LocalizeText.GetLocalizeTextFormat(textNum),
            true));
	}

	/// <summary> 奥義解放ボタンの状態 </summary>
	private enum eAwakeBtnStatus
	{
		/// <summary>
		/// Only this status lets a press call the awake API.
		/// </summary>
		Enable,
		/// <summary>
		/// Set only when the materials suffice but the coins do not; a press opens the coin guide
		/// popup.
		/// </summary>
		CoinShortage,
		/// <summary>
		/// A press shows a balloon.
		/// </summary>
		ItemShortage,
		/// <summary>
		/// Already unlocked; a press does nothing.
		/// </summary>
		MaxAwake,
	}
}
