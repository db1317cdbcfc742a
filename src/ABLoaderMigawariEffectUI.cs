using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルのスキルのオノマトペ（身代わりなどのエフェクト文字）UIのアセットバンドルをロードする
/// 陣営（BattleManager.PlayerSide / EnemySide）ごとに一つのアセットバンドル
/// </summary>
public static class ABLoaderMigawariEffectUI {

	/// <summary>
	/// アセットバンドル名（末尾に陣営番号が付く）
	/// </summary>
	private static readonly string ABNAME_PREFIX = "migawarieffectui_";

	private static string GetAssetBundleName( int side ) {
		return ABNAME_PREFIX + side.ToString();
	}

	/// <summary>
	/// 陣営のスキルのオノマトペ（身代わりなどのエフェクト文字）UIをロード
	/// </summary>
	public static IEnumerator LoadAssetBundleMigawariEffectUI( int side ) {
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine( LanritecAssetBundleLoader.CrLoadAssetBundle( GetAssetBundleName( side ), InterfaceABCache.eGroup.Temp, 0 ) );
	}


}
