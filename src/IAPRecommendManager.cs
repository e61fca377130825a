/*
 * Fetches a per-device record of the player's last and most expensive in-app purchases and keeps
 * the latest copy on disk. A download is first run through ParseDataContent in verify-only mode;
 * if its salted MD5 differs from the one stored in the player profile, the raw text is written to
 * IAPPurchasedDataPath, the game is saved, and ParseData reloads it into _iapPurchaseData. The
 * content is obscured by swapping characters through mappingTable and is then Base64-decoded into
 * JSON. Within this class, the download is started only by DownLoadIAPPurchasedData, a
 * context-menu item.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;


public class IAPRecommendManager : MonoBehaviour {
    private static IAPRecommendManager _instance = null;
    public const string Key = "+/ACBEDGFIHKJMLONQPSRUTWVYXZacbedgfihkjmlonqpsrutwvyxz";
    public const string Value = "._LydeYoXAuspvwxkOhTZMHCDmfNPVJBtEGUaqIgQzlRFcbijnWSrK";
    private const float k_connection_timeout = 10.0f;
    private string _iapPurchasedDataURL;
    /// <summary>
    /// Maps each obscured character to its plain one; it is filled in Awake and read only by
    /// DecryptData.
    /// </summary>
    private Dictionary<char, char> mappingTable = new Dictionary<char, char>();
    private string _userID;
    static string IAPPurchasedDataPath{
        get{
            return Path.Combine(Application.persistentDataPath, "iapPurchasedData");
        }
    }
    /// <summary>
    /// Until a stored file parses, this holds the defaults set in Awake (null IDs, prices of -1 and
    /// _isValid false), so callers should check _isValid before using the values.
    /// </summary>
    public IAPPurchasedData IapPurchaseData{
        get{
            return _iapPurchaseData;
        }
    }
    public static IAPRecommendManager Instance{
        get{
            if (_instance == null){
                // FindObjectOfType returns null when no such component is in the scene, so
                // Instance stays null and repeats the search on each access until one exists.
                _instance = FindObjectOfType(typeof(IAPRecommendManager)) as IAPRecommendManager;
            }
            return _instance;
        }
    }

    /// <summary>
    /// Set true once a download with a new hash is accepted and never reset. After that, every
    /// verified download is saved and reparsed, and ClearData no longer deletes the file.
    /// </summary>
    private bool _isGetNewPurchaseDataSucceed = false;
    private IAPPurchasedData _iapPurchaseData = new IAPPurchasedData();

    void Awake()
    {
        mappingTable = new Dictionary<char, char>();

        // Key drives the loop, so Value must be at least as long; a repeated character in Value
        // would make Add throw ArgumentException and abort Awake.
        for (int i = 0; i < Key.Length; ++i)
        {
            mappingTable.Add(Value[i], Key[i]);
        }

        // Null IDs and prices of -1 mark that no purchase data has been loaded yet; ClearData
        // restores these same values.
        _iapPurchaseData._lastIapID = null;
        _iapPurchaseData._lastIapPrice = -1;
        _iapPurchaseData._mostExpensiveIapID = null;
        _iapPurchaseData._mostExpensiveIapPrice = -1;
        _iapPurchaseData._isValid = false;
    }

    void Start()
    {
    }

    private string GetUserID()
    {
        string macAddStr = GetUserInfo.GetMacaddress();
        Logger.log(LOG_TYPE.IAPPurchasedData,"Get Macaddress = " + macAddStr);
        string userID = Utils.Md5Sum(macAddStr + "YOUR_USER_ID_SALT");
        Logger.log(LOG_TYPE.IAPPurchasedData,"userID = " + userID);
        return userID;
    }

	[ContextMenu("DownLoadIAPPurchasedData")]
    private void DownLoadIAPPurchasedData()
    {
        // The error field is reset only here, so without this a failure left over from an earlier
        // run would make the next download be reported as failed.
        _updateError = AppManager.UpdateErrorType.NoError;
        StartCoroutine(DoDownLoadIAPPurchasedData());
    }
	[ContextMenu("DebugIAPPurchasedData")]
	private void DebugIAPPurchasedData()
	{
        Logger.log(LOG_TYPE.IAPPurchasedData, string.Format("[iap Purchased Data Item] max purchase iapID = {0} , price = {1} ",
		                                                                        	IapPurchaseData._mostExpensiveIapID, IapPurchaseData._mostExpensiveIapPrice));
	}
    private IEnumerator DoDownLoadIAPPurchasedData()
    {
        using (WWW www = new WWW(_iapPurchasedDataURL))
        {
            yield return StartCoroutine(WwwDone(www));
            if (_updateError != AppManager.UpdateErrorType.NoError)
            {
                Logger.log(LOG_TYPE.IAPPurchasedData, "==== online update failed. Error = " + _updateError.ToString() + "\turl = " + _iapPurchasedDataURL);
            }
            else if (!string.IsNullOrEmpty(www.error))
            {
                Logger.log(LOG_TYPE.IAPPurchasedData, "==== online update failed. Error = " + www.error);
            }
            else if (www.text != null)
            {
                Debug.Log("download success : content = " + www.text);
                Logger.log(LOG_TYPE.IAPPurchasedData, "==== download success : content = " + www.text);
                // Verify mode decodes and reads the JSON without touching _iapPurchaseData, so a
                // bad download leaves the current data as it was.
                bool isVerifySuccess = ParseDataContent(www.text, true);               
                if (isVerifySuccess == false)
                {
                    Logger.logError(LOG_TYPE.IAPPurchasedData, "==== verify data failed !!! : data = " + www.text);
                    yield break;
                }else{
                    Logger.log(LOG_TYPE.IAPPurchasedData, "==== data verification success ! === ");
                }
                // Hashing the text with the salt and comparing it to the profile's stored hash
                // decides whether this content is new; a null stored hash counts as new.
                string iapPurchasedDataContentMD5 = Utils.Md5Sum(www.text + "YOUR_USER_ID_SALT");
                if (GameManager.Instance.PlayerProfile.IAPPurchasedDataContentMD5 == null || !GameManager.Instance.PlayerProfile.IAPPurchasedDataContentMD5.Equals(iapPurchasedDataContentMD5))
                {
                    GameManager.Instance.PlayerProfile.IAPPurchasedDataContentMD5 = iapPurchasedDataContentMD5;
                    _isGetNewPurchaseDataSucceed = true;
                }

                if (_isGetNewPurchaseDataSucceed)
                {
                    File.WriteAllText(IAPPurchasedDataPath, www.text);
                    Logger.log(LOG_TYPE.IAPPurchasedData, "save iap recommend data to filePath = " + IAPPurchasedDataPath);
                    GameManager.Instance.Save();
                    // Reading back the file just written is what fills _iapPurchaseData, since the
                    // verify pass kept nothing.
                    ParseData();
                }
            }
            else
            {
                Logger.log(LOG_TYPE.IAPPurchasedData, "==== online update failed with no reason. url = " + _iapPurchasedDataURL);
            }
        }
    }

    private AppManager.UpdateErrorType _updateError;
    public IEnumerator WwwDone(WWW www)
    {
        Logger.log(LOG_TYPE.IAPPurchasedData, "==== Loading iap recommend data from: " + www.url);
        // The timer is restarted each time progress changes, so the ten-second limit measures a
        // stall rather than the length of the whole download.
        AppManager.CountdownTimer timer = new AppManager.CountdownTimer(k_connection_timeout);
        float lastProgress = -1.0f;
        do
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                _updateError = AppManager.UpdateErrorType.NetworkError;
                yield break;
            }
            if (!Mathf.Approximately(www.progress, lastProgress))
            {
                timer.Reset();
                lastProgress = www.progress;
            }
            if (timer.Finished())
            {
                Logger.log(LOG_TYPE.IAPPurchasedData, "==== update error: time out.");
                _updateError = AppManager.UpdateErrorType.TimeOutError;
                yield break;
            }

            // Yields once per frame; the loop ends when the request reports done or its progress
            // reaches exactly 1.
            yield return null;
        }
        while (!www.isDone && www.progress != 1.0f);

        yield return www;

    }

    bool ParseDataContent(string content, bool isJustVerify)
    {
        bool isSuccess = false;
        try
        {
            if (!isJustVerify)
            {
                // A fresh object replaces the old one before decoding, so if a later step throws,
                // the stored data is this new object and _isValid is never set true here.
                _iapPurchaseData = new IAPPurchasedData();
            }
            string purchasedData = DecryptData(content);
			Logger.log(LOG_TYPE.IAPPurchasedData, " [purchased Data] = " + purchasedData);
            Hashtable metaData = (Hashtable)MiniJSON.jsonDecode(purchasedData);
            if (!isJustVerify){
				// Hashtable returns null for a missing key. A missing ID simply becomes null, but
				// a missing price makes the double unboxing throw, which the catch turns into a
				// false result.
				_iapPurchaseData._lastIapID = (string)metaData["last_iap_id"];
				// The cast chain shows numbers arrive as boxed double; unboxing straight to float
				// would throw InvalidCastException, so each price is unboxed as double and then
				// narrowed.
				_iapPurchaseData._lastIapPrice = (float)((double)metaData["last_iap_price"]);
				_iapPurchaseData._mostExpensiveIapID = (string)metaData["biggest_iap_id"];
				_iapPurchaseData._mostExpensiveIapPrice = (float)((double)metaData["biggest_iap_price"]);
				_iapPurchaseData._isValid = true;
            }
            DebugAllIAPPurchasedDataInfo();
            isSuccess = true;

        }
        catch
        {
            Debug.LogError("error parse iap recommend data ! verify data failed! ");
        }
        return isSuccess;
    }
    [ContextMenu("Parse Data")]
    void ParseData()
    {
        if (!File.Exists(IAPPurchasedDataPath)){
            return;
        }
        string loadData = File.ReadAllText(IAPPurchasedDataPath);
        bool isSuccess = ParseDataContent(loadData, false);
        if (isSuccess == false)
        {
            Debug.LogError("[begin]error parse iap purchased data ! start to remove the error data!");
            // ClearData deletes the unreadable file unless a new download was accepted in this
            // session, and resets the fields if they were valid.
            ClearData();
            Debug.LogError("[end]error parse iap purchased data ! removed the error data!");
        }
    }

    void DebugAllIAPPurchasedDataInfo()
    {
		if (IAPPurchasedDataPath == null){
            Logger.log(LOG_TYPE.IAPPurchasedData, " [iap Purchased Data] is null");
			return;
		}

		Logger.log(LOG_TYPE.IAPPurchasedData, string.Format("[iap Purchased Data Item] last purchase iapID = {0} , price = {1} , most expensive purchase iapID = {2} , price = {3} ",
		                                                    	_iapPurchaseData._lastIapID, _iapPurchaseData._lastIapPrice,
		                                                    	_iapPurchaseData._mostExpensiveIapID, _iapPurchaseData._mostExpensiveIapPrice));
    }

    [ContextMenu("Clear IAP Recommend Data")]
    public void ClearData()
    {
        if (File.Exists(IAPPurchasedDataPath)){
			if (_isGetNewPurchaseDataSucceed == false){
            	File.Delete(IAPPurchasedDataPath);
            	Logger.log(LOG_TYPE.IAPPurchasedData, "[clear Data from local:] " + IAPPurchasedDataPath + " finished!");
			}            
        }
		if (_iapPurchaseData._isValid){
			_iapPurchaseData._lastIapID = null;
			_iapPurchaseData._lastIapPrice = -1f;
			_iapPurchaseData._mostExpensiveIapID = null;
			_iapPurchaseData._mostExpensiveIapPrice = -1f;
			_iapPurchaseData._isValid = false;
		}
    }

    string DecryptData(string data)
    {
        char[] charArr = data.ToCharArray();
        string decryptData = string.Empty;
        // Each character found in the table is swapped for its mapped counterpart, and any other
        // character is copied as is; the result is then read as Base64 text that encodes UTF-8.
        foreach (char ch in charArr)
        {
            if (mappingTable.ContainsKey(ch))
            {
                char decryptCh = mappingTable[ch];
                decryptData += decryptCh;
            }
            else
            {
                decryptData += ch;
            }
        }
        string result = Utils.DecodeBase64("utf-8", decryptData);
        Logger.log(LOG_TYPE.IAPPurchasedData, "[decrypt Data] " + result);
        return result;
    }

	void OnApplicationPause(bool pause){
		
	}
}
