/*
 * Runs an intro of character cutins followed by a text object. Each UITfIntroChar is initialised
 * with a position id, texture region and attribute, then picks its entry direction and staggered
 * delay in Start. When its position tween ends, it reports to the UITfIntro two parents up.
 * UITfIntro counts these reports and shows the text once _charNum have arrived; OnFinishText hides
 * everything, rewinds the text tween and clears the lists.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITfIntro : MonoBehaviour
{
    [SerializeField]
    private GameObject _charCutinPref;
    private GameObject _textObj;
    
    private int _endCount = 0;

    private List<Texture> _charTx = new List<Texture>();
    /// <summary>
    /// Indexed by _charNum, giving the width and height of each character's texture region. For
    /// example, two characters use 0.35 by 0.75.
    /// </summary>
    private readonly Vector2[] _rectSize = new Vector2[]
    {
        Vector2.one,
        new Vector2(0.7f, 0.75f),
        new Vector2(0.35f, 0.75f),
        new Vector2(0.24f, 0.75f),
        new Vector2(0.175f, 0.75f)
    };

    /// <summary>
    /// Rows are position ids 1 to 4 and columns are _charNum 1 to 4; each entry is the origin of a
    /// region.
    /// </summary>
    private readonly Vector2[,] _charRectPos = new Vector2[,] {
        { new Vector2(0.255f, 0.066f), new Vector2(0.543f, 0.066f), new Vector2(0.599f, 0.066f), new Vector2(0.647f, 0.066f) },
        { new Vector2(0.310f, 0.135f), new Vector2(0.640f, 0.135f), new Vector2(0.690f, 0.135f), new Vector2(0.740f, 0.135f) },
        { new Vector2(0.345f, 0.18f), new Vector2(0.635f, 0.18f), new Vector2(0.690f, 0.18f), new Vector2(0.738f, 0.18f) },
        { new Vector2(0.305f, 0.215f), new Vector2(0.684f, 0.215f), new Vector2(0.769f, 0.215f), new Vector2(0.817f, 0.215f) }
    };

    [SerializeField]
    private int _charNum = 1;
    private List<int> _mid = new List<int>();

    void Awake()
    {
    }

    void OnEnable()
    {
    }

    /// <summary>
    /// For example, _charNum 2 and mID 1 read row 0, column 1, giving a Rect at (0.543, 0.066) with
    /// size (0.35, 0.75). Both mID and _charNum must lie in 1 to 4.
    /// </summary>
    Rect GetCharRect(int mID)
    {
        int posX = 0, posY = 0;
        posY = _charNum - 1;
        posX = mID - 1;
        return new Rect(_charRectPos[posX, posY], _rectSize[_charNum]);
    }

    public void Init(List<Unit> playerArray, PlayerController pcon)
    {
    }

    void Update()
    {
    }

    public void OnFinishCutin()
    {
        ++_endCount;
        // Uses >= so that reports beyond _charNum leave the text shown.
        if (_endCount >= _charNum) {
            _textObj.SetActive(true);
        }
    }
    public void OnFinishText()
    {
        gameObject.SetActive(false);

        _textObj.SetActive(false);
        // Rewinds and re-enables the scale tween so it plays again the next time the text
        // activates.
        _textObj.GetComponent<TweenScale>().ResetToBeginning();
        _textObj.GetComponent<TweenScale>().enabled = true;

        _mid.Clear();
        _charTx.Clear();
    }

    private const string CLASS_NAME = "UITfIntro";
}

#region UITfIntroChar
/// <summary>
/// Animates one character strip in the intro. Init must run before Start: it caches the child
/// widgets, stores the position id, sets the texture region and scale, and tints the mask. Start
/// then picks the tween group and delay from that id.
/// </summary>
public class UITfIntroChar : MonoBehaviour {
    private UISprite _bgSprite;
    private UITexture _bgMaskTexture;
    private UITexture _charTexture;
    
    private int _cutinPosID;
    private bool _fromAbove;

    void Awake() {
    }

	void Start () {
        // Odd ids enter from above with group 1, an unflipped background and a mirrored character.
        // Even ids use group 2 and mirror the background instead.
        _fromAbove = _cutinPosID % 2 == 1 ? true : false;
        if (_fromAbove == true) {
            GetComponent<UIPlayTween>().tweenGroup = 1;
            _bgSprite.flip = UIBasicSprite.Flip.Nothing;
            _charTexture.flip = UIBasicSprite.Flip.Horizontally;
        } else{
            GetComponent<UIPlayTween>().tweenGroup = 2;
            _bgSprite.flip = UIBasicSprite.Flip.Horizontally;
        }
        // タイミングずらしのための細工
        foreach (TweenPosition t in _charTexture.GetComponents<TweenPosition>()) {
            // Adds a delay of 0.05 s per id, so id 3 starts 0.15 s later.
            t.delay = 0.05f * _cutinPosID;
        }
        GetComponent<UIPlayTween>().Play(true);
	}

    void SetInstance() {
        _bgSprite = transform.Find("Common/BG Sprite").gameObject.GetComponent<UISprite>();
        _bgMaskTexture = transform.Find("Common/BG Mask Texture").gameObject.GetComponent<UITexture>();
        _charTexture = transform.Find("Char Texture").gameObject.GetComponent<UITexture>();
    }

    public void Init(int posID, Texture charTx, Rect uvRect, Unit_Base.eAttribute attr) {
        SetInstance();

        _cutinPosID = posID;
        
        _charTexture.mainTexture = charTx;
        _charTexture.uvRect = uvRect;

        // Scales the strip and the character to the region's size, e.g. 0.35 by 0.75 for two
        // characters.
        Vector3 scalevec = new Vector3(uvRect.width ,
                                       uvRect.height, 1.0f);
        transform.Find("Common").localScale = scalevec;
        _charTexture.transform.localScale = scalevec;

        Color color = Color.white;
        string colorStr = "#000000";
        switch (attr) {
            case Unit_Base.eAttribute.Fire:      colorStr = "#FE6000";   break;
            case Unit_Base.eAttribute.Water:     colorStr = "#0078F2";   break;
            case Unit_Base.eAttribute.Wood:      colorStr = "#039F00";   break;
            case Unit_Base.eAttribute.Light:     colorStr = "#FEC923";   break;
            case Unit_Base.eAttribute.Darkness:  colorStr = "#7F00C3";   break;
        }
        if (ColorUtility.TryParseHtmlString(colorStr, out color)){
            _bgMaskTexture.color = color;
        } else {
            LanritecDebug.LogErrorContinue("色変換エラー", CLASS_NAME);
        }
    }
	
	void Update () {
	}

    public void OnFinishPosAnimation()
    {
        // Requires a UITfIntro on the grandparent.
        transform.parent.parent.gameObject.GetComponent<UITfIntro>().OnFinishCutin();
    }
    
    private const string CLASS_NAME = "UITfIntro";
}
#endregion
