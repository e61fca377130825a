/*
 * Keeps the shop configuration loaded and refreshed in the background, and answers lookups by
 * device language and by store id. Awake publishes the instance and starts a polling coroutine
 * that calls LoadStoreData, which tries the update server, then the device cache, then the bundled
 * streaming-assets copy, each through WwwDone. WwwDone reports failure through the shared
 * _updateError field, which LoadStoreData clears before each download and reads after it. Lookups
 * need _storeDataConfig, which is null while a load is running or after every source failed, as
 * IsReady shows.
 */
using System.Collections;
using UnityEngine;
using System;
using IO = System.IO;
       
[Serializable]
public class StoreDataPair {
    public string key;
    public StoreDataList _storeDataList;
}
	
public class StoreDataConfig : ScriptableObject {
    public StoreDataList _globalStoreDataList;
    public StoreDataPair[] _StoreDataPairTable;
}

public class StoreDataManager : MonoBehaviour {
    const string k_store_bundle_name = "056a68f";
    const float k_connection_timeout = 10.0f; // seconds
    
    private static StoreDataManager _instance = null;
    public  static StoreDataManager Instance { get { return _instance; }}
    void OnDestroy() { _instance = null; }
    
    void Awake()  { _instance = this; StartCoroutine(DoBackgroundLoad ()); }
    public bool IsReady { get { return _storeDataConfig != null;}}
    void Start() 
    {
		
    }
	
	/// <summary>
	/// Compares case-insensitively, and the first matching key wins; with no match it falls back to
	/// the global list. It requires IsReady to be true.
	/// </summary>
	public StoreDataList GetStoreDataListByLang()
	{
		string curLang = LanguageTextManager.CurSystemLang;
		foreach(StoreDataPair p in _storeDataConfig._StoreDataPairTable)	
		{
			if(p.key.ToUpper().Equals( curLang.ToUpper()))
				return p._storeDataList;
		}
		return _storeDataConfig._globalStoreDataList;
	}

	/// <summary>
	/// Scans the list for the current language in order and returns null when no entry has this id.
	/// </summary>
	public StoreData GetStoreData(string storeId)
	{
		StoreDataList sdlist = GetStoreDataListByLang();
		foreach(StoreData sd in sdlist._dataTable)
		{
			if(sd.Id == storeId)
				return sd;
		}
		return null;
	}

    public int _updateCheckPeriod = 600; // seconds
    public int _developmentUpdateCheckPeriod = 30; // seconds
    
    public StoreDataConfig _storeDataConfig;	
    public StoreIconList _iconList;	
    private DateTime _lastUpdateCheck;
    private bool _isFirstRun = true;
    private AppManager.UpdateErrorType _updateError;

    
    public IEnumerator DoBackgroundLoad ()
    {
        while ( true )
        {
            // _lastUpdateCheck starts at DateTime.MinValue, so the first pass always passes the
            // period test if the network is reachable. _isFirstRun is cleared either way, so after
            // an offline start, checks happen only during COMBAT. With the release values (600 s
            // period, 60 s poll), a reload happens at most every ten minutes.
            if ( _isFirstRun || GameManager.Instance.CurrentState == GameManager.State.COMBAT )
            {
                DateTime now = DateTime.UtcNow;
                TimeSpan lastCheckPeriod = now - _lastUpdateCheck;
                if ( lastCheckPeriod > TimeSpan.FromSeconds( Debug.isDebugBuild ? _developmentUpdateCheckPeriod : _updateCheckPeriod ) && Application.internetReachability != NetworkReachability.NotReachable )
                {
                    _lastUpdateCheck = now;
                    yield return StartCoroutine( LoadStoreData() );
                }
                
                _isFirstRun = false;
            }
            
            yield return new WaitForSeconds( Debug.isDebugBuild ? 5.0f : 60.0f );
        }
    }
    
    private IEnumerator LoadStoreData ()
    {
        if ( AppManager.Instance == null || !AppManager.Instance.BundlesEnabled )
            yield break;
        
        // Clearing this first makes IsReady false for the whole reload.
        _storeDataConfig = null;
        
        string bundleUrl = AppManager.Instance.UpdateUrl + "/" + BundleFileName;
        string cacheFileName = IO.Path.Combine( Application.temporaryCachePath, BundleFileName );
        
        // attempt to load from the server
        _updateError = AppManager.UpdateErrorType.None;
        
        using ( WWW www = new WWW( bundleUrl ) )
        {
            yield return StartCoroutine( WwwDone( www ) );
            
            if ( _updateError != AppManager.UpdateErrorType.None )
            {
                Logger.log( LOG_TYPE.StoreData, "==== online update failed. Error = " + _updateError + "\turl = " + bundleUrl );
            }
            else if ( !string.IsNullOrEmpty ( www.error ) )
            {
                Logger.log( LOG_TYPE.StoreData, "==== online update failed. Error = " + www.error );
            }
            else if ( www.assetBundle != null )
            {				
                _storeDataConfig = www.assetBundle.Load( "StoreDataConfig" ) as StoreDataConfig;
                
                // FileMode.Create overwrites the previous cache, so the cache always holds the
                // last bundle that downloaded successfully.
                IO.FileStream fs = new IO.FileStream(cacheFileName, IO.FileMode.Create);
                fs.Write(www.bytes, 0, www.bytes.Length);
                fs.Close();
                
                // Passing false frees the bundle but keeps the loaded config asset alive.
                www.assetBundle.Unload( false );
                
                Logger.log( LOG_TYPE.StoreData, "==== online update succeeded. File saved to " + cacheFileName );
                // Leaves early so that a server success skips the local fallback.
                yield break;
            }
            else
            {
                Logger.log( LOG_TYPE.StoreData, "==== online update failed with no reason. url = " + bundleUrl );
            }
        }
        
        // online update failed - use anyway available on device
        
        // check local cache for offline update
        if ( !IO.File.Exists( cacheFileName ) )
        {
            // no cache - load from streaming assets
            bundleUrl = IO.Path.Combine(Application.streamingAssetsPath, BundleFileName);
            if ( !bundleUrl.Contains( "://" ) )
                bundleUrl = "file://" + bundleUrl;
        }
        else
        {
            // The cache is a local path, so it needs the file scheme for WWW; the streaming-assets
            // path above gets it only when it has no scheme of its own.
            bundleUrl = "file://" + cacheFileName;
        }
        
        _updateError = AppManager.UpdateErrorType.None;
        
        using ( WWW www = new WWW( bundleUrl ) )
        {
            yield return StartCoroutine( WwwDone( www ) );
            
            if ( _updateError != AppManager.UpdateErrorType.None )
            {
                Logger.log( LOG_TYPE.StoreData, "==== local update failed. Error = " + _updateError );
            }
            else if ( !string.IsNullOrEmpty ( www.error ) )
            {
                Logger.log( LOG_TYPE.StoreData, "==== local update failed: Error = " + www.error );
            }
            else if ( www.assetBundle != null )
            {
                _storeDataConfig  = www.assetBundle.Load( "StoreDataConfig" ) as StoreDataConfig;
                
                www.assetBundle.Unload( false );
                
                Logger.log( LOG_TYPE.StoreData, "==== local update OK." );
            }
        }
        
        if(_storeDataConfig == null)
        {
            Logger.logError( LOG_TYPE.StoreData, "==== error: load from cache failed." );
        }
    }
    
    public IEnumerator WwwDone ( WWW www )
    {
        Logger.log ( LOG_TYPE.StoreData, "==== Loading Store data from: " + www.url );
        
        // The timer restarts whenever progress moves (see below), so the 10 s limit applies to a
        // stall, not to the whole download.
        var timer = new AppManager.CountdownTimer( k_connection_timeout );
        
        float lastProgress = -1.0f;
        
        do
        {
            if ( !string.IsNullOrEmpty ( www.error ) )
            {
                _updateError = AppManager.UpdateErrorType.ConnectionError;
                yield break;
            }
            
            if ( !Mathf.Approximately ( www.progress, lastProgress ) )
            {
                timer.Reset();
                lastProgress = www.progress;
            }
            
            if ( timer.Finished() )
            {
                Logger.log ( LOG_TYPE.StoreData, "==== update error: time out." );
                _updateError = AppManager.UpdateErrorType.ConnectionTimeout;
                yield break;
            }
            
            yield return null;
        }
        while ( !www.isDone && www.progress != 1.0f );

        // Yielding the WWW waits until it finishes before the caller reads bytes or assetBundle.
        yield return www;
    }

    /// <summary>
    /// Appends the app version with its dots removed, e.g. 1.2.3 gives the constant plus _123, or
    /// _none when there is no build info, so each app version uses its own server and cache file.
    /// </summary>
    private string BundleFileName
    { get { return k_store_bundle_name + ( AppManager.Instance.BuildInfo == null ? "_none" : '_' + AppManager.Instance.BuildInfo.AppVersion.Replace( ".", String.Empty ) ); } }
}
