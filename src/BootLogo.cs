/*
 * Shows each LogoList entry in turn on one UITexture, fading it in, holding it and fading it out.
 * Start shows the first entry, and each coroutine starts the next through DispLogo, which advances
 * _nowViewLogoCnt. The final logo instead waits until PermitFinish is set, and OnRelease can then
 * cut its remaining hold short. IsFinish becomes true once the final logo has faded out.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class BootLogo : MonoBehaviour
{
	// ================================================================================
	// Parameter
	// ================================================================================
	[ Serializable ]
	public class LogoParamClass
	{
        public Texture2D _texture;
		public float    LogoStartDelayTime;	// 開始からロゴを表示するまでの時間
		public float    LogoFadeInOutTime;	// ロゴフェードインアウトにかかる時間
		public float    LogoDispTime;		// 全開状態にて表示している時間
	}

	/// <summary>
	/// Index of the next LogoList entry to show; DispLogo reads it and then increments it.
	/// </summary>
	private int	_nowViewLogoCnt = 0;

	[NonSerialized] public bool	PermitFinish	= false;	// ローディング完了が許可されている
	[NonSerialized] public bool IsFinish		= false;	// ブートロゴが完了している
	[NonSerialized] private bool UserSkip		= false;	// ユーザーがブートロゴを飛ばししている


	// シリアライズ ---------------------------------------
	[ SerializeField ]
	private UITexture _texture;	// LogoTexture用
	[ SerializeField ] 
	public List< LogoParamClass > LogoList = new List< LogoParamClass >();

	// ================================================================================
	// Method Function
	// ================================================================================
    // 開始 --------------------------------------
    private void Start()
	{
		DispLogo();
	}

	// 会社ロゴ表示 --------------------------------------
	private void DispLogo()
	{
		// last is true when the shown index is the final one; with three logos, that is index 2.
		// LogoList needs at least one entry for Start to succeed.
		StartCoroutine ( CrDispLogo( LogoList[ _nowViewLogoCnt ] , LogoList.Count - 1 == _nowViewLogoCnt ? true : false ) );
		_nowViewLogoCnt++;
	}

	// コルチーン ------------------------------------------
	private IEnumerator CrDispLogo( LogoParamClass logo , bool last )
	{
		_texture.mainTexture = logo._texture;

		// ロゴを一定時間をフェードイン
		yield return LanritecFadeAnimationScript.Instance.FadeInAnimation( logo.LogoFadeInOutTime , logo.LogoStartDelayTime );

        // ロゴを表示
        if(last)
        {
            // The final logo holds for one second, then waits until PermitFinish is set, then
            // holds for at most two seconds counted from startTime.
            yield return new WaitForSeconds(1.0f);
            
            // 背景ロード完了するまで待つ
            float startTime = Time.realtimeSinceStartup;

            while (PermitFinish == false)
            {
                 yield return null;
            }

            // Clears the skip flag once PermitFinish is seen, so only a press from here on
            // shortens the hold.
            UserSkip = false;

            // startTime is taken before the PermitFinish wait, so the two seconds include that
            // wait. If PermitFinish arrives 0.5 s after startTime, the logo stays about 1.5 s
            // more; if it arrives after 3 s, this loop exits at once.
            while ( Time.realtimeSinceStartup - startTime < 2.0f && UserSkip == false)
            {
                yield return null;
            }
        }
        else
        {
            // LogoStartDelayTime is also passed as the delay for the fade-out that follows.
            yield return new WaitForSeconds( logo.LogoDispTime );
        }

		// フェードアウト開始
		yield return LanritecFadeAnimationScript.Instance.FadeOutAnimation( logo.LogoFadeInOutTime , logo.LogoStartDelayTime );

        // 最後のロゴだったら処理を終わる
        if(last)
        {
            _texture.enabled = false;

            IsFinish = true;
        }
        else
        {
            // Each coroutine starts the next logo only after its own fade-out, so logos never
            // overlap.
            DispLogo();
        }
		
	}
    
    /// <summary>
    /// ローディング完了に達したこのフレームでボタンが押されたら飛ばす
    /// </summary>
    public void OnRelease()
    {
        // Presses that come before PermitFinish is true are ignored.
        if ( PermitFinish )
        {
            UserSkip = true;
        }
    }
}
