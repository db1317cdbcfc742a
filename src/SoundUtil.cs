/*
 * Coroutines that load sound asset bundles and put their AudioClips into slots of the shared
 * AudioClipList, plus an unload that releases clips by name. BGM clips get their slot from the
 * ordinal of the eName member matching the clip name; SE and voice clips get it from
 * GetSndInfoIndex. A filled slot is never overwritten, so the first clip loaded for a slot stays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public static class SoundUtil
{
    //BGM
    public static IEnumerator CrBgmDownload( LanritecSndEnum.eName bgmAB )
    {
        // Nothing is loaded when the BGM is already loaded or is the one currently playing.
        if ( SnkpSndData.Instance.IsLoaded( bgmAB ) ){
            yield break;
        }
        if ( bgmAB == LanritecSndChannel.Instance.GetCurrentBgm() ){
            yield break;
        }
        //ダウンロード開始
        string bgmName = bgmAB.ToString();

        // Runs the bundle load on GameManager and waits for it to finish before reading assets.
        yield return GameManager.Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle(bgmName, InterfaceABCache.eGroup.Bgm, 1));

        var dic = LanritecAssetBundleLoader.GetAssetDic(bgmName, true) as Dictionary<string, Object>;

        if ( dic == null ){
            yield break;
        }

        var e = dic.Values.GetEnumerator();

        while ( e.MoveNext() )
        {
            var asset = e.Current as AudioClip;
            string assetname = asset.name;

            // Drops everything after the last dot, so "bgm_a.ogg" is matched as "bgm_a".
            int idx = assetname.LastIndexOf('.');
            if ( idx >= 0){
                assetname = assetname.Substring(0, idx);
            }
			if(!System.Enum.IsDefined(typeof(LanritecSndEnum.eName) , assetname)){
				LanritecDebug.LogErrorContinue( "asset名がenum定義されていない :: [asset名]"+asset.name  ,"BGMLoad" );
				continue;
			}
			// The enum ordinal is used directly as the list index, so eName order must match
			// AudioClipList layout.
			int index = (int)System.Enum.Parse(typeof(LanritecSndEnum.eName), assetname);

            if ( SnkpSndData.Instance.AudioClipList[index] != null )
            {
                continue;
            }
            SnkpSndData.Instance.AudioClipList[index] = asset;
        }
    }

    //SE/Voice共通
    public static IEnumerator CrSoundDownload(string abName,InterfaceABCache.eGroup cacheGroup)
    {
        yield return GameManager.Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle(abName, cacheGroup, 0));
		var dic = LanritecAssetBundleLoader.GetAssetDic(abName, true) as Dictionary<string, Object>;

        if ( dic == null ){
            yield break;
        }

        var e = dic.Values.GetEnumerator();

        while ( e.MoveNext() )
        {
            var asset = e.Current as AudioClip;
            string assetname = asset.name;
            // Already loaded clips are skipped without taking a reference.
            if (SnkpSndData.Instance.IsLoaded(assetname))
            {
                //既にダウンロードされていたらオブジェクト取得しない。メモリ効率の改善
                continue;
            }
            int index = SnkpSndData.Instance.GetSndInfoIndex(assetname);

            // A negative index means the name is unknown; the clip is logged and skipped, and
            // loading continues.
            if ( index < 0){
                LanritecDebug.LogErrorContinue( "asset名が不正 :" + assetname ,"SeVoLoad" );
                continue;
            }

            if ( SnkpSndData.Instance.AudioClipList[index] != null )
            {
                //既にAB存在してたら別Assetの為問題ない
                continue;
            }
            SnkpSndData.Instance.AudioClipList[index] = asset;
        }
    }

    //SE/Voice共通
    public static void SoundUnload(string abName ,InterfaceABCache.eGroup cacheGroup)
    {
		var dic = LanritecAssetBundleLoader.GetAssetDic(abName, false) as Dictionary<string, Object>;

        if (dic == null)
        {
            return;
        }
        var e = dic.Values.GetEnumerator();
        while (e.MoveNext())
        {
            var asset = e.Current as AudioClip;
			// Releases each clip in the bundle by name.
			SnkpSndData.Instance.Release(asset.name);
        }

    }
}
