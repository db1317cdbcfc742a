/*
 * Plays a cutin showing a character with move-name and line textures, tinted by attribute and
 * entering from either side. On first use Init caches the child widgets, then sets the textures
 * and mask colour and plays tween group 0. Next it mirrors or keeps the cutin according to
 * FromLeft and plays group 1 or 2. OnFinishAnimation then plays group 3.
 */
using UnityEngine;

public class UITfCutin : MonoBehaviour
{
    private UISprite _bgSprite;
    private UITexture _maskTexture;
    private UITexture _charTexture;
    private UITexture _wazaTexture;
    private UITexture _koujouTexture;
    
    public bool FromLeft;

    void Awake()
    {
    }

    void OnEnable()
    {
    }

    void SetInstance()
    {
        _bgSprite = transform.Find("Common/BG Sprite").gameObject.GetComponent<UISprite>();
        _maskTexture = transform.Find("Common/BG Mask Texture").gameObject.GetComponent<UITexture>();
        _charTexture = transform.Find("Char Texture").gameObject.GetComponent<UITexture>();
        _wazaTexture = transform.Find("Waza Texture").gameObject.GetComponent<UITexture>();
        _koujouTexture = transform.Find("Koujou Texture").gameObject.GetComponent<UITexture>();
    }

    public void Init(Texture charTx, Texture wazaTx, Texture koujouTx, Unit_Base.eAttribute attr)
    {
        if (_bgSprite == null) {
            SetInstance();
        }
        // All three textures are replaced only when the character texture changes, so a call with
        // the same character keeps the previous waza and koujou textures.
        if (_charTexture.mainTexture != charTx)
        {
            _charTexture.mainTexture = charTx;
            _wazaTexture.mainTexture = wazaTx;
            _koujouTexture.mainTexture = koujouTx;
        }
        Color color = Color.white;
        string colorStr = "#000000";
        switch (attr)
        {
            case Unit_Base.eAttribute.Fire:      colorStr = "#FE6000";   break;
            case Unit_Base.eAttribute.Water:     colorStr = "#0078F2";   break;
            case Unit_Base.eAttribute.Wood:      colorStr = "#039F00";   break;
            case Unit_Base.eAttribute.Light:     colorStr = "#FEC923";   break;
            case Unit_Base.eAttribute.Darkness:  colorStr = "#7F00C3";   break;
        }
        if (ColorUtility.TryParseHtmlString(colorStr, out color))
        {
            if (_maskTexture.color != color) { 
                _maskTexture.color = color;
            }
        } else {
            LanritecDebug.LogErrorContinue("色変換エラー", CLASS_NAME);
        }

        // Group 0 plays first, whatever the direction.
        GetComponent<UIPlayTween>().tweenGroup = 0;
        GetComponent<UIPlayTween>().Play(true);

        if (FromLeft) {
            // Turning 180 degrees about Y mirrors the whole cutin so it enters from the left.
            transform.localRotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
            GetComponent<UIPlayTween>().tweenGroup = 1;
        }
        else {
            transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
            GetComponent<UIPlayTween>().tweenGroup = 2;
        }
        // Resets the world rotation of the two text textures so they read unmirrored even when the
        // parent is flipped.
        _wazaTexture.transform.rotation = _koujouTexture.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

        GetComponent<UIPlayTween>().Play(true);
    }

    void Update()
    {
    }

    public void OnFinishAnimation()
    {
        GetComponent<UIPlayTween>().tweenGroup = 3;
        GetComponent<UIPlayTween>().Play(true);
    }
    
    private const string CLASS_NAME = "UITfCutin";
}
