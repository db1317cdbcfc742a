/*
 * Shows one item icon with a held count, optionally against a required count, and greys it out
 * with a "plus" shortcut when the player has too few. SetParam looks up master and user data and
 * reports whether the requirement is met. SetItemNum relabels the count later in the same format,
 * and the plus button opens the manager's item guide popup.
 */
using UnityEngine;

public class UIChara_Parts : MonoBehaviour
{
	private ApiDef.t_itemData _tItem;

	private DataMaster.Item _mItem;

	public int TItemID;

	private UICharaManager _cMgr;

	/// <summary>
	/// A negative value means no requirement: the label shows only the held count.
	/// </summary>
	private int _useNum = 1;

	[SerializeField]
	private UISprite _iconSprite;

	[SerializeField]
	private UISprite _iconFrame;

	[SerializeField]
	private UISprite _iconKira;

	[SerializeField]
	private UILabel _numLabel;

	[SerializeField]
	private GameObject _plusObj;

	public bool PlusEnable
	{
		get
		{
			return _plusObj.activeSelf;
		}
		set
		{
			_plusObj.SetActive(value);
		}
	}

	private void Awake()
	{
		// Needs an object tagged "UIManager" carrying a UICharaManager in the scene.
		_cMgr = GameObject.FindGameObjectWithTag("UIManager").GetComponent<UICharaManager>();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Returns true when the player holds enough. For example, Num 3 with useNum 5 shows "3/5",
	/// turns the icon grey, shows plus and returns false. With useNum -1, only a count of 0 fails.
	/// An unknown master item returns false before any visuals change, but _useNum has already been
	/// updated.
	/// </summary>
	public bool SetParam(int type, int id, int useNum = -1, ApiDef.t_itemData tItem = null)
	{
		_useNum = useNum;
		_mItem = DataMaster.GetItemData(type, id);
		if (_mItem == null)
		{
			return false;
		}
		DataCommon.Data.SetIcon_Item(ref _iconSprite, id, type);
		_iconFrame.spriteName = DataCommon.Data.GetFrameName(type, _mItem.m_rare_id);
		_iconKira.spriteName = DataCommon.Data.GetKiraName(type, _mItem.m_rare_id);
		bool result = true;
		// An explicitly passed user item takes precedence over looking it up.
		if (tItem != null)
		{
			_tItem = tItem;
		}
		else
		{
			_tItem = DataUserInfo.Data.GetItemData(type, id);
		}
		if (_tItem != null)
		{
			TItemID = _tItem.UserItemId;
			if (_useNum >= 0)
			{
				_numLabel.text = _tItem.Num + "/" + _useNum;
				if (_tItem.Num < _useNum)
				{
					_plusObj.SetActive(true);
					_iconSprite.color = Define.COLOR_ENABLE_GLAY;
					result = false;
				}
				else
				{
					_plusObj.SetActive(false);
					_iconSprite.color = Color.white;
					result = true;
				}
			}
			else
			{
				_numLabel.text = _tItem.Num.ToString();
				if (_tItem.Num == 0)
				{
					_plusObj.SetActive(true);
					_iconSprite.color = Define.COLOR_ENABLE_GLAY;
					result = false;
				}
				else
				{
					_plusObj.SetActive(false);
					_iconSprite.color = Color.white;
					result = true;
				}
			}
		}
		else
		{
			_plusObj.SetActive(true);
			_iconSprite.color = Define.COLOR_ENABLE_GLAY;
			if (_useNum >= 0)
			{
				_numLabel.text = "0/" + _useNum;
			}
			else
			{
				_numLabel.text = "0";
			}
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Updates only the text; the plus marker and the colour keep their SetParam state.
	/// </summary>
	public void SetItemNum(int num)
	{
		if (_useNum >= 0)
		{
			_numLabel.text = num + "/" + _useNum;
		}
		else
		{
			_numLabel.text = num.ToString();
		}
	}

	public void OnPushBtn()
	{
	}

	public void OnPushPlus()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}
		_cMgr.ShowGuidePopup_Item(_mItem, _tItem, _useNum);
	}

	/// <summary>
	/// Dragging out of the icon fires the button's onClick delegates as if it were clicked.
	/// </summary>
	private void OnDragOut()
	{
		EventDelegate.Execute(GetComponent<LanritecUIButton>().onClick);
	}
}
