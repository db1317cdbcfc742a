/*
 * Prepares and tears down the shop scene. PreProcess first waits for the shop-top request, then
 * loads an asset bundle for every shop whose group is 1. Next it rebuilds
 * DataStore.Data.MidoripotiItems from the characters' next-evolution requirements. Last, it
 * downloads and starts the shop BGM. PostProcess releases the shop bundles and the cached BGM
 * group that PreProcess loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static ApiDef;

public class ShopPrePost : GameMgrPrePostMonoBehaviour {
	private const string _tagLog = "ShopPrePost";
	public override IEnumerator PreProcess(){
		yield return StartCoroutine(ApiShopTop());

		foreach(var shop in DataStore.Data.ShopData){
			if (shop.group != 1){
				continue;
			}
			yield return StartCoroutine(ABLoaderShop.CrLoadAssetBundle(shop.type));
		}

		// オリメダルチェック
		DataStore.Data.MidoripotiItems.Clear();
		DataStore.MidopotiItem midopoti = null;
		// A character with EvolutionId below 20 adds an item only when exactly one of its required
		// items is short. For example, if A needs 3 and 5 are held while B needs 2 and none are
		// held, B is recorded. If a second short item turns up, midopoti is cleared and the loop
		// breaks, so that character adds nothing.
		for(int i = 0; i < DataUserInfo.Data.CharList.Count; i++){
			// 対象キャラ
			if(DataUserInfo.Data.CharList[i].EvolutionId >= 20) continue;

			// 次進化情報
			var evo = DataMaster.GetCharEvoInfo(DataUserInfo.Data.CharList[i].CharId, DataUserInfo.Data.CharList[i].EvolutionId);
			var items = DataMaster.GetCharEvoItems(evo.id);

			// アイテム足りるか
			foreach(var item in items){
				var hasItem = DataUserInfo.Data.ItemList.Find(x=>x.ItemType == item.m_item_type_id && x.ItemId == item.m_item_id);
				if(hasItem == null || hasItem.Num < item.value){
					if(midopoti != null){
						midopoti = null;
						break;
					}
					midopoti = new DataStore.MidopotiItem(item.m_item_id, item.m_item_type_id);
				}
			}

			// ID重複チェック→登録
			if(midopoti != null && !DataStore.Data.MidoripotiItems.Exists(x=>x.TypeId == midopoti.TypeId && x.ItemId == midopoti.ItemId)){
				DataStore.Data.MidoripotiItems.Add(midopoti);
			}
			// Reset per character so one character's result never carries into the next.
			midopoti = null;
		}


		yield return StartCoroutine(SoundUtil.CrBgmDownload(LanritecSndEnum.eName.bgm_002));
		LanritecSndChannel.Instance.PlayBGM(LanritecSndEnum.eName.bgm_002, LanritecSndChannel.eSwicthBgm.Stop, LanritecSndGroup.eSubGroup.Non);
	}

	public override IEnumerator PostProcess() {
		ABLoaderShop.ReleaseAssetBundle();
		LanritecAssetBundleLoader.ReleaseAssetBundle(InterfaceABCache.eGroup.Bgm);
		yield break;
	}


	#region Api
	// ショップTOP情報取得
	public static IEnumerator ApiShopTop(){
		var handler = Api_17001_ShopTop.CrApiComm();
		yield return GameManager.Instance.StartCoroutine(handler);
		LanritecApi.LanritecApiRes res = (LanritecApi.LanritecApiRes)handler.Current;
		// Code 0 ends normally; any other code is only logged, and PreProcess still goes on.
		switch(res.HandlingCode){
			case 0: yield break;	// 正常終了
			default: LanritecDebug.LogError("APIのエラーハンドリングが無い", _tagLog); yield break;	// 予期せぬエラー
		}
	}



	#endregion
}
