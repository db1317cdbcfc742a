/*
 * Shows the result of receiving a present. When the window initializes, it sends the receive
 * request for PresentId, blocking UI input and showing a connecting indicator until the reply
 * arrives. On success it fills a grid with one entry per distinct item, summing quantities from
 * the owning box's ReceiveItemList, and picks the heading and notice from the user data's
 * no_added_items count. It then starts a rewards refresh for the home or quest screen. PresentBox
 * must be set before InitWindow runs, because both the result display and the success flag use it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIPresentConfirmWindow : SnkpPopWindow {
	[SerializeField]
	GameObject _itemPref;
	GameObject _gridObj;

    public int PresentId;
    [HideInInspector]
    public UIPresentBoxWindow PresentBox;

	[SerializeField]
	UILabel _dscLabel;

    [SerializeField]
    GameObject _noReceiveObj;
    [SerializeField]
    GameObject _noReceive_UObj;

    /// <summary>
    /// Merged entries keyed by type and item id. The value stored is the first received object for
    /// that key, so later quantities are added into that object's own Item[0].Num.
    /// </summary>
    public Dictionary<int, ApiDef.t_presentData> ItemNumDic = new Dictionary<int, ApiDef.t_presentData>();

	protected override void InitWindow(){
		// Result entries are added under this child, so the path must exist in the prefab before
		// ShowReceiveResult runs.
		_gridObj = _transformPopwindow.Find ("Contents/Scroll View/Grid").gameObject;

        StartCoroutine(ApiGetPresent());
	}

	public void ShowReceiveResult(){
        PresentBox.UpdateScrollVeiw();
        // There are three cases. Zero lists every received item. A count different from the
        // received list's length lists only some items and shows an extra notice. A count equal to
        // that length lists nothing.
        if (DataUserInfo.Data.no_added_items == 0)
        {
            _dscLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.PresentText5);
            //全部受け取れた時
            int key = 0;
            foreach (ApiDef.t_presentData tmpItem in PresentBox.ReceiveItemList)
            {
                // Type and id are combined into one key. For example, type 3 and id 12 give 3012,
                // so the same item from several presents appears once with a summed quantity.
                key = tmpItem.Item[0].Item_id + (tmpItem.Item[0].Item_type_id * 1000);

                if (ItemNumDic.ContainsKey(key))
                {
                    ItemNumDic[key].Item[0].Num += tmpItem.Item[0].Num;
                }
                else
                {
                    ItemNumDic.Add(key, tmpItem);
                }
            }

            GameObject tObj;
            foreach (ApiDef.t_presentData tmpItemDat in ItemNumDic.Values)
            {
                tObj = NGUITools.AddChild(_gridObj, _itemPref);
                tObj.GetComponent<UIPresentConfirmItem>().Init(tmpItemDat);
            }

        }
        else if (PresentBox.ReceiveItemList.Count != DataUserInfo.Data.no_added_items)
        {
            _dscLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.PresentText5);
            //受け取れた時
            int key = 0;
            foreach (ApiDef.t_presentData tmpItem in PresentBox.ReceiveItemList)
            {
                //消滅対象は除く
                if (DataUserInfo.Data.Present.Exists(x => x.PresentId == tmpItem.PresentId))
                {
                    continue;
                }

                key = tmpItem.Item[0].Item_id + (tmpItem.Item[0].Item_type_id * 1000);

                if (ItemNumDic.ContainsKey(key))
                {
                    ItemNumDic[key].Item[0].Num += tmpItem.Item[0].Num;
                }
                else
                {
                    ItemNumDic.Add(key, tmpItem);
                }
            }

            GameObject tObj;
            foreach (ApiDef.t_presentData tmpItemDat in ItemNumDic.Values)
            {
                tObj = NGUITools.AddChild(_gridObj, _itemPref);
                tObj.GetComponent<UIPresentConfirmItem>().Init(tmpItemDat);
            }

            _noReceive_UObj.GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.PresentText9);
            _noReceive_UObj.SetActive(true);
        }
        else
        {
            //消滅ばっかり
            _dscLabel.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.PresentText7);
            _noReceiveObj.GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.PresentText8);
            _noReceiveObj.SetActive(true);
        }

        // Runs once after all children are added, in every branch, so the grid lays them out.
        _gridObj.GetComponent<UIGrid>().Reposition();

        // Only the home and quest states start a refresh; in any other state nothing is refreshed.
        GameManager.eGameState state = GameManager.Instance.GetNowState();
        if (state == GameManager.eGameState.Home)
        {
            GameManager.Instance.StartCoroutine(UIHomeManager.RewardsRenew());
        }
        else if (state == GameManager.eGameState.Quest)
        {
            GameManager.Instance.StartCoroutine(UIMenuDock.RewardsRenew());
        }
	}

	IEnumerator ApiGetPresent(){
        Loading.StartConnecting(false);
        // Input stays rejected until the response is in, so the window can't be used mid-request.
        _syvoraUIEventMgr.UIEventReject = true;
        IEnumerator cr = Api_10002_PresentGet.CrApiComm(PresentId);
        yield return GameManager.Instance.StartCoroutine(cr);
        // The API coroutine has run to completion through GameManager, so its last yielded value
        // is read as the response.
        LanritecApi.LanritecApiRes LanritecApiRes = (LanritecApi.LanritecApiRes)cr.Current;
        Loading.FinishConnecting();
        _syvoraUIEventMgr.UIEventReject = false;

        // Every non-zero code ends in the same common error dialog, because msgId starts as
        // CommonErr1 and both handled codes keep it; unknown codes are also logged.
        eLocTextNum msgId = eLocTextNum.CommonErr1;
        switch (LanritecApiRes.HandlingCode) {
            case 0:
                //正常終了
                ShowReceiveResult();
                PresentBox.isLvupCheck = true;
                // Success returns here so the error dialog below is not shown.
                yield break;

            case 10002001:
                //プレゼントが無い（つまりDataMasterと合ってない）
                msgId = eLocTextNum.CommonErr1;
				break;

            case 10002002:
                //期限が切れている
                msgId = eLocTextNum.CommonErr1;
				break;

			default:
				LanritecDebug.LogError("APIのエラーハンドリングが無い","UIPresentBoxWindow");
				break;
        }

		IEnumerator cr1 = CommonDialogManager.Instance.CrMessageDialog_OK (null,CommonDialogManager.eTitleKind.Error,LocalizeText.GetLocalizeTextFormat(msgId),true,null);
		yield return GameManager.Instance.StartCoroutine (cr1);
    }

	protected override void SetDepth(int addDepth){
		// The window widget and the scroll panel move by the same amount, so the list keeps its
		// depth relative to the frame.
		_transformPopwindow.GetComponent<UIWidget>().depth += addDepth;
		_transformPopwindow.FindChild("Contents/Scroll View").GetComponent<UIPanel>().depth += addDepth;
	}

	public void PushOK(){
		CloseWindow();
	}

	public void PushCancel(){
		CloseWindow();
	}

	public void OnFinishedPopup(){
	}
	public void OnFinishedPopdown(){
	}
}
