using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Text;

public class ServerRequest : MonoBehaviour
{

    /// <summary>
    /// Each member's integer value indexes API_PATHS, so the two lists must stay in the same order;
    /// for example item_pay, value 13, posts to api/pay/android.
    /// </summary>
    public enum eApi
    {

        start_up = 0,


        //ユーザー関連
        user_show,
        user_update,

        //ルート関連
        user_route_show,
        user_route_update,// 獲得
        user_route_open,// 開放

        //アルバム関連
        user_album_open,// 開放
        user_album_show,

        invite_show,
        invite_received,

        share_show,
        share_received,

        item_list,
        item_pay,
       
        MAX
    }

    private bool IS_DEBUG = false;

    /// <summary>
    /// Both callbacks get the API and the parsed reply, or null when no reply was parsed.
    /// ApiCallbackEx also gets the index given to SetParam, so one handler can tell concurrent
    /// requests apart.
    /// </summary>
    public System.Action<eApi, JSONObject> ApiCallback = null;
    public System.Action<eApi, JSONObject, int> ApiCallbackEx = null;

    private eApi m_eCurApi;
    
    private static string[] API_PATHS = {
                                            "api/startup",    //0
                                            "api/user/show",
                                            "api/user/update",  //2
                                            "api/route/show", 
                                            "api/route/update",  //4
                                            "api/route/open",
                                            "api/album/open",  //6
                                            "api/album/show" , 
                                            "api/invite/show" ,  //8
                                            "api/invite/received" ,
                                            "api/share/show" ,  //10
                                            "api/share/received" ,
                                            "api/item/list" ,  //12
                                            "api/pay/android" ,
                                            "api/pay/ios" ,  //14
                                        };

    private WWWForm m_pParam = null;

    private bool m_bCommonInfo = true;

    private bool m_bUnescape = true;    //日本語関係文字を変換するか
    private bool m_bUseConnectingPopup = false;

    private int m_sSendIndex = 0;           //送信時に振られたインデックス　複数同時送信時に使う　0は使用しない

    /// <summary>
    /// Must run before Start, which reads these fields once. With a null form, Start only logs a
    /// warning, and no request is sent and no callback fires.
    /// </summary>
    public void SetParam(eApi api, WWWForm param , bool commonInfo = true , bool unescape = true , bool useConnectingPopup = false, int index = 0 )
    {
        m_eCurApi = api;
        m_pParam = param;

        m_bCommonInfo = commonInfo;
        m_bUnescape = unescape;
        m_bUseConnectingPopup = useConnectingPopup;

        m_sSendIndex = index;
    }

    void Start()
    {
        if (m_pParam == null)
        {
            Debug.LogWarning("server request param is null...");
            return;
        }

        // Adds uid, application_id, language and os to the caller's form, and uses ja as the
        // language until game data is loaded.
        if (m_bCommonInfo)
        {
            m_pParam.AddField( "uid" , SystemInfo.deviceUniqueIdentifier );
            m_pParam.AddField( "application_id", GameConfig.application_id);
            if ( GameDataManager.GameDatas == null )
            {
                m_pParam.AddField( "language" , "ja" );
            }
            else
            {
                m_pParam.AddField( "language" , GameDataManager.GameDatas.select_lang );
            }

            m_pParam.AddField( "os", SystemInfo.operatingSystem );
        }

        if ( m_bUseConnectingPopup )
        {
            PopupController.CreateConnectingPopup();
        }
        

        StartCoroutine(requestWWW());
    }


    private IEnumerator requestWWW()
    {
        int sApiIndex = (int)m_eCurApi;

        // CurrentServer picks the base URL, and the API path is appended with no separator added.
        string pUrl = ( GameDataManager.CurrentServer == GameDataManager.eServer.DEV_SERVER ) == true ? 
                            GameConfig.dev_server_path : GameConfig.release_server_path;

        pUrl = pUrl + API_PATHS[ sApiIndex ];

        if ( IS_DEBUG)
        {
            string debugstr = string.Format("url = {0}\npost param = {1}" , pUrl , Encoding.UTF8.GetString( m_pParam.data ) );

            Debug.Log( debugstr );
        }

        var www = new WWW( pUrl , m_pParam);

        // Waits until the request finishes or sixty seconds pass. The reply is parsed only when
        // isDone is true, so if neither an error nor completion is reported, pRet stays null and
        // the callers get null.
        yield return StartCoroutine( responceCheckForTimeOutWWW( www , 60.0f ) );

        JSONObject pRet = null;

        if (www.error != null)
        {
           
            // The code comes from searching the error text for 403 and 500, and 500 wins if both
            // appear. Only 500 gets its own label; every other error, 403 included, uses the
            // second label, and the popups appear only when m_bUseConnectingPopup is set.
            int sErrorCode = 0;

            var pErrorText = www.error;
            if ( pErrorText.IndexOf( "403") != -1 )
            {
                sErrorCode = 403;
            }

            if (pErrorText.IndexOf("500") != -1)
            {
                sErrorCode = 500;
            }

            //文字列の検索を行う

            Debug.Log(pErrorText);

            //ここでエラー処理もやる
            switch (sErrorCode)
            {
                case 500:

                    if ( m_bUseConnectingPopup )
                    {
                        Hashtable args = new Hashtable();

                        var pErrorMsg = string.Format("server error\n\n{0}\n{1}" , CommonResourceManager.GetLabelText("label_server_error_1") , pErrorText);

                        args.Add("message_text", pErrorMsg);

                        Debug.Log( pErrorMsg );
                        PopupController.CallPopup(PopupController.ePopup.MessagePopup, args);
                    }

                    break;

                default:

                    if ( m_bUseConnectingPopup )
                    {
                        Hashtable args = new Hashtable();

                        var pErrorMsg = string.Format("server error\n\n{0}\n{1}" , CommonResourceManager.GetLabelText("label_server_error_2") , pErrorText);

                        args.Add("message_text", pErrorMsg);

                        Debug.Log( pErrorMsg );
                        PopupController.CallPopup(PopupController.ePopup.MessagePopup, args);
                    }

                    break;
            }
        }
        else if (www.isDone)
        {
            if (IS_DEBUG)
            {
                Debug.Log("request success!!" + www.text);
            }

            string pStr = www.text;

            if (m_bUnescape)
            {
                pStr = Regex.Replace(pStr, @"(?<!\\)((?:\\\\)*)\\u([0-9a-fA-F]{4})", m => m.Groups[1].Value + (char)System.Convert.ToInt32(m.Groups[2].Value, 16));
            }

            pRet = new JSONObject(pStr);

            //タイムスタンプの更新
            try
            {
                // Any exception here, such as long.Parse rejecting a non-numeric timestamp, is
                // swallowed so the reply is still dispatched.
                var pTimeStamp = pRet["timestamp"].str;
                TimeManager.Instance.UpdateTime( long.Parse( pTimeStamp ) );
            }
            catch
            {

            }
        }
        
        www.Dispose();
		StopCoroutine( "responceCheckForTimeOutWWW");
        // The connecting popup is closed here whatever the outcome; after a timeout it has already
        // been closed.
        if ( m_bUseConnectingPopup )
        {
            PopupController.CloseConnectingPopup();
        }

        if ( pRet != null )
        {
            var pStatus = pRet[ "status" ].str;

            // The statuses error, 2, 5, 8 and 9 end without any callback. Status 4 and status 99
            // set global flags before calling back, and any other status calls back normally.
            switch( pStatus )
            {
                case "error":
                    break;

                case "2":
                case "5":
                    break;

                case "4":
                    //アプリのバージョンが古い。更新してくださいのエラー。
                    GameDataManager.ForcedUpdate = true;

                    if ( ApiCallback != null )
                    {
                        ApiCallback( m_eCurApi , pRet );
                    }

                    if (ApiCallbackEx != null)
                    {
                        ApiCallbackEx(m_eCurApi, pRet , m_sSendIndex);
                    }

                    break;

                case "8":
                    break;

                case "9":
                    break;
                    
                case "99":

                    // Stores the reply's maintenance block in shared game data.
                    GameDataManager.MaintenanceNow = true;
                    GameDataManager.MaintenanceInfo = pRet[ "maintenance" ];

                    //メンテに入りました。情報取得　メンテ時はアプリが完全に飲まないようにする

                    if (ApiCallback != null)
                    {
                        ApiCallback(m_eCurApi, pRet);
                    }

                    if (ApiCallbackEx != null)
                    {
                        ApiCallbackEx(m_eCurApi, pRet, m_sSendIndex);
                    }

                    break;

                default:
                    
                    if (ApiCallback != null)
                    {
                        ApiCallback(m_eCurApi, pRet);
                    }

                    if (ApiCallbackEx != null)
                    {
                        ApiCallbackEx(m_eCurApi, pRet, m_sSendIndex);
                    }

                    break;
            }

        }
        else
        {
            // With no parsed reply, the callbacks still fire with null.
            if (ApiCallback != null)
            {
                ApiCallback( m_eCurApi , pRet );
            }

            if (ApiCallbackEx != null)
            {
                ApiCallbackEx(m_eCurApi, null, m_sSendIndex);
            }
        }

        // Once a request finishes, the GameObject is destroyed, so each component serves a single
        // request.
        Destroy(this.gameObject);
    }

    /// <summary>
    /// ウェイトチェッカー
    /// </summary>
    /// <param name="www"></param>
    /// <returns></returns>
    private IEnumerator responceCheckForTimeOutWWW(WWW www , float timeOut )
    {
        // Uses Time.time, which is scaled game time, so the timeout does not advance while
        // timeScale is zero.
        float requestTime = Time.time;
        while (false == www.isDone)
        {
            var fWaitTimer = Time.time - requestTime;
            if (fWaitTimer < timeOut)
            {
                yield return null;
            }
            else // タイムアウト
            {
                if (IS_DEBUG)
                {
                    Debug.Log("TimeOut!!");
                }

                // On timeout, the popup flow replaces the connecting popup with a failure message,
                // and closing that message loads the Home scene; without popups, the wait simply
                // ends.
                if ( m_bUseConnectingPopup )
                {
                    PopupController.CloseConnectingPopup();

                    Hashtable args = new Hashtable();

                    args.Add("message_text", CommonResourceManager.GetLabelText("label_connection_failure"));
                    
                    PopupController.CallPopup(PopupController.ePopup.MessagePopup, args , OnCloseTimeoutMessagePopup );
                }
                
                break;
            }
        }
        if (IS_DEBUG)
        {
            Debug.Log("request done...");
        }

        yield return null;
    }

    void OnCloseTimeoutMessagePopup()
    {
        Application.LoadLevel("Home");
    }

}
