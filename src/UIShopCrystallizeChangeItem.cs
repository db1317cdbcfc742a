/*
 * Drives one exchange row: an item icon and a "selected/owned" count, with each unit added or
 * removed forwarded to the owning dialog so its total stays in step with ItemNum.num. Taps change
 * the count by one. Holds start the RepeatButton, and Update polls it every frame for how many
 * units to apply, with _holdMinus choosing the direction. Adding stops a unit early when the
 * dialog refuses at the currency cap. An accepted add can launch a short flying-icon effect toward
 * the object tagged DropObject. SetParam must run before any add or remove, because it sets the
 * dialog reference, the per-unit value and the owned count.
 */
using UnityEngine;
using System.Collections;

public class UIShopCrystallizeChangeItem : MonoBehaviour {

	[SerializeField] private UISprite _iconSprite;

	[SerializeField] private UILabel _numLabel;

	[SerializeField] private GameObject _minusBtnObj;
	[SerializeField] private GameObject _itemEffectPanel;

	private UIShopCrystallizeChangeDialog _ccDlg;
	private DataMaster.Item _mItem;
	/// <summary>
	/// Currency value of one unit, from the Crystal exchange info. Each unit added or removed
	/// passes it to the dialog.
	/// </summary>
	private int _value;
	private int _hasNum;
	/// <summary>
	/// User item id plus the selected count. The dialog reads it when sending the exchange.
	/// </summary>
	[HideInInspector] public ApiDef.tItemNum ItemNum;
	private bool _holdMinus;
	private readonly string _tagLog = "CrystallizeItem";

	private RepeatButton _repeatButton;
	private GameObject _target;

	void Awake()
	{
		this._repeatButton = this.GetComponent<RepeatButton>();
	}
	void Start()
	{
		this._target = GameObject.FindWithTag("DropObject");
	}
	void Update()
	{
		// Only positive counts act, so frames without a pending repeat do nothing.
		int tmpCounterValue = this._repeatButton.GetNextAddValue();
		if(tmpCounterValue > 0)
		{
			if(this._holdMinus == true)
			{
				this.SubItem(tmpCounterValue);
			}
			else
			{
				this.AddItem(tmpCounterValue);
			}
		}
	}
	/// <summary>
	/// パラメータ設定.
	/// </summary>
	/// <param name="tItem">T item.</param>
	public void SetParam(ApiDef.t_itemData tItem, UIShopCrystallizeChangeDialog ccDlg)
	{
		this._ccDlg = ccDlg;
		this._mItem = DataMaster.GetItemData(tItem.ItemType, tItem.ItemId);
		this._value = DataMaster.GetExchangeInfo(DataMaster.eExchangeKind.Crystal, tItem.ItemType, tItem.ItemId);
		DataCommon.Data.SetIcon_Item(ref this._iconSprite, tItem.ItemId, tItem.ItemType);

		// Owned count is clamped to 0..999. For example, 1200 owned shows "0/999".
		this._hasNum = Mathf.Clamp(tItem.Num, 0, 999);
		this.ItemNum = new ApiDef.tItemNum(tItem.UserItemId, 0);
		this._numLabel.text = "0/" + this._hasNum.ToString("#,0");
	}

	/// <summary>
	/// パラメータ更新
	/// </summary>
	public bool UpdateParam()
	{
		// Re-reads the owned data by master type and id. It returns false when the item is gone or
		// its count is 0, and the dialog then destroys this row.
		ApiDef.t_itemData tItem = DataUserInfo.Data.GetItemData(this._mItem.m_item_type_id, this._mItem.id);

		if(tItem == null)
		{
			return false;
		}

		this._hasNum= Mathf.Clamp(tItem.Num, 0, 999);
		if(this._hasNum == 0)
		{
			return false;
		}

		this.ItemNum.num = 0;
		this._numLabel.text = "0/" + this._hasNum.ToString("#,0");
		this._minusBtnObj.gameObject.SetActive(false);
		this._iconSprite.color = Color.white;
		return true;
	}

	/// <summary>
	/// ボタン系.
	/// </summary>
	public void OnPushBtn()
	{
		// Stops any running hold before applying a single tap.
		this._repeatButton.PushEnd();
		this.AddItem(1);
	}

	private void AddItem(int add_num)
	{
		// Limits the request to what is still unselected. For example, with 5 owned, 3 selected
		// and a request of 4, only 2 are added.
		add_num = Mathf.Min(add_num, this._hasNum - this.ItemNum.num);
		int addItemCount = add_num;

		if(this.ItemNum.num > this._hasNum)
		{
			LanritecDebug.LogErrorContinue("使用数が不正", this._tagLog);
			this.ItemNum.num = this._hasNum;
			return;
		}

		if(this.ItemNum.num < this._hasNum)
		{
			// Adds one unit at a time so the dialog can refuse at the cap. A refused unit is
			// rolled back and removed from addItemCount, while later iterations are still
			// attempted.
			for(int iCnt = 0; iCnt < add_num; iCnt++)
			{
				this.ItemNum.num++;

				if(this._ccDlg.AddItem(this._value) == false)
				{
					this.ItemNum.num--;
					addItemCount--;
					CommonDialogManager.Instance.ShowBalloonPopup(this._ccDlg.gameObject, new Vector3(0f,80f,0f), "所持上限です", 1.5f, NGUIText.Alignment.Center);
				}
			}

			if(this.ItemNum.num > 0)
			{
				this._minusBtnObj.gameObject.SetActive(true);
				this._numLabel.gameObject.SetActive(true);
			}

			// Once every owned unit is selected, the icon is grayed and the hold stops.
			if(this.ItemNum.num == this._hasNum)
			{
				this._iconSprite.color = Define.COLOR_ENABLE_GLAY;
				this._repeatButton.PushEnd();
			}

			// The fly effect runs only if at least one unit was accepted and the repeat is not at
			// top speed.
			if(addItemCount > 0 && this._repeatButton.IsMaxSpd() == false)
			{
				this.AddItemEffect();
			}
		}

		this._numLabel.text = this.ItemNum.num.ToString("#,0") + "/" + this._hasNum.ToString("#,0");
	}

	public void OnPushMinus()
	{
		this._repeatButton.PushEnd();
		this.SubItem(1);
	}
		
	private void SubItem(int sub_num)
	{
		// Clamps removal to the current selection, so the count never goes below 0.
		sub_num = Mathf.Min(sub_num, this.ItemNum.num);
		if(this.ItemNum.num <= 0)
		{
			LanritecDebug.LogErrorContinue("使用数が不正", this._tagLog);
			this.ItemNum.num = 0;
			return;
		}
		for(int iCnt = 0; iCnt < sub_num; iCnt++)
		{
			this.ItemNum.num--;
			this._ccDlg.SubItem(this._value);
		}
		if(this.ItemNum.num == 0)
		{
			this._minusBtnObj.gameObject.SetActive(false);
			this._repeatButton.PushEnd();
		}

		// Removing any unit means not all are selected any more, so the gray tint is cleared.
		this._iconSprite.color = Color.white;
		this._numLabel.text = this.ItemNum.num.ToString("#,0") + "/" + this._hasNum.ToString("#,0");
	}

	public void OnPushHold()
	{
		if(this._ccDlg.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false) == false)
		{
			return;
		}

		this._holdMinus = false;
		this._repeatButton.PushStart(2f, 100f, 1.5f);
	}
	public void OnPushMinusHold()
	{
		if(this._ccDlg.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false) == false)
		{
			return;
		}

		this._holdMinus = true;
		this._repeatButton.PushStart(2f, 100f, 1.5f);
	}
	public void CancelHold()
	{
		this._repeatButton.PushEnd();
	}

	public void AddItemEffect()
	{
		// The effect panel is parented to the dialog, and a copy of the icon, with depth 75 on it
		// and its Frame child, starts at the row icon's position.
		GameObject effectObj = NGUITools.AddChild(this._ccDlg.gameObject, this._itemEffectPanel);
		effectObj.transform.position = this._iconSprite.gameObject.transform.position;

		GameObject iconObj = NGUITools.AddChild(effectObj, this._iconSprite.gameObject);
		iconObj.GetComponent<UIWidget>().depth = 75;
		iconObj.transform.FindChild("Frame").GetComponent<UIWidget>().depth = 75;
		iconObj.transform.position = this._iconSprite.gameObject.transform.position;

		Hashtable hashMove = new Hashtable();
		// When the move ends, iTween calls OwnDestroy on effectObj.
		hashMove.Add("oncomplete", "OwnDestroy");
		hashMove.Add("oncompletetarget", effectObj);
		hashMove.Add("easetype", iTween.EaseType.easeOutQuad);
		hashMove.Add("x", this._target.transform.position.x);
		hashMove.Add("y", this._target.transform.position.y);
		hashMove.Add("z", this._target.transform.position.z);
		// Move and scale both take 0.2 seconds, so the copy shrinks to nothing as it reaches the
		// target.
		hashMove.Add("time", 0.2f);
		iTween.MoveTo(iconObj, hashMove);

		Hashtable hashScale = new Hashtable();
		hashScale.Add("easetype", iTween.EaseType.easeInQuad);
		hashScale.Add("x", 0f);
		hashScale.Add("y", 0f);
		hashScale.Add("z", 0f);
		hashScale.Add("time", 0.2f);
		iTween.ScaleTo(iconObj, hashScale);
	}
}
