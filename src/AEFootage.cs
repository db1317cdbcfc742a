/*
 * Turns one exported animation layer into a sprite drawn on its own child object. AEFootage holds
 * the owning animation, the layer data and the target object, and Init stores these before calling
 * the virtual SetMaterial. AESpriteFootage overrides SetMaterial to load the layer's image from
 * Resources, pick a material for the blend mode, set sorting and scale the object so the sprite
 * matches the layer's pixel size. The color property reads and writes the SpriteRenderer tint in
 * the sprite version and a plain field in the base. AESpriteRenderer only carries a link back to
 * the owning animation.
 */
using UnityEngine;

/// <summary>
/// 2Dスプライト版
///  フットエッジ用拡張のベースクラス
/// </summary>
public class AESpriteFootage : AEFootage
{
    //////////////////////////////////////////////////
    // コンストラクター
    public AESpriteFootage()
    {
    }
    // コンストラクター
    //////////////////////////////////////////////////

    //////////////////////////////////////////////////
    // マテリアルを作る
    public override void SetMaterial()
    {
        // Only file-backed layers get an image; other footage types leave the object untouched.
        if (_layer.footageType == AEFootageType.FileSource)
        {
            // The default path is the images folder plus the layer's source name without
            // extension, the form Resources.Load takes.
            string filepath = _anim.imagesFolder + "/" + _layer.sourceNoExt;
            string changeOldName = string.Empty;

            if (_anim.ChangesStringFrom.Count != 0)
            {
                // The first entry whose From name equals the layer name wins. Its To value loses
                // its last four characters, so "eye_b.png" becomes "eye_b". Each To entry must
                // therefore be at least four characters long, and ChangesStringTo needs an entry
                // at every index of ChangesStringFrom.
                for( int i = 0; i < _anim.ChangesStringFrom.Count; i++ )
                {
                    if( _layer.name == _anim.ChangesStringFrom[i] )
                    {
                        filepath = _anim.imagesFolder + "/" + _anim.ChangesStringTo[i].Substring( 0 , _anim.ChangesStringTo[i].Length - 4 );
                        changeOldName = _anim.ChangesStringTo[i].Substring( 0, _anim.ChangesStringTo[i].Length -4);
                        break;
                    }
                }
            }

            Sprite spr=  null;
            if(!_anim.isLoadAssetBundle)
            {
                spr =Resources.Load<Sprite>(filepath);
                if (spr !=null)
                {
                    // ブレンディングを指定する
                    switch (this.blending)
                    {
                        // NORMAL keeps the renderer's default sprite material; every other listed
                        // mode replaces it with a new material built from the named shader.
                        case AELayerBlendingType.NORMAL:
                            break;
                        case AELayerBlendingType.ADD:
                            plane.GetComponent<SpriteRenderer>().material = new Material(Shader.Find("Mobile/Particles/Additive"));
                            break;
                        case AELayerBlendingType.MULTIPLY:
                            plane.GetComponent<SpriteRenderer>().material = new Material(Shader.Find("Mobile/Particles/Multiply"));
                            break;
                        case AELayerBlendingType.OVERLAY:
                            plane.GetComponent<SpriteRenderer>().material = new Material(Shader.Find("Custom/Blend"));
                            break;
                        case AELayerBlendingType.SCREEN:
                            plane.GetComponent<SpriteRenderer>().material = new Material(Shader.Find("Custom/ScreenBlend"));
                            break;
                        default:
                            break;
                    }

                    // 指定したスプライトをレンダラーにセットする。
                    plane.GetComponent<SpriteRenderer>().sprite = spr;
                    // Sorting layer and order are read from the owning animation's game object, so
                    // all layers of one animation share them.
                    plane.GetComponent<SpriteRenderer>().sortingLayerName = _anim.GetComponent<AfterEffectAnimation>().SortingLayerName;
                    plane.GetComponent<SpriteRenderer>().sortingOrder = _anim.GetComponent<AfterEffectAnimation>().OrderInLayer;

                    // サイズ補正
                    w = _layer.width / spr.bounds.size.x;
                    // The scale maps the sprite's world size to the layer size; for example, a
                    // layer 200 wide over a sprite 2 units wide gives an x scale of 100.
                    h = _layer.height / spr.bounds.size.y;
                }
                else
                {
                    Debug.LogWarning("Affter Effect: Texture " + filepath + " not found");
                }
                // This runs even when no sprite was found, and w and h then keep their earlier
                // values, 1 unless set before.
                plane.transform.localScale = new Vector3(w, h, 1f);
            }
            else
            {
                if (changeOldName == string.Empty)
                { changeOldName = _layer.sourceNoExt; }
            }
        }
    }
    // マテリアルを作る
    //////////////////////////////////////////////////

    //////////////////////////////////////////////////
    // プロパティ
    public override Color color
    {
        // The tint lives on the SpriteRenderer, so both accessors need Init to have set plane and
        // the object to carry that renderer.
        get { return plane.GetComponent<SpriteRenderer>().color; }
        set { plane.GetComponent<SpriteRenderer>().color = value; }
    }
    // プロパティ
    //////////////////////////////////////////////////
}

/// <summary>
/// AE用スプライトレンダラー
/// </summary>
public class AESpriteRenderer : MonoBehaviour
{
    /// <summary>
    /// Set by AfterEffectAnimation when it creates each layer object.
    /// </summary>
    public AfterEffectAnimation anim;
}

/// <summary>
/// フッテージ（AEのレイヤーひとつ分の素材）のベースクラス
///  AfterEffectAnimation がレイヤーごとに生成し、plane に絵を貼る
/// </summary>
public class AEFootage
{
    protected AfterEffectAnimation _anim;   // 持ち主のアニメーション
    protected AELayerTemplate _layer;       // レイヤー情報
    public GameObject plane;                // 描画するオブジェクト
    public AELayerBlendingType blending = AELayerBlendingType.NORMAL;
    public float w = 1f;                    // サイズ補正（横）
    public float h = 1f;                    // サイズ補正（縦）

    /// <summary>
    /// Tint for footages that don't override color with a renderer; starts white.
    /// </summary>
    private Color _color = Color.white;

    //////////////////////////////////////////////////
    // 初期化：レイヤーと描画先を受け取り、マテリアルを作る
    public void Init(AfterEffectAnimation anim, AELayerTemplate layer, GameObject planeObj)
    {
        _anim = anim;
        _layer = layer;
        plane = planeObj;
        blending = layer.blending;
        // Runs last because SetMaterial overrides read _anim, _layer, plane and blending, all set
        // just above.
        SetMaterial();
    }

    //////////////////////////////////////////////////
    // マテリアルを作る（描画方法ごとに拡張する）
    public virtual void SetMaterial()
    {
    }

    //////////////////////////////////////////////////
    // 色（不透明度）
    public virtual Color color
    {
        get { return _color; }
        set { _color = value; }
    }
}
