/*
 * Asks the server for the list of downloadable contents for one timing, parses the JSON reply, and
 * passes each entry to the caller's Callback as either a CSV download entry or an asset bundle
 * entry. CrApiComm adds this component to the GameManager object, stores the callback, sends the
 * timing as a POST field and waits on CrIsDone. OnAnalyzeJson fills _resJson and OnAnalyzeData
 * reads it, so the JSON step has to run first. Entries reach the callback only when every one of
 * them parses, so one bad entry means none are delivered.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

/// <summary>
/// API処理定義
/// DLコンテンツ取得
/// </summary>
public class Api_01001_GetDownloadContents : LanritecApi
							, LanritecApi.LanritecApiCallback
{
	//--------------------------------------
	//	enum
	//--------------------------------------
	/// <summary>
	/// タイミングを表す列挙型
	/// </summary>
	public enum eReqTiming
	{
		/// <summary>
		/// The integer value of the chosen member is sent as the "timing" request field in
		/// CrApiComm.
		/// </summary>
		All = 0,	//全リソース
		Boot = 1,	//起動時
		StdLogin = 2,	//ログイン時
		Tutorial1 = 3,	//チュートリアル前半(※仮)
		Tutorial2 = 4,	//チュートリアル後半(※仮)
	}

	//--------------------------------------
	//	定義
	//--------------------------------------
	/// <summary>
	/// json取得用コールバック（このコンポーネントを参照しているクラス用）
	/// </summary>
	public interface Callback
	{
		/// <summary>
		/// DLコンテンツ情報を追加
		/// </summary>
		/// <param name="dl">コンテンツ情報</param>
		void AddResource(LanritecWWWDlRes.DlList dl);
		/// <summary>
		/// Receives the entries whose type is 2, while AddResource receives those whose type is 1.
		/// </summary>
		void AddResourceAB(LanritecDlRes.ABDlList dlAB);
	}

	/// <summary>
	/// The field names of these classes have to match the response JSON keys, or JsonUtility leaves
	/// the fields unfilled.
	/// </summary>
	[Serializable]
	class ResJson
	{
		//--------------------------------------
		//	レスポンスjson
		//--------------------------------------
		// ================================================
		//  dl_item
		// ================================================
		[Serializable]
		public class HttpBody
		{
			public string error_code;	// エラーコード
			public ApiDef.file_list[] mdc;	// DLコンテンツcsv一式
		}

		/// <summary>
		/// POST引数の型ごとに個別変数を用意する
		/// </summary>
		public HttpBody data_list;
	}

	//--------------------------------------
	//	API
	//--------------------------------------
	/// <summary>
	/// データ解析
	/// </summary>
	void LanritecApi.LanritecApiCallback.OnAnalyzeJson( LanritecApi.LanritecApiRes res )
	{
		// 受け取った結果をjsonに適用
		try {
			// A parse exception is swallowed here, so a failed parse is reported only through the
			// null check below.
			_resJson = JsonUtility.FromJson<ResJson>( res.WwwText );
		}
		catch( System.Exception ){}

		// 受け取ったデータと定義が違う場合はここでエラー
		if( _resJson == null ) {
			res.ErrorCode = 98003001; return;
		}
		if( _resJson.data_list.error_code == null ) {
			res.ErrorCode = 98004001; return;
		}

		// API処理の結果は別に保管しておく
		if( int.TryParse( _resJson.data_list.error_code, out res.ApiResponse ) == false ) {
			// A non-numeric server error code stores -1 as the API response and sets an error code
			// of its own.
			res.ApiResponse = -1;
			res.ErrorCode = 98004002; return;
		}
	}
	
	/// <summary>
	/// データ解析
	/// </summary>
	void LanritecApi.LanritecApiCallback.OnAnalyzeData( LanritecApi.LanritecApiRes res )
	{
		// Entries are gathered into local lists first, so nothing reaches the callback unless the
		// whole list parses.
		List<LanritecWWWDlRes.DlList> dls = new List<LanritecWWWDlRes.DlList>();
		List<LanritecDlRes.ABDlList> dlsAB = new List<LanritecDlRes.ABDlList>();

		//取得レスポンスをパース
		try{
			foreach( ApiDef.file_list entry in _resJson.data_list.mdc ) {
				string tmpSaveFile;
				// Each field is converted in turn, and any failed conversion throws, which sends
				// control to the catch that sets ErrorCode 98005001 for the whole response.
				if( LanritecUtilSmallThings.Str2str( entry.file_name, out tmpSaveFile, false ) == false ) { throw new System.Exception(); }
				int tmpFileSize;
				if( LanritecUtilSmallThings.Str2int( entry.file_size, out tmpFileSize, false ) == false ) { throw new System.Exception(); }
				string tmpHash;
				if( LanritecUtilSmallThings.Str2str( entry.hash, out tmpHash, false ) == false ) { throw new System.Exception(); }
				int tmpCompareContents;
				if( LanritecUtilSmallThings.Str2int( entry.compare_contents, out tmpCompareContents, false ) == false ) { throw new System.Exception(); }
				int tmpCompareDownload;
				if( LanritecUtilSmallThings.Str2int( entry.compare_download, out tmpCompareDownload, false ) == false ) { throw new System.Exception(); }
				string tmpUrl;
				if( LanritecUtilSmallThings.Str2str( entry.url, out tmpUrl, false ) == false ) { throw new System.Exception(); }
				int type;
				if( LanritecUtilSmallThings.Str2int( entry.type, out type, false ) == false ) { throw new System.Exception(); }
				int tmpIsDownload;
				if( LanritecUtilSmallThings.Str2int( entry.is_download, out tmpIsDownload, false ) == false ) { throw new System.Exception(); }

				// The type picks the target: 1 gives a CSV entry, 2 gives an asset bundle entry,
				// and any other value aborts the whole list.
				switch( type ) {
					case 1:	// 静的データCSV
					{
						LanritecWWWDlRes.DlList dl = new LanritecWWWDlRes.DlList();
						dl.url = tmpUrl;
						dl.savePath = tmpSaveFile;
						dl.size = tmpFileSize;
						dl.hash = tmpHash;
						// Any nonzero flag becomes true: for example, compare_contents "0" gives
						// false, while "1" or "2" gives true.
						dl.checkExistResHash = ( tmpCompareContents == 0 ) ? false : true;
						dl.checkDlHash = ( tmpCompareDownload == 0 ) ? false : true;
						dls.Add( dl );
						break;
					}
					case 2:	// アセットバンドル
					{
						LanritecDlRes.ABDlList dlAB = new LanritecDlRes.ABDlList();
						//名称・URL・URLの後ろにハッシュ値とファイルサイズを付けない取得
						dlAB.name = tmpSaveFile;
						dlAB.url = tmpUrl;
						dlAB.size = tmpFileSize;
						dlAB.hash = tmpHash;
						// is_download follows the same rule: 0 gives false and any other number
						// gives true.
						dlAB.is_download = ( tmpIsDownload == 0 ) ? false : true;
						dlsAB.Add( dlAB );
						break;
					}
					default:	// 対象外Type
						throw new System.Exception();
				}
			}
		}catch( System.Exception ) {
			res.ErrorCode = 98005001;
		}

		// Callbacks run only if no error code was set, so after a failure both lists are dropped.
		if( res.ErrorCode == 0 ) {
			//最後にコールバックしておく
			foreach( LanritecWWWDlRes.DlList dl in dls ) {
				_callback.AddResource( dl );
			}
			//最後にコールバックしておく
			foreach( LanritecDlRes.ABDlList dlAB in dlsAB ) {
				_callback.AddResourceAB( dlAB );
			}
		}
		return;
	}
	
	/// <summary>
	/// 通信終了
	/// </summary>
	void LanritecApi.LanritecApiCallback.OnFinish( LanritecApi.LanritecApiRes res )
	{
		// Nothing is done here; results were already delivered from OnAnalyzeData.
		return;
	}
	
	/// <summary>
	/// エラー終了
	/// </summary>
	void LanritecApi.LanritecApiCallback.OnError( LanritecApi.LanritecApiRes res )
	{
		return;
	}
	
	/// <summary>
	/// 起動時の処理
	/// </summary>
	void Awake()
	{
		return;
	}


	//--------------------------------------
	//	処理
	//--------------------------------------
	/// <summary>
	/// コンポーネント追加
	/// </summary>
	public static IEnumerator CrApiComm( Api_01001_GetDownloadContents.Callback callback, Api_01001_GetDownloadContents.eReqTiming timing )
	{
		// A new component is added for each call, and _callback has to be set before the request
		// starts because OnAnalyzeData uses it.
		Api_01001_GetDownloadContents api = GameManager.Instance.gameObject.AddComponent<Api_01001_GetDownloadContents>();
		api._callback = callback;

		Dictionary<string, string> body = new Dictionary<string, string>();
		body [ "timing" ] = ((int)timing).ToString();
		// The component passes itself as the receiver of the analyze and finish callbacks.
		api.StartApiComm( 1001, "resource/get_download_contents", body, api, true, false );
		IEnumerator cr = api.CrIsDone();
		yield return GameManager.Instance.StartCoroutine( cr );
		// Once CrIsDone ends, its last yielded value is yielded again so the calling coroutine can
		// read it.
		yield return cr.Current;
	}

	//--------------------------------------
	//	member
	//--------------------------------------
	ResJson _resJson;
	Callback _callback = null;
}
