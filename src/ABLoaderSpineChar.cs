/*
 * Loads character Spine asset bundles into the SpineChar cache group through
 * LanritecAssetBundleLoader, then swaps skeleton data and materials from them onto a unit's
 * UnitSkeletonAnimation and EffectSkeletonAnimation children. A bundle must be loaded with one of
 * the Cr loaders before any lookup, setter or query runs. ReleaseAssetBundle drops the whole
 * group. Every setter and query picks the bundle the same way: normally through the master
 * character's spine_name, or through a "spine_" name built from the ID when DataCommon's
 * NotCommApi flag is set. Each swap sets the data asset, rebinds the material's shader, fills
 * empty atlas material slots and reinitialises the SkeletonAnimation, then has a SpineManager
 * reload animation state data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class ABLoaderSpineChar
{
    // スケルトンのアセット一覧 ウェイトアニメーションかつスキル再生をするためのスケルトンセットが0の名称をセットする
    public const string SkeletonDataName0 = "skeleton0_data.asset";
    public const string SkeletonMaterialName0 = "skeleton0_material.mat";

    // スケルトンのアセット一覧 ウェイトアニメーションかつスキルは再生しないためのスケルトンセットが1の名称をセットする
    public const string SkeletonDataName1 = "skeleton1_data.asset";
    public const string SkeletonMaterialName1 = "skeleton1_material.mat";


    // スケルトンエフェクトのアセット一覧 アビリティ発動中の演出エフェクトの名称をセットする
    public const string SkeletonEffectDataName0 = "e_skeleton0_data.asset";
    public const string SkeletonEffectMaterialName0 = "e_skeleton0_material.mat";

    // スケルトンエフェクトのアセット一覧 アビリティ発動中の演出エフェクトの名称をセットする
    public const string SkeletonEffectDataName1 = "e_skeleton1_data.asset";
    public const string SkeletonEffectMaterialName1 = "e_skeleton1_material.mat";

    // スケルトンエフェクトのアセット一覧 入場衣装専用演出エフェクトの名称をセットする
    public const string SkeletonEffectDataName2 = "e_skeleton2_data.asset";
    public const string SkeletonEffectMaterialName2 = "e_skeleton2_material.mat";

    // スケルトンエフェクトのアセット一覧 ボスデバフエフェクト専用演出エフェクトの名称をセットする
    public const string SkeletonEffectDataName3 = "e_skeleton3_data.asset";
    public const string SkeletonEffectMaterialName3 = "e_skeleton3_material.mat";


    private const string _tagLog = "ABLoaderSpineChar";


    // SpineID一覧の読み込み
    public static IEnumerator CrLoadAssetBundle( List<string> charFileName ,
                                                 int cacheLv = 0 )
    {
        // Each name is loaded through the loader's own coroutine and awaited before the next one
        // starts. Bundles therefore load one at a time, in list order, into the SpineChar group
        // with the given cacheLv. An empty list finishes at once.
        foreach ( string fileName in charFileName )
        {
            // LanritecAssetBundleLoaderを使用してアセットバンドルの読み込みを行う
            yield return LanritecAssetBundleLoader.Instance.StartCoroutine( LanritecAssetBundleLoader.CrLoadAssetBundle( fileName ,
                                                                                                                  InterfaceABCache.eGroup.SpineChar ,
                                                                                                                  cacheLv ) );
        }
    }

    /// <summary>
    /// Works like the name-based loader, but GetSpineABName turns each ID into a bundle name; for
    /// example, ID 12 loads "spine_00012". These are the same names the setters and queries read
    /// when NotCommApi is set.
    /// </summary>
    public static IEnumerator CrLoadAssetBundleID(List<int> charID, int cacheLv = 0)
    {
        foreach (int id in charID)
        {
            // LanritecAssetBundleLoaderを使用してアセットバンドルの読み込みを行う
            yield return LanritecAssetBundleLoader.Instance.StartCoroutine(LanritecAssetBundleLoader.CrLoadAssetBundle(GetSpineABName(id),
                                                                                                                  InterfaceABCache.eGroup.SpineChar,
                                                                                                                  cacheLv));
        }
    }

    //--------------------------------------------
    // 取得
    //--------------------------------------------
    public static Dictionary<string , Object> GetAssetDic( int charID )
    {
        // The returned dictionary is keyed by asset file name inside the bundle, which is how the
        // Skeleton constants above are matched.
        return LanritecAssetBundleLoader.GetAssetDic( GetSpineABName( charID ) , true );
    }

    public static Dictionary<string , Object> GetAssetDic( string AssetBundleFileName)
    {
        // Used with a master character's spine_name, so this bundle name does not have to follow
        // the "spine_" pattern.
        return LanritecAssetBundleLoader.GetAssetDic( AssetBundleFileName , true );
    }

    //--------------------------------------------
    // Spine素材のアセットバンドル名を生成する
    //--------------------------------------------
    private static string GetSpineABName( int charID )
    {
        // The "00000" format pads to at least five digits: 7 becomes "spine_00007", while 123456
        // keeps all six digits as "spine_123456".
        return string.Format( "spine_{0:00000}" , charID  );
    }

    //--------------------------------------------
    // AssetBundleからスケルトンとアニメーションのデータを崩す
    //--------------------------------------------
    public static void ReleaseAssetBundle()
    {
        // Releases the whole SpineChar group at once, not just one character's bundle.
        LanritecAssetBundleLoader.ReleaseAssetBundle( InterfaceABCache.eGroup.SpineChar );
    }

    //--------------------------------------------
    // 素材データの適応
    //--------------------------------------------
    public static void SetSpineData(GameObject playerUnit, int charID)
    {
        // Applies skeleton set 0 (or set 1) to the body child and effect set 0 to the effect
        // child, then reloads both animation state data on the unit's SpineManager.
        Dictionary<string, Object> charId;

        //通常モード
        if (!DataCommon.Data.Common.NotCommApi)
        {
            // charID must exist in DataMaster.mChar, because Find returns null for an unknown ID
            // and spine_name is read straight from the result.
            DataMaster.Char charData = DataMaster.mChar.Find(c => c.id == charID);
            string spineName = charData.spine_name;
            charId = GetAssetDic(spineName);
        }
        //バトルチュートリアル
        else
        {
            // With NotCommApi set, the bundle name is built from the ID, which matches what
            // CrLoadAssetBundleID loads.
            charId = GetAssetDic(charID);
        }



		// FindChild looks only among playerUnit's direct children, matching the exact name.
		GameObject UnitSkeletonAnimation = playerUnit.transform.FindChild( "UnitSkeletonAnimation" ).gameObject;

        //キャラクター画像の適応
        if (UnitSkeletonAnimation != null)
        {
               
			SkeletonAnimation sp_skeletonAnimation = UnitSkeletonAnimation.GetComponent<SkeletonAnimation>();
			
            string dataName = string.Empty;
            string materialName = string.Empty;

			// Set 0 wins when present, so a character whose bundle holds only set 1 still gets a
			// body skeleton.
			if (charId.ContainsKey(SkeletonDataName0))
            {
                dataName = SkeletonDataName0;
                materialName = SkeletonMaterialName0;
            }
            else
            {
                dataName = SkeletonDataName1;
                materialName = SkeletonMaterialName1;
            }

            
            // SkeletonDataの取得
            sp_skeletonAnimation.skeletonDataAsset = charId[dataName] as SkeletonDataAsset;

            //// シェーダー設定
            Material skeletonMaterial = charId[materialName] as Material;
            // Replaces the material's shader with the shader of the same name that Shader.Find
            // returns at runtime, so the material uses that runtime shader instead of the
            // reference stored in the bundle.
            skeletonMaterial.shader = Shader.Find( skeletonMaterial.shader.name );

			// アニメーション毎にアタッチされているマテリアルの参照をマテリアルファイルに変える
			SkeletonDataAsset rDataAsset = sp_skeletonAnimation.skeletonDataAsset;
			int aCnt = rDataAsset.atlasAssets.Length;
			// Fills only the empty material slots of every atlas with the loaded material. Slots
			// that already hold a material are left as they are.
			for( int i = 0 ; i < aCnt ; ++i ) {
				
				AtlasAsset rAtlasAsset = rDataAsset.atlasAssets[i];
				int mCnt = rAtlasAsset.materials.Length;
				for( int j = 0 ; j < mCnt ; ++j ) {

					if( rAtlasAsset.materials[j] == null ) {
						
						rAtlasAsset.materials[j] = skeletonMaterial;

					}

				}
			}

			// Initialize(true) rebuilds the SkeletonAnimation from the newly assigned data asset
			// and its atlas materials.
			sp_skeletonAnimation.Initialize( true );

			
            
		}
        

		GameObject EffectSkeletonAnimation = playerUnit.transform.FindChild( "EffectSkeletonAnimation" ).gameObject;

        //エフェクト画像の適応
        if (EffectSkeletonAnimation != null)
        {
            //エフェクト画像が存在しなかったら処理をしない
            if(!charId.ContainsKey(SkeletonEffectDataName0))
            {
                // Without effect set 0, only the body's animation state data is reloaded and the
                // method returns here, skipping LoadEffectAnimationStateData.
                playerUnit.GetComponent<SpineManager>().LoadUnitAnimationStateData();
                return;
            }

			// The effect child goes through the same data swap, shader rebind and empty-slot fill
			// as the body, always with effect set 0.
			SkeletonAnimation sp_effectSkeletonAnimation = EffectSkeletonAnimation.GetComponent<SkeletonAnimation>();

            // SkeletonDataの取得
            sp_effectSkeletonAnimation.skeletonDataAsset = charId[SkeletonEffectDataName0] as SkeletonDataAsset;

            //// シェーダー設定
            Material skeletonMaterial = charId[SkeletonEffectMaterialName0] as Material;
            skeletonMaterial.shader = Shader.Find(skeletonMaterial.shader.name);

			// アニメーション毎にアタッチされているマテリアルの参照をマテリアルファイルに変える
			SkeletonDataAsset rDataAsset = sp_effectSkeletonAnimation.skeletonDataAsset;
			int aCnt = rDataAsset.atlasAssets.Length;
			for( int i = 0 ; i < aCnt ; ++i ) {
				
				AtlasAsset rAtlasAsset = rDataAsset.atlasAssets[i];
				int mCnt = rAtlasAsset.materials.Length;
				for( int j = 0 ; j < mCnt ; ++j ) {
					
					if( rAtlasAsset.materials[j] == null ) {
						
						rAtlasAsset.materials[j] = skeletonMaterial;
						
					}
					
				}
			}

			sp_effectSkeletonAnimation.Initialize( true );

            
        }

        // Reached after effect set 0 has been applied, so both state loads run on this path.
        playerUnit.GetComponent<SpineManager>().LoadUnitAnimationStateData();
        playerUnit.GetComponent<SpineManager>().LoadEffectAnimationStateData();
    }

    //--------------------------------------------
    // 素材データの適応を入れ替える
    // isChangeSpecialがtrueのときはスキルありモード / falseのときはスキルなしモード
    //--------------------------------------------
    public static void ChangeSpineData(GameObject playerUnit , int charID , bool isChangeSpecial = false )
    {
        // Swaps only the body skeleton between set 0 and set 1. The effect child is not touched.
        Dictionary<string, Object> charId;

        if( !DataCommon.Data.Common.NotCommApi )
        {
            DataMaster.Char charData = DataMaster.mChar.Find(c => c.id == charID );
            string spineName = charData.spine_name;
            charId = GetAssetDic(spineName);
        }else{
            charId = GetAssetDic(charID);
        }


        // モードにより読み込むファイルが違うので変数化
        string dataName;
        string materialName;

        // When isChangeSpecial is true, set 1 is always used. When it is false, set 0 is used, or
        // set 1 if the bundle lacks set 0's data key, so on such a character false shows the same
        // set as true.
        if(isChangeSpecial)
        {
            dataName = SkeletonDataName1;
            materialName = SkeletonMaterialName1;
        }
        else
        {
            dataName = SkeletonDataName0;
            materialName = SkeletonMaterialName0;

            //こちらのデータがなかった場合は特殊モードのSpine画像を表示する
            if (!charId.ContainsKey(SkeletonDataName0))
            {
                dataName = SkeletonDataName1;
                materialName = SkeletonMaterialName1;
            }
        }


		// Uses the same child lookup, data swap, shader rebind, empty-slot fill and Initialize as
		// SetSpineData's body branch, but with the set chosen above.
		GameObject UnitSkeletonAnimation = playerUnit.transform.FindChild( "UnitSkeletonAnimation" ).gameObject;
        

        //キャラクター画像の適応
        if (UnitSkeletonAnimation != null)
        {
			SkeletonAnimation sp_skeletonAnimation = UnitSkeletonAnimation.GetComponent<SkeletonAnimation>();

            // SkeletonDataの取得
            sp_skeletonAnimation.skeletonDataAsset = charId[dataName] as SkeletonDataAsset;

            //// シェーダー設定
            Material skeletonMaterial = charId[materialName] as Material;
            skeletonMaterial.shader = Shader.Find( skeletonMaterial.shader.name );

            //アニメーション毎にアタッチされているマテリアルの参照をマテリアルファイルに変える
			SkeletonDataAsset rDataAsset = sp_skeletonAnimation.skeletonDataAsset;
			int aCnt = rDataAsset.atlasAssets.Length;
			for( int i = 0 ; i < aCnt ; ++i ) {
                    
                AtlasAsset rAtlasAsset = rDataAsset.atlasAssets[i];
                int mCnt = rAtlasAsset.materials.Length;
                for( int j = 0 ; j < mCnt ; ++j ) {
                    
                    if( rAtlasAsset.materials[j] == null ) {
                        
                        rAtlasAsset.materials[j] = skeletonMaterial;
                        
                    }
                    
                }
            }
			
			sp_skeletonAnimation.Initialize( true );

		}

        // Only the body's animation state data is reloaded, since only the body skeleton changed.
        playerUnit.GetComponent<SpineManager>().LoadUnitAnimationStateData();
    }


    /// <summary>
    /// Specialモードに変更が可能かチェック
    /// 外にSpine画像がないキャラがいたので用意
    /// </summary>
    /// <returns></returns>
    public static bool isTransformChangePossible(int charID)
    {
        // Returns true exactly when the bundle has set 0's data key. When it returns false,
        // ChangeSpineData shows set 1 whatever isChangeSpecial is.
        Dictionary<string, Object> charId;

        if (!DataCommon.Data.Common.NotCommApi)
        {
            DataMaster.Char charData = DataMaster.mChar.Find(c => c.id == charID);
            string spineName = charData.spine_name;
            charId = GetAssetDic(spineName);
        }
        else
        {
            charId = GetAssetDic(charID);
        }

        return (charId.ContainsKey(SkeletonDataName0) == true);
    }


    /// <summary>
    /// 特殊入場演出画像が存在するか
    /// </summary>
    /// <returns></returns>
    public static bool isSpecialAppearance(int charID)
    {
        // Resolves the bundle the same way as SetSpineData and reports whether effect set 2's data
        // key exists. The bundle must already be loaded.
        Dictionary<string, Object> charId;

        if (!DataCommon.Data.Common.NotCommApi)
        {
            DataMaster.Char charData = DataMaster.mChar.Find(c => c.id == charID);
            string spineName = charData.spine_name;
            charId = GetAssetDic(spineName);
        }
        else
        {
            charId = GetAssetDic(charID);
        }

        return (charId.ContainsKey(SkeletonEffectDataName2) == true);
    }

    /// <summary>
    /// ボスデバフカットイン演出画像が存在するか
    /// </summary>
    /// <returns></returns>
    public static bool isBossCutInEffect(int charID)
    {
        // Uses the same bundle lookup, this time testing for effect set 3's data key.
        Dictionary<string, Object> charId;

        if (!DataCommon.Data.Common.NotCommApi)
        {
            DataMaster.Char charData = DataMaster.mChar.Find(c => c.id == charID);
            string spineName = charData.spine_name;
            charId = GetAssetDic(spineName);
        }
        else
        {
            charId = GetAssetDic(charID);
        }

        return (charId.ContainsKey(SkeletonEffectDataName3) == true);
    }

    /// <summary>
    /// Effectデータの適応を入れ替える
    /// </summary>
    public static bool ChangeSpineEffectData(GameObject playerUnit , int charID , eEffectState _effectState , GameObject BossUnit = null )
    {
        // Applies the effect set chosen by _effectState to playerUnit's effect child. It returns
        // false, with nothing changed, when the bundle lacks that set's data key; otherwise it
        // returns true after reloading the effect animation state data.
        Dictionary<string, Object> charId;

        if (!DataCommon.Data.Common.NotCommApi)
        {
            DataMaster.Char charData = DataMaster.mChar.Find(c => c.id == charID);
            string spineName = charData.spine_name;
            charId = GetAssetDic(spineName);
        }
        else
        {
            charId = GetAssetDic(charID);
        }


        // モードにより読み込むファイルが違うので変数化
        string dataName;
        string materialName;

        // Each enum member maps to the set with the same number; for example, effect2 selects
        // e_skeleton2_data.asset.
        switch( _effectState )
        {
        case eEffectState.effect0:
            dataName = SkeletonEffectDataName0;
            materialName = SkeletonEffectMaterialName0;
            break;
            
        case eEffectState.effect1:
            dataName = SkeletonEffectDataName1;
            materialName = SkeletonEffectMaterialName1;
            break;

        case eEffectState.effect2:
            dataName = SkeletonEffectDataName2;
            materialName = SkeletonEffectMaterialName2;
            break;

        case eEffectState.effect3:
            dataName = SkeletonEffectDataName3;
            materialName = SkeletonEffectMaterialName3;
            break;

        // Only a value outside the four members, such as an int cast to eEffectState, reaches this
        // branch, and it falls back to effect set 0.
        default:
            dataName = SkeletonEffectDataName0;
            materialName = SkeletonEffectMaterialName0;
            break;
        }				

		GameObject EffectSkeletonAnimation = playerUnit.transform.FindChild( "EffectSkeletonAnimation" ).gameObject;

        //エフェクト画像の適応
        if (EffectSkeletonAnimation != null)
        {
            //エフェクト画像が存在しなかったら処理をしない
            if(!charId.ContainsKey(dataName))
            {
                // This check runs before anything is changed, so a false result leaves the current
                // effect skeleton in place.
                return false;
            }

			SkeletonAnimation sp_effectSkeletonAnimation = EffectSkeletonAnimation.GetComponent<SkeletonAnimation>();

            // SkeletonDataの取得
            sp_effectSkeletonAnimation.skeletonDataAsset = charId[dataName] as SkeletonDataAsset;

            //// シェーダー設定
            Material skeletonMaterial = charId[materialName] as Material;
            // Uses the same shader rebind, empty-slot fill and Initialize as the body path in
            // SetSpineData.
            skeletonMaterial.shader = Shader.Find(skeletonMaterial.shader.name);

			// アニメーション毎にアタッチされているマテリアルの参照をマテリアルファイルに変える
			SkeletonDataAsset rDataAsset = sp_effectSkeletonAnimation.skeletonDataAsset;
			int aCnt = rDataAsset.atlasAssets.Length;
			for( int i = 0 ; i < aCnt ; ++i ) {
				
				AtlasAsset rAtlasAsset = rDataAsset.atlasAssets[i];
				int mCnt = rAtlasAsset.materials.Length;
				for( int j = 0 ; j < mCnt ; ++j ) {
					
					if( rAtlasAsset.materials[j] == null ) {
						
						rAtlasAsset.materials[j] = skeletonMaterial;
						
					}
					
				}
			}
			
			sp_effectSkeletonAnimation.Initialize( true );

            
        }

        // When playerUnit has no SpineManager, the effect state is reloaded on BossUnit instead.
        // In that case BossUnit must be passed, because with its null default this call throws.
        if(playerUnit.GetComponent<SpineManager>() != null)
        {
            playerUnit.GetComponent<SpineManager>().LoadEffectAnimationStateData();
        }
        else
        {
            BossUnit.GetComponent<SpineManager>().LoadEffectAnimationStateData();
        }

        return true;
    }

    // エフェクトの種別
    public enum eEffectState
    {
        /// <summary>
        /// Values 0 to 3 line up with effect sets 0 to 3, and the switch in ChangeSpineEffectData
        /// relies on that pairing.
        /// </summary>
        effect0 = 0,
        effect1,
        effect2,
        effect3,
    }
}
