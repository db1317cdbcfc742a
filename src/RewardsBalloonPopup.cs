/*
 * Shows a popup of reward icons and destroys it on a later mouse release. Init fills as many icon
 * slots as both the icon array and the reward list allow. Update and OnPress together decide when
 * OnFinishedBalloon removes the popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardsBalloonPopup : MonoBehaviour
{
	private void Update()
	{
		// Any left-button release calls OnFinishedBalloon. A release that ends a press on this
		// popup only clears _isDown, so tapping the popup keeps it and tapping elsewhere removes
		// it.
		if (Input.GetMouseButtonUp(0))
		{
			this.OnFinishedBalloon();
		}
	}

	private void OnPress(bool isDown)
	{
		if (isDown)
		{
			this._isDown = true;
		}
	}

	public void Init(List<ApiDef.t_rewardData> rewards, float duration = 3f)
	{
		DataMaster.Item itemData = null;
		for (int i = 0; i < this._icons.Length && i < rewards.Count; i++)
		{
			this._icons[i].gameObject.SetActive(true);
			DataCommon.Data.SetIcon_Item(ref this._icons[i], rewards[i].Item_id, rewards[i].Item_type_id);
			this._icons[i].MakePixelPerfect();
			// Scaling after MakePixelPerfect shrinks each icon to 46 percent of its native size,
			// so a 100-pixel sprite shows at 46.
			this._icons[i].transform.localScale *= this.SCALE_ITEMICON;
			if (rewards[i].Item_type_id == 52 || rewards[i].Item_type_id == 50 || rewards[i].Item_type_id == 53 || rewards[i].Item_type_id == 51 || rewards[i].Item_type_id == 54 || rewards[i].Item_type_id == 102 || rewards[i].Item_type_id == 103)
			{
				this._frames[i].gameObject.SetActive(false);
				this._kiras[i].gameObject.SetActive(false);
			}
			else
			{
				itemData = DataMaster.GetItemData(rewards[i].Item_type_id, rewards[i].Item_id);
				if (itemData == null)
				{
					// A missing master entry ends Init here, which skips the remaining icons, the
					// grid reposition and the fade duration.
					return;
				}
				this._frames[i].spriteName = DataCommon.Data.GetFrameName(rewards[i].Item_type_id, itemData.m_rare_id);
				this._kiras[i].spriteName = DataCommon.Data.GetKiraName(rewards[i].Item_type_id, itemData.m_rare_id);
			}
		}
		this._grid.Reposition();
		base.gameObject.GetComponent<TweenAlpha>().duration = duration;
	}

	public void OnFinishedBalloon()
	{
		if (this._isDown)
		{
			this._isDown = false;
			return;
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	[SerializeField]
	private UISprite[] _icons;

	[SerializeField]
	private UISprite[] _frames;

	[SerializeField]
	private UISprite[] _kiras;

	[SerializeField]
	private UIGrid _grid;

	private bool _isDown;

	private readonly float SCALE_ITEMICON = 0.46f;
}
