/*
 * One row in the quest helper list. Init copies a helper's profile and character data into the
 * labels and icon. Releasing the row picks that helper and moves the quest window to the party
 * view, and holding the icon opens the helper's status window. Both handlers block further UI
 * events until their follow-up view reports back through a callback.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class UIQuestItem_Helper : MonoBehaviour
{
	public void Init(ApiDef.help_userData helper, UIQuestWindow qw, bool isFpLimit)
	{
		this._questWindow = qw;
		this._helperData = helper;
		this._nameLabel.text = this._helperData.profile_data.Name;
		this._heroLvLabel.text = this._helperData.help_char.Level.ToString();
		this._heroCmbLabel.text = this._helperData.help_char.Lerp.CombatPoint.ToString();
		// When isFpLimit is true, the friend point value is hidden and a localized note is shown
		// in its place.
		if (!isFpLimit)
		{
			this._friendPoint.text = this._helperData.get_friend_point.ToString();
		}
		else
		{
			this._fpObj.SetActive(false);
			this._noObj.gameObject.SetActive(true);
			this._noObj.text = LocalizeText.GetLocalizeTextFormat(eLocTextNum.QuestText13, new object[0]);
		}
		this._charaIcon.Init(DataMaster.GetCharaInfo(this._helperData.help_char.CharId), helper.help_char);
		// helper_type 1 shows the friend label sprite; every other value shows the guest sprite.
		if (this._helperData.helper_type == 1)
		{
			this._frdOrGstSprite.spriteName = this.SPRNAME_FRIEND;
		}
		else
		{
			this._frdOrGstSprite.spriteName = this.SPRNAME_GUEST;
		}
	}

	public void OnReleaseHelper()
	{
		if (!this._questWindow.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		// While a story message is not waiting for a trigger, a release only advances that
		// message, and the helper is not chosen.
		if (!StoryBase.IsWaitTrigger)
		{
			StoryBase.MessageRelease();
			return;
		}
		DataCommon.Data.Quest.HelpUserData = this._helperData;
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);
		// Events stay rejected until UpdateContents invokes the callback, so other taps are turned
		// away while the party view opens.
		this._questWindow.SyvoraUIEvtMgr.UIEventReject = true;
		this._questWindow.UpdateContents(UIQuestWindow.eContent.Party, delegate()
		{
			this._questWindow.SyvoraUIEvtMgr.UIEventReject = false;
		});
		StoryBase.Skip();
	}

	public void OnHoldCharaIcon()
	{
		if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true, false))
		{
			return;
		}
		MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = true;
		CommonDialogManager.Instance.ShowOtherCharaStatusWindow(this._helperData, this._questWindow.transform.parent.gameObject, delegate()
		{
			MetaSceneManager.SyvoraUIEvtMgr.UIEventReject = false;
		}, false, false);
	}

	private UIQuestWindow _questWindow;

	[SerializeField]
	private CommonCharaIcon _charaIcon;

	[SerializeField]
	private UILabel _nameLabel;

	[SerializeField]
	private UISprite _frdOrGstSprite;

	[SerializeField]
	private UILabel _heroLvLabel;

	[SerializeField]
	private UILabel _heroCmbLabel;

	[SerializeField]
	private UILabel _friendPoint;

	[SerializeField]
	private GameObject _fpObj;

	[SerializeField]
	private UILabel _noObj;

	public ApiDef.help_userData _helperData;

	private readonly string SPRNAME_FRIEND = "txt_friend";

	private readonly string SPRNAME_GUEST = "txt_guest";
}
