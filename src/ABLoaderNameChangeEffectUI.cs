using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルの技名画像UIのアセットバンドルをロードする
/// 陣営（BattleManager.PlayerSide / EnemySide）ごとに一つのアセットバンドル
/// </summary>
public static class ABLoaderNameChangeEffectUI {

	/// <summary>
	/// アセットバンドル名（末尾に陣営番号が付く）
	/// </summary>
	private static readonly string ABNAME_PREFIX = "namechangeeffectui_";

	private static string GetAssetBundleName( int side ) {
		return ABNAME_PREFIX + side.ToString();
	}

	/// <summary>
	/// 陣営の技名画像UIをロード
	/// </summary>
	public static IEnumerator LoadAssetBundleNameChangeEffectUI( int side ) {
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine( LanritecAssetBundleLoader.CrLoadAssetBundle( GetAssetBundleName( side ), InterfaceABCache.eGroup.Temp, 0 ) );
	}


}
