/*
 * Evolves a character through request 5003 to "char/evolution", then applies the returned
 * characters, currencies and items through the ApiDef setters. CrApiComm attaches an instance to
 * the GameManager object, sends the character id under key "char_id", and waits on CrIsDone.
 * OnAnalyzeJson parses the reply and checks its status, and OnAnalyzeData then reads the stored
 * _resJson.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_05003_CharEvolution
    : LanritecApi
    , LanritecApi.LanritecApiCallback
{
    /// <summary>
    /// Parsed reply; it is assigned in OnAnalyzeJson and read in OnAnalyzeData.
    /// </summary>
    ResJson _resJson;

    public Api_05003_CharEvolution()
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
        // The exception above is swallowed, so unparsable text appears only as a null result,
        // giving 98003001.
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
        // "0" gives ApiResponse 0. A non-number gives -1 and 98004002, because TryParse on its own
        // would leave 0.
        if (!int.TryParse(_resJson.data_list.error_code, out res.ApiResponse))
        {
            res.ApiResponse = -1;
            res.ErrorCode = 98004002;
            return;
        }
    }

    void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
    {
        // The setters are applied in order under one catch. If one throws, the earlier ones stay
        // applied, the later ones are skipped, and the result is 98005001.
        try
        {
            // t_char[]
            ApiDef.SetValue_t_char( _resJson.data_list.chars);

            // t_currency[]
            ApiDef.SetValue_t_currency(_resJson.data_list.currencies);

            // t_item[]
            ApiDef.SetValue_t_item(_resJson.data_list.items);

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

    public static IEnumerator CrApiComm( int t_char_id)
    {
        Api_05003_CharEvolution api = GameManager.Instance.gameObject.AddComponent<Api_05003_CharEvolution>();
        Dictionary<string, string> body = new Dictionary<string, string>();
        // The id is sent as its decimal string, so 42 becomes "42".
        body["char_id"] = t_char_id.ToString();
        api.StartApiComm( 5003, "char/evolution", body, api, true, true );
        IEnumerator cr = api.CrIsDone();
        yield return GameManager.Instance.StartCoroutine( cr );
        // Hands the last value yielded by CrIsDone to the caller.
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
            public ApiDef.t_char[] chars; // chars
            public ApiDef.t_currency[] currencies; // currencies
            public ApiDef.t_item[] items; // items
        }
    }

}
