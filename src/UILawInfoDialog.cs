/*
 * Shows one of two legal notices in a scrolling dialog, chosen by SetParam, which sets both the
 * body text and the title sprite.
 */
using UnityEngine;

/// <summary>
/// 法にもとづく表記
/// </summary>
public class UILawInfoDialog : SnkpPopWindow
{

	[SerializeField]
	private UILabel _desc;
	[SerializeField]
	private UISprite _titleSpr;
	[SerializeField]
	private UIScrollView _scroll;

	private readonly string SPRNAME_KESSAIHOU = "midashi_txt_kessaihou";
	private readonly string SPRNAME_TOKUSYO = "midashi_txt_torihikihou";

	/// <summary>
	/// The enum values are passed as the localized text index for the notice body.
	/// </summary>
	private enum eLawId
	{
		/// <summary>前払式支払手段に関する事項</summary>
		SikinKessai = 1,
		/// <summary>特定商取引法に基づく表記</summary>
		TokuteiSyoutori = 2,
	}

	protected override void InitWindow()
	{
	}

	protected override void SetDepth(int addDepth)
	{
		// Only the scroll view panel is shifted; the window's own widget depth is left as is.
		_scroll.gameObject.GetComponent<UIPanel>().depth += addDepth;
	}


	public void SetParam(bool isFund)
	{
		if (isFund)
		{//前払式支払手段に関する事項
			_desc.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocLaw, (int)eLawId.SikinKessai);
			_titleSpr.spriteName = SPRNAME_KESSAIHOU;
		}
		else
		{//特定商取引法に基づく表記
			_desc.text = LocalizeText.GetLocalizeTextFormat(eLocalizeText.LocLaw, (int)eLawId.TokuteiSyoutori);
			_titleSpr.spriteName = SPRNAME_TOKUSYO;
		}
		// Returns the scroll view to its start after the body text is replaced.
		_scroll.ResetPosition();

	}


	public void PushClose()
	{

		CloseWindow();

	}

	public void OnFinishedPopup()
	{
	}

	public void OnFinishedPopdown()
	{
	}


}
