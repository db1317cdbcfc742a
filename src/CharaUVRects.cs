/*
 * Singleton that holds one CharaUVData per eUVKind. Awake registers the instance, destroying any
 * later duplicate, and sizes the array. CrLoadScriptableObject must finish before GetUvData
 * returns data: it loads the "CharaUVScobj" bundle into the Temp group, stores each kind's asset
 * and then releases that group.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CharaUVRects : LanritecSingletonMonoBehaviour
{
	// ================================================================================
	// Parameter
	// ================================================================================
	[ SerializeField ]
	[ CheckOnly ]
	private CharaUVData[]	_uvData	= null;


	// シングルトン実装 ---------------------------------------
	public static  CharaUVRects	Instance	= null;


	private string _tagLog	= null;


	// ================================================================================
	// Method Function
	// ================================================================================
	// 開始 --------------------------------------
	private void Awake()
	{
		_tagLog	= GetType().Name;
		
		// A second instance logs an error and destroys its own GameObject, leaving the first
		// Instance in place.
		if ( Instance != null )
		{
			LanritecDebug.LogError( "シングルトン二重起動" , _tagLog );
			
			Destroy( gameObject );
			return;
		}
		
		Instance	= this;
		
		// ------------
		_uvData	= new CharaUVData[ ( int )eUVKind.Num ];

		// ------------
		FinishInitialize();
	}


	// ------------
	public IEnumerator CrLoadScriptableObject()
	{
		// アセットバンドル読み込み
		yield return LanritecAssetBundleLoader.Instance.StartCoroutine( LanritecAssetBundleLoader.CrLoadAssetBundle( "CharaUVScobj" , InterfaceABCache.eGroup.Temp ) );

		var dic	= LanritecAssetBundleLoader.GetAssetDic( "CharaUVScobj" , true );

		string key	= string.Empty;

		foreach ( eUVKind k in Enum.GetValues( typeof( eUVKind ) ) )
		{
			if ( k == eUVKind.Num )
			{
				continue;
			}

			// The key is the kind name plus ".asset", lowercased; for example, UVData_Hero reads
			// "uvdata_hero.asset". A missing key makes the dictionary indexer throw.
			key	= k.ToString() + ".asset";

			_uvData[ ( int )k ]	= ( CharaUVData )dic[ key.ToLower() ];
		}
		

		// Releases the whole Temp group once the asset references have been stored in _uvData.
		LanritecAssetBundleLoader.ReleaseAssetBundle( InterfaceABCache.eGroup.Temp );
	}


	// データ取得 ------------
	public CharaUVData GetUvData( eUVKind kind )
	{
		// Num only counts the kinds and has no slot of its own, so it is rejected and null is
		// returned.
		if ( kind == eUVKind.Num )
		{
			LanritecDebug.LogError( "Num指定は禁止" , _tagLog );
			
			return null;
		}

		return _uvData[ ( int )kind ];
	}


	// 種別 ------------
	public enum eUVKind
	{
		UVData_Hero = 0,
		UVData_Party,
		UVData_Team,

		/// <summary>
		/// Num equals the number of real kinds (3) and sets the size of _uvData.
		/// </summary>
		Num,
	}
	
}
