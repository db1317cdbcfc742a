/*
 * Makes a gacha banner a button. Init stores the gacha ID and manager and sets the banner texture
 * from that gacha's top assets. A push, when UI events are accepted, plays an SE and has the
 * manager show this gacha's top content.
 */
using UnityEngine;

/// <summary>
/// 各ガチャのバナーをボタンにする
/// </summary>
public class UIGachaBanner : MonoBehaviour {

	private UIGachaManager _gMgr;

    [SerializeField]
    private UITexture _banner;

    private int _gachaId;

	/// <summary>
	/// ガチャID取得
	/// </summary>
	public int GachaID
	{
		get {
			return _gachaId;
		}
	}

	/// <summary>
	/// 初期化
	/// </summary>
    public void Init(int gachaId, UIGachaManager gm)
    {
        _gachaId = gachaId;
		_gMgr = gm;
		_banner.mainTexture = ABLoaderGacha.GetAssetDicTop(_gachaId)["banner.png"] as Texture;
    }

	/// <summary>
	/// ガチャバナーを押したとき
	/// </summary>
    public void OnPushBtn()
    {
        if (!MetaSceneManager.SyvoraUIEvtMgr.IsUIEventAcceptable(true)) return;

		//SE
		LanritecSndChannel.Instance.PlaySE(LanritecSndEnum.eName.se_ui_home_002, LanritecSndGroup.eSubGroup.Non);

		_gMgr.UpdateTopContent( _gachaId );
    }


}
