using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

// 按机器码下发礼品数据
public class GiftManager : MonoBehaviour {
    private static GiftManager _instance = null;
    public const string Key = "+/ACBEDGFIHKJMLONQPSRUTWVYXZacbedgfihkjmlonqpsrutwvyxz";
    public const string Value = "._LydeYoXAuspvwxkOhTZMHCDmfNPVJBtEGUaqIgQzlRFcbijnWSrK";
    private const float k_connection_timeout = 10.0f;
    private string _giftDataURL;
    private Dictionary<char, char> mappingTable = new Dictionary<char, char>();
    private string _userID;
    static string GiftDataFilePath{
        get{
            return Path.Combine(Application.persistentDataPath, "giftData");
        }
    }
    public static GiftManager Instance{
        get{
            if (_instance == null){
                _instance = FindObjectOfType(typeof(GiftManager)) as GiftManager;
            }
            return _instance;
        }
    }

    private bool _isGetNewGiftDataSucceed = false;
    public ArrayList GiftDataList;

    void Awake(){
        for (int i = 0; i < Key.Length; ++i) {
            mappingTable.Add(Value[i],Key[i]);
        }
    }
    void Start() {
        ParseData();
        _userID = GetUserID();
		string localLastChar = _userID.Substring(_userID.Length - 1);
        Logger.log(LOG_TYPE.GiftData, "dirID = " + localLastChar);
		string plaform = string.Empty;
#if UNITY_ANDROID
		plaform = "android";
#elif UNITY_IPHONE
		plaform = "ios";
#endif
        _giftDataURL = string.Format(GameManager.Instance.LateGameConst.GiftDataUrl , plaform , localLastChar , _userID);
        Logger.log(LOG_TYPE.GiftData, "giftDataURL = " + _giftDataURL);
        Logger.log(LOG_TYPE.GiftData, " ==========================  Gift Data Info =========================");
        StartCoroutine(DownLoadGiftData());
    }

    private string GetUserID(){
        string macAddStr = GetUserInfo.GetMacaddress();
        Logger.log(LOG_TYPE.GiftData, "Get Macaddress = " + macAddStr);
        Logger.log(LOG_TYPE.GiftData, " ==========================  Gift Data Info ========================= \nGet Macaddress = " + macAddStr);
        string userID = Utils.Md5Sum(macAddStr + "YOUR_USER_ID_SALT");
        Logger.log(LOG_TYPE.GiftData, "userID = " + userID);
        return userID;
    }

    public IEnumerator DownLoadGiftData() {
        using (WWW www = new WWW(_giftDataURL)){
            yield return StartCoroutine(WwwDone(www));
            if (_updateError != AppManager.UpdateErrorType.NoError)
            {
                Logger.log(LOG_TYPE.GiftData, "==== online update failed. Error = " + _updateError.ToString() + "\turl = " + _giftDataURL);
            }
            else if (!string.IsNullOrEmpty(www.error))
            {
                Logger.log(LOG_TYPE.GiftData, "==== online update failed. Error = " + www.error);
            }
            else if (www.text != null)
            {
                Debug.Log("download success : content = " + www.text);
                Logger.log(LOG_TYPE.GiftData, "==== download success : content = " + www.text);
                bool isVerifySuccess = ParseDataContent(www.text , true);
                if (isVerifySuccess == false){
                    Logger.logError(LOG_TYPE.GiftData , "==== verify data failed !!! : data = " + www.text);
                    yield break;
                }else{
                    Logger.log(LOG_TYPE.GiftData , "==== data verification success ! === ");
                }
                string giftDataContentMD5 = Utils.Md5Sum(www.text + "YOUR_USER_ID_SALT");
                if (GameManager.Instance.PlayerProfile.GiftDataContentMD5 == null || !GameManager.Instance.PlayerProfile.GiftDataContentMD5.Equals(giftDataContentMD5)){
                    GameManager.Instance.PlayerProfile.GiftDataContentMD5 = giftDataContentMD5;
                    _isGetNewGiftDataSucceed = true;
                }else if (GameManager.Instance.PlayerProfile.GiftDataContentMD5 != null && GameManager.Instance.PlayerProfile.GiftDataContentMD5.Equals(giftDataContentMD5)){
                    Logger.logError(LOG_TYPE.GiftData , "download a duplicate gift data , send a request to notify server to remove the data file !");
                    ClearGiftDataFromServer();
                }
                if (_isGetNewGiftDataSucceed){
                    File.WriteAllText(GiftDataFilePath, www.text);
                    Logger.log(LOG_TYPE.GiftData, "save gift data to filePath = " + GiftDataFilePath);
                    GameManager.Instance.Save();     
                    ClearGiftDataFromServer();               
                }
            }
            else
            {
                Logger.log(LOG_TYPE.GiftData, "==== online update failed with no reason. url = " + _giftDataURL);
            }
        }        
    }

    private AppManager.UpdateErrorType _updateError;
    public IEnumerator WwwDone(WWW www)
    {
        Logger.log(LOG_TYPE.GiftData, "==== Loading Gift data from: " + www.url);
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
                Logger.log(LOG_TYPE.GiftData, "==== update error: time out.");
                _updateError = AppManager.UpdateErrorType.TimeOutError;
                yield break;
            }

            yield return null;
        }
        while (!www.isDone && www.progress != 1.0f);

        yield return www;

    }

    bool ParseDataContent(string content , bool isJustVerify)
    {
        bool isSuccess = false;
        try{
            if (!isJustVerify){
                GiftDataList = new ArrayList();
            }
            string giftData = DecryptData(content);
            Hashtable metaData = (Hashtable)MiniJSON.jsonDecode(giftData);
            double timeStamp = (double)metaData["Timestamp"];
            ArrayList giftArray = (ArrayList)metaData["Gift"];
            for (int i = 0; i < giftArray.Count; i++){
                Hashtable giftItemTable = (Hashtable)giftArray[i];
                GiftData giftItem = new GiftData();
                giftItem._productID = (string)giftItemTable["productID"];
                int count = (int)((double)giftItemTable["Count"]);
                giftItem._count = count;
                giftItem._type = (string)giftItemTable["TextType"];
                if (!isJustVerify){
                    GiftDataList.Add(giftItem);
                }
            }
            DebugAllGiftDataInfo();
            isSuccess = true;
        }catch{
            Debug.LogError("error parse gift data ! verify data failed! ");
        }
        return isSuccess;
    }

    void ParseData(){
        if (!File.Exists(GiftDataFilePath)){
            return;
        }
        string loadData = File.ReadAllText(GiftDataFilePath);
        bool isSuccess = ParseDataContent(loadData , false);
        if (isSuccess == false){
            Debug.LogError("[begin]error parse gift data ! start to remove the error data!");
            ClearData();
            Debug.LogError("[end]error parse gift data ! removed the error data!");
        }
    }

    void DebugAllGiftDataInfo()
    {
        if (GiftDataList == null){
            Logger.log(LOG_TYPE.GiftData, " [Gift Data] is null");
            return;
        }
        Logger.log(LOG_TYPE.GiftData, " [Gift Data] count = " + GiftDataList.Count);
        foreach (GiftData Gift in GiftDataList){
            Logger.log(LOG_TYPE.GiftData, string.Format("[Gift Data Item] productID = {0} , count = {1} , textType = {2}",
                                                        Gift._productID,Gift._count, Gift._type));
        }
    }

    [ContextMenu("Clear Gift Data")]
    public void ClearData(){
        if (File.Exists(GiftDataFilePath)){
            if (_isGetNewGiftDataSucceed == false){
                File.Delete(GiftDataFilePath);
                Logger.log(LOG_TYPE.GiftData, "[clear Data from local:] " + GiftDataFilePath + " finished!");
            }            
        }

        if (GiftDataList != null){
            GiftDataList = null;
        }
    }

    string DecryptData(string data){
        char[] charArr = data.ToCharArray();
        string decryptData = string.Empty;
        foreach (char ch in charArr){
            if (mappingTable.ContainsKey(ch)){
                char decryptCh = mappingTable[ch];
                decryptData += decryptCh;
            }
            else{
                decryptData += ch;
            }
        }
        string result = Utils.DecodeBase64("utf-8", decryptData);
        Logger.log(LOG_TYPE.GiftData , "[decrypt Data] " + result);
        return result;
    }

    private void ClearGiftDataFromServer(){
        StartCoroutine(clearServerDataRequest());
    }

	IEnumerator clearServerDataRequest(){
        WWWForm form = new WWWForm(); 
        form.AddField("fid", this._userID);
        form.AddField("game_name", "ew2");
        string clearDataUrl = string.Empty;
        if (AppManager._isStageBuild){
            clearDataUrl = GameManager.Instance.LateGameConst.GiftDataClearUrl_Stage;
        }else{
            clearDataUrl = GameManager.Instance.LateGameConst.GiftDataClearUrl_Live;
        }

        Logger.log(LOG_TYPE.GiftData, "[clear Data url] " + clearDataUrl + ",userID = " + this._userID);
        using (WWW www = new WWW(clearDataUrl , form)){
                yield return www;
                if (!string.IsNullOrEmpty(www.error))
                {
                    Logger.logError(LOG_TYPE.GiftData, "[clear Data error] " + www.error);
                }
                else
                {
                    Logger.log(LOG_TYPE.GiftData, "[clear Data success , get response :] " + www.text);
                }
        }
    }
}
