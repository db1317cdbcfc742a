/*
 * Animates one gacha ball. Start loops its sprite along the "ballloop" path, OnChangeColor swaps
 * the sprite by ball ID and turns on highlight objects, ShowResult stops the loop and switches to
 * the burst effects, and BallBomb hides the sprite while another ball bursts.
 */
using UnityEngine;

/// <summary>
/// ガチャボール
/// </summary>
public class GachaBall : MonoBehaviour
{
    /// <summary>
    /// 球画像
    /// </summary>
    [SerializeField]
    private UISprite _ballSprite;

    /// <summary>
    /// 白く光らせるGameObject
    /// </summary>
    [SerializeField]
    private GameObject _whiteObj;

    /// <summary>
    /// 球が出る前の咲くエフェクト
    /// </summary>
    [SerializeField]
    private GameObject _ballEff;

    /// <summary>
    /// フラッシュ
    /// </summary>
    [SerializeField]
    private GameObject _flashObj;

    /// <summary>
    /// はてなマーク
    /// </summary>
    [SerializeField]
    private GameObject _questionObj;

    /// <summary>
    /// ボール消滅エフェクト
    /// </summary>
    [SerializeField]
    private GameObject _ballEffectObj;

    /// <summary>
    /// 初期化
    /// </summary>
    private void Start()
    {
		// Each ball gets its own loop time between 0.5 and 0.8 seconds, so several balls do not
		// move in step.
		float time = Random.Range(0.5f, 0.8f);

        iTween.MoveTo(_ballSprite.gameObject, iTween.Hash(
			"path", iTweenPath.GetPath("ballloop"),
			"easeType", "linear",
			"isLocal", true,
			"movetopath", false,
			"loopType", "loop",
			"time", time
        ));
    }

	/// <summary>
	/// 特定のレアリティの色に変化させる
	/// </summary>
	public void OnChangeColor(int ballID)
	{
		_ballSprite.spriteName = GachaDirectionLot.GetBallSprName(ballID);

		_whiteObj.SetActive(true);

		// ID 0 gets only the white object; every other ID also shows the question mark and the
		// flash.
		if (ballID != 0) {
			_questionObj.SetActive(true);
			_flashObj.SetActive(true);
		}

		if (ballID == 4) {
			// The scale is multiplied, not set, so each call with ID 4 grows the ball by another
			// factor of 1.5.
			this.transform.localScale *= 1.5f;
		}
	}

    /// <summary>
    /// 破裂して結果を表示するときの演出
    /// </summary>
    public void ShowResult()
    {
        // Reads the iTween component that the MoveTo call in Start put on the sprite and stops its
        // loop.
        _ballSprite.GetComponent<iTween>().isRunning = false;
        this.gameObject.GetComponent<TweenScale>().enabled = true;
        _ballEff.SetActive(true);
        _whiteObj.SetActive(false);
        _flashObj.SetActive(false);
        _questionObj.SetActive(false);
        _ballEffectObj.SetActive(true);
    }

    /// <summary>
    /// ほかのガチャボールが破裂しているときの演出
    /// </summary>
    public void BallBomb()
    {
        _ballSprite.gameObject.SetActive(false);
    }

}
