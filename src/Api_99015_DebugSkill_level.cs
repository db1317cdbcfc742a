/*
 * Sends a request that sets a skill level and stores the returned skill records through ApiDef.
 * The static coroutine adds a fresh component, which acts as its own callback, and waits until the
 * exchange is done. OnAnalyzeJson parses the reply and turns parse problems into error codes on
 * the response object. OnAnalyzeData then pushes the parsed skills into ApiDef.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Api_99015_DebugSkill_level : LanritecApi, LanritecApi.LanritecApiCallback {
	/// <summary>
	/// 
	/// </summary>
	/// <returns>The api comm.</returns>
	public static IEnumerator CrApiComm(int t_skill_id, int level) {
        // A new component per call gives each request its own _resJson, which starts as null.
        Api_99015_DebugSkill_level api = GameManager.Instance.gameObject.AddComponent<Api_99015_DebugSkill_level>();
		Dictionary<string, string> body = new Dictionary<string, string> ();
        // skill_id is sent only for a nonzero id; level is always sent.
        if (t_skill_id != 0) {
            body["skill_id"] = t_skill_id.ToString();
        }
        body["level"] = level.ToString();
		api.StartApiComm (99015, "debug/skill_level", body, api, true,true);
		// Running CrIsDone and then yielding its Current passes its final value on to whoever
		// waits on this coroutine.
		IEnumerator cr = api.CrIsDone ();
		yield return GameManager.Instance.StartCoroutine (cr);
		yield return cr.Current;
	}
	/// <summary>
	/// 
	/// </summary>
	[System.Serializable]
	private class ResJson {
		public HttpBody data_list;
		[System.Serializable]
		public class HttpBody {
			public string error_code;						
			public ApiDef.t_skill[] skills;
        }
   	}
	/// <summary>
	/// Set by OnAnalyzeJson and read by OnAnalyzeData.
	/// </summary>
	private ResJson _resJson;
    
	/// <summary>
	/// 
	/// </summary>
	/// <param name="res">Res.</param>
	void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
	{		
		//JSON解析		
		try{ 
			// Any parse exception is swallowed, leaving _resJson null so the check below reports
			// it.
			_resJson = JsonUtility.FromJson<ResJson>(res.WwwText);
		} catch(System.Exception ex) {
		}
		if(_resJson==null){
			res.ErrorCode = 98003001;
			return;
		}
		//戻り値判定
    	if (_resJson.data_list.error_code == null)        {
			res.ErrorCode = 98004001;
			return;
		}
		// The out parameter writes the parsed code straight into res.ApiResponse. If parsing
		// fails, it is reset to -1 and an error code is set.
		if(!int.TryParse(_resJson.data_list.error_code,out res.ApiResponse)){			
			res.ApiResponse = -1;
			res.ErrorCode = 98004002;
			return;
		}
	}
    
	/// <summary>
	/// 
	/// </summary>
	/// <param name="res">Res.</param>
	void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
	{
        try {
            // An exception while storing skills becomes error code 98005001 instead of
            // propagating.
            ApiDef.SetValue_t_skill(_resJson.data_list.skills);			        
        } catch (System.Exception e) {
			res.ErrorCode = 98005001;
        }
		//エラー判定
		if(res.ErrorCode!=0){
			return;
		}
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <param name="res">Res.</param>
	void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
	{
	}
	
	/// <summary>
	/// 
	/// </summary>
	/// <param name="res">Res.</param>
	void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
	{
	}
	
	/// <summary>
	/// 
	/// </summary>
	void Awake()
	{
	}
}
