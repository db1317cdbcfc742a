/*
 * Popup that lists the user's characters, followed by every master icon item, so that one of them
 * can be picked as the board icon. Cells write the pending choice into private fields through the
 * two SetCharaID overloads. PushCancel copies that choice to the public Select_ fields, which
 * callers read once the window has closed.
 */
using System;
using UnityEngine;


public class BbsIconSelectWindow : SnkpPopWindow
{
    [SerializeField]
    GameObject _itemPref;
    [SerializeField]
    GameObject _scrollViewObj;
    [SerializeField]
    GameObject _gridObj;

    [HideInInspector]
    public int Select_mCharaId;
    [HideInInspector]
    public int Select_bbsItemId;

    /// <summary>
    /// A value of -1 means no choice. After any SetCharaID call, one of the two fields is -1 and
    /// the other holds the picked id.
    /// </summary>
    int _select_mCharaId = -1;
    int _select_bbsItemId = -1;
    public Action OnSelectItem;
    public SyvoraUIEventMgr SyvoraUIEvtMgr {
        get { return _syvoraUIEventMgr; }
    }

    /// <summary>
    /// 初期化関数(PopWindowから)
    /// </summary>
    protected override void InitWindow(){
        //編集可能なキャラを生成
        foreach(var item in DataUserInfo.Data.CharList){
            var charaIcon = NGUITools.AddChild(_gridObj, _itemPref);
            // Character cells are created before item cells, so characters come first in the grid.
            charaIcon.GetComponent<BbsIconItem>().Init(item.CharId, this);
        }

        //編集可能な装備品を生成
        foreach (var item in DataMaster.mIconItem) {
            var charaIcon = NGUITools.AddChild(_gridObj, _itemPref);
            charaIcon.GetComponent<BbsIconItem>().Init(item, this);
        }

        //位置整列
        _gridObj.GetComponent<UIGrid>().Reposition();
    }

    /// <summary>
    /// ダイアログのdepth設定(PopWindowから)
    /// </summary>
    /// <param name="addDepth"></param>
    override protected void SetDepth(int addDepth) {
        _transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
        // The scroll view renders through its own UIPanel, so its depth is shifted together with
        // the window's widget to keep the list on the same layer.
        _scrollViewObj.GetComponent<UIPanel>().depth += addDepth;
    }

    /// <summary>
    /// キャラクリックでidを格納する
    /// </summary>
    public void SetCharaID(int mCharaId){
        _select_mCharaId = mCharaId;
        _select_bbsItemId = -1;
    }

    /// <summary>
    /// アイテムクリックでidを格納する
    /// </summary>
    public void SetCharaID(DataMaster.IconItem bbsIconData){
        _select_mCharaId = -1;
        _select_bbsItemId = bbsIconData.id;
    }

    /// <summary>
    /// 終了時
    /// </summary>
    public void PushCancel() {
        _syvoraUIEventMgr.UIEventReject = true;
        // The public fields change only here, so until the window is closed this way they keep
        // whatever values they held before.
        Select_mCharaId = _select_mCharaId;
        Select_bbsItemId = _select_bbsItemId;
        CloseWindow();
    }

    /// ポップ終了時に呼ばれてる
    public void OnFinishedPopup() {}

    /// ポップ終了時に呼ばれてる
    public void OnFinishedPopdown() {}
}
