/*
 * Shows one comment row in the message log window. Init caches the row's child widgets by path and
 * keeps the owning window. SetParam then fills icon, name, elapsed time and text from a comment
 * record, and it can run again later to reuse the row. A tap on the icon opens the poster's
 * profile, and a tap on the row marks it and sets the poster as the message destination in the
 * window.
 */
using UnityEngine;

public class UIMessageLogItem : MonoBehaviour
{
    ApiDef.bbs_commentData _dat;
    UIMessageLogWindow _logWindow;

    UISprite _icon;
    UISprite _iconFrame;
    UISprite _iconKira;
    UILabel _nameLbl;
    UILabel _timeLbl;
    UILabel _commentLbl;
	UIToggle _dscIcon;


    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Init must run before SetParam, which relies on the cached widgets and the window; a null
    /// record only caches them.
    /// </summary>
    public void Init(ApiDef.bbs_commentData dat, UIMessageLogWindow umlw)
    {
        _logWindow = umlw;

        _icon = transform.Find("Frame/Icon").gameObject.GetComponent<UISprite>();
        _iconFrame = transform.Find("Frame/Icon/Frame").gameObject.GetComponent<UISprite>();
        _iconKira = transform.Find("Frame/Icon/Kira").gameObject.GetComponent<UISprite>();
        _nameLbl = transform.Find("Name").gameObject.GetComponent<UILabel>();
        _timeLbl = transform.Find("Time").gameObject.GetComponent<UILabel>();
        _commentLbl = transform.Find("Fukidasi/Comment").gameObject.GetComponent<UILabel>();
		_dscIcon = transform.Find("DscIcon").gameObject.GetComponent<UIToggle>();

        if (dat != null)
        {
            SetParam(dat);
        }
    }

    public void SetParam(ApiDef.bbs_commentData dat)
    {

		// In the world log the row takes no taps and its destination mark is cleared.
		if (_logWindow.IsWorld)
		{
			GetComponent<Collider>().enabled = false;
			_dscIcon.value = false;
		}
		else
		{
			GetComponent<Collider>().enabled = true;
		}

        _dat = dat;

        // A non-zero character id shows a plain character icon; otherwise the icon item is looked
        // up and shown with frame and Kira sprites chosen from its type and rarity.
        if (_dat.profile_data.profile_data.bbs_m_char_id != 0)
        {//charaのアイコン表示
            DataCommon.Data.SetIcon_Chara(ref _icon, _dat.profile_data.profile_data.bbs_m_char_id);
            _iconFrame.gameObject.SetActive(false);
            _iconKira.gameObject.SetActive(false);
        }
        else
        {//item（なかよしメダル）のアイコン
            DataMaster.IconItem data = DataMaster.mIconItem.Find(x => x.id == _dat.profile_data.profile_data.bbs_m_icon_item_id);
            DataCommon.Data.SetIcon_Item(ref _icon, data.m_item_id, data.m_item_type_id);
            _iconFrame.gameObject.SetActive(true);
            _iconKira.gameObject.SetActive(true);

            switch(data.m_item_type_id)
            {
                case 50:
                case 51:
                case 52:
                case 53:
                case 54:
                case 101:
                case 102:
                case 103:
                case 200:
                case 201:
                    // The listed item types are shown without the frame or Kira sprite.
                    _iconFrame.gameObject.SetActive(false);
                    _iconKira.gameObject.SetActive(false);
                break;

                default:
                    DataMaster.Item item = DataMaster.GetItemData(data.m_item_type_id, data.m_item_id);
                    if (item == null)
                    {
                        // An unknown item returns early, so pixel-perfect sizing, name, time and
                        // comment keep whatever the row showed before.
                        return;
                    }
                    _iconFrame.spriteName = DataCommon.Data.GetFrameName(item.m_item_type_id, item.m_rare_id);
                    _iconFrame.MakePixelPerfect();
                    _iconKira.spriteName = DataCommon.Data.GetKiraName(item.m_item_type_id, item.m_rare_id);
                break;
            }
        }
        _icon.MakePixelPerfect();

        _nameLbl.text = _dat.profile_data.profile_data.Name;

        {
            // time_diff is in seconds, and only the largest non-zero unit is shown: 5400 gives 1
            // hour, 90 gives 1 minute, and 45 gives 45 seconds.
            System.TimeSpan dt = new System.TimeSpan(0, 0, _dat.time_diff);
            if (dt.Days > 0)
            {
                _timeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonTimeDiffText1, dt.Days);
            }
            else if (dt.Hours > 0)
            {
                _timeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonTimeDiffText2, dt.Hours);
            }
            else if (dt.Minutes > 0)
            {
                _timeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonTimeDiffText3, dt.Minutes);
            }
            else
            {
                _timeLbl.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonTimeDiffText4, dt.Seconds);
            }
        }

        _commentLbl.text = _dat.comment;
    }

    public void OnPushIcon()
    {
        // Input is checked against the owning window's event manager rather than the global one.
        if (!_logWindow.SyvoraUIEventMgr.IsUIEventAcceptable(true, false))
        {
            return;
        }

        _logWindow.OpenProfileWindow(_dat.profile_data.profile_data);
    }

	public void OnSetDectination()
	{
		if (!_logWindow.SyvoraUIEventMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}

		// Marks this row before handing the poster's id and name to the window.
		_dscIcon.value = true;
		_logWindow.SetDstUser(_dat.profile_data.profile_data.UserId, _dat.profile_data.profile_data.Name);
	}

}
