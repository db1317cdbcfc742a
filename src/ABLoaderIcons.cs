/*
 * Builds four static UIAtlas arrays (item, character, passive skill, active skill) from icon
 * bundles, indexed by the number in each prefab's name. Each array is filled only when it is null
 * or empty. For each, the coroutine loads the bundle, fills the array from the asset dictionary,
 * points slot 0 at slot 1, and then releases the bundle. The Release methods null the arrays,
 * which is what makes the next CrLoadIconAssetBundle rebuild them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// アイコン等の読み込み管理
/// AssetBundleに変更後
/// Assets/Resources/itemIcons.prefabを廃止
/// </summary>
public static class ABLoaderIcons {

    /// <summary>
    /// アイコン用AssetBundle読み込み
    /// </summary>
    /// <returns>The icon asset bundle.</returns>
    public static IEnumerator CrLoadIconAssetBundle () {

        // An array that already exists is kept as is, so repeated calls cost nothing until a
        // Release method nulls it.
        if (DataCommon.Data.IconAtlaArray_Item == null || DataCommon.Data.IconAtlaArray_Item.Length == 0) {
            // The dictionary read below is valid only after this load has finished.
            yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (Define.CMN_ICON_ITEM_AB_NAME, InterfaceABCache.eGroup.IconItem, 0));
			Dictionary<string, Object> dic = LanritecAssetBundleLoader.GetAssetDic (Define.CMN_ICON_ITEM_AB_NAME, true);
            // The length is Count/3+1, so 30 assets give 11 slots (indices 0 to 10). Every id
            // parsed below must fit in that range, or the assignment throws.
            DataCommon.Data.IconAtlaArray_Item = new UIAtlas[dic.Count/3+1];
            // Slot 0 is not filled by the loop and is overwritten after it.
            DataCommon.Data.IconAtlaArray_Item[0] = null;
            int id = 0;
            foreach (KeyValuePair<string, Object> kvp in dic) {
                // Only GameObject assets are used; entries of other types are skipped.
                GameObject iconPattern = kvp.Value as GameObject;
                if (iconPattern != null) {
                    // The id is the second '_'-separated part of the prefab name, so "icon_3"
                    // gives 3. A name without a numeric second part makes int.Parse or the index
                    // throw.
                    id = int.Parse (iconPattern.name.Split ('_') [1]);
                    // A duplicate id overwrites the earlier atlas in that slot.
                    DataCommon.Data.IconAtlaArray_Item[id] = iconPattern.GetComponent<UIAtlas> ();
                }
            }
            //aidの末尾を00にしている場合の救済措置
            DataCommon.Data.IconAtlaArray_Item[0] = DataCommon.Data.IconAtlaArray_Item[1];
            //IconAtlaの情報はStatic変数に保持しているのでReleaseしてOK
            LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.IconItem);
        }

        // Character icons are built with the same steps and size rule as the item block.
        if (DataCommon.Data.IconAtlaArray_Chara == null || DataCommon.Data.IconAtlaArray_Chara.Length == 0) {
            yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (Define.CMN_ICON_CHARA_AB_NAME, InterfaceABCache.eGroup.IconChara, 0));
			Dictionary<string, Object> dic = LanritecAssetBundleLoader.GetAssetDic (Define.CMN_ICON_CHARA_AB_NAME, true);
            DataCommon.Data.IconAtlaArray_Chara = new UIAtlas[dic.Count/3+1];
            DataCommon.Data.IconAtlaArray_Chara[0] = null;
            int id = 0;
            foreach (KeyValuePair<string, Object> kvp in dic) {
                GameObject iconPattern = kvp.Value as GameObject;
                if (iconPattern != null) {
                    // The same naming rule applies here: the text after the first '_' must be an
                    // integer within the array length.
                    id = int.Parse (iconPattern.name.Split ('_') [1]);
                    DataCommon.Data.IconAtlaArray_Chara[id] = iconPattern.GetComponent<UIAtlas> ();
                }
            }
            //aidの末尾を00にしている場合の救済措置
            DataCommon.Data.IconAtlaArray_Chara[0] = DataCommon.Data.IconAtlaArray_Chara[1];
            //IconAtlaの情報はStatic変数に保持しているのでReleaseしてOK
            LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.IconChara);
        }

        // Passive skill icons are built the same way.
        if (DataCommon.Data.IconAtlaArray_PSkill == null || DataCommon.Data.IconAtlaArray_PSkill.Length == 0) {
            yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (Define.CMN_ICON_PSKILL_AB_NAME, InterfaceABCache.eGroup.IconPSkill, 0));
			Dictionary<string, Object> dic = LanritecAssetBundleLoader.GetAssetDic (Define.CMN_ICON_PSKILL_AB_NAME, true);
            DataCommon.Data.IconAtlaArray_PSkill = new UIAtlas[dic.Count/3+1];
            DataCommon.Data.IconAtlaArray_PSkill[0] = null;
            int id = 0;
            foreach (KeyValuePair<string, Object> kvp in dic) {
                GameObject iconPattern = kvp.Value as GameObject;
                if (iconPattern != null) {
                    id = int.Parse (iconPattern.name.Split ('_') [1]);
                    DataCommon.Data.IconAtlaArray_PSkill[id] = iconPattern.GetComponent<UIAtlas> ();
                }
            }
            //aidの末尾を00にしている場合の救済措置
            DataCommon.Data.IconAtlaArray_PSkill[0] = DataCommon.Data.IconAtlaArray_PSkill[1];
            //IconAtlaの情報はStatic変数に保持しているのでReleaseしてOK
            LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.IconPSkill);
        }

        // Active skill icons are built the same way. This is the last block, so all four arrays
        // are ready when the coroutine ends.
        if (DataCommon.Data.IconAtlaArray_ASkill == null || DataCommon.Data.IconAtlaArray_ASkill.Length == 0) {
            yield return LanritecAssetBundleLoader.Instance.StartCoroutine (LanritecAssetBundleLoader.CrLoadAssetBundle (Define.CMN_ICON_ASKILL_AB_NAME, InterfaceABCache.eGroup.IconASkill, 0));
			Dictionary<string, Object> dic = LanritecAssetBundleLoader.GetAssetDic (Define.CMN_ICON_ASKILL_AB_NAME, true);
            DataCommon.Data.IconAtlaArray_ASkill = new UIAtlas[dic.Count/3+1];
            DataCommon.Data.IconAtlaArray_ASkill[0] = null;
            int id = 0;
            foreach (KeyValuePair<string, Object> kvp in dic) {
                GameObject iconPattern = kvp.Value as GameObject;
                if (iconPattern != null) {
                    id = int.Parse (iconPattern.name.Split ('_') [1]);
                    DataCommon.Data.IconAtlaArray_ASkill[id] = iconPattern.GetComponent<UIAtlas> ();
                }
            }
            //aidの末尾を00にしている場合の救済措置
            DataCommon.Data.IconAtlaArray_ASkill[0] = DataCommon.Data.IconAtlaArray_ASkill[1];
            //IconAtlaの情報はStatic変数に保持しているのでReleaseしてOK
            LanritecAssetBundleLoader.ReleaseAssetBundle (InterfaceABCache.eGroup.IconASkill);
        }
    }

	/// <summary>
	/// 
	/// </summary>
	public static void ReleaseIconDic() {
		// Clears all four arrays so the next CrLoadIconAssetBundle reloads every icon bundle. The
		// bundles themselves were already released after filling.
		DataCommon.Data.IconAtlaArray_Item = null;
		DataCommon.Data.IconAtlaArray_Chara = null;
		DataCommon.Data.IconAtlaArray_PSkill = null;
		DataCommon.Data.IconAtlaArray_ASkill = null;
	}

    /// <summary>
    /// 
    /// </summary>
    public static void ReleaseIconDic_Item() {
        // Only the item array is cleared, so only the item bundle is reloaded next time.
        DataCommon.Data.IconAtlaArray_Item = null;        
    }

    /// <summary>
    /// 
    /// </summary>
    public static void ReleaseIconDic_Chara() {
        // Only the character array is cleared, so only the character bundle is reloaded next time.
        DataCommon.Data.IconAtlaArray_Chara = null;        
    }

    /// <summary>
    /// 
    /// </summary>
    public static void ReleaseIconDic_Skill() {
        // Passive and active skill arrays are cleared together, so both skill bundles are
        // reloaded.
        DataCommon.Data.IconAtlaArray_PSkill = null;        
        DataCommon.Data.IconAtlaArray_ASkill = null;        
    }
}
