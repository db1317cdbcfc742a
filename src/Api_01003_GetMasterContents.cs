/*
 * Requests the server's master-data contents and records the returned master version and per-table
 * hashes into DataMaster. CrApiComm attaches a new instance to the GameManager object, starts
 * request 1003 with the table name under key "t", and waits on CrIsDone. OnAnalyzeJson parses the
 * reply into _resJson and turns parse or status problems into error codes. OnAnalyzeData then
 * reads _resJson, so it depends on OnAnalyzeJson having stored a result first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_01003_GetMasterContents
    : LanritecApi
    , LanritecApi.LanritecApiCallback
{
    /// <summary>
    /// Parsed reply; it is set only by OnAnalyzeJson and read afterwards by OnAnalyzeData.
    /// </summary>
    ResJson _resJson;

    public Api_01003_GetMasterContents()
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
        // The parse exception above is swallowed, so a null result is the only sign of unreadable
        // text, and it gives 98003001.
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
        // int.TryParse writes 0 when it fails, so ApiResponse is forced to -1. For example, "0"
        // gives 0 with no error code, while "x" gives -1 and 98004002.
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
            // DataMaster.Version is an out argument, so it is overwritten even when Str2int
            // returns false. The throw then turns that failure into 98005001.
            if (LanritecUtilSmallThings.Str2int(_resJson.data_list.version, out DataMaster.Version, false) == false)
            {
                throw new System.Exception();
            }


            foreach (var item in _resJson.data_list.hash_list)
            {
                // Hashes are stored by table name through the indexer. If the loop throws partway,
                // the version and the hashes before the failure stay written.
                DataMaster.HashMasterTbl[item.name] = item.hash;
            }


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

    public static IEnumerator CrApiComm( string tableName = "")
    {
        Api_01003_GetMasterContents api = GameManager.Instance.gameObject.AddComponent<Api_01003_GetMasterContents>();
        Dictionary<string, string> body = new Dictionary<string, string>();
        body["t"] = tableName;
        api.StartApiComm( 1003, "resource/get_master_contents", body, api, true, true );
        IEnumerator cr = api.CrIsDone();
        yield return GameManager.Instance.StartCoroutine( cr );
        // Hands the last value yielded by CrIsDone to the caller as this coroutine's final value.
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
            public string version; // version
            public ApiDef.master_hashtable[] hash_list; // hash_list
        }
    }

}
