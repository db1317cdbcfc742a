/*
 * Registers a new user with a name and region, then stores the returned tid in LanritecApi.Tid.
 * CrApiComm attaches an instance to the GameManager object, sends request 2001 to "user/regist",
 * and waits on CrIsDone. OnAnalyzeJson parses the reply and maps parse or status problems to error
 * codes. OnAnalyzeData then reads the tid from the stored _resJson.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_02001_UserRegist
    : LanritecApi
    , LanritecApi.LanritecApiCallback
{
    /// <summary>
    /// Parsed reply; it is assigned in OnAnalyzeJson and read by OnAnalyzeData.
    /// </summary>
    ResJson _resJson;

    public Api_02001_UserRegist()
    {
    }

    void LanritecApi.LanritecApiCallback.OnAnalyzeJson(LanritecApi.LanritecApiRes res)
    {
        try
        {
            _resJson = JsonUtility.FromJson<ResJson>(res.WwwText);
        }
        catch (System.Exception)
        {
        }
        // Any parse exception is ignored above, which leaves _resJson null and produces 98003001.
        if (_resJson == null)
        {
            res.ErrorCode = 98003001;
            return;
        }
        if (_resJson.data_list.error_code == null)
        {
            res.ErrorCode = 98004001;
            return;
        }
        // A non-numeric status such as "ng" sets ApiResponse to -1 with 98004002. A status of "0"
        // parses to 0 and sets no error code.
        if (!int.TryParse(_resJson.data_list.error_code, out res.ApiResponse))
        {
            res.ApiResponse = -1;
            res.ErrorCode = 98004002;
            return;
        }
    }

    void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
    {
        try
        {
            // Tid is assigned only after Str2str succeeds. A rejected tid therefore leaves the
            // previous LanritecApi.Tid in place and yields 98005001.
            if (LanritecUtilSmallThings.Str2str(_resJson.data_list.tid, out string tid, false) == false)
            {
                throw new System.Exception();
            }
            LanritecApi.Tid = tid;
        }
        catch (System.Exception)
        {
            res.ErrorCode = 98005001;
        }
    }

    void LanritecApi.LanritecApiCallback.OnFinish(LanritecApi.LanritecApiRes res)
    {
    }

    void LanritecApi.LanritecApiCallback.OnError(LanritecApi.LanritecApiRes res)
    {
    }


    void Awake()
    {
    }

    public static IEnumerator CrApiComm( string userName, Define.eRegion region )
    {
        Api_02001_UserRegist api = GameManager.Instance.gameObject.AddComponent<Api_02001_UserRegist>();
        Dictionary<string, string> body = new Dictionary<string, string>();
        body["name"] = userName;
        // The enum is sent as its integer value, so a member with value 2 is sent as "2".
        body["region"] = ((int)region).ToString();
        api.StartApiComm( 2001, "user/regist", body, api, true, true );
        IEnumerator cr = api.CrIsDone();
        yield return GameManager.Instance.StartCoroutine( cr );
        // Passes the last value yielded by CrIsDone to the caller.
        yield return cr.Current;
    }



    [System.Serializable]
    class ResJson
    {
        public HttpBody data_list;
        [System.Serializable]
        public class HttpBody
        {
            public string error_code; // error_code
            public string tid; // tid
        }
    }

}
