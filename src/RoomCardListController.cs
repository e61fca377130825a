/*
 * Keeps a paged scroll list of joinable online rooms. It pulls Photon's room list, keeps the rooms
 * whose level the player has unlocked and that still have a free seat, and sizes and fills the
 * list from that filtered copy. StartUpdateRoomList rebuilds the list and starts a loop that
 * refreshes right away and then at an interval taken from the game constants. Room-list messages
 * trigger extra one-off refreshes. UpdateRoomCard rewrites _roomsInfo, and FillCardData reads it
 * by index whenever the list asks for an item.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;

public static class MyExtensions {
    /// <summary>
    /// Lazily yields every element exactly once in random order. Each step picks a slot among the
    /// unused positions i..Count-1 of an index array, yields that element, then moves the index at
    /// i into the picked slot so the unused indexes stay ahead. With 3 items, if step 0 picks slot
    /// 2, it yields item 2 and the indexes become [0,1,0].
    /// </summary>
    public static IEnumerable<T> AsRandom<T>(this IList<T> list) {
        int[] indexes = Enumerable.Range(0, list.Count).ToArray();
        for (int i=0; i<list.Count; ++i) {
            var curRand = Random.Range(i, list.Count);
            yield return list[indexes[curRand]];
            indexes[curRand] = indexes[i];
        }
    }
}

public class RoomCardListController : MonoBehaviour
{
	public GameObject _roomCardBoxPrefab;

    public int _roomCountPerPage = 9;
    /// <summary>
    /// When positive, this caps how many rooms the list shows. When negative, it makes
    /// UpdateRoomCard walk the rooms in random order.
    /// </summary>
    private int _randomRoomCount = 0;

    private bool _isLocked = false;
    public bool IsLocked
    {
        get { return _isLocked; }
        set { _isLocked = value; }
    }

    /// <summary>
    /// Seconds between timed refreshes. Zero or less makes the loop refresh once and stop.
    /// </summary>
    private float _refreshTimeInterval = 15.0f;

	private UIPageScrollList _roomlist = null;

    private IList<RoomInfo> _roomsInfo = null;

    public IList<RoomInfo> RoomsInfo
    {
        get { return _roomsInfo; }
    }

    /// <summary>
    /// Kept inactive. UpdateRoomCard only reads Photon's rooms while this is non-null, so before
    /// StartUpdateRoomList or after StopUpdateRoomList every refresh yields an empty list.
    /// </summary>
    private GameObject _roomCardBox = null;
	private RoomCardBoxController _controller = null;

	void Awake()
	{
		_roomlist = this.gameObject.GetComponent<UIPageScrollList>();
		
		_roomsInfo = new List<RoomInfo>();
		
		_refreshTimeInterval = GameManager.Instance.LateGameConst.LOBBY_REFEASH_INTERVAL;
        _randomRoomCount = GameManager.Instance.LateGameConst.GET_RANDOM_ROOMS_COUNT;
	}

    void OnDestroy()
    {
        if (_roomCardBox)
        {
            GameManager.Instance.DestoryObject(_roomCardBox);
            _roomCardBox = null;
            _controller = null;
        }

        _roomsInfo.Clear();

        _roomlist.EventFillData = null;
        _roomlist.EventFreeData = null;
	    _roomlist.ClearList(true);
        _roomsInfo = null;

        StopUpdateRoomList();
    }

    /// <summary>
    /// The loop is stopped by name before it is started, so only one loop runs. Stopping by name
    /// works only because the loop is also started by name.
    /// </summary>
    public void StartUpdateRoomList()
    {
        if(_roomCardBox != null)
            GameObject.Destroy( _roomCardBox );
        
		_roomlist.ClearList(true);
		
		CreateRoomList();

        _roomCardBox = GameObject.Instantiate(_roomCardBoxPrefab) as GameObject;
        _controller =  _roomCardBox.GetComponent<RoomCardBoxController>();		

        _roomCardBox.SetActiveRecursively(false);
		
		StopCoroutine("UpdateRoomCardList");
		StartCoroutine("UpdateRoomCardList");
    }

    /// <summary>
    /// After this, later refreshes find no rooms, because the gating object is gone.
    /// </summary>
    public void StopUpdateRoomList()
    {
        StopCoroutine("UpdateRoomCardList");

        _roomlist.ClearList(true);

        if (_roomCardBox)
        {
            GameManager.Instance.DestoryObject(_roomCardBox);
            _roomCardBox = null;
        }

        _roomlist.ClearList(true);
    }

    IEnumerator UpdateRoomCardListOnce()
    {
        UpdateRoomCard();

        yield break;
    }

    IEnumerator UpdateRoomCardList()
    {
        while (true)
        {
            yield return null;//if don't wait for a frame, the room list may be updated several times

            UpdateRoomCard();

            if (_refreshTimeInterval <= 0.0f)
                yield break;
            else
                yield return new WaitForSeconds(_refreshTimeInterval);
        }
    }

    /// <summary>
    /// A room qualifies only if its LevelID property resolves to level data and both that level's
    /// tower and the level itself are unlocked in the player profile.
    /// </summary>
    bool IsLevelUnlocked( RoomInfo roomInfo )
    {
        string key = NetworkManager.RoomCustomPropertiesType.LevelID.ToString();
        string levelId = roomInfo.customProperties[key].ToString();
        LevelData levelData = null;

        bool found = GameManager.Instance.ResolveLevelData( levelId, out levelData );
		if( found != true )
			return false;
		bool towerUnLocked = GameManager.Instance.PlayerProfile.IsTowerUnLocked(levelData._towerId);
        bool levelUnLocked = GameManager.Instance.PlayerProfile.IsLevelUnLocked(levelData._levelId);
		if( !towerUnLocked || !levelUnLocked )
			return false;

		return true;
    }

    public void UpdateRoomCard()
    {
        _roomsInfo.Clear();

        if (_roomCardBox != null)
        {
            RoomInfo[] roombox = PhotonNetwork.GetRoomList();

            // Random order is used only when the constant is negative. Otherwise rooms keep the
            // order Photon returns.
            if (0 > _randomRoomCount)
            {
                foreach (var item in roombox.AsRandom())
                {
                    bool isAddToList = IsLevelUnlocked( item ) && (item.playerCount < item.maxPlayers);
                    if(isAddToList)
					{
                        _roomsInfo.Add(item);	
                    }
                    else{continue;}
                }
            }
            else
            {
                foreach (var item in roombox)
                {
                    bool isAddToList = IsLevelUnlocked( item ) && (item.playerCount < item.maxPlayers);
                    if(isAddToList)
					{
                        _roomsInfo.Add(item);	
                    }
                    else{continue;}
                }
            }
        }

		if( _roomsInfo.Count > 0 )
		{
			// Resizes only when the count differs, then rebinds every visible item so existing
			// cards show current room data.
			if(_roomsInfo.Count != _roomlist.Count)
			{
                int changedCount;
                // A positive constant caps the item count: 12 eligible rooms with a cap of 9 give
                // 9 items showing _roomsInfo[0..8]. Zero or negative shows them all.
                if (_randomRoomCount > 0)
                {
                    changedCount = _roomsInfo.Count < _randomRoomCount ? _roomsInfo.Count : _randomRoomCount;
                }
                else
                {
                    changedCount = _roomsInfo.Count;
                }

                _roomlist.ResetListCount( changedCount );
            }
			
            _roomlist.RefreshListItems();
		}
		else
		{
			_roomlist.ClearList(true);
		}

        if ( _roomsInfo.Count <= 0 )
            LobbyController.Instance._message.Text = LanguageTextManager.GetString( "IDS_MASSAGE_NO_ROOM_LIST" );
        else
            LobbyController.Instance._message.Text = string.Empty;
	}
	
	//Refreshed from NetworkManager in multiplayer lobby
    void OnReceivedRoomListUpdate()
	{
        // Refreshes immediately instead of waiting for the next timer tick.
        StartCoroutine( UpdateRoomCardListOnce() );
		
	}
	//Refreshed from NetworkManager in multiplayer lobby screen from NetworkManager
	void OnReceivedRoomList()
	{
        StartCoroutine( UpdateRoomCardListOnce() );
	}
	
	/// <summary>
	/// The list is created with the current room count and uses the card prefab as its item
	/// template. It then calls FillCardData for each item it needs bound.
	/// </summary>
	void CreateRoomList()
	{
		_roomlist.Init(_roomsInfo.Count, _roomCardBoxPrefab);
        _roomlist.EventFillData = FillCardData;
        _roomlist.EventFreeData = FreeCardData;
	}

	void FillCardData(IUIListObject itemObject, int itemIndex)
	{
		// Binds a card to the room at the same index. Indexes past the filtered list are left
		// untouched.
		RoomCardBoxController controller = ((IUIObject)itemObject).gameObject.GetComponent<RoomCardBoxController>();
		if( controller != null )
		if(	_roomsInfo.Count > 0 && itemIndex < _roomsInfo.Count)
		{
			controller.SetupRoomCard(_roomsInfo[itemIndex]);			
		}
	}

	void FreeCardData(IUIListObject itemObject, int itemIndex)
	{
	}

    private void swap(ref int[] arr, int i, int j)
    {
        int temp = arr[i];
        arr[i] = arr[j];
        arr[j] = temp;
    }

    private void shuffle(ref int[] arr, int len)
    {
        for (int i = 0; i < len; i++)
        {
            //choose a random index in a deeper section of the array
            swap(ref arr, i, Random.Range(i, len - 1));
        }
    }
}
