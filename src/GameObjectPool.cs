/*
 * Reuses instances of often-spawned prefabs (enemies, bullets, arrows, blood bars, monster
 * names, network sync components). Acquire takes a released instance of the prefab when there
 * is one, placed and activated again, and instantiates a new one otherwise. Release deactivates
 * an instance and keeps it for the next Acquire, or destroys it when it was acquired with
 * isNeedCache false or did not come from the pool. Instances destroyed by a scene change are
 * skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool : MonoBehaviour
{
	private static GameObjectPool _instance = null;

	private Dictionary<GameObject, Stack<GameObject>> _freeObjects = new Dictionary<GameObject, Stack<GameObject>>();
	private Dictionary<GameObject, GameObject> _prefabOfInstance = new Dictionary<GameObject, GameObject>();
	private HashSet<GameObject> _notCached = new HashSet<GameObject>();

	public static GameObjectPool Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(GameObjectPool)) as GameObjectPool;
				if (_instance == null)
				{
					GameObject go = new GameObject("GameObjectPool");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<GameObjectPool>();
				}
			}
			return _instance;
		}
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// In a match a unit taken here is also bound to its network views and made on the other
	/// peers, as GameManager.InstanceObject does; AcquireLocal takes it for this peer alone.
	/// </summary>
	public GameObject Acquire(GameObject prefab, Vector3 position, Quaternion rotation, bool isNeedCache)
	{
		GameObject obj = AcquireLocal(prefab, position, rotation, isNeedCache);
		IObjectEW ewObj = obj.GetComponent<IObjectEW>();
		if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.Multiplay && ewObj
			&& (ewObj.ObjectType == EW_OBJECT_TYPE.OBJ_CHARACTER || ewObj.ObjectType == EW_OBJECT_TYPE.OBJ_ENEMY))
		{
			NetworkManager.Instance.BindNetworkComponent(obj, prefab.name, position, rotation);
		}
		return obj;
	}

	public GameObject AcquireLocal(GameObject prefab, Vector3 position, Quaternion rotation)
	{
		return AcquireLocal(prefab, position, rotation, true);
	}

	public GameObject AcquireLocal(GameObject prefab, Vector3 position, Quaternion rotation, bool isNeedCache)
	{
		GameObject obj = null;
		Stack<GameObject> free;
		if (_freeObjects.TryGetValue(prefab, out free))
		{
			while (free.Count > 0 && obj == null)
			{
				obj = free.Pop();
			}
		}

		if (obj != null)
		{
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			obj.SetActiveRecursively(true);
		}
		else
		{
			obj = Instantiate(prefab, position, rotation) as GameObject;
			_prefabOfInstance[obj] = prefab;
		}

		if (isNeedCache)
		{
			_notCached.Remove(obj);
		}
		else
		{
			_notCached.Add(obj);
		}
		return obj;
	}

	public void Release(GameObject obj)
	{
		if (obj == null)
		{
			return;
		}
		GameObject prefab;
		if (!_prefabOfInstance.TryGetValue(obj, out prefab) || _notCached.Contains(obj))
		{
			_prefabOfInstance.Remove(obj);
			_notCached.Remove(obj);
			Destroy(obj);
			return;
		}

		obj.SetActiveRecursively(false);
		Stack<GameObject> free;
		if (!_freeObjects.TryGetValue(prefab, out free))
		{
			free = new Stack<GameObject>();
			_freeObjects[prefab] = free;
		}
		if (!free.Contains(obj))
		{
			free.Push(obj);
		}
	}
}
