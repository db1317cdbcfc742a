/*
 * Shows received rewards in a popup. Init merges the reward list by item type and id into
 * ItemNumDic, and InitWindow then adds one icon with a ×count label per merged entry, so Init must
 * run before the window is initialized. SetDepth shifts the window and its scroll view together.
 * _isClosed turns true once popdown finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using static DataCommon;
using static DataMaster;
using static LanritecApi;

public class UIMissionReceiveWindow : SnkpPopWindow
{
    [SerializeField]
    private GameObject _itemPref;
    [SerializeField]
    private GameObject _gridObj;

    [SerializeField]
    private UILabel _dscLabel;

    [SerializeField]
    private UILabel _btnLabel;

    /// <summary>
    /// Keyed by Item_type_id * 1000 + Item_id. Each value is the first reward seen for that key,
    /// with later counts added into it.
    /// </summary>
    public Dictionary<int, ApiDef.t_presentData> ItemNumDic = new Dictionary<int, ApiDef.t_presentData>();

    /// <summary>
    /// Set only by OnFinishedPopdown, after the window has fully closed.
    /// </summary>
    public bool _isClosed = false;

    private readonly float ICON_SCALE = 0.78f;

    protected override void InitWindow()
    {
        _dscLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.MissionText2);
        _btnLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.CommonBtnOk);

        Transform item;
        foreach (ApiDef.t_presentData item_num_Data in ItemNumDic.Values)
        {
            item = NGUITools.AddChild(_gridObj, _itemPref).transform;
            UISprite frame = item.GetChild(0).GetComponent<UISprite>();

            // Only the first entry of each reward's Item list is shown.
            DataCommon.Data.SetIcon_Item(ref frame, item_num_Data.Item[0].Item_id, item_num_Data.Item[0].Item_type_id);
            item.GetChild(1).GetComponent<UILabel>().text = "×" + item_num_Data.Item[0].Num;

            UISprite frameIcon = frame.transform.GetChild(0).GetComponent<UISprite>();
            UISprite frameKira = frame.transform.GetChild(1).GetComponent<UISprite>();
            // Types 50–54, 101–103, 200 and 201 hide the frame and kira overlays. Every other type
            // takes its frame and kira sprites from its master rarity and is scaled to 78%.
            switch (item_num_Data.Item[0].Item_type_id)
            {
                default:
                    DataMaster.Item master = DataMaster.GetItemData(item_num_Data.Item[0].Item_type_id, item_num_Data.Item[0].Item_id);
                    if (master == null)
                    {
                        // With no master data for an item, InitWindow stops here, so rewards after
                        // it are not added.
                        return;
                    }

                    frameIcon.spriteName = DataCommon.Data.GetFrameName(item_num_Data.Item[0].Item_type_id, master.m_rare_id);
                    frameKira.spriteName = DataCommon.Data.GetKiraName(item_num_Data.Item[0].Item_type_id, master.m_rare_id);

                    frame.MakePixelPerfect();
                    frameIcon.MakePixelPerfect();

                    //カード以外は表示調整も必要
                    frame.transform.localScale *= ICON_SCALE;
                    break;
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
                    frameIcon.gameObject.SetActive(false);
                    frameKira.gameObject.SetActive(false);
                    break;
            }
        }
    }


    /// <summary>
    /// 初期化処理
    /// </summary>
    /// <param name="rewards">報酬情報リスト</param>
    public void Init(List<ApiDef.t_presentData> rewards)
    {
        //報酬リストの重複を解消
        ItemNumDic.Clear();
        int id = 0;
        foreach (ApiDef.t_presentData add_Data in rewards)
        {
            // For example, type 3 and id 25 give 25 + 3000 = 3025, so repeats of that item merge
            // into one entry.
            id = add_Data.Item[0].Item_id + (add_Data.Item[0].Item_type_id * 1000);//報酬のアイテムIDとアイテムタイプを使ってリストの識別IDを作成
            if (ItemNumDic.ContainsKey(id))
            {
                ItemNumDic[id].Item[0].Num += add_Data.Item[0].Num;
                continue;
            }
            ItemNumDic.Add(id, add_Data);
        }
    }


    protected override void SetDepth(int addDepth)
    {
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
        // The scroll view has its own panel, so its depth is raised by the same amount to keep its
        // offset from the window.
        _transformPopwindow.FindChild("Contents/Scroll View").GetComponent<UIPanel>().depth += addDepth;
    }


    public void PushOK()
    {
        CloseWindow();
    }


    public void PushCancel()
    {
        CloseWindow();
    }


    public void OnFinishedPopup()
    {
    }


    public void OnFinishedPopdown()
    {
        _isClosed = true;
    }
}
