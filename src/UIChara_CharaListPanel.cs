/*
 * Builds and sorts the character list screen and shows the card reveal when a character is
 * obtained. Init fills the grid from master data and makes the first grid child the current
 * character. The sort popup's value is kept in PlayerPrefs under CharaSort and mapped to a sort
 * condition. GetChara sends the obtain request; on success SetCard shows the card with sound and
 * particles behind a touch jammer. Update removes the card on the next mouse-button release, which
 * refreshes the list and re-enables input.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// キャラ図鑑画面
public class UIChara_CharaListPanel : MonoBehaviour {
	#region 変数
	#region SerializeField
	[SerializeField]
	UICharaManager _cMgr;
	[SerializeField]
	GameObject _listGrid;
	[SerializeField]
	GameObject _listItemPrefab;
	[SerializeField]
	UIPopupList _sortPoplist;
	[SerializeField]
	GameObject _cardPopPos;
	[SerializeField]
	GameObject _effGacyaSyutyusen;
	[SerializeField]
	GameObject _card;
	GameObject _cardRef;
	GameObject _effGacyaSyutyusenRef;
	[SerializeField]
	GameObject _touchJammer;
    #endregion

    #region 非SerializeField
    #endregion
    
    #region プロパティ
    #endregion
	#endregion
	//=========================================================
	// 通常メソッド
	//=========================================================
	bool _isfirstSort = true;
	/// <summary>
	/// Together with _isfirstSort this makes OnChangeSort ignore its first call and play no sound
	/// on its second.
	/// </summary>
	bool _isSecondSort = true;
	void Start ()
	{
	}

    void Update()
    {
        // _cardRef is set only by SetCard, so the release check runs only while a card is shown.
        if(_cardRef != null){
            if(Input.GetMouseButtonUp(0)){
                RemoveCard();
            }
        }
    }

	/////////////////////////////

    #region TUTORIAL用
    public GameObject Obj9911;
    #endregion

	// 初期化
	public void Init ()
	{
		// キャラリスト作成
		InitCharaView ();
		// ソートポップリスト設定
		_sortPoplist.items = new List<string> () { "戦闘力順", "レア順", "獲得順", "火属性順", "水属性順", "木属性順", "光属性順", "闇属性順" };
		// Uses the grid's first child after the sort in InitCharaView, so the list must hold at
		// least one item.
		_cMgr.CurrentMChar = _listGrid.GetComponent<UIGrid> ().GetChild (0).gameObject.GetComponent<UIChara_ListItem> ().MChar;
		_cMgr.UpdateTCharaData ();
	}
	// キャラ一覧作成
	void InitCharaView()
	{
		GameObject instObj;
		ApiDef.t_charData t_data = null;
		DataMaster.Char m_data = null;
		int parts_num;

		// マスターからキャラリスト生成
		for (int i = 0; i < DataMaster.mChar.Count; i++) {
			// マスターからキャラ情報取得
			m_data = DataMaster.mChar [i];
			// Only Friend-kind characters are listed, and only when owned or with at least one
			// part.
			if (m_data.kind != (int)Define.eCharKind.Friend)
				continue;
			t_data = DataUserInfo.Data.GetTCharaData (m_data.id);
			parts_num = UICharaManager.GetCharaPartsNum (m_data.id);
			if (t_data != null || parts_num > 0) {
				instObj = NGUITools.AddChild (_listGrid, _listItemPrefab);
				instObj.name = m_data.id.ToString ();
                instObj.GetComponent<UIChara_ListItem>().Init(m_data, t_data, _cMgr, parts_num, this);
                
                // Keeps this item's ToPowup child in Obj9911 for the tutorial; during the tutorial
                // topList below pins this character first.
                if (m_data.id == (int)Define.eChara.Yukari)
                    Obj9911 = instObj.transform.Find("ToPowup").gameObject;
			}
		}

        List<int> topList = null;
        if (DataUserInfo.Data.IsTutorial)
        {
            topList = new List<int> { (int)Define.eChara.Yukari };
        }
        
		// Restores the saved label into the popup, but the initial sort below is always
		// BattlePoint whatever that label is.
		_sortPoplist.value = PlayerPrefs.GetString ("CharaSort");
		// ソート初期設定（戦闘力順）
		SortCharList.SortChar (_listGrid.GetComponent<UIGrid> (), SortCharList.eSortCondition.BattlePoint, topList);
		_listGrid.GetComponent<UIGrid> ().Reposition ();
		_listGrid.transform.parent.gameObject.GetComponent<UIScrollView> ().ResetPosition ();
	}
	// 内部パラメータを更新
	public void UpdateParam()
	{
		// Every grid child must carry a UIChara_ListItem.
		foreach(Transform child in _listGrid.GetComponent<UIGrid>().transform){
			// 合成終了していればAkapotiID、AkaposhiParamをアップデート
			_cMgr.AkapotiCheck(child.GetComponent<UIChara_ListItem>().MChar.id);
			child.GetComponent<UIChara_ListItem>().UpdateParam();
		}

		// ポップリストの変更で内容が変わる場合を考慮
		ChangeSort();
	}
	// ソート変更指示
	public void OnChangeSort()
	{
		if (_isfirstSort == false) {
			if(!_isSecondSort){
				LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002);
			}
			ChangeSort ();
            _isSecondSort = false;
		} else {
			_isfirstSort = false;
		}
	}
	// ソート変更
	void ChangeSort ()
	{
		// Any value other than the listed labels falls to BattlePoint.
		switch (_sortPoplist.value) {
		case "レア順":
			_cMgr.Sort = SortCharList.eSortCondition.Rarity;
			break;
		case "獲得順":
			_cMgr.Sort = SortCharList.eSortCondition.Acquisition;
			break;
		case "火属性順":
			_cMgr.Sort = SortCharList.eSortCondition.Fire;
			break;
		case "水属性順":
			_cMgr.Sort = SortCharList.eSortCondition.Water;
			break;
		case "木属性順":
			_cMgr.Sort = SortCharList.eSortCondition.Tree;
			break;
		case "光属性順":
			_cMgr.Sort = SortCharList.eSortCondition.Light;
			break;
		case "闇属性順":
			_cMgr.Sort = SortCharList.eSortCondition.Dark;
			break;
		default:	// 戦闘力順
			_cMgr.Sort = SortCharList.eSortCondition.BattlePoint;
			break;
		}
		SortCharList.SortChar (_listGrid.GetComponent<UIGrid> (), _cMgr.Sort);
		_listGrid.GetComponent<UIGrid> ().Reposition ();
		_listGrid.transform.parent.gameObject.GetComponent<UIScrollView> ().ResetPosition ();
		// The chosen label is saved on each change so that InitCharaView can restore it.
		PlayerPrefs.SetString ("CharaSort", _sortPoplist.value);
	}
	
	// ガチャ出現済みキャラ作成指示
	public void GetChara(int mCharID)
	{
		StartCoroutine (ApiGetChara (mCharID));
	}
	
	public IEnumerator SetCard (int mid)
	{
		// The jammer appears before the asset bundle load and is hidden again only by RemoveCard.
		_touchJammer.SetActive (true);

		yield return ABLoaderCharaCard.CrLoadAssetBundle (mid);

        DataMaster.Char mChara = DataMaster.GetCharaInfo(mid);
		_cardRef = NGUITools.AddChild (_cardPopPos, _card);
		_cardRef.GetComponent<UnitCard> ().SetUp (mChara, DataUserInfo.Data.GetTCharaData (mid), 99);  // アビリティブレンドを無制限に
		_cardRef.GetComponent<Animation> ().enabled = true;
		_cardRef.GetComponent<Animation> ().Play ("CharaGet");

        LanritecSndEnum.eName se = LanritecSndEnum.eName.se_ui_home_012;
        // Rarity 1 and any unlisted rarity play se_ui_home_012, 2 plays 013, and 3 to 5 play 014.
        switch (mChara.m_rare_id)
        {
            case 1:
                se = LanritecSndEnum.eName.se_ui_home_012;
                break;
            case 2:
                se = LanritecSndEnum.eName.se_ui_home_013;
                break;
            case 3:
                se = LanritecSndEnum.eName.se_ui_home_014;
                break;
            case 4:
                se = LanritecSndEnum.eName.se_ui_home_014;
                break;
            case 5:
                se = LanritecSndEnum.eName.se_ui_home_014;
                break;
        }
        LanritecSndChannel.Instance.PlaySE(se);

		_effGacyaSyutyusenRef = NGUITools.AddChild (_cardPopPos, _effGacyaSyutyusen);

		ParticleSystem[] objs = _effGacyaSyutyusenRef.GetComponentsInChildren<ParticleSystem> ();
		for (int i = 0; i < objs.Length; i++) {
            objs[i].gameObject.layer = LayerMask.NameToLayer("UI");
		}
	}
	
	public void RemoveCard ()
	{
		Destroy (_cardRef);
		Destroy(_effGacyaSyutyusenRef);
		// Because UpdateParam ends with ChangeSort, this also re-sorts the list and saves the sort
		// label.
		UpdateParam ();
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		_touchJammer.SetActive (false);
	}

	//=========================================================
	// Api通信系メソッド
	//=========================================================
	// 透明キャラ取得
	private IEnumerator ApiGetChara(int mid)
	{
		Loading.StartConnecting ();
		// On success input stays rejected until RemoveCard; on failure it is re-enabled before the
		// error dialog.
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;

		IEnumerator cr = Api_05001_CharGet.CrApiComm (mid);
		yield return GameManager.Instance.StartCoroutine (cr);
		
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)cr.Current;

		Loading.FinishConnecting ();

		// 5001001 and 5001002 map to CharaErr1 and 5001004 to 5001006 to CharaErr5; unlisted codes
		// keep CommonErr1.
		eLocTextNum textNum = eLocTextNum.CommonErr1;
		switch (res.HandlingCode)
		{
			case 0:
				// The freshman record and PlayerPrefs are saved before the card coroutine starts.
				DataStudent.Instance.AddFreshman (mid);
				PlayerPrefs.Save ();
				yield return GameManager.Instance.StartCoroutine (SetCard (mid));
				yield break;
			case 5001001:
				textNum = eLocTextNum.CharaErr1;
				break;
			case 5001002:
				textNum = eLocTextNum.CharaErr1;
				break;
			case 5001003:
				textNum = eLocTextNum.CharaErr2;
				break;
			case 5001004:
				textNum = eLocTextNum.CharaErr5;
				break;
			case 5001005:
				textNum = eLocTextNum.CharaErr5;
				break;
			case 5001006:
				textNum = eLocTextNum.CharaErr5;
				break;
		}
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		yield return GameManager.Instance.StartCoroutine (CommonDialogManager.Instance.CrMessageDialog_OK (_cMgr.RootObj,
			CommonDialogManager.eTitleKind.Error,
			LocalizeText.GetLocalizeTextFormat(textNum),
			true));
	}
	//=========================================================
	// 汎用メソッド
	//=========================================================
}
