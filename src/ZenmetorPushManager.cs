/*
 * Registers this device with a push-notification server. Start launches a coroutine that waits for
 * a device token, then posts a payload built by PushData to the stage or live URL and logs the
 * reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZenmetorPushManager : MonoBehaviour {
	private static ZenmetorPushManager _instance = null;
	public static ZenmetorPushManager Instance
	{
		get{
						if (_instance == null){
								_instance = FindObjectOfType(typeof(ZenmetorPushManager)) as ZenmetorPushManager;
						}
						return _instance;
				}
	}

	[ContextMenu("testPushData")]
	private void testPushData(){
		RegisterDeviceInfoToPushServer();
	}
	// Use this for initialization
	public void Start () {
        RegisterDeviceInfoToPushServer();
	}

	/// <summary>
	/// Each call starts its own coroutine, so running the context-menu test after Start sends a
	/// second registration.
	/// </summary>
	public void RegisterDeviceInfoToPushServer(){
        StartCoroutine(DoRequestPushRegister());
	}

	IEnumerator DoRequestPushRegister(){

        // Polls once a second with no limit, so if a device token never arrives the coroutine
        // keeps waiting and never posts.
        while (PushNotifications.GetInstance() == null || PushNotifications.GetInstance().GetDeviceToken() == null){
            yield return new WaitForSeconds(1);
        }
        
        WWWForm form = new WWWForm(); 
        string strUrl_Stage = GameManager.Instance.LateGameConst.registerPush_Url_Stage;
        string strUrl_Live = GameManager.Instance.LateGameConst.registerPush_Url_Live;
        string strUrl = string.Empty;
        if (AppManager._isStageBuild){
            strUrl = strUrl_Stage;
        }else{
            strUrl = strUrl_Live;
        }
        PushData pushData = new PushData();
        string data = pushData.GenPushData();
		Debug.Log("register push : " + strUrl + ", post data = " + data);
		Logger.log(LOG_TYPE.PushData, "[gen push data] : " + data);
        // The whole generated payload goes in a single form field named data, posted with the
        // form.
        form.AddField("data" , data); 
        using (WWW www = new WWW(strUrl, form)) { 
            Debug.Log("[register push] : SEND REQUEST");
            yield return www;
            // Failures are only logged; nothing retries the registration.
            if (!string.IsNullOrEmpty(www.error)){
                Logger.logError(LOG_TYPE.PushData,"[register push error] " + www.error);
                Debug.Log("[register push error] " + www.error);
            }else{
				Logger.log(LOG_TYPE.PushData , "[register push , get response :] " + www.responseHeaders.ToStringFull());
                Logger.log(LOG_TYPE.PushData , "[register push , get response :] " + www.text);
				Debug.Log("[register push , get response Header:] " + www.responseHeaders.ToStringFull());
				Debug.Log("[register push , get response :] " + www.text);
            }
        }
	}
}
