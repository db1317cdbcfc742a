/*
 * Multiplayer quest selection content. Difficulty buttons switch the shared DataCommon difficulty
 * id, and the grid is rebuilt with one item per quest of that difficulty from the online quest
 * list. The button for the current difficulty is disabled and its label outlined, so it cannot be
 * pressed again.
 */
using System;
using UnityEngine;

//マルチクエスト選択ヘルパークラス
public class UIMulti_QuestSelect : UIMulti_ContentBase
{
	[SerializeField]
	private GameObject _itemPref;
	private GameObject _gridObj;

	[SerializeField]
	private LanritecUIButton[] _difficultBtns;

	/// <summary>
	/// 初期化処理
	/// </summary>
	public override void Init()
	{
		// The grid is found by child path on each Init, so that path must exist under this object.
		_gridObj = transform.Find("Scroll View/Grid").gameObject;

		//難易度ボタンの初期化
		for(int i=0; i<_difficultBtns.Length; i++)
		{
			_difficultBtns[i].isEnabled = true;
		}

		// Passing the stored id first re-enables and then disables the same button, so the grid is
		// built for the current difficulty.
		ChangeDifficult((int)DataCommon.Data.Quest.DifficultyId);
	}

	/// <summary>
	/// 表示中のクエストを生成し直す
	/// </summary>
	private void UpdateScrollVeiw()
	{
		//子オブジェクトの洗い替え
		foreach (Transform trans in _gridObj.transform)
		{
			Destroy(trans.gameObject);
		}
		// Destroy only takes effect at frame end, so DetachChildren removes the old items now and
		// Reposition lays out only the new ones.
		_gridObj.transform.DetachChildren();

		//難易度に該当しているクエストを生成
		GameObject itemObj;
		foreach(ApiDef.quest_infoData parData in DataOnline.Data.QuestList)
		{
			if(parData.difficulty_id == DataCommon.Data.Quest.DifficultyId)
			{
				foreach(ApiDef.t_questData chiData in parData.quest_list)
				{
					itemObj = NGUITools.AddChild(_gridObj, _itemPref);
					itemObj.GetComponent<UIMultiItem_Quest>().Init(_window, chiData);
				}
			}
		}

		//ソートしなおし
		_gridObj.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// 指定した難易度に変更する
	/// </summary>
	/// <param name="toDff"></param>
	private void ChangeDifficult(int toDff)
	{
		//旧難易度のボタンを押せるように（旧難易度の文字を通常表記に）
		_difficultBtns[DataCommon.Data.Quest.DifficultyId - 1].isEnabled = true;
		// DifficultyId is 1-based here: id 1 maps to _difficultBtns[0].
		_difficultBtns[DataCommon.Data.Quest.DifficultyId - 1].transform.GetChild(0).GetComponent<UILabel>().effectStyle = UILabel.Effect.None;

		//難易度変更
		DataCommon.Data.Quest.DifficultyId = toDff;

		//新難易度のボタンを押せないように（新難易度の文字をアウトライン表記に）
		_difficultBtns[DataCommon.Data.Quest.DifficultyId - 1].isEnabled = false;
		_difficultBtns[DataCommon.Data.Quest.DifficultyId - 1].transform.GetChild(0).GetComponent<UILabel>().effectStyle = UILabel.Effect.Outline;

		//クエストを更新
		UpdateScrollVeiw();
	}

	public void OnPushDifficultBtn(GameObject btn)
	{
		//UIロックチェック
		if (!_window.SyvoraUIEvtMgr.IsUIEventAcceptable())
		{
			return;
		}

		//押されたボタン音
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

		try
		{
			// The button's GameObject name must match a Define.eQuestDifficult member; otherwise
			// Enum.Parse throws and the failure is only logged.
			int diffId = (int)Enum.Parse(typeof(Define.eQuestDifficult), btn.name);
			ChangeDifficult(diffId);
		}
		catch(Exception ex)
		{
			LanritecDebug.LogError(ex + "\n難易度変更失敗:" + btn.gameObject.name, _tagLog);
		}
	}
}
