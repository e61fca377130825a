/*
 * One entry in the room browser. SetupRoomCard copies a RoomInfo's name and custom properties onto
 * the card and returns whether the room should be offered: false on a PHOTON_FLG mismatch, an
 * unresolved level, a locked tower or level, or a full room. OnJoin joins the stored room name
 * with the stored GUID in PURE_PHOTON_MODE.
 */
using UnityEngine;

public class RoomCardBoxController : MonoBehaviour
{
	/// <summary>
	/// _roomID and guid are filled by SetupRoomCard and read by OnJoin.
	/// </summary>
	private string _roomID;
	private string guid;
	
	//For display
	public SpriteText _roomName;
	public SpriteText _levelName;
    public SpriteText _stageName;
    public SpriteText _membersInfo;
	public UIButton _joinButton;
	public SpriteText _playerLevelText;

	public Transform _titleIconAnchor;


	//Control
	private bool _isLocked;	//Avoid no room situation

    public bool IsLocked
    {
        get { return _isLocked; }
        set { _isLocked = value; }
    }

    void Awake()
    {
        _joinButton.Text = LanguageTextManager.GetString("IDS_JOIN");
		// Cleared as the card is made, before the list fills it in that frame.
		_roomName.Text = string.Empty;
        _stageName.Text = string.Empty;
        _levelName.Text = string.Empty;
        _membersInfo.Text = string.Empty;
	}
	
	// Update is called once per frame
	void Update()
	{
	}

	//Panel manage
	public bool SetupRoomCard(RoomInfo roomInfo)
	{
		//Basic info
		_roomID = roomInfo.name;
		// The room name goes through GetPlayerNameFull, the same call the player cards use for
		// player names.
		_roomName.Text = NetworkManager.Instance.GetPlayerNameFull(roomInfo.name);

        NetworkManager.RoomCustomPropertiesType custTag = NetworkManager.RoomCustomPropertiesType.INVALID;
        string lvID = string.Empty;
        string playerLv = string.Empty;

        foreach (string key in roomInfo.customProperties.Keys) {
            custTag = NetworkManager.RoomCustomPropertiesType.INVALID;
            if (key == NetworkManager.RoomCustomPropertiesType.LevelID.ToString()) {
                custTag = NetworkManager.RoomCustomPropertiesType.LevelID;
            }
            else if (key == NetworkManager.RoomCustomPropertiesType.PLAYER_LV.ToString()) {
                custTag = NetworkManager.RoomCustomPropertiesType.PLAYER_LV;
            }
			else if (key == NetworkManager.RoomCustomPropertiesType.GUID.ToString()) {
				custTag = NetworkManager.RoomCustomPropertiesType.GUID;
			}
			else if (key == NetworkManager.RoomCustomPropertiesType.PHOTON_FLG.ToString()) {
				custTag = NetworkManager.RoomCustomPropertiesType.PHOTON_FLG;
			}
			else if (key == NetworkManager.RoomCustomPropertiesType.CONNECT_STATUS.ToString()) {
				custTag = NetworkManager.RoomCustomPropertiesType.CONNECT_STATUS;
			}
			else if (key == NetworkManager.RoomCustomPropertiesType.Title.ToString()) {
				custTag = NetworkManager.RoomCustomPropertiesType.Title;
			}

            // ToString is used, so values of any type are accepted here.
            string customPropertiesValue = roomInfo.customProperties[key].ToString();
            switch (custTag) {
            case NetworkManager.RoomCustomPropertiesType.LevelID:
                lvID = customPropertiesValue;
                break;
            case NetworkManager.RoomCustomPropertiesType.PLAYER_LV:
                playerLv = customPropertiesValue;
                break;
			case NetworkManager.RoomCustomPropertiesType.GUID:
				guid = customPropertiesValue;
				break;
			case NetworkManager.RoomCustomPropertiesType.PHOTON_FLG:
				// Compares against the local IsPhotonEnabled as text, for example "True" against
				// "False"; a mismatch returns false at once, and later properties are not read.
				if (customPropertiesValue.CompareTo(NetworkManager.Instance.IsPhotonEnabled.ToString()) != 0) {
					return false;
				}
				break;
			case NetworkManager.RoomCustomPropertiesType.CONNECT_STATUS:
				break;
			case NetworkManager.RoomCustomPropertiesType.Title:
				DragonTitleData data = GameManager.Instance.GetDragonTitleData(customPropertiesValue);
				Transform ico = _titleIconAnchor.Find("icon");
				if (null != ico) {
					Destroy(ico.gameObject);
				}

				GameObject inst = Instantiate(data.PicPrefab) as GameObject;
				inst.name = "icon";
				inst.transform.parent = _titleIconAnchor;
				inst.transform.localPosition = new Vector3(0, 0, -1);
				// The icon replaces any earlier "icon" child and is scaled to 0.7 to fit the card.
				inst.transform.localScale = new Vector3(0.7f, 0.7f, 1);

				break;
            default:
                break;
            }
        }

        LevelData lvData = null;
        // The level is resolved after the loop, so the order of keys does not matter; a room whose
        // LevelID does not resolve is rejected.
        bool found = GameManager.Instance.ResolveLevelData(lvID, out lvData);
        if (!found) {
            return false;
        }

        // Both the tower and the level must be unlocked in the local profile.
        bool towerUnLocked = GameManager.Instance.PlayerProfile.IsTowerUnLocked(lvData._towerId);
        bool lvUnLocked = GameManager.Instance.PlayerProfile.IsLevelUnLocked(lvData._levelId);
        if (!towerUnLocked || !lvUnLocked) {
            return false;
        }

        string towerName = null;
        string stageName = null;
        string lvName = null;
        GameManager.Instance.ResolveLevelInfo(lvID, out towerName, out stageName, out lvName);

        _levelName.Text = towerName;
        _stageName.Text = stageName;
		_playerLevelText.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL"), playerLv);
        // Shows the occupancy as, for example, "2/4".
        _membersInfo.Text = roomInfo.playerCount + "/" + roomInfo.maxPlayers;
		// A full room still gets its text filled in, but it is reported as not joinable.
		if(roomInfo.playerCount == roomInfo.maxPlayers){
			return false;
		}

		return true;
	}

    public void OnJoin()
    {
        NetworkManager.Instance._multiConnMode = NetworkManager.MULTI_CONNECTION_MODE.PURE_PHOTON_MODE;

		// Joins with the name and GUID captured by the last SetupRoomCard.
		NetworkManager.Instance.JoinRoom(_roomID, guid);
	}

	void OnEnable()
	{
	}
}
