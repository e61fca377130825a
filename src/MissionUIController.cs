/*
 * The mission (quest) panel: one card for each mission group, showing the group's current
 * mission. Claiming a card's reward moves its group on, and the card shows the group's next
 * mission. Closing the panel marks the missions seen and returns home.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionUIController : MonoBehaviour
{
	public GameObject _missionCardPrefab;
	public Transform _cardRoot;
	public float _cardSpacing = 100.0f;

	private static MissionUIController _instance = null;
	private List<ItemMissionCardController> _cards = new List<ItemMissionCardController>();

	public static MissionUIController Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(MissionUIController)) as MissionUIController;
			}
			return _instance;
		}
	}

	public List<ItemMissionCardController> Cards
	{
		get { return _cards; }
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void OpenMissionPanel()
	{
		ClearCards();
		MissionManager.Instance.setAllCurrentMission();
		Transform root = (_cardRoot != null) ? _cardRoot : transform;
		foreach (MissionDataBase database in MissionManager.Instance.Databases)
		{
			if (database.Count() == 0)
			{
				continue;
			}
			GameObject card = Instantiate(_missionCardPrefab) as GameObject;
			card.transform.parent = root;
			card.transform.localPosition = new Vector3(0.0f, -_cardSpacing * _cards.Count, 0.0f);
			ItemMissionCardController controller = card.GetComponent<ItemMissionCardController>();
			controller.FillData(database.getCurrentMission());
			_cards.Add(controller);
		}
	}

	public void CloseMissionPanel()
	{
		MissionManager.Instance.SetAllMissionIsNotNew();
		ClearCards();
		HomeUIController.Instance.GoToHome();
	}

	/// <summary>
	/// The mission that takes the claimed one's place: the next of its group, or the same one
	/// when the group has no other.
	/// </summary>
	public MissionData updateCardAfterGetReward(MissionData data)
	{
		MissionData next = MissionManager.Instance.changeCurrentMissiont(data);
		return (next != null) ? next : data;
	}

	private void ClearCards()
	{
		foreach (ItemMissionCardController card in _cards)
		{
			if (card != null)
			{
				card.FreeData();
				Destroy(card.gameObject);
			}
		}
		_cards.Clear();
	}
}
