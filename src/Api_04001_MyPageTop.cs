/*
 * Loads the my-page top data and spreads it over shared client state. Most sections go through
 * ApiDef setters, while the news and event URLs, the news id and the friend-multi flag are written
 * straight into DataUserInfo.Data. CrApiComm attaches an instance to the GameManager object, sends
 * request 4001 to "my_page/top" without a body dictionary, and waits on CrIsDone. OnAnalyzeJson
 * parses the reply and checks its status, and OnAnalyzeData reads the stored _resJson afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Api_04001_MyPageTop
    : LanritecApi
    , LanritecApi.LanritecApiCallback
{
    /// <summary>
    /// Parsed reply; it is written in OnAnalyzeJson and consumed in OnAnalyzeData.
    /// </summary>
    ResJson _resJson;

    public Api_04001_MyPageTop()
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
        // Parse exceptions are swallowed above, so unreadable text shows up only as a null result,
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
        // For example, "0" gives ApiResponse 0 with no error code. A non-number gives -1 and
        // 98004002, because TryParse alone would leave 0.
        if (!int.TryParse(_resJson.data_list.error_code, out res.ApiResponse))
        {
            res.ApiResponse = -1;
            res.ErrorCode = 98004002;
            return;
        }
    }

    void LanritecApi.LanritecApiCallback.OnAnalyzeData(LanritecApi.LanritecApiRes res)
    {
        // The setters run in order and share one catch. A failure partway leaves the earlier
        // values applied and the later ones unset, with error 98005001.
        try
        {
            // t_user
            ApiDef.SetValue_t_user( _resJson.data_list.user);

            // t_present[]
            ApiDef.SetValue_t_present_list(_resJson.data_list.presents );

            // t_currency[]
            ApiDef.SetValue_t_currency(_resJson.data_list.currencies);

            // t_char[]
            ApiDef.SetValue_t_char(_resJson.data_list.chars);

            // t_skill[]
            ApiDef.SetValue_t_skill( _resJson.data_list.skills); 

            // t_item[]
            ApiDef.SetValue_t_item(_resJson.data_list.items);

            // t_deck[]
            ApiDef.SetValue_t_deck(_resJson.data_list.deck);

            // news_url
            if (LanritecUtilSmallThings.Str2str(_resJson.data_list.news_url, out DataUserInfo.Data.NewsUrl, false) == false)
            {
                // Reaching this line means Str2str rejected the URL. NewsUrl is an out argument,
                // so it has already been overwritten with whatever Str2str assigned.
                throw new System.Exception();
            }

            // event_url
            if (LanritecUtilSmallThings.Str2str(_resJson.data_list.event_url, out DataUserInfo.Data.EventUrl, false) == false)
            {
                // As with NewsUrl, EventUrl is already written by the time this failure is
                // detected.
                throw new System.Exception();
            }

            // news_id
            if (LanritecUtilSmallThings.Str2int(_resJson.data_list.news_id, out DataUserInfo.Data.NewsId, false) == false)
            {
                // NewsId is likewise written through the out argument before this failure is
                // detected.
                throw new System.Exception();
            }

            // m_banner[]
            ApiDef.SetValueArray_m_banner(_resJson.data_list.banners);

            // tutorial
            ApiDef.SetValue_tutorial_info(_resJson.data_list.tutorial_info);

            // is_friend_multi
            if( LanritecUtilSmallThings.Str2int( _resJson.data_list.is_friend_multi, out DataUserInfo.Data.IsFriendMulti, false) == false)
            {
                // is_friend_multi arrives as a string and is stored as an int. A value that
                // Str2int rejects ends here with 98005001.
                throw new System.Exception();
            }

            // Login rewards are applied last, so any earlier failure skips them.
            ApiDef.SetValue_t_login_reward(_resJson.data_list.login_reward);

        }
        catch (System.Exception)
        {
            res.ErrorCode = 98005001;
        }

        if( res.ErrorCode != 0)
        {
            return;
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

    public static IEnumerator CrApiComm()
    {
        Api_04001_MyPageTop api = GameManager.Instance.gameObject.AddComponent<Api_04001_MyPageTop>();
        // The request carries no body dictionary at all.
        api.StartApiComm( 4001, "my_page/top", null, api, true, true );
        IEnumerator cr = api.CrIsDone();
        yield return GameManager.Instance.StartCoroutine( cr );
        // Hands the last value yielded by CrIsDone to the caller.
        yield return cr.Current;
    }



    /// <summary>
    /// Reply shape for JsonUtility. Scalars such as news_id and is_friend_multi arrive as strings
    /// and are converted in OnAnalyzeData.
    /// </summary>
    [System.Serializable]
    class ResJson
    {
        public HttpBody data_list;
        [System.Serializable]
        public class HttpBody
        {
            public string error_code; // error_code
            public ApiDef.t_user user; // user
            public ApiDef.t_present[] presents; // presents
            public ApiDef.t_currency[] currencies; // currencies
            public ApiDef.t_char[] chars; // chars
            public ApiDef.t_skill[] skills; // skills
            public ApiDef.t_item[] items; // items
            public ApiDef.t_deck[] deck; // deck
            public string friend_num; // friend_num
            public string news_url; // news_url
            public string event_url; // event_url
            public string news_id; // news_id
            public ApiDef.m_banner[] banners; // banners
            public ApiDef.tutorial tutorial_info; // tutorial_info
            public string is_friend_multi; // is_friend_multi
            public ApiDef.t_login_reward[] login_reward; // login_reward
        }
    }

}
