/*
 * Plays a special-move cutin tinted by the unit's attribute. OnEnable starts tween group 0 and
 * OnFinishPosAnimation switches to group 1. Init loads the character texture and mask colour,
 * restores full alpha, and looks up the child widgets by path the first time it runs.
 */
using UnityEngine;

public class UISpCutin : MonoBehaviour
{
    private UIWidget _commonWdt;
    private UITexture _bgMaskTexture;
    private UITexture _charTexture;

    void Awake()
    {
    }

    void OnEnable()
    {
        gameObject.GetComponent<UIPlayTween>().tweenGroup = 0;
        gameObject.GetComponent<UIPlayTween>().Play(true);
    }

    void SetInstance()
    {
        // The paths "Common", "Common/BG Mask Texture" and "Char Texture" must exist under this
        // object.
        _commonWdt = transform.Find("Common").gameObject.GetComponent<UIWidget>();
        _bgMaskTexture = transform.Find("Common/BG Mask Texture").gameObject.GetComponent<UITexture>();
        _charTexture = transform.Find("Char Texture").gameObject.GetComponent<UITexture>();
    }

    public void Init(Texture charTx, Unit_Base.eAttribute attr)
    {
        if (_commonWdt == null) {
            SetInstance();
        }
        if (_charTexture.mainTexture != charTx) {
            _charTexture.mainTexture = charTx;
        }

        Color color = Color.white;
        // Attributes other than the five listed keep this fallback string.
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
            // The texture and colour are assigned only when they differ from the current ones.
            if (_bgMaskTexture.color != color) { 
                _bgMaskTexture.color = color;
            }
        } else {
            LanritecDebug.LogErrorContinue("色変換エラー", CLASS_NAME);
        }

        // Restores full alpha so a reused cutin starts visible whatever alpha its tweens left.
        _commonWdt.alpha = 1.0f;
        _charTexture.alpha = 1.0f;
    }
    
    void Update()
    {
    }
    
    public void OnFinishPosAnimation()
    {
        gameObject.GetComponent<UIPlayTween>().tweenGroup = 1;
        gameObject.GetComponent<UIPlayTween>().Play(true);
    }
    public void OnFinishAlphaAnimation()
    {
    
    }
    
    private const string CLASS_NAME = "UISpCutin";
}
