/*
 * Grid entry for one owned item in the skill level-up popup, tracking how many units of it are
 * selected. Taps and held presses on plus or minus go through AddItem and SubItem one unit at a
 * time, and each unit forwards the item's experience value to the popup so its preview stays in
 * step with ItemNum.num. The popup reads ItemNum when it sends the request. SetParam must run
 * before any input because it fills _spPopup, _exp and hasNum.
 */
using UnityEngine;
using System.Collections;

public class UIChara_SpecalUpParts : MonoBehaviour
{
    readonly string _tagLog = "SpecalUpParts";
    [SerializeField]
    UISprite _iconSprite;
    [SerializeField]
    UISprite _iconFrame;
    [SerializeField]
    UISprite _iconKira;
    [SerializeField]
    UILabel _numLabel;
    [SerializeField]
    GameObject _minusObj;

    [SerializeField]
    RepeatButton _repeatButton;
    [SerializeField]
    GameObject _itemEffectPanel;

    ApiDef.t_itemData _tItem;
    DataMaster.Item _mItem;
    LanritecUIButton _upBtn;
    UIChara_SkillUpPopup _spPopup;

    int _exp;
    /// <summary>
    /// Holds the user item id and the selected count; the popup reads it in OnPushBtn.
    /// </summary>
    [HideInInspector]public ApiDef.tItemNum ItemNum;
    int hasNum;

    GameObject _target;

    /// <summary>
    /// Direction applied to held-repeat values in Update.
    /// </summary>
    bool _holdMinus;

    void Awake()
    {
    }

    void Start()
    {
        // Destination of the flying icon in AddItemEffect.
        _target = GameObject.FindWithTag("DropObject");
    }

    void Update()
    {
        // While a button is held, the repeat button yields units to apply this frame in the
        // direction set by the hold handler.
        int value = _repeatButton.GetNextAddValue();
        if (value > 0)
        {
            if (_holdMinus)
                SubItem(value);
            else
                AddItem(value);
        }
    }

    public bool SetParam(ApiDef.t_itemData tItem, UIChara_SkillUpPopup sup)
    {
        _spPopup = sup;

        _tItem = tItem;

        // Owned count is clamped to 0 to 999, so owning 1500 allows at most 999.
        hasNum = Mathf.Clamp((_tItem.Num), 0, 999);
        _mItem = DataMaster.GetItemData(_tItem.ItemType, _tItem.ItemId);
        // Returns before ItemNum is created when the item master row is missing.
        if (_mItem == null) return false;

        ItemNum = new ApiDef.tItemNum(_tItem.UserItemId, 0);
        _exp = DataMaster.GetSkillLevelItemInfo(_tItem.ItemType, _tItem.ItemId).value;

        DataCommon.Data.SetIcon_Item(ref _iconSprite, _tItem.ItemId, _tItem.ItemType);
        _iconSprite.MakePixelPerfect();

        _iconFrame.spriteName = DataCommon.Data.GetFrameName(_tItem.ItemType, _mItem.m_rare_id);
        _iconFrame.MakePixelPerfect();

        _iconKira.spriteName = DataCommon.Data.GetKiraName(_tItem.ItemType, _mItem.m_rare_id);

        _numLabel.text = "0/" + hasNum.ToString("#,0");

        return true;
    }

    //Button Event
    public void OnPushBtn()
    {
        _repeatButton.PushEnd();
        AddItem(1);

    }

    void AddItem(int add_num)
    {
        // Caps the request at the remaining stock, for example 5 owned, 3 selected and a request
        // of 10 gives 2.
        add_num = Mathf.Min(add_num, hasNum - ItemNum.num);

        int count = add_num;

        // A count above stock is reset to the stock and nothing is added.
        if (ItemNum.num > hasNum)
        {
            LanritecDebug.LogErrorContinue("使用数が不正", _tagLog);
            ItemNum.num = hasNum;
            return;
        }
        else if (ItemNum.num < hasNum)
        {
            for (int i = 0; i < add_num; i++)
            {
                ItemNum.num++;

                // The popup refuses at max level; the unit is undone and a balloon shows, once for
                // each refused unit.
                if (!_spPopup.AddItem(_exp))
                {
                    ItemNum.num--;
                    count--;
                    CommonDialogManager.Instance.ShowBalloonPopup(_spPopup.gameObject, new Vector3(0, 80, 0), LocalizeText.GetLocalizeTextFormat(eLocTextNum.CharaErr6), 1.5F, NGUIText.Alignment.Center);
                }
            }

            if (ItemNum.num > 0)
            {
                _minusObj.gameObject.SetActive(true);
                _numLabel.gameObject.SetActive(true);
            }

            // When the stock is used up, the entry grays out and any held repeat stops.
            if (ItemNum.num == hasNum)
            {
                SetGray();
                _repeatButton.PushEnd();
            }

            // The flying effect plays only if at least one unit was accepted and the repeat is not
            // at top speed.
            if (count > 0 && !_repeatButton.IsMaxSpd())
            {
                AddItemEffect();
            }
                
        }

        _numLabel.text = ItemNum.num.ToString("#,0") + "/" + hasNum.ToString("#,0");
    }

    public void OnPushMinus()
    {
        _repeatButton.PushEnd();
        SubItem(1);
    }

    void SubItem(int sub_num)
    {
        sub_num = Mathf.Min(sub_num, ItemNum.num);

        if (ItemNum.num <= 0)
        {
            LanritecDebug.LogErrorContinue("使用数が不正", _tagLog);

            ItemNum.num = 0;
            return;
        }

        // One popup call per unit keeps its borrow loop and unit counter aligned with this count.
        for (int i = 0; i < sub_num; i++)
        {
            ItemNum.num--;

            _spPopup.SubItem(_exp);
        }

        if (ItemNum.num == 0)
        {
            _minusObj.gameObject.SetActive(false);
            _repeatButton.PushEnd();
        }

        // The gray is cleared because the stock is no longer used up.
        _iconSprite.color = _iconFrame.color = _iconKira.color = Color.white;
        _numLabel.text = ItemNum.num.ToString("#,0") + "/" + hasNum.ToString("#,0");
    }

    public void SetGray()
    {
        _iconSprite.color = _iconFrame.color = _iconKira.color = Define.COLOR_ENABLE_GLAY;
    }

    public void OnPushHold()
    {
        _holdMinus = false;
        // Plus and minus holds use the same repeat settings; only _holdMinus decides the direction
        // in Update.
        _repeatButton.PushStart(2f, 100f, 1.5f);
    }

    public void OnPushMinusHold()
    {
        _holdMinus = true;
        _repeatButton.PushStart(2f, 100f, 1.5f);
    }

    public void CancelHold()
    {
        _repeatButton.PushEnd();
    }

    /// <summary>
    /// Spawns a panel under the popup at the icon's position and clones the icon into it. The clone
    /// moves to _target while shrinking to zero over 0.2 seconds, and OwnDestroy is called on the
    /// panel when the move completes.
    /// </summary>
    public void AddItemEffect()
    {
        GameObject obj = NGUITools.AddChild(_spPopup.gameObject, _itemEffectPanel);
        obj.transform.position = _iconSprite.gameObject.transform.position;
        GameObject anim = NGUITools.AddChild(obj, _iconSprite.gameObject);
        // Depth 75 is set on both the clone and its Frame child.
        anim.GetComponent<UIWidget>().depth = 75;
        anim.transform.FindChild("Frame").GetComponent<UIWidget>().depth = 75;
        anim.transform.position = _iconSprite.gameObject.transform.position;

        Hashtable local_args = new Hashtable();
        local_args.Add("oncomplete", "OwnDestroy");
        local_args.Add("oncompletetarget", obj);
        local_args.Add("easetype", iTween.EaseType.easeOutQuad);

        local_args.Add("x", _target.transform.position.x);
        local_args.Add("y", _target.transform.position.y);
        local_args.Add("z", _target.transform.position.z);
        local_args.Add("time", 0.2f);
        iTween.MoveTo(anim, local_args);

        Hashtable local_args2 = new Hashtable();
        local_args2.Add("easetype", iTween.EaseType.easeInQuad);
        local_args2.Add("x", 0f);
        local_args2.Add("y", 0f);
        local_args2.Add("z", 0f);
        local_args2.Add("time", 0.2f);
        iTween.ScaleTo(anim, local_args2);
    }
}
