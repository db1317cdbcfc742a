using System.Collections;
using UnityEngine;

/// <summary>
/// 共通シーンのアプリ固有初期化（CommonSceneの起動処理から呼ばれ、完了後に破棄される）
/// アプリのシングルトン（LanritecSingletonMonoBehaviour）がすべて初期化を終えるのを待ち、
/// そのあとアプリ固有の初期化を行う
/// </summary>
public class InterfaceCommonScene : MonoBehaviour
{
	private bool _startInit = false;
	private bool _finishInit = false;

	/// <summary>
	/// アプリのシングルトンがすべて初期化済みか
	/// </summary>
	public bool CheckFinishAppSingletonInitialize()
	{
		foreach (LanritecSingletonMonoBehaviour single in FindObjectsOfType<LanritecSingletonMonoBehaviour>()) {
			if (!single.IsFinishInitialize) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// アプリ固有初期化を開始する
	/// </summary>
	public void StartInitialize()
	{
		if (_startInit) {
			return;
		}
		_startInit = true;
		StartCoroutine(CrInitialize());
	}

	public bool CheckFinishInitialize()
	{
		return _finishInit;
	}

	private IEnumerator CrInitialize()
	{
		// ダウンロードリソースの保存先を用意する
		LanritecStorage.MakeFolderPath(InterfaceFileIO.eUse.BaseDownload, string.Empty);
		yield return null;
		_finishInit = true;
	}
}
