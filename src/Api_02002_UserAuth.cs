/*
 * Authenticates the user, stores the returned session id in LanritecApi.Sid, and applies the login
 * rewards and entry-point scenes through ApiDef. CrApiComm attaches an instance to the GameManager
 * object, sends request 2002 to "user/auth" with an empty body, and waits on CrIsDone.
 * OnAnalyzeJson parses and checks the reply, and OnAnalyzeData reads the stored _resJson. When the
 * session id differs from the stored one, a first-login flag is saved to player preferences before
 * the new id is kept.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_02002_UserAuth
    : LanritecApi
    , LanritecApi.LanritecApiCallback
{
    ResJson _resJson;

    public Api_02002_UserAuth()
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
        // A null value here means the text could not be parsed, because the exception above is
        // swallowed.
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
        // TryParse writes 0 when it fails, hence the explicit -1 alongside 98004002.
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
            if (LanritecUtilSmallThings.Str2str(_resJson.data_list.session.session_id, out string sid, false) == false)
            {
                throw new System.Exception();
            }
            // An empty session id is rejected in the same way as a failed read, giving 98005001.
            if( sid == string.Empty)
            {
                throw new System.Exception();
            }

            // These setters run before the session comparison. If either one throws, Sid and the
            // first-login flag are left untouched.
            ApiDef.SetValue_t_login_reward(_resJson.data_list.login_reward);
            ApiDef.SetValueArray_m_scene_EntryPoint(_resJson.data_list.entry_point);

            // Sid is assigned only after PlayerPrefs.Save, so the flag is persisted before the new
            // session is recorded. A repeated session id changes neither.
            if (LanritecApi.Sid != sid)
            {
                PlayerPrefsMgr.SetBool(PlayerPrefsMgr.eKey.HomeFirstLogin, true);
                PlayerPrefs.Save();
                LanritecApi.Sid = sid;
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

    public static IEnumerator CrApiComm( string pushID)
    {
        Api_02002_UserAuth api = GameManager.Instance.gameObject.AddComponent<Api_02002_UserAuth>();
        Dictionary<string, string> body = new Dictionary<string, string>();
        // The request is sent with an empty body dictionary rather than null.
        api.StartApiComm( 2002, "user/auth", body, api, true, true );
        IEnumerator cr = api.CrIsDone();
        yield return GameManager.Instance.StartCoroutine( cr );
        // Yields the last value CrIsDone produced, so the caller receives it.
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
            public ApiDef.t_session session; // session
            public ApiDef.t_login_reward[] login_reward; // t_login_reward
            public ApiDef.m_scene entry_point; // m_scene
        }
    }

}
