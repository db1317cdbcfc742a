using UnityEngine;
using System.Collections;

/// <summary>
/// 報酬の宝箱（リザルト・スイープ結果）
/// 子オブジェクト：Box（箱）、Effect（開封エフェクト）、Item（中身のアイコン／個数ラベル）、ItemBg（中身の背景）
/// 任意で Bonus（ボーナス報酬の印）、Leader（リーダー報酬の印）
/// </summary>
public class BoxOpen : MonoBehaviour
{
	private const string SPRITE_CLOSE	= "close";	// 箱のスプライト名＝接頭辞＋close/open
	private const string SPRITE_OPEN	= "open";

	[SerializeField] private float _openTime = 0.5f;	// 開封エフェクトから中身表示までの秒数

	private string	_boxPrefix = string.Empty;
	private bool	_isOpened = false;

	/// <summary>
	/// 中身のアイコン（アイコン設定用）
	/// </summary>
	public UISprite GetItemSprite()
	{
		Transform item = transform.Find("Item");
		return (item != null) ? item.GetComponent<UISprite>() : GetComponentInChildren<UISprite>();
	}

	/// <summary>
	/// 表示設定。開封前の状態にする（箱の接頭辞が空なら箱なしで中身を出す）
	/// </summary>
	/// <param name="itemSprite">アイコン設定済みの中身スプライト</param>
	/// <param name="num">個数</param>
	/// <param name="boxPrefix">箱のスプライト接頭辞（ResultTresure.boxPrefixNames）</param>
	/// <param name="itemTypeId">中身のアイテム種類</param>
	/// <param name="itemId">中身のアイテムID</param>
	/// <param name="isBonus">ボーナス報酬</param>
	/// <param name="isLeader">リーダー報酬</param>
	public void SetUp(UISprite itemSprite, string num, string boxPrefix, int itemTypeId, int itemId, bool isBonus, bool isLeader)
	{
		_boxPrefix = boxPrefix ?? string.Empty;
		_isOpened = false;

		UISprite item = GetItemSprite();
		if (item != null && itemSprite != null && item != itemSprite)
		{
			item.atlas = itemSprite.atlas;
			item.spriteName = itemSprite.spriteName;
		}
		UILabel numLabel = (item != null) ? item.GetComponentInChildren<UILabel>() : null;
		if (numLabel != null)
			numLabel.text = "×" + num;

		SetActiveChild("Bonus", isBonus);
		SetActiveChild("Leader", isLeader);

		if (string.IsNullOrEmpty(_boxPrefix))
		{
			// 箱なし：最初から中身を表示
			ShowItem();
			_isOpened = true;
			return;
		}

		Transform box = transform.Find("Box");
		if (box != null)
		{
			box.gameObject.SetActive(true);
			UISprite boxSprite = box.GetComponent<UISprite>();
			if (boxSprite != null)
				boxSprite.spriteName = _boxPrefix + SPRITE_CLOSE;
		}
		SetActiveChild("Effect", false);
		SetActiveChild("Item", false);
		SetItemBgEnabled(false);
		LanritecDebug.Log("宝箱設定 type:" + itemTypeId + " id:" + itemId + " num:" + num, false, true, "BoxOpen");
	}

	/// <summary>
	/// 開封アニメーション開始
	/// </summary>
	public void StartAnim()
	{
		if (_isOpened)
			return;
		_isOpened = true;
		StartCoroutine(CrOpen());
	}

	/// <summary>
	/// アニメーションなしで開封済みにする（スキップ）
	/// </summary>
	public void StartAnimInstant()
	{
		_isOpened = true;
		StopAllCoroutines();
		ShowItem();
	}

	private IEnumerator CrOpen()
	{
		Transform box = transform.Find("Box");
		if (box != null)
		{
			UISprite boxSprite = box.GetComponent<UISprite>();
			if (boxSprite != null)
				boxSprite.spriteName = _boxPrefix + SPRITE_OPEN;
		}
		Transform effect = transform.Find("Effect");
		if (effect != null)
		{
			effect.gameObject.SetActive(true);
			UISprite effSprite = effect.GetComponent<UISprite>();
			if (effSprite != null)
				effSprite.enabled = true;
			UISpriteAnimation effAnim = effect.GetComponent<UISpriteAnimation>();
			if (effAnim != null)
				effAnim.ResetToBeginning();
		}

		yield return new WaitForSeconds(_openTime);

		ShowItem();
	}

	/// <summary>
	/// 箱とエフェクトを消して中身を表示
	/// </summary>
	private void ShowItem()
	{
		SetActiveChild("Box", false);
		Transform effect = transform.Find("Effect");
		if (effect != null)
		{
			effect.gameObject.SetActive(false);
			UISprite effSprite = effect.GetComponent<UISprite>();
			if (effSprite != null)
				effSprite.enabled = false;
		}
		SetActiveChild("Item", true);
		SetItemBgEnabled(true);
	}

	private void SetActiveChild(string childName, bool active)
	{
		Transform child = transform.Find(childName);
		if (child != null)
			child.gameObject.SetActive(active);
	}

	private void SetItemBgEnabled(bool enabled)
	{
		Transform bg = transform.Find("ItemBg");
		if (bg != null && bg.GetComponent<UISprite>() != null)
			bg.GetComponent<UISprite>().enabled = enabled;
	}
}
