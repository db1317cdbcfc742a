/*
 * Popup that lists the user's characters as icons and remembers which one was picked, firing
 * OnSelectItem on every selection. Each icon's GameObject name holds the character's Id, and the
 * release handler parses that name back into _charTID, which callers read through SelCharTid.
 * PushOK and PushCancel only close the window, so the result is taken from the listener or from
 * SelCharTid.
 */
using System;
using UnityEngine;


public class CharaCommonWindow : SnkpPopWindow
{
    [SerializeField]
	private GameObject _itemPref;


    private GameObject _scrollViewObj;
    private GameObject _gridObj;
    [SerializeField] [CheckOnly] private int _charTID;

    public System.Action OnSelectItem;

    public int SelCharTid{
        get { return _charTID; }
    }

    protected override void InitWindow(){
        _transformPopwindow.gameObject.SetActive(true);
        // The popup prefab must contain these child paths for the lookups to succeed.
        _scrollViewObj = _transformPopwindow.Find("Contents/Scroll View").gameObject;
        _gridObj = _transformPopwindow.Find("Contents/Scroll View/Grid").gameObject;
        UpdateView();
    }

    private void UpdateView(){
        foreach (var item in DataUserInfo.Data.CharList){
            var charaIcon = NGUITools.AddChild(_gridObj, _itemPref);
            charaIcon.GetComponent<CommonCharaIcon>().Init(item.CharId, item.Id);
            // The name carries the id for the round trip: OnPushIcon turns it back into a number,
            // so it must stay a plain integer string.
            charaIcon.name = item.Id.ToString();
            NGUITools.AddWidgetCollider(charaIcon);
            var et = charaIcon.AddComponent<UIEventTrigger>();
            // The delegate binds to OnPushIcon by method name, and its single parameter is filled
            // with the icon itself, so the handler knows which icon was released.
            var ed = new EventDelegate(this, "OnPushIcon");
            ed.parameters[0].obj = charaIcon;
            et.onRelease.Add(ed);
        }

        _gridObj.GetComponent<UIGrid>().Reposition();
        // The view is reset after Reposition so it starts at the first laid-out icon.
        _scrollViewObj.GetComponent<UIScrollView>().ResetPosition();
    }
    

    /// <summary>
    /// ダイアログのdepth設定(PopWindowから)
    /// </summary>
    /// <param name="addDepth"></param>
    override protected void SetDepth(int addDepth){
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
        _scrollViewObj.GetComponent<UIPanel>().depth += addDepth;
    }

    public void OnPushIcon(GameObject obj)
    {
        if (!_syvoraUIEventMgr.IsUIEventAcceptable(true, false)) {
            return;
        }

        // If parsing fails, the error is logged and OnSelectItem is not fired.
        if(!LanritecUtilSmallThings.Str2int(obj.name, out _charTID, false)){
            LanritecDebug.LogError("名前変換失敗:" + obj.name, "ChrCmnWindow");
            return;
        }

        if(OnSelectItem != null){
            OnSelectItem();
        }
    }

    //外部から勝手に代入しない
    public void SetCharaID(int tid){
        // CharaItem cells call this path; unlike OnPushIcon, it does not check whether UI events
        // are acceptable.
        _charTID = tid;
        if (OnSelectItem != null) {
            OnSelectItem();
        }
    }

    /// <summary>
    /// 終了時
    /// </summary>
    public void PushOK(){
        CloseWindow();
    }

    /// <summary>
    /// 終了時
    /// </summary>
    public void PushCancel(){
        CloseWindow();
    }

    /// ポップ終了時に呼ばれてる
    public void OnFinishedPopup(){}

    /// ポップ終了時に呼ばれてる
    public void OnFinishedPopdown(){}
}
