/*
 * Keeps a room's player cards in step with Photon. Awake caches a PlayerCardBoxController from
 * each slot object in _playerlist. Show resets the cards and starts UpdatePlayerCardList, which
 * each frame clears the data, copies PhotonNetwork.playerList, sorts it by ID, records the local
 * player's index as NID and fills one card per player. ResetData also opens or closes the room and
 * toggles RoomController's start button depending on whether the room is full.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; //for list support

public class PlayerCardListController : MonoBehaviour
{
    public GameObject _playerCardBoxPrefab;

    private bool _isLocked;	//Avoid no player situation

    /// <summary>
    /// Scene-assigned slot objects in card order; _playerList below holds the PhotonPlayers rebuilt
    /// each frame, and the two names differ only by case.
    /// </summary>
    public List<GameObject> _playerlist;
    private PlayerCardBoxController[] playCardControllers;


    /// <summary>
    /// Property
    /// </summary>
    public bool IsLocked
    {
        get { return _isLocked; }
        set { _isLocked = value; }
    }

    public List<PhotonPlayer> _playerList = new List<PhotonPlayer>();


    /// <summary>
    /// Setup
    /// </summary>
    private void Awake()
    {
        // Runs before Show, so the controller array exists by the time it is needed.
        playCardControllers = new PlayerCardBoxController[_playerlist.Count];
        for (int i = 0; i < _playerlist.Count; i++) {
            playCardControllers[i] = _playerlist[i].GetComponent<PlayerCardBoxController>();
        }
    }

    private void OnDestroy()
    {
        StopUpdatePlayerList();
    }

    public void Show()
    {
        ResetData();
        foreach (PlayerCardBoxController controller in playCardControllers) {
            controller.ResetPrefab();
        }

        StartUpdatePlayerList();
    }

    public void Hide()
    {
        StopUpdatePlayerList();
    }

    private void StartUpdatePlayerList()
    {
        StartCoroutine("UpdatePlayerCardList");
    }

    private void StopUpdatePlayerList()
    {
        StopCoroutine("UpdatePlayerCardList");
    }

    public void ResetData()
    {
        _playerList.Clear();

        for (int i = 0; i < playCardControllers.Length; i++) {
            // The first two slots show waiting text; later slots without a player are deactivated.
            if (i < 2) {
                playCardControllers[i].SetupPlayerCard(null);
            }
            else if (i >= PhotonNetwork.playerList.Length) {
                playCardControllers[i].gameObject.SetActiveRecursively(false);
            }
        }

        // Avoid invalid access
        if (PhotonNetwork.room != null) {
            // With free seats the room is opened and, outside invite mode, made visible, and the
            // start button is hidden. A full room is closed and hidden outside invite mode, and
            // only the server gets the start button.
            if (PhotonNetwork.room.playerCount < PhotonNetwork.room.maxPlayers) {
                PhotonNetwork.room.open = true;
                if (NetworkManager.Instance._multiConnMode != NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE) {
                    PhotonNetwork.room.visible = true;
                }
				RoomController.Instance._startButton.SetActiveRecursively(false); //Prevent to push start button
            }
            else {
                PhotonNetwork.room.open = false;
                if (NetworkManager.Instance._multiConnMode != NetworkManager.MULTI_CONNECTION_MODE.GC_INVITE_PHOTON_MODE) {
                    PhotonNetwork.room.visible = false;
                }

                if (NetworkManager.Instance._isServer) {
                    // Allow server to start
					RoomController.Instance._startButton.SetActiveRecursively(true);
                }
            }
        }
    }

    public int CompareIndices(PhotonPlayer p1, PhotonPlayer p2)
    {
        // Ascending by ID. Example: IDs 3 and 1 give 2, so player 1 sorts first.
        return p1.ID - p2.ID;
    }

    public IEnumerator UpdatePlayerCardList()
    {
        while (true) {
            PhotonPlayer[] players = PhotonNetwork.playerList;
            
            // Resetting before refilling makes cards of players who left fall back to waiting
            // text.
            ResetData();

            for (int i = 0, count = players.Length; i < count; i++) {
                _playerList.Add(players[i]);
            }

            if (_playerList.Count > 0) {
                _playerList.Sort(CompareIndices);
            }

            for (int i = 0, count = _playerList.Count; i < count; i++) {
                PhotonPlayer player = _playerList[i];

                if (player.isLocal) {
                    // NID is the local player's sorted position, so the lowest ID gets 0.
                    NetworkManager.Instance.NID = i;
                }
                if (!playCardControllers[i].gameObject.active) {
                    playCardControllers[i].gameObject.SetActiveRecursively(true);
                }
                playCardControllers[i].SetupPlayerCard(player);
            }

            // Waits one frame per pass; the loop only ends when the coroutine is stopped by name.
            yield return null;
        }
    }
}
