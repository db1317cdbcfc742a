/*
 * Draws one day's tile in a login bonus grid and animates the stamp when the day is claimed. SetUp
 * fills the icon, count and day label, then applies one of six looks: claimed, focused, not yet,
 * and three for the final day's tile. SetStartStamp switches to the focused look, sets is_wait and
 * plays the stamp animation. AnimationEnd clears is_wait, and SetEndStamp switches to the claimed
 * look that matches the tile type.
 */
using UnityEngine;

public class LoginBonusItem : MonoBehaviour
{
	public enum eState
	{
		Fix = 0,
		Focus = 1,
		NotYet = 2,
		Last = 3,
		LastFocus = 4,
		LastFix = 5
	}

	[SerializeField]
	private UITexture _icon;

	[SerializeField]
	private UILabel _num;

	[SerializeField]
	private UILabel _day;

	[SerializeField]
	private UISprite _stamp;

	[SerializeField]
	private Animator _anim;

	[SerializeField]
	private UITexture _frame;

	[SerializeField]
	private UISprite _dayRect;

	[SerializeField]
	private UISprite _rect;

	/// <summary>
	/// True from SetStartStamp until AnimationEnd runs. Every mode setter also clears it.
	/// </summary>
	public bool is_wait;

	/// <summary>
	/// Only the three Last modes set this, and nothing here clears it. A tile once set up as last
	/// therefore gets the last-claimed look from SetEndStamp.
	/// </summary>
	private bool is_last;

	public void SetUp(Texture icon, int num, int day, eState state)
	{
		_icon.mainTexture = icon;
		_icon.MakePixelPerfect();
		// A count of zero or less leaves the label's existing text in place.
		if (num > 0)
		{
			_num.text = "×" + num;
		}
		_day.text = day + "日目";
		switch (state)
		{
		case eState.Fix:
			SetFixMode();
			break;
		case eState.Focus:
			SetFocusMode();
			break;
		case eState.NotYet:
			SetNotYetMode();
			break;
		case eState.Last:
			SetLastMode();
			break;
		case eState.LastFocus:
			SetLastFocusMode();
			break;
		case eState.LastFix:
			SetLastFixMode();
			break;
		}
	}

	private void Update()
	{
	}

	[ContextMenu("獲得済み")]
	public void SetFixMode()
	{
		is_wait = false;
		_stamp.enabled = true;
		_anim.enabled = false;
		_frame.enabled = false;
		// A claimed tile shows the stamp, turns the frame animation off and is drawn gray. The day
		// label keeps its yellow color at half alpha.
		_icon.color = Color.gray;
		_num.color = Color.gray;
		_day.color = new Color(1f, 246f / 255f, 30f / 255f, 0.5f);
		_day.effectColor = new Color(170f / 255f, 98f / 255f, 9f / 255f, 1f);
		_rect.spriteName = "rgb_itemwaku";
		_icon.color = Color.gray;
		_rect.color = Color.gray;
		_dayRect.enabled = true;
		_dayRect.color = Color.gray;
	}

	[ContextMenu("フォーカス中")]
	public void SetFocusMode()
	{
		is_wait = false;
		_stamp.enabled = false;
		_anim.enabled = true;
		_frame.enabled = true;
		_anim.Play("FrameAnim");
		_icon.color = Color.white;
		_num.color = Color.white;
		_day.color = new Color(1f, 246f / 255f, 30f / 255f, 1f);
		_day.effectColor = new Color(170f / 255f, 98f / 255f, 9f / 255f, 1f);
		_rect.spriteName = "rgb_itemwaku";
		_icon.color = Color.white;
		_rect.color = Color.white;
		_dayRect.enabled = true;
		_dayRect.color = Color.white;
	}

	/// <summary>
	/// This parameter hides the field of the same name. It only chooses the focused look; the field
	/// is set by the Last mode that runs, and SetEndStamp reads the field later.
	/// </summary>
	public void SetStartStamp(bool is_last)
	{
		if (is_last)
		{
			SetLastFocusMode();
		}
		else
		{
			SetFocusMode();
		}
		// Set after the mode call, because every mode setter clears is_wait.
		is_wait = true;
		// Plays "Hanko" on layer 0 from time 0, so the stamp always starts from its first frame.
		_anim.Play("Hanko", 0, 0f);
	}

	public void SetEndStamp()
	{
		if (is_last)
		{
			SetLastFixMode();
		}
		else
		{
			SetFixMode();
		}
	}

	public void AnimationEnd()
	{
		is_wait = false;
	}

	public void PlaySE()
	{
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_026, LanritecSndGroup.eSubGroup.Non);
	}

	[ContextMenu("未獲得")]
	public void SetNotYetMode()
	{
		is_wait = false;
		_stamp.enabled = false;
		_anim.enabled = false;
		_frame.enabled = false;
		_icon.color = Color.white;
		_num.color = Color.white;
		_day.color = new Color(1f, 246f / 255f, 30f / 255f, 1f);
		_day.effectColor = new Color(170f / 255f, 98f / 255f, 9f / 255f, 1f);
		_rect.spriteName = "rgb_itemwaku";
		_icon.color = Color.white;
		_rect.color = Color.white;
		_dayRect.enabled = true;
		_dayRect.color = Color.white;
	}

	[ContextMenu("最終ボーナス")]
	public void SetLastMode()
	{
		is_last = true;
		is_wait = false;
		_stamp.enabled = false;
		_anim.enabled = false;
		_frame.enabled = false;
		_icon.color = Color.white;
		_num.color = Color.white;
		_day.color = new Color(1f, 246f / 255f, 30f / 255f, 1f);
		_rect.color = Color.white;
		_dayRect.enabled = false;
		// Final-day tiles use a different frame sprite, hide the day box and draw the day label in
		// black with a white outline.
		_rect.spriteName = "rgb_itemwaku07_pnl";
		_day.color = Color.black;
		_day.effectColor = Color.white;
	}

	[ContextMenu("最終ボーナス")]
	public void SetLastFocusMode()
	{
		is_last = true;
		is_wait = false;
		_stamp.enabled = false;
		_anim.enabled = true;
		_frame.enabled = true;
		_anim.Play("FrameAnim");
		_num.color = Color.white;
		_icon.color = Color.white;
		_rect.color = Color.white;
		_dayRect.enabled = false;
		_rect.spriteName = "rgb_itemwaku07_pnl";
		_day.color = Color.black;
		_day.effectColor = Color.white;
	}

	[ContextMenu("最終ボーナス獲得済み")]
	public void SetLastFixMode()
	{
		is_last = true;
		is_wait = false;
		_stamp.enabled = true;
		_anim.enabled = false;
		_frame.enabled = false;
		_icon.color = Color.gray;
		_num.color = Color.gray;
		_rect.color = Color.gray;
		_dayRect.enabled = false;
		_rect.spriteName = "rgb_itemwaku07_pnl";
		_day.color = Color.black;
		_day.effectColor = Color.gray;
	}
}
