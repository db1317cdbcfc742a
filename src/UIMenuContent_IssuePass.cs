/*
 * Collects a password twice, shows the user's unique id, and registers the password through an API
 * request. Both inputs must be 8 to 12 characters and equal before the button turns white and a
 * request can be sent. Start binds the input callbacks and calls Init to reset the form. On
 * success, Success swaps in a confirmation view, and the same button then returns to the menu.
 */
using UnityEngine;
using System.Collections;

public class UIMenuContent_IssuePass : MonoBehaviour
{
	private UIMenuManager _mMgr;
    [SerializeField]
    private UILabel msg_label;
	[SerializeField]
	private UILabel _user_code;
	[SerializeField]
	private UIInput _pass_input1;
	[SerializeField]
	private UIInput _pass_input2;
	[SerializeField]
	private UILabel _btn_label;

	[SerializeField]
	protected GameObject _rootObj;

	[SerializeField]
	private GameObject pass1_object;
	[SerializeField]
	private GameObject pass2_object;
	[SerializeField]
	private GameObject passok_object;
	[SerializeField]
	private UILabel _pass_ok_label;

	/// <summary>
	/// Once true, the main button sends no request and instead returns to the menu.
	/// </summary>
	private bool is_success;

    void Awake()
    {
        _mMgr = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIMenuManager>();
    }

	public void Init()
	{
		is_success = false;
		_user_code.text = DataUserInfo.Data.User.UniqueId.ToString();
		msg_label.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText11);
		_btn_label.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText15);

		_pass_input1.value = string.Empty;
		_pass_input2.value = string.Empty;
		_pass_input1.enabled = true;

		pass1_object.SetActive(true);
		pass2_object.SetActive(true);
		passok_object.SetActive(false);
		_user_code.color = Color.black;

		_pass_input1.label.color = Color.black;

		UpdateBtnColor();
	}

	private void Success()
	{
		is_success = true;
		msg_label.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MenuText16);
		_btn_label.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnBack);
		_btn_label.color = Color.white;

		pass1_object.SetActive(false);
		pass2_object.SetActive(false);
		passok_object.SetActive(true);
		// Copies the text shown by the first input's label rather than its value.
		_pass_ok_label.text = _pass_input1.label.text;
		_user_code.color = Color.blue;
		_pass_ok_label.color = Color.blue;

	}

	void Start()
    {
		// The callbacks are bound by method name, so renaming onchange_input_1 or onchange_input_2
		// breaks the binding without a compile error.
		EventDelegate onChange = new EventDelegate(this, "onchange_input_1");
		EventDelegate onChange2 = new EventDelegate(this, "onchange_input_2");

		EventDelegate.Set(_pass_input1.onChange, onChange);
		EventDelegate.Set(_pass_input2.onChange, onChange2);

		Init();
    }

	void onchange_input_1()
	{
		// Outside 8 to 12 characters, e.g. 7 or 13, the text turns red; the button color is
		// refreshed either way because validity depends on both fields.
		if (_pass_input1.value.Length < 8 || _pass_input1.value.Length > 12)
		{
			_pass_input1.label.color = Color.red;
			UpdateBtnColor();
			return;
		}
		else
		{
			_pass_input1.label.color = Color.black;
			UpdateBtnColor();
		}
	}

	void onchange_input_2()
	{
		if (_pass_input2.value.Length < 8 || _pass_input2.value.Length > 12)
		{
			_pass_input2.label.color = Color.red;
			UpdateBtnColor();
			return;
		}
		else
		{
			_pass_input2.label.color = Color.black;
			UpdateBtnColor();
		}
	}

	void UpdateBtnColor()
	{
		if (pass_chk())
		{
			_btn_label.color = Color.white;
		}
		else
		{
			_btn_label.color = Color.gray;
		}

	}
	bool pass_chk()
	{
		if (_pass_input1.value.Length < 8 || _pass_input1.value.Length > 12)
		{
			return false;
		}

		if (_pass_input2.value.Length < 8 || _pass_input2.value.Length > 12)
		{
			return false;
		}

		// Lengths are checked before equality, so two matching 6-character entries still fail.
		if (_pass_input1.value != _pass_input2.value)
		{
			return false;
		}

		return true;
	}


	public void OnPushPass()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}

		// After success the button acts as a back button to the menu content.
		if (is_success == true)
		{
			_mMgr.ChangeContent(UIMenuManager.eContent.Menu, false);
			return;
		}

		if (!pass_chk())
		{
			return;
		}

		StartCoroutine(Req());
	}

	IEnumerator Req()
	{
		Loading.StartConnecting(false);
		// UI events are rejected while the request is in flight and released before any dialog
		// appears.
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		var coPostMsg = Api_03001_Take_overRegist.CrApiComm(_pass_input1.value);
		yield return GameManager.Instance.StartCoroutine(coPostMsg);			// HTTPリクエスト送信 ＆ レスポンス待ち
		LanritecApi.LanritecApiRes res = coPostMsg.Current as LanritecApi.LanritecApiRes;

		Loading.FinishConnecting();
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;

		// The default error text index 37 covers every handling code other than 0, 3001001 and
		// 3001002; code 0 means success and ends without a dialog.
		int str = 37;
		switch (res.HandlingCode)
		{
			case 0:
				Success();
			yield break;

			case 3001001:
				str = 35;
				break;

			case 3001002:
				str = 36;
				break;
		}

		yield return GameManager.Instance.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(_rootObj, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeErrTextFormat(str), true));
	}
}
