using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class ABLoaderStageBG {


    public static IEnumerator CrLoadBGAssetBundle( string abName )
    {
        yield return LanritecAssetBundleLoader.Instance.StartCoroutine( LanritecAssetBundleLoader.CrLoadAssetBundle( abName , InterfaceABCache.eGroup.StageBG ) );
    }
    public static Dictionary<string , Object> GetAssetDic( string abName )
    {
        return LanritecAssetBundleLoader.GetAssetDic( abName , true );
    }

    public static GameObject SetAssetBundleLoadBG( string abName )
    {
        Dictionary<string , Object> bgdata = GetAssetDic( abName );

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
