/*
 * Runs a dialog that lists the user's items of type 100 whose id matches a character with AwakeId
 * 6, and lets the user pick quantities to exchange for a currency. Each row reports every unit
 * added or removed through AddItem and SubItem. These keep a running total, capped by the
 * max_value of currency id 7, and switch the exchange button on or off. OnPushBtn gathers rows
 * with a nonzero count and sends them through Api_17004_ShopExchange, rejecting UI events until
 * the reply. On success UpdateList refreshes or drops rows and the shop manager's currency display
 * is refreshed. Known error codes show a message dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

public class UIShopCrystallizeChangeDialog : SnkpPopWindow {

	[SerializeField] private UILabel _exchangeValue;

	[SerializeField] private UILabel _noitemLbl;

	[SerializeField] private UILabel _btnLbl;

	[SerializeField] private LanritecUIButton _btn;

	[SerializeField] private GameObject _grid;

	[SerializeField] private UIScrollView _scroll;

	[SerializeField] private GameObject _itemPref;

	/// <summary>
	/// Running currency total of all rows' selections. Init and UpdateList reset it to 0, AddItem
	/// raises it and SubItem lowers it.
	/// </summary>
	private int _exchangeSum;

	/// <summary>
	/// Cap read in InitWindow. AddItem refuses any increment that would push _exchangeSum past it.
	/// </summary>
	private int _maxCurrencyNum;

	private readonly string _tagLog = "CristallizeDlg";

	public SyvoraUIEventMgr SyvoraUIEvtMgr
	{
		get
		{
			return this._syvoraUIEventMgr;
		}
	}

	protected override void InitWindow()
	{
		this._noitemLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopErr2, new object[0]);
		this._btnLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText17, new object[0]);
		this._maxCurrencyNum = (int)DataMaster.mCurrency.Find((DataMaster.Currency x) => x.id == 7).max_value;
	}

	protected override void SetDepth(int addDepth)
	{
		// The popup widget and the scroll panel move by the same amount, so the list keeps its
		// layering relative to the frame.
		base._transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
		this._scroll.GetComponent<UIPanel>().depth += addDepth;
	}

	private void SetBtnEnable(bool enable)
	{
		this._btn.isEnabled = enable;
		if (enable)
		{
			this._btnLbl.color = Color.white;
		}
		else
		{
			this._btnLbl.color = Define.COLOR_ENABLE_GLAY;
		}
	}

	/// <summary>
	/// Appends one row per qualifying item to _grid without clearing it first. The no-item label
	/// shows only when the grid ends up with no children.
	/// </summary>
	public void Init()
	{
		this._exchangeSum = 0;
		this._exchangeValue.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText16, new object[]
		{
			this._exchangeSum
		});
		this.SetBtnEnable(false);
		foreach (ApiDef.t_charData current in DataUserInfo.Data.CharList)
		{
			if (current.AwakeId == 6)
			{
				ApiDef.t_itemData itemData = DataUserInfo.Data.GetItemData(100, current.CharId);
				// Items that are missing or have a count of 0 get no row.
				if (itemData != null && itemData.Num != 0)
				{
					NGUITools.AddChild(this._grid, this._itemPref).GetComponent<UIShopCrystallizeChangeItem>().SetParam(itemData, this);
				}
			}
		}
		this._grid.GetComponent<UIGrid>().Reposition();
		this._noitemLbl.gameObject.SetActive((this._grid.transform.childCount == 0) ? true : false);
	}

	private void UpdateList()
	{
		this._exchangeSum = 0;
		this._exchangeValue.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText16, new object[]
		{
			this._exchangeSum
		});
		this.SetBtnEnable(false);
		// Setting parent to null detaches the child at once, while Destroy only takes effect
		// later. childCount therefore drops immediately, and i-- keeps the loop from skipping the
		// next sibling.
		for (int i = 0; i < this._grid.transform.childCount; i++)
		{
			Transform transform = this._grid.transform.GetChild(i);
			if (!transform.GetComponent<UIShopCrystallizeChangeItem>().UpdateParam())
			{
				transform.parent = null;
				UnityEngine.Object.Destroy(transform.gameObject);
				i--;
			}
		}
		this._grid.GetComponent<UIGrid>().Reposition();
		this._noitemLbl.gameObject.SetActive((this._grid.transform.childCount == 0) ? true : false);
	}

	public void OnPushBtn()
	{
		if (!this._syvoraUIEventMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		// With nothing selected, shows the ShopErr2 balloon above the button instead of sending a
		// request.
		if (this._exchangeSum == 0)
		{
			CommonDialogManager.Instance.ShowBalloonPopup(this._btn.gameObject, new Vector3(-4f, 94f, 0f), LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopErr2, new object[0]), 1.5f, NGUIText.Alignment.Center);
			return;
		}
		List<ApiDef.tItemNum> list = new List<ApiDef.tItemNum>();
		foreach (Transform transform in this._grid.transform)
		{
			ApiDef.tItemNum tItemNum = transform.gameObject.GetComponent<UIShopCrystallizeChangeItem>().ItemNum;
			if (tItemNum.num > 0)
			{
				list.Add(tItemNum);
			}
		}
		// Stays true until ApiExchange receives the reply.
		this._syvoraUIEventMgr.UIEventReject = true;
		GameManager.Instance.StartCoroutine(this.ApiExchange(list));
	}

	/// <summary>
	/// Returns false and changes nothing when the sum would exceed the cap. For example, with a cap
	/// of 1000, a sum of 950 and num 100, it returns false and the row rolls back its own
	/// increment.
	/// </summary>
	public bool AddItem(int num)
	{
		if (this._exchangeSum + num > this._maxCurrencyNum)
		{
			return false;
		}
		this._exchangeSum += num;
		this._exchangeValue.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText16, new object[]
		{
			this._exchangeSum
		});
		if (!this._btn.isEnabled)
		{
			this.SetBtnEnable(true);
		}
		return true;
	}

	/// <summary>
	/// If the total goes below 0, it logs and returns before touching the label or button.
	/// </summary>
	public void SubItem(int num)
	{
		this._exchangeSum -= num;
		if (this._exchangeSum < 0)
		{
			LanritecDebug.LogError("交換数が不正 : " + num, "?");
			return;
		}
		if (this._exchangeSum == 0)
		{
			this.SetBtnEnable(false);
		}
		this._exchangeValue.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.ShopText16, new object[]
		{
			this._exchangeSum
		});
	}

	private IEnumerator ApiExchange(List<ApiDef.tItemNum> items)
	{
		Loading.StartConnecting(false);
		IEnumerator cr = Api_17004_ShopExchange.CrApiComm(items);
		yield return base.StartCoroutine(cr);
		// After the nested coroutine finishes, its Current holds the last value it yielded, which
		// is the response.
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;
		Loading.FinishConnecting();
		// Cleared before branching, so every outcome, including unknown codes, re-enables input.
		this._syvoraUIEventMgr.UIEventReject = false;
		eLocTextNum text = eLocTextNum.CommonErr1;
		int handlingCode = res.HandlingCode;
		// 0 means success. The three listed codes pick a message text. Any other code only logs
		// and shows the user nothing.
		switch (handlingCode)
		{
		case 0:
			this.UpdateList();
			GameObject.FindGameObjectWithTag("UIManager").GetComponent<UIShopManager>().SetCurrency();
			yield break;
		case 17004001:
			text = eLocTextNum.ShopErr2;
			break;
		case 17004002:
			text = eLocTextNum.CharaErr3;
			break;
		case 17004003:
			text = eLocTextNum.CharaErr1;
			break;
		default:
			LanritecDebug.LogError("APIのエラーハンドリングが無い", this._tagLog);
			yield break;
		}
		base.StartCoroutine(CommonDialogManager.Instance.CrMessageDialog_OK(base.transform.parent.gameObject, CommonDialogManager.eTitleKind.Error, LocalizeText.GetLocalizeTextFormat(text, new object[0]), true, null, null, false));
		yield break;
	}

	public void PushCancel()
	{
		base.CloseWindow();
	}
}
