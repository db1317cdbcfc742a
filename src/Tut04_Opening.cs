/*
 * Hides the label, plays the opening movie from the download storage folder, and then finishes the
 * game state.
 */
using UnityEngine;
using System.Collections;
using System.IO;

public class Tut04_Opening : MonoBehaviour 
{
	[SerializeField]
	private GameObject _uiLabel;

	private void Start()
	{
		_uiLabel.SetActive( false );
		StartCoroutine( CrOpeningMovieFinishNextScene() );
	}

	private IEnumerator CrOpeningMovieFinishNextScene()
	{
		yield return StartCoroutine( CrOpeningMovie() );
		GameManager.FinishGameState();
	}

	/// <summary>
	/// Public and static, so it can run without this component. It waits until operation is
	/// allowed, then plays op_movie.mp4 only if the file exists, skipping the movie silently when
	/// it doesn't.
	/// </summary>
	public static IEnumerator CrOpeningMovie()
	{
		while (GameManager.OperationProhibition)
	        yield return null;

		PlayVideo( "op_movie.mp4" );	        // ムービー再生
			
		// Two end-of-frame waits follow the movie call before the caller goes on.
		yield return new WaitForEndOfFrame();// iOS対応
		yield return new WaitForEndOfFrame();
	}

	private static void PlayVideo( string fileName )
	{
		// ムービーファイル存在チェック
		string t_opmovieExtraPath = LanritecStorage.GetStoragePath(InterfaceFileIO.eUse.BaseDownload) + "/" + fileName;
		if (!File.Exists(t_opmovieExtraPath))
		{
			return;
		}

		// ムービーの再生
		Handheld.PlayFullScreenMovie( t_opmovieExtraPath, Color.black, FullScreenMovieControlMode.Full );
	}
}
