/*
 * One player slot in a room screen. SetupPlayerCard fills the text name and level from a
 * PhotonPlayer's custom properties and swaps in a title icon, or shows waiting text for null.
 * SetGCProfilePhotoAndName replaces the text name with a rendered name texture and a profile
 * photo, and it runs only once until ResetPrefab clears _initialized. Start and ResetPrefab both
 * return the card to its text-only state.
 */
using UnityEngine;

public class PlayerCardBoxController : MonoBehaviour
{
    public SpriteText _NIDText;
    public SpriteText _playerName;
    public SpriteText _playerLevel;

    public GameObject _playerProfilePhoto;
    public GameObject _playerNamePic;

    public Transform _titleIconAnchor;


    // Control
    private bool _initialized;	//First create box set false
    private Texture _ownPhotoTex;
    private Texture _ownNameTex;

    // Init
    void Start()
    {
        // The photo and the name picture start hidden, while the text name is shown.
        if (_playerProfilePhoto != null) {
            _playerProfilePhoto.SetActiveRecursively(false);
        }

        _playerName.Hide(false);

        if (_playerProfilePhoto != null) {
            _playerProfilePhoto.SetActiveRecursively(false);
        }
        if (_playerNamePic != null) {
            _playerNamePic.SetActiveRecursively(false);
        }
    }

    void OnDestroy()
    {
        // prevent setup GC data error on destroyed card controller
        _initialized = false;
    }

    // Update is called once per frame
    void Update()
    {
    }

    // Reset
    public void ResetPrefab()
    {
        _initialized = false;

        _playerName.Hide(false);
        if (_playerProfilePhoto != null) {
            _playerProfilePhoto.SetActiveRecursively(false);
        }
        if (_playerNamePic != null) {
            _playerNamePic.SetActiveRecursively(false);
        }
    }

    // Player info
    public void SetupPlayerCard(PhotonPlayer player)
    {
        // A null player gets waiting text and an empty level and returns before any property is
        // read; any title icon already present stays.
        if (player != null) {
            _playerName.Text = NetworkManager.Instance.GetPlayerNameFull(player.name);

            _playerLevel.Text = string.Empty;
        }
        else {
			_playerName.Text = LanguageTextManager.GetString("IDS_WAITING");
            _playerLevel.Text = string.Empty;
            return;
        }

        NetworkManager.PlayerCustomPropertiesType custTag = NetworkManager.PlayerCustomPropertiesType.INVALID;
        foreach (string key in player.customProperties.Keys) {
            if (key == NetworkManager.PlayerCustomPropertiesType.Level.ToString()) {
                custTag = NetworkManager.PlayerCustomPropertiesType.Level;
            }
			else if (key == NetworkManager.PlayerCustomPropertiesType.Title.ToString()) {
				custTag = NetworkManager.PlayerCustomPropertiesType.Title;
			}
			else {
				continue;
			}

            // Each value is cast to string, so the Level and Title properties must be stored as
            // strings.
            string customPropertiesValue = (string)player.customProperties[key];
            switch (custTag) {
            case NetworkManager.PlayerCustomPropertiesType.Level:
                // The IDS_LEVEL format string receives the level value as its first argument.
                _playerLevel.Text = string.Format(LanguageTextManager.GetString("IDS_LEVEL"), customPropertiesValue);
                break;
			case NetworkManager.PlayerCustomPropertiesType.Title:
				DragonTitleData data = GameManager.Instance.GetDragonTitleData(customPropertiesValue);
				if (null != _titleIconAnchor) {
					// Any existing child named "icon" is destroyed first, so repeated calls, which
					// come every frame from the card list, replace the icon rather than stacking
					// copies.
					Transform ico = _titleIconAnchor.Find("icon");
					if (null != ico) {
						Destroy(ico.gameObject);
					}

					GameObject inst = Instantiate(data.PicPrefab) as GameObject;
					inst.name = "icon";
					inst.transform.parent = _titleIconAnchor;
					// A z of -1 places the icon in front of its anchor.
					inst.transform.localPosition = new Vector3(0, 0, -1);
				}
				break;
            default:
                break;
            }
        }
    }

    // #### Game center login ####
    //  Setup: set name
    public void SetGCProfilePhotoAndName(string playerId, string playerName)
    {
        // Only the first call after a reset applies the photo and name.
        if (_initialized) {
            return;
        }

        _initialized = true;

        // Set exist
        if (_playerProfilePhoto != null) {
            _playerProfilePhoto.SetActiveRecursively(true);
        }

        // Get photo
		if (_playerProfilePhoto != null && !string.IsNullOrEmpty(playerId)) {
			Texture2D profilePhoto = AppInterface.GetAvatarTextrueWithName(playerId);
			if (profilePhoto != null) {
				// The material's previous texture is destroyed before the new photo is set, only
				// when it is a photo this card set earlier.
				Texture tex = _playerProfilePhoto.GetComponent<Renderer>().material.GetTexture("_MainTex");
				if (tex != null && tex == _ownPhotoTex) {
					Destroy(tex);
					tex = null;
				}

				_playerProfilePhoto.GetComponent<Renderer>().material.SetTexture("_MainTex", profilePhoto);
				_ownPhotoTex = profilePhoto;
				float width = _playerProfilePhoto.GetComponent<SimpleSprite>().width;
				float height = _playerProfilePhoto.GetComponent<SimpleSprite>().height;
				// The sprite keeps its current size and maps the whole photo onto it.
				_playerProfilePhoto.GetComponent<SimpleSprite>().Setup(width, height, Vector2.zero, new Vector2(profilePhoto.width, profilePhoto.height));
			}
		}

        // Hide name text
        _playerName.Hide(true);

        // Set exist
        if (_playerNamePic != null) {
            _playerNamePic.SetActiveRecursively(true);
        }
        // Generate text
        if (_playerNamePic != null && !string.IsNullOrEmpty(playerName)) {
			Texture2D text = AppInterface.GetTextTexture(playerName);
			if (text != null) {
				Texture tex = _playerNamePic.GetComponent<Renderer>().material.GetTexture("_MainTex");
				if (tex != null && tex == _ownNameTex) {
					Destroy(tex);
					tex = null;
				}

				_playerNamePic.GetComponent<Renderer>().material.SetTexture("_MainTex", text);
				_ownNameTex = text;
				// The sprite is resized to the text texture's pixel size.
				_playerNamePic.GetComponent<SimpleSprite>().Setup(text.width, text.height, Vector2.zero, new Vector2(text.width, text.height));
			}
        }
    }
}
