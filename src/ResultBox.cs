/*
 * Shows a result-screen box that can be opened. InitSprite picks closed and open box textures by
 * box ID and an item texture by item ID, then assigns both particle materials. Start caches the
 * hash of the "Open" trigger name, and Open fires that trigger on each direct child that has an
 * Animator, then plays both particle systems. Open should therefore run only after Start.
 */
using UnityEngine;

/// <summary>
/// リザルト箱
/// </summary>
public class ResultBox : MonoBehaviour {
    //IDのタグ
    private int _tagID;
    //箱の非オープンのスプライト
    [SerializeField] private UITexture _boxCloseSpr;
    //箱のオープンスプライト
    [SerializeField] private UITexture _boxOpenSpr;
    //箱の中にあるアイテムのスプライト
    [SerializeField]private UITexture _itemSpr;
    //箱を開けたときのエフェクト（フレア）
    [SerializeField] private ParticleSystem _flarePtcl;
    //上のマテリアル
    [SerializeField] private Material _flareMat;
    //箱を開けたときのエフェクト（キラ）
    [SerializeField] private ParticleSystem _kiraPtcl;
    //上のマテリアル
    [SerializeField] private Material _kiraMat;

    // Use this for initialization
    void Start () {
        //IDのタグを読み込む
        _tagID = Animator.StringToHash("Open");
    }

    /// <summary>
    /// スプライトの初期化
    /// </summary>
    /// <param name="boxID"></param>
    /// <param name="itemID"></param>
    public void InitSprite (int boxID, int itemID) {
        // An unknown box ID only logs an error, and both box textures keep whatever they had
        // before.
        switch (boxID) {
            case ((int)Define.BoxID.BOX_GOLD):
                _boxCloseSpr.mainTexture = Resources.Load<Texture>(Define.RESULT_UI_TEXTURE_PATH + "housyu_takarabox_rd");
                _boxOpenSpr.mainTexture = Resources.Load<Texture>(Define.RESULT_UI_TEXTURE_PATH + "result_box_gold_open");
                break;
            case ((int)Define.BoxID.BOX_SILVER):
                _boxCloseSpr.mainTexture = Resources.Load<Texture>(Define.RESULT_UI_TEXTURE_PATH + "housyu_takarabox_ao");
                _boxOpenSpr.mainTexture = Resources.Load<Texture>(Define.RESULT_UI_TEXTURE_PATH + "result_box_silver_open");
                break;
            case ((int)Define.BoxID.BOX_BRONZE):
                _boxCloseSpr.mainTexture = Resources.Load<Texture>(Define.RESULT_UI_TEXTURE_PATH + "housyu_takarabox_wh");
                _boxOpenSpr.mainTexture = Resources.Load<Texture>(Define.RESULT_UI_TEXTURE_PATH + "result_box_bronze_open");
                break;
            default:
                LanritecDebug.LogError("箱IDの指定が不正:" + boxID, "ResultBox");
                break;
        }

        // Resizes each box widget to its texture's native size, so the textures loaded above set
        // the displayed dimensions.
        _boxCloseSpr.MakePixelPerfect();
        _boxOpenSpr.MakePixelPerfect();

        // Only the stamina recovery item has a texture; any other item ID logs and leaves the item
        // texture unchanged.
        switch (itemID) {
            //スタミナ回復薬
            case ((int)Define.ItemID.STAMINA_RECOVERY):
                _itemSpr.mainTexture = Resources.Load<Texture>(Define.RESULT_UI_TEXTURE_PATH + "icon_item_stamina1");
                break;
            default:
            LanritecDebug.LogErrorContinue("箱IDの指定が不正:" + itemID, "ResultBox");
                break;
        }

        // Materials are set through each particle system's Renderer here, so Open plays with them.
        _flarePtcl.GetComponent<Renderer>().material = _flareMat;
        _kiraPtcl.GetComponent<Renderer>().material = _kiraMat;
    }

    /// <summary>
    /// 子オブジェクトのAnimatorすべてにOpenトリガーを設定する
    /// </summary>
    public void Open() {
        // Only direct children are visited, so Animators on deeper descendants are not triggered.
        for (int i = 0; i < transform.childCount; i++) {
			GameObject childObject = transform.GetChild (i).gameObject;

			Animator childAnimator = childObject.GetComponent<Animator>();

            //nullチェック
			if (childAnimator != null) {
				childAnimator.SetTrigger(_tagID);
			}
        }

        _flarePtcl.Play();
        _kiraPtcl.Play();
    }
}
