/*
 * A scene singleton that hands out the blood bar prefabs of the combat scene by id: 0 normal
 * enemies, 1 elites, 2 the dragon's crystals, 3 the dragon. An id without a prefab of its own
 * gets the first one.
 */
using UnityEngine;

public class BloodBarManager : MonoBehaviour
{
	private static BloodBarManager _instance;
	public GameObject[] _bloodBars;

	public static BloodBarManager Instance
	{
		get
		{
			if (_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(BloodBarManager)) as BloodBarManager;
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;
	}

	public GameObject GetBloodBar(int id)
	{
		if (_bloodBars == null || _bloodBars.Length == 0)
		{
			return null;
		}
		if (id < 0 || id >= _bloodBars.Length || _bloodBars[id] == null)
		{
			return _bloodBars[0];
		}
		return _bloodBars[id];
	}
}
