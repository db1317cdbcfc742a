/*
 * Builds the gacha rate popup from StepData in two grids: a summary of rates per key and a
 * per-item list. The summary uses either the normal or the extra probability list. InitWindow
 * fills both grids while the scroll panel is nearly transparent, then reveals it after two
 * 0.1-second delays. IsPickUp adds a second column with the original rate next to the current one,
 * which it draws in red. OnPushItemExtraDetail flips IsExtra, destroys both grids' rows and runs
 * InitWindow again one frame later, so StepData and IsPickUp must already be set when it runs.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGachaDetailWindow : SnkpPopWindow
{
	[SerializeField]
	private UIScrollView _scrollview;
	[SerializeField]
	private GameObject _titleBG;
	[SerializeField]
	private GameObject	_changeExtraButtonObj;

    [Header("--- 合計確率 -----")]
	[SerializeField]
	private UILabel _sumProb_Midashi;
	[SerializeField]
	private UILabel _sumProb_Now;
	[SerializeField]
	private UILabel _sumProb_Nomal;
	[SerializeField]
	private GameObject _sumProb_Grid;
	[SerializeField]
	private GameObject _sumProb_itemPref;
	[Header("--- 個別確率 -----")]
	[SerializeField]
	private UILabel _eachProb_Midashi;
	[SerializeField]
	private UILabel _eachProb_Now;
	[SerializeField]
	private UILabel _eachProb_Nomal;
	[SerializeField]
	private GameObject _eachProb_Grid;
	[SerializeField]
	private GameObject _eachProb_itemPref;

	readonly Color LBLCOL_NOMALPROB = Color.white;
	/// <summary>
	/// Current rates in pickup mode use this red (1, 0.286, 0.286); all other rates use white.
	/// </summary>
	readonly Color LBLCOL_PICKUPPROB = new Color(1f, 286f/1000f, 286f/1000f);
	/// <summary>
	/// Item icons are first made pixel-perfect and then multiplied by this factor.
	/// </summary>
	readonly float SCALE_ITEMICON = 0.425f;
	GameObject _rareGridObj;
	GameObject _charaGridObj;

	public ApiDef.m_gacha_stepData StepData;
	public bool IsPickUp = false;
	/// <summary>
	/// false shows the normal lists. Only OnPushItemExtraDetail toggles it, and InitWindow never
	/// resets it, so the mode survives rebuilds.
	/// </summary>
	bool IsExtra = false;
	public ApiDef.eGachaType _GachaType;

	protected override void InitWindow ()
	{
		// Keeps the panel almost invisible while rows are added; the delayed chain at the end sets
		// it back to 1.
		_scrollview.gameObject.GetComponent<UIPanel>().alpha = 0.01f;

		GameObject addObj = null;
		UISprite target = null;

		// The column headers for the comparison exist only in pickup mode.
		_sumProb_Now.gameObject.SetActive (IsPickUp);
		_sumProb_Nomal.gameObject.SetActive (IsPickUp);
		_eachProb_Now.gameObject.SetActive (IsPickUp);
		_eachProb_Nomal.gameObject.SetActive (IsPickUp);
		_sumProb_Now.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText11);
		_sumProb_Nomal.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText12);

		List<ApiDef.GachaProb> target_prob = StepData.probability;
		// XTV-2597 エキストラ抽出が存在しないガチャでは、何も表示しない
		if (StepData.prob_extra != null && StepData.prob_extra.Count > 0) {
			_changeExtraButtonObj.SetActive (true);
			if (IsExtra) {
				target_prob = StepData.prob_extra;
                _titleBG.GetComponent<UISprite>().spriteName = "midashi_syousai_kakutei";
				_changeExtraButtonObj.transform.FindChild("ChangeExtraText").GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText13);

			} else {
				target_prob = StepData.probability;
				_titleBG.GetComponent<UISprite>().spriteName = "midashi_syousai_tsujyo";
				_changeExtraButtonObj.transform.FindChild("ChangeExtraText").GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText14);
			}
			_titleBG.GetComponent<UISprite>().MakePixelPerfect();
		} else {
            // XTV-2597 エキストラ抽出が存在しないガチャでは、何も表示しない
            _changeExtraButtonObj.SetActive(false);
		}

		//ヒーロー確率
		_sumProb_Midashi.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText8);
		foreach (ApiDef.GachaProb ap in target_prob)
		{
			addObj = NGUITools.AddChild(_sumProb_Grid, _sumProb_itemPref);

			// A key of 0 or more names an item type through LocItemType; a negative key encodes a
			// rarity (see below). P4 shows a rate with four decimals, so 0.0125 appears as 1.2500
			// percent.
			if (ap.Key >= 0)
			{// キャラの場合
				addObj.GetComponent<UILabel>().text = LocalizeText.GetLocalizeText(eLocalizeText.LocItemType, ap.Key);
				addObj.transform.GetChild(0).GetComponent<UILabel>().text = ap.Probability.ToString("P4");

				if (IsPickUp)
				{
					addObj.transform.GetChild(1).gameObject.SetActive(true);
					// This uses ap.Key as a list index into the normal list, so it relies on each
					// key matching its position in StepData.probability.
					addObj.transform.GetChild(1).GetComponent<UILabel>().text = StepData.probability[ap.Key].Probability.ToString("P4");
					addObj.transform.GetChild(0).GetComponent<UILabel>().color = LBLCOL_PICKUPPROB;
				}
				else
				{
					addObj.transform.GetChild(1).gameObject.SetActive(false);
					addObj.transform.GetChild(0).GetComponent<UILabel>().color = LBLCOL_NOMALPROB;
				}
			}
			else
			{// キャラでない場合
				// For example, Key -3 gives rarity 3, labeled with that rarity's text followed by
				// "ヒーロー".
				int rareid = ap.Key * -1;
				addObj.GetComponent<UILabel>().text = LocalizeText.GetLocalizeText(eLocalizeText.LocRare, rareid) + "ヒーロー";
				addObj.transform.GetChild(0).GetComponent<UILabel>().text = ap.Probability.ToString("P4");

				if (IsPickUp)
				{
					addObj.transform.GetChild(0).GetComponent<UILabel>().color = LBLCOL_PICKUPPROB;
					addObj.transform.GetChild(1).gameObject.SetActive(true);
					addObj.transform.GetChild(1).GetComponent<UILabel>().text = ap.Probability.ToString("P4");
				}
				else
				{
					addObj.transform.GetChild(0).GetComponent<UILabel>().color = LBLCOL_NOMALPROB;
					addObj.transform.GetChild(1).gameObject.SetActive(false);
				}
			}
		}
		// Reposition lays the newly added rows out in the grid.
		_sumProb_Grid.GetComponent<UIGrid>().Reposition();

		//個別確率
		_eachProb_Midashi.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText10);
		_eachProb_Now.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText11);
		_eachProb_Nomal.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.GachaText12);
		//主にキャラを出現確率順でリスト化
		foreach (ApiDef.m_gacha_itemData mg in StepData.items)
		{
			// エキストラ抽選確率表示ならextraが１じゃないと出さない
			if( IsExtra ) {
				if( mg.extra != 1 ) {
					continue;
				}
			}

			// Children of the row prefab by index are 0 icon, 1 name, 2 rate, 3 original rate and
			// 4 quantity. The icon's own children are 0 frame, 1 kira and 2, which only hero rows
			// show.
			addObj = NGUITools.AddChild(_eachProb_Grid, _eachProb_itemPref);

			//アイテムアイコン
			target = addObj.transform.GetChild(0).GetComponent<UISprite>();
			DataCommon.Data.SetIcon_Item(ref target, mg.item_id, mg.item_type_id);
			target.MakePixelPerfect();
			target.transform.localScale *= SCALE_ITEMICON;

			//アイテム名
			if (mg.item_type_id == 100 || mg.item_type_id == 101)
			{// ヒーロー
				addObj.transform.GetChild(1).GetComponent<UILabel>().text =
                    LocalizeText.GetLocalizeText(eLocalizeText.LocRare, ApiDef.GetRarityFrom_m_gacha_itemData(mg))
                    + " "
                    + LocalizeText.GetLocalizeText(eLocalizeText.LocCharName_jp, mg.item_id);
				target.transform.GetChild(0).gameObject.SetActive(false);
				target.transform.GetChild(1).gameObject.SetActive(false);
				target.transform.GetChild(2).gameObject.SetActive(true);
				addObj.transform.GetChild(4).gameObject.SetActive(false);
			}
			else
			{
				addObj.transform.GetChild(1).GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextItemName(mg.item_type_id, mg.item_id);
				switch (mg.item_type_id)
				{
					case 50:
					case 51:
					case 52:
					case 53:
					case 54:
						{
							target.transform.GetChild(0).GetComponent<UISprite>().gameObject.SetActive(false);
							target.transform.GetChild(1).GetComponent<UISprite>().gameObject.SetActive(false);
							// Types 50–54 hide the frame layers and are enlarged, so the icon ends
							// at 0.425 × 1.53 ≈ 0.65 of its pixel-perfect size.
							target.transform.localScale *= 1.53f;
						}
						break;
					case 100:
					case 101:
					case 102:
					case 103:
					case 200:
					case 201:
					case 1:
					case 9:
						{
							target.transform.GetChild(0).GetComponent<UISprite>().gameObject.SetActive(false);
							target.transform.GetChild(1).GetComponent<UISprite>().gameObject.SetActive(false);
						}
						break;
					default:
						{
							// Other types take their frame and kira sprite names from the master
							// item's type and rarity; if the item isn't found, the prefab's
							// sprites stay as they are.
							DataMaster.Item targetitem = DataMaster.GetItemData(mg.item_type_id, mg.item_id);
							if (targetitem == null)
								break;

							target.transform.GetChild(0).GetComponent<UISprite>().spriteName = DataCommon.Data.GetFrameName(targetitem.m_item_type_id, targetitem.m_rare_id);
							target.transform.GetChild(1).GetComponent<UISprite>().spriteName = DataCommon.Data.GetKiraName(targetitem.m_item_type_id, targetitem.m_rare_id);
						}
						break;
				}
				target.transform.GetChild(2).gameObject.SetActive(false);
				// Non-hero rows show their quantity by formatting mg.num into DiamondUseText5.
				addObj.transform.GetChild(4).GetComponent<UILabel>().text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.DiamondUseText5, mg.num);
			}

			// Normal mode shows item_probability. Pickup mode also shows item_prob_original in
			// column 3 and draws the current rate red.
			if (!IsExtra)
			{
				addObj.transform.GetChild(2).GetComponent<UILabel>().text = mg.item_probability.ToString("P4");
				if (IsPickUp)
				{
					addObj.transform.GetChild(2).GetComponent<UILabel>().color = LBLCOL_PICKUPPROB;
					addObj.transform.GetChild(3).gameObject.SetActive(true);
					addObj.transform.GetChild(3).GetComponent<UILabel>().text = mg.item_prob_original.ToString("P4");
				}
				else
				{
					addObj.transform.GetChild(2).GetComponent<UILabel>().color = LBLCOL_NOMALPROB;
					addObj.transform.GetChild(3).gameObject.SetActive(false);
				}
			}
			else
			{
				// Extra mode shows item_prob_extra in white, with no comparison column.
				addObj.transform.GetChild(2).GetComponent<UILabel>().text = mg.item_prob_extra.ToString("P4");
				addObj.transform.GetChild(2).GetComponent<UILabel>().color = LBLCOL_NOMALPROB;
				addObj.transform.GetChild(3).gameObject.SetActive(false);
			}
		}
		_eachProb_Grid.GetComponent<UIGrid>().Reposition();

		// The loading indicator covers two staged delays. After 0.1 s the scroll view is reset
		// once layout has settled, and after another 0.1 s the panel becomes fully visible.
		Loading.StartConnecting(false);
		StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, () =>{
			_scrollview.ResetPosition();
			Loading.FinishConnecting();
			StartCoroutine(LanritecUtil.Instance.DelayAction(0.1f, () =>{
				_scrollview.gameObject.GetComponent<UIPanel>().alpha = 1f;
			}));
		}));
	}

	//親によって親自身のdepth変更
	protected override void SetDepth (int addDepth)
	{
		// Shifts the popup's root widget and its scroll view panel by the same amount, so their
		// depth order relative to each other is kept.
		_transformPopwindow.GetComponent<UIWidget> ().depth += addDepth;
		_transformPopwindow.FindChild ("Contents/Scroll View").GetComponent<UIPanel> ().depth += addDepth;
	}

	public void OnPushItemExtraDetail()
	{
		// Flips between the normal and extra views. The window is then rebuilt from empty grids.
		IsExtra = IsExtra ? false : true;
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
		_scrollview.gameObject.GetComponent<UIPanel>().alpha = 0.01f;
		//現sumgridを削除
		foreach (Transform tran in _sumProb_Grid.transform)
		{
			Destroy(tran.gameObject);
		}
		//現eachgridを削除
		foreach (Transform tran in _eachProb_Grid.transform)
		{
			Destroy(tran.gameObject);
		}
		_eachProb_Grid.GetComponent<UIGrid>().Reposition();

		Loading.StartConnecting(false);
		StartCoroutine(LanritecUtil.Instance.DelayFrame(1, () =>{
			_scrollview.ResetPosition();
			Loading.FinishConnecting();
			InitWindow();
		}));
	}

	public void PushOK()
	{
		// Only closes the window; the rows and the IsExtra mode stay as they are.
		CloseWindow();
	}

	public void PushCancel()
	{
		CloseWindow();
		InitWindow();
	}
	
	public void OnFinishedPopup()
	{
	}

	public void OnFinishedPopdown()
	{

	}
}
