/*
 * Loads stage background bundles into the StageBG cache group through LanritecAssetBundleLoader
 * and returns the background prefab stored in one of them. LoadAssetBundleBG works through a list
 * one bundle at a time, SetAssetBundleLoadBG reads "<name>.prefab" from an already loaded bundle,
 * and ReleaseAssetBundle frees the whole group.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class ABLoaderStageBG {


    public static IEnumerator CrLoadBGAssetBundle( string abName )
    {
        yield return LanritecAssetBundleLoader.Instance.StartCoroutine( LanritecAssetBundleLoader.CrLoadAssetBundle( abName , InterfaceABCache.eGroup.StageBG ) );
    }
    /// <summary>
    /// バトルで使う背景をまとめてロード
    /// </summary>
    public static IEnumerator LoadAssetBundleBG( List<string> abNames )
    {
        // A null list ends the coroutine at once. Null or empty entries are skipped, so ["bg_a",
        // "", "bg_b"] loads two bundles in that order.
        if( abNames == null )
        {
            yield break;
        }
        for( int i = 0 ; i < abNames.Count ; i++ )
        {
            if( string.IsNullOrEmpty( abNames[ i ] ) )
            {
                continue;
            }
            yield return LanritecAssetBundleLoader.Instance.StartCoroutine( CrLoadBGAssetBundle( abNames[ i ] ) );
        }
    }
    public static Dictionary<string , Object> GetAssetDic( string abName )
    {
        return LanritecAssetBundleLoader.GetAssetDic( abName , true );
    }

    public static GameObject SetAssetBundleLoadBG( string abName )
    {
        Dictionary<string , Object> bgdata = GetAssetDic( abName );

        // Returns the prefab asset itself without instantiating it. For example, abName "bg_a"
        // reads the key "bg_a.prefab", which must exist in the loaded bundle.
        return bgdata[ abName + ".prefab" ] as GameObject;
    }

    //--------------------------------------------
    // AssetBundleから背景素材を崩す
    //--------------------------------------------
    public static void ReleaseAssetBundle()
    {
        LanritecAssetBundleLoader.ReleaseAssetBundle( InterfaceABCache.eGroup.StageBG );
    }
}
