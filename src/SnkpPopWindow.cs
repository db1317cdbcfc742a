/*
 * Base component for popup windows, driven by Unity's Awake, Start and Update and by NGUI tweens.
 * Start hides the "PopWindow" child, builds two sets of position, scale and alpha tweens on it
 * (group 50 for opening, 51 for closing), wires the Close, OK and Cancel buttons and the BackMask
 * to handlers, and raises the panel depth above other popups. The first Update shows the content
 * and plays group 50; when it ends, OnFinishedPopupBase lets input through and hides the front
 * mask. CloseWindow reuses the same UIPlayTween with group 51 and destroys the object when it
 * ends. Subclasses hook in through InitWindow, SetDepth and OnPushBackKey.
 */
using UnityEngine;

/// <summary>
/// 全ポップアップウィンドウ機能の元になるクラス
/// </summary>
public class SnkpPopWindow : MonoBehaviour
{
	/// <summary>
	/// Levels step by 100, the same step Start uses when it offsets the panel depth for each popup
	/// already open.
	/// </summary>
	public	enum	eDepthLayer
	{
		Depth100	=	100,	// 背景と同じ年に表示される最も前面のレイヤ
		Depth200	=	200,	// 背景と同じ年に表示されるレイヤ
		Depth300	=	300,	// 背景と同じ年に表示されるレイヤ
		Depth400	=	400,	// 背景と同じ年に表示されるレイヤ
		Depth500	=	500,	// 背景と同じ年に表示される最も背面のレイヤ
	}

	/// <summary>
	/// Created in Start. Its UIEventReject flag blocks touches from Start until OnFinishedPopupBase
	/// clears it, and it also answers the back-key and acceptability checks.
	/// </summary>
	protected	SyvoraUIEventMgr	_syvoraUIEventMgr;

	// ポップアップ用のボタンを追加する
	// true:NGUIから操作をボタンコンポーネントへ受け渡す
	// false:ボタンコンポーネントを無効化（_stageWindowから操作を受け取る）
	[HideInInspector][SerializeField]	protected	bool			_addOKButton			= false;
	[HideInInspector][SerializeField]	protected	bool			_addCancelButton		= false;
	
	/// <summary>
	/// The handlers below invoke these only when GetPersistentEventCount is above zero, which
	/// counts only listeners set in the inspector, so listeners added at runtime with AddListener
	/// do not count toward that check.
	/// </summary>
	[HideInInspector][SerializeField]	protected	UnityEngine.Events.UnityEvent	_popupEventCloseButton	= null;	
	[HideInInspector][SerializeField]	protected	UnityEngine.Events.UnityEvent	_popupEventOKButton		= null;	
	[HideInInspector][SerializeField]	protected	UnityEngine.Events.UnityEvent	_popupEventCancelButton	= null;	
	[HideInInspector][SerializeField]	protected	UnityEngine.Events.UnityEvent	_popupEventBackMask		= null;
	[HideInInspector][SerializeField]	protected	UnityEngine.Events.UnityEvent	_popupEventFinishedPopup	= null;
	[HideInInspector][SerializeField]	protected	UnityEngine.Events.UnityEvent	_popupEventFinishedPopdown	= null;
	/// <summary>
	/// Written into the UILabel on "Mat/Title" in Start, when that child exists.
	/// </summary>
	[HideInInspector][SerializeField]	protected	string			_title					= "テスト";
	/// <summary>
	/// Every tween is added to this child, and the button lookups are made relative to it.
	/// </summary>
	protected		Transform		_transformPopwindow;		// ポップアップ内容
	private			GameObject		_objFrontMask;				// ポップアップウィンドウアニメ中にフロント操作を無効化するマスク
	/// <summary>
	/// False until the first Update starts the opening play. The catch in Start also sets it to
	/// true, so Update then never plays the opening.
	/// </summary>
	private			bool			_isAnimationed;

	/// <summary>
	/// Start resets this to false and then copies it from the Close button's activeSelf. A window
	/// with no Close button, or with an inactive one, is not closed by the back key or the back
	/// mask.
	/// </summary>
	private		bool		_isBackBtn			= true;
	[HideInInspector][SerializeField]	protected	eDepthLayer		_depthLv			= eDepthLayer.Depth100;	// デフォルトでは背景レイヤと同じ

	/// <summary>
	/// Checked at the end of Start and in CloseWindow. A subclass can clear it, for example in
	/// InitWindow, to silence the open and close sounds.
	/// </summary>
	protected	bool		_isSEPlay			= true;
	
	/// <summary>
	/// One UIPlayTween is shared by opening and closing. Its tweenGroup selects which of the six
	/// tweens it plays.
	/// </summary>
	private		UIPlayTween		playTw;
	
	/// <summary>
	/// UIPlayTween plays only the tweens whose tweenGroup matches its own, so these two values keep
	/// the opening and closing sets apart on one object.
	/// </summary>
	private	readonly	int		POPUP_TWGRP		= 50;	// トゥイーングループ
	private	readonly	int		POPDWN_TWGRP	= 51;	// トゥイーングループ


	// Use this for initialization
	void Awake()
	{
		// ポップアップウィンドウ
		_transformPopwindow = transform.Find("PopWindow");

		// ポップウィンドウアニメ中用の操作無効マスク
		_objFrontMask		= transform.Find("FrontMask").gameObject;
	}
	
	// Use this for initialization
	void Start()
	{
		// 初期化中はタッチをスルー
		_syvoraUIEventMgr = SyvoraUIEventMgr.MgrAddComponent(gameObject, true);
		// Touches are rejected through setup and the opening animation. This flag is cleared only
		// in OnFinishedPopupBase.
		_syvoraUIEventMgr.UIEventReject = true;
		try {
			// 初期状態は最初アニメしちゃうので
			_transformPopwindow.gameObject.SetActive(false);

			// Runs while the content is inactive and before buttons, title and depth are set, so
			// an override can change _addOKButton, _addCancelButton, _title or _isSEPlay in time.
			InitWindow();
			// ウィンドウ表示
			playTw =  NGUITools.AddMissingComponent<UIPlayTween>(gameObject);
			playTw.tweenTarget		=	_transformPopwindow.gameObject;
			playTw.resetOnPlay		=	true;
			playTw.ifDisabledOnPlay	=	AnimationOrTween.EnableCondition.EnableThenPlay;

			// With no SnkpPopTween on the object, the SnkpPopupDefine defaults are used and
			// ignoreTimeScale is always true. Otherwise the component's Up and Down settings and
			// its IgnoreTimescale are used.
			SnkpPopTween popTw = gameObject.GetComponent<SnkpPopTween>();
			if (popTw == null) {
				// Popup
				TweenPosition twPos = _transformPopwindow.gameObject.AddComponent<TweenPosition>();
				twPos.duration			=	SnkpPopupDefine.POPUP_DURATION;
				twPos.delay				=	SnkpPopupDefine.POPUP_DELAY;
				twPos.from				=	SnkpPopupDefine.POPUP_FROMMOVE;
				twPos.to				=	SnkpPopupDefine.POPUP_TOMOVE;
				twPos.ignoreTimeScale	=	true;
				twPos.tweenGroup		=	POPUP_TWGRP;
				twPos.animationCurve	=	SnkpPopupDefine.POPUP_CURVEMOVE;
				// Added disabled so the tween does not start on its own; playTw enables it when
				// its group is played.
				twPos.enabled			=	false;

				TweenScale twScale = _transformPopwindow.gameObject.AddComponent<TweenScale>();
				twScale.duration		=	SnkpPopupDefine.POPUP_DURATION;
				twScale.delay			=	SnkpPopupDefine.POPUP_DELAY;
				twScale.from			=	SnkpPopupDefine.POPUP_FROMZOOM;
				twScale.to				=	SnkpPopupDefine.POPUP_TOZOOM;
				twScale.ignoreTimeScale	=	true;
				twScale.tweenGroup		=	POPUP_TWGRP;
				twScale.animationCurve	=	SnkpPopupDefine.POPUP_CURVEZOOM;
				twScale.enabled			=	false;

				TweenAlpha twAlpha = _transformPopwindow.gameObject.AddComponent<TweenAlpha>();
				twAlpha.duration		=	SnkpPopupDefine.POPUP_DURATION;
				twAlpha.delay			=	SnkpPopupDefine.POPUP_DELAY;
				twAlpha.from			=	SnkpPopupDefine.POPUP_FROMALPHA;
				twAlpha.to				=	SnkpPopupDefine.POPUP_TOALPHA;
				twAlpha.ignoreTimeScale	=	true;
				twAlpha.tweenGroup		=	POPUP_TWGRP;
				twAlpha.animationCurve	=	SnkpPopupDefine.POPUP_CURVEALPHA;
				twAlpha.enabled			=	false;

				// PopDown
				TweenPosition twPosDown = _transformPopwindow.gameObject.AddComponent<TweenPosition>();
				twPosDown.duration			=	SnkpPopupDefine.POPDOWN_DURATION;
				twPosDown.delay				=	SnkpPopupDefine.POPDOWN_DELAY;
				twPosDown.from				=	SnkpPopupDefine.POPDOWN_FROMMOVE;
				twPosDown.to				=	SnkpPopupDefine.POPDOWN_TOMOVE;
				twPosDown.ignoreTimeScale	=	true;
				twPosDown.tweenGroup		=	POPDWN_TWGRP;
				twPosDown.animationCurve	=	SnkpPopupDefine.POPDOWN_CURVEMOVE;
				twPosDown.enabled			=	false;

				TweenScale twScaleDown = _transformPopwindow.gameObject.AddComponent<TweenScale>();
				twScaleDown.duration		=	SnkpPopupDefine.POPDOWN_DURATION;
				twScaleDown.delay			=	SnkpPopupDefine.POPDOWN_DELAY;
				twScaleDown.from			=	SnkpPopupDefine.POPDOWN_FROMZOOM;
				twScaleDown.to				=	SnkpPopupDefine.POPDOWN_TOZOOM;
				twScaleDown.ignoreTimeScale	=	true;
				twScaleDown.tweenGroup		=	POPDWN_TWGRP;
				twScaleDown.animationCurve	=	SnkpPopupDefine.POPDOWN_CURVEZOOM;
				twScaleDown.enabled			=	false;

				TweenAlpha twAlphaDown = _transformPopwindow.gameObject.AddComponent<TweenAlpha>();
				twAlphaDown.duration		=	SnkpPopupDefine.POPDOWN_DURATION;
				twAlphaDown.delay			=	SnkpPopupDefine.POPDOWN_DELAY;
				twAlphaDown.from			=	SnkpPopupDefine.POPDOWN_FROMALPHA;
				twAlphaDown.to				=	SnkpPopupDefine.POPDOWN_TOALPHA;
				twAlphaDown.ignoreTimeScale	=	true;
				twAlphaDown.tweenGroup		=	POPDWN_TWGRP;
				twAlphaDown.animationCurve	=	SnkpPopupDefine.POPDOWN_CURVEALPHA;
				twAlphaDown.enabled			=	false;

			}
			else
			{
				// The three tweens of each set share one Delay and one Duration. Each tween takes
				// only its own From, To and Curve fields.
				TweenPosition	twPos			=	_transformPopwindow.gameObject.AddComponent<TweenPosition>();
				twPos.duration					=	popTw.PopAnimation_Up.Duration;
				twPos.delay						=	popTw.PopAnimation_Up.Delay;
				twPos.from						=	popTw.PopAnimation_Up.FromMove;
				twPos.to						=	popTw.PopAnimation_Up.ToMove;
				twPos.ignoreTimeScale			=	popTw.IgnoreTimescale;
				twPos.tweenGroup				=	POPUP_TWGRP;
				twPos.animationCurve			=	popTw.PopAnimation_Up.CurveMove;
				twPos.enabled					=	false;

				TweenScale	twScale				=	_transformPopwindow.gameObject.AddComponent<TweenScale>();
				twScale.duration				=	popTw.PopAnimation_Up.Duration;
				twScale.delay					=	popTw.PopAnimation_Up.Delay;
				twScale.from					=	popTw.PopAnimation_Up.FromZoom;
				twScale.to						=	popTw.PopAnimation_Up.ToZoom;
				twScale.ignoreTimeScale			=	popTw.IgnoreTimescale;
				twScale.tweenGroup				=	POPUP_TWGRP;
				twScale.animationCurve			=	popTw.PopAnimation_Up.CurveZoom;
				twScale.enabled					=	false;

				TweenAlpha	twAlpha				=	_transformPopwindow.gameObject.AddComponent<TweenAlpha>();
				twAlpha.duration				=	popTw.PopAnimation_Up.Duration;
				twAlpha.delay					=	popTw.PopAnimation_Up.Delay;
				twAlpha.from					=	popTw.PopAnimation_Up.FromAlpha;
				twAlpha.to						=	popTw.PopAnimation_Up.ToAlpha;
				twAlpha.ignoreTimeScale			=	popTw.IgnoreTimescale;
				twAlpha.tweenGroup				=	POPUP_TWGRP;
				twAlpha.animationCurve			=	popTw.PopAnimation_Up.CurveAlpha;
				twAlpha.enabled					=	false;

				TweenPosition	twPosDown		=	_transformPopwindow.gameObject.AddComponent<TweenPosition>();
				twPosDown.duration				=	popTw.PopAnimation_Down.Duration;
				twPosDown.delay					=	popTw.PopAnimation_Down.Delay;
				twPosDown.from					=	popTw.PopAnimation_Down.FromMove;
				twPosDown.to					=	popTw.PopAnimation_Down.ToMove;
				twPosDown.ignoreTimeScale		=	popTw.IgnoreTimescale;
				twPosDown.tweenGroup			=	POPDWN_TWGRP;
				twPosDown.animationCurve		=	popTw.PopAnimation_Down.CurveMove;
				twPosDown.enabled				=	false;

				TweenScale	twScaleDown			=	_transformPopwindow.gameObject.AddComponent<TweenScale>();
				twScaleDown.duration			=	popTw.PopAnimation_Down.Duration;
				twScaleDown.delay				=	popTw.PopAnimation_Down.Delay;
				twScaleDown.from				=	popTw.PopAnimation_Down.FromZoom;
				twScaleDown.to					=	popTw.PopAnimation_Down.ToZoom;
				twScaleDown.ignoreTimeScale		=	popTw.IgnoreTimescale;
				twScaleDown.tweenGroup			=	POPDWN_TWGRP;
				twScaleDown.animationCurve		=	popTw.PopAnimation_Down.CurveZoom;
				twScaleDown.enabled				=	false;

				TweenAlpha	twAlphaDown			=	_transformPopwindow.gameObject.AddComponent<TweenAlpha>();
				twAlphaDown.duration			=	popTw.PopAnimation_Down.Duration;
				twAlphaDown.delay				=	popTw.PopAnimation_Down.Delay;
				twAlphaDown.from				=	popTw.PopAnimation_Down.FromAlpha;
				twAlphaDown.to					=	popTw.PopAnimation_Down.ToAlpha;
				twAlphaDown.ignoreTimeScale		=	popTw.IgnoreTimescale;
				twAlphaDown.tweenGroup			=	POPDWN_TWGRP;
				twAlphaDown.animationCurve		=	popTw.PopAnimation_Down.CurveAlpha;
				twAlphaDown.enabled				=	false;
			}

			// Stays false when no "Button/Close" child exists.
			_isBackBtn = false;
			Transform trans = _transformPopwindow.Find("Button/Close");
			if (trans != null) {
				// A LanritecUIButton's onClick is preferred. EventDelegate.Set replaces any
				// delegates already on the list. If the button has neither component, the null
				// access throws and ends in the catch below.
				if(trans.gameObject.GetComponent<LanritecUIButton>() != null){
					EventDelegate.Set(trans.gameObject.GetComponent<LanritecUIButton>().onClick, PushCloseBase);
				}else{
					LanritecDebug.LogWarning("共通ボタンでないが大丈夫か？","?");
					EventDelegate.Set(trans.gameObject.GetComponent<UIEventTrigger>().onClick, PushCloseBase);
				}
				// For example, a prefab whose Close button is switched off gets a back key that
				// does nothing by default.
				_isBackBtn = trans.gameObject.activeSelf;
			}
			trans = _transformPopwindow.Find("Button/ButtonOK");
			if (trans != null) {
				// OK and Cancel are hidden unless their flag is set, so a prefab can hold both
				// without showing them.
				if (!_addOKButton) {
					trans.gameObject.SetActive(false);
				}else{
					if(trans.gameObject.GetComponent<LanritecUIButton>() != null){
						EventDelegate.Set(trans.gameObject.GetComponent<LanritecUIButton>().onClick, PushOKBase);
					}else{
						LanritecDebug.LogWarning("共通ボタンでないが大丈夫か？","?");
						EventDelegate.Set(trans.gameObject.GetComponent<UIEventTrigger>().onClick, PushOKBase);
					}
				}
			}
			trans = _transformPopwindow.Find("Button/ButtonCancel");
			if (trans != null) {
				if (!_addCancelButton) {
					trans.gameObject.SetActive(false);
				}else{
					if(trans.gameObject.GetComponent<LanritecUIButton>() != null){
						EventDelegate.Set(trans.gameObject.GetComponent<LanritecUIButton>().onClick, PushCancelBase);
					}else{
						LanritecDebug.LogWarning("共通ボタンでないが大丈夫か？","?");
						EventDelegate.Set(trans.gameObject.GetComponent<UIEventTrigger>().onClick, PushCancelBase);
					}
				}
			}
			// The "BackMask" child is required. A UIEventTrigger is added only if missing, and its
			// release calls PushBackBase.
			GameObject backMask = transform.Find("BackMask").gameObject;
			UIEventTrigger trigger = backMask.GetComponent<UIEventTrigger>();
			if (trigger == null) {
				trigger = backMask.AddComponent<UIEventTrigger>();
			}
			EventDelegate.Set(trigger.onRelease, PushBackBase);
			// 背景はコリジョンがないので付ける（タッチすると死ぬ[[゜゜]]）
			GameObject objMat = _transformPopwindow.Find("Mat/Back").gameObject;
			// A collider is added only when the body has none, so one already set on the prefab is
			// kept.
			if (objMat.GetComponent<Collider>() == null) {
				NGUITools.AddWidgetCollider(objMat);
			}
			// タイトル
			trans = _transformPopwindow.Find("Mat/Title");
			if (trans != null) {
				trans.gameObject.GetComponent<UILabel>().text =	_title;
			}

			// レイヤ管理
			int depthAdd = (SyvoraUIEventMgr.FindAllExistSnkpPopWindow().Count + 1) * 100;
			UIPanel panel = transform.GetComponent<UIPanel>();	// ポップアップ共通ウィンドウ
			if (panel == null) {
				LanritecDebug.LogError("パネルが無い", "pop");
				// This returns from inside the try before the open-finish callback and the open
				// sound are set up, so the window goes straight down its close path.
				CloseWindow();
				return;
			}
			panel.depth += depthAdd;
			SetDepth(depthAdd);

			// アニメーション
			playTw.tweenGroup		=	POPUP_TWGRP;
			// The callback is looked up by method name, so OnFinishedPopupBase must keep this
			// exact name even though it is private.
			EventDelegate.Set(playTw.onFinished, new EventDelegate(this, "OnFinishedPopupBase"));
		}
		catch (System.Exception e) {
			// エラーったので、操作させる
			LanritecDebug.LogError(
				"ポップアップウィンドウ 初期化エラー\n" +
				e.ToString(), gameObject.name); 
			// Prevents Update from activating and playing the window after a failed setup.
			_isAnimationed = true;

			return;
		}

		if( _isSEPlay ){
	        // Played only when setup reached the end of the try without returning or throwing.
	        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_004, LanritecSndGroup.eSubGroup.Non);			// 音
		}

	}

	// 各ポップアップの最初の処理は、これをオーバーライドする
	protected	virtual	void	InitWindow()
	{
	}

	// レイヤ管理
	protected	virtual	void	SetDepth(int addDepth)
	{
	}

	// Update is called once per frame
	protected virtual	void	Update()
	{
		// 画像表示ができたら
		if (_isAnimationed == false) {
			// Runs once, on the first Update after Start. Activating here lets the opening tweens
			// start from a fully set-up window.
			_transformPopwindow.gameObject.SetActive(true);	// 表示オン
			// アニメーション開始
			playTw.Play(true);
			// アニメ中
			_isAnimationed = true;
		}

		// バックキー
		if (_syvoraUIEventMgr.CheckPressBackkey(true, true, GetPermitConnecting())) {
			// 上位に重なっていたら操作させない
			var list = SyvoraUIEventMgr.FindAllExistSnkpPopWindow();
			SnkpPopWindow findFront = null;
			// Any listed window whose UIPanel depth is greater than this one's swallows the back
			// key, so only the topmost popup reacts. Since depth grows by 100 for each open
			// window, that is normally the newest one.
			foreach(var all in  list) {
				findFront = all.GetComponent<SnkpPopWindow>();
				if(findFront != null){
					if(all.gameObject.GetComponent<UIPanel>().depth > gameObject.GetComponent<UIPanel>().depth ) {
						// 自分より上位のポップアップを発見!!バックキー操作しない
						return;
					}
				}
			}
			// Reached only when no deeper-stacked popup was found.
			OnPushBackKey();
		}
	}

	// バックキー
	protected	virtual	void OnPushBackKey()
	{
		// デフォルトでは戻る
		if(_isBackBtn){
			// The default back action closes only when the Close button was active at Start.
			OnPushCloseBase();
		}
	}

	// ポップ終了
	private void OnFinishedPopupBase()
	{
		// 操作を受け付け可能に設定
		_syvoraUIEventMgr.UIEventReject	=	false;

		// アニメ終了（オーバーライドポイントが設定されていたら、コールする）
		if (_popupEventFinishedPopup.GetPersistentEventCount() > 0)	{
			// Listeners run before the front mask drops.
			_popupEventFinishedPopup.Invoke();			
		}
		// マスクOFF
		_objFrontMask.SetActive(false);

		// Disabled after opening. CloseWindow enables it again before playing group 51.
		playTw.enabled = false;
	}

	// ダウン終了
	private	void OnFinishedPopdownBase()
	{
		// 終了通知設定済み？
		if (_popupEventFinishedPopdown.GetPersistentEventCount() > 0) {
			// Listeners run before the object is destroyed, so they can still read this window.
			_popupEventFinishedPopdown.Invoke();			
		}
		
		// Destroys the whole popup object, masks included.
		Destroy(gameObject);
	}

	// 今回表示した画像をポップアップ終了操作
	public void CloseWindow()
	{
		// 操作ロック
		_objFrontMask.SetActive(true);	// マスクON

		// The front mask, now active, blocks touches on the window during the closing animation.
		// The shared player is then switched to group 51, and the finish callback is replaced. If
		// Play returns false, OnFinishedPopdownBase is called directly, so the window is destroyed
		// anyway.
		playTw.enabled = true;
		playTw.tweenGroup			=		POPDWN_TWGRP;
		EventDelegate.Set(playTw.onFinished, new EventDelegate(this, "OnFinishedPopdownBase"));
		
		// アニメ終了
		if( !playTw.Play(true) ) {
			// 呼ばれなかったのでダウン終了呼ぶ
			OnFinishedPopdownBase();
		}

		// The close sound follows the same flag as the open sound.
		if( _isSEPlay ){
	        LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_005, LanritecSndGroup.eSubGroup.Non);			// 音
		}
	}
	
	//
	// 画像操作イベント
	//
	// 閉じるボタン【戻る】
	#pragma warning disable 0168
	private	void	OnPushCloseBase()
	{
		// 終了通知設定済み？
		if (_popupEventCloseButton.GetPersistentEventCount() > 0) {
			// オリジナル通知あること
			_popupEventCloseButton.Invoke();					
		}
		else {
			// このまま終了でOK
			// 操作を受け付けなくする
			_syvoraUIEventMgr.UIEventReject = true;

			// ウィンドウアニメ
			CloseWindow();

		}
	}

	// 閉じるボタン【戻る】
	private	void	PushCloseBase()
	{
		// いまのウィンドウが操作可能かチェック（アニメ中は操作できないので）
		if(!_syvoraUIEventMgr.IsUIEventAcceptable(true, GetPermitConnecting())) { 
			// Touches are ignored while the manager reports events unacceptable, such as during
			// animation. The back-key path calls OnPushCloseBase directly and skips this check.
			return; }

		OnPushCloseBase();
	}

	// [OK]ボタン
	private	void	PushOKBase()
	{
		// いまのウィンドウが操作可能かチェック（アニメ中は操作できないので）
		if(!_syvoraUIEventMgr.IsUIEventAcceptable(true, GetPermitConnecting())) { 
			// With no inspector listener, OK does nothing. It never closes the window by itself.
			return; }

		// 終了通知設定済み？
		if (_popupEventOKButton.GetPersistentEventCount() > 0) {
			// オリジナル通知あること
			_popupEventOKButton.Invoke();					
		}
	}

	// [Cancel]ボタン
	private	void	PushCancelBase()
	{
		// いまのウィンドウが操作可能かチェック（アニメ中は操作できないので）
		if(!_syvoraUIEventMgr.IsUIEventAcceptable(true, GetPermitConnecting())) { 
			// Like OK, Cancel only invokes its event and does not close.
			return; }

		// 終了通知設定済み？
		if (_popupEventCancelButton.GetPersistentEventCount() > 0) {
			// オリジナル通知あること
			_popupEventCancelButton.Invoke();					
		}

	}

	// ポップアップ背面【背景操作】
	private	void	PushBackBase()
	{
		// いまのウィンドウが操作可能かチェック（アニメ中は操作できないので）
		if(!_syvoraUIEventMgr.IsUIEventAcceptable(true, GetPermitConnecting())) { 
			// The back mask acts like the back key: it closes only when the Close button was
			// active, otherwise it calls NoAction. A listener set in the inspector overrides both.
			return; }

		// 終了通知設定済み？
		if (_popupEventBackMask.GetPersistentEventCount() == 0) {
			// バックキーを したのと同じ操作にする
			if(_isBackBtn){
				OnPushCloseBase();
			}else{
				NoAction();
			}
		}
		else {
			// オリジナル通知あること
			_popupEventBackMask.Invoke();					
		}

	}

	// ダミーの実行（オーバーライドされてなくても実行する必要がある）
	public void	NoAction()
	{
	}

	/// <summary>
	/// Reads PermitConnecting from a CommonDialog on the same object. It returns false when there
	/// is none, and the result is passed to the manager's back-key and acceptability checks.
	/// </summary>
	private	bool	GetPermitConnecting(){
		CommonDialog c = gameObject.GetComponent<CommonDialog>();
		if(c != null){ return c.PermitConnecting; }
		return false;
	}
}
