/*
 * A scene singleton that hands out the name-label prefab; Instance falls back to a scene search
 * when no live instance is registered.
 */
using System;
using UnityEngine;

public class MonsterNameManager : MonoBehaviour
{
	private static MonsterNameManager _instance;
	public GameObject _monsterName;
	public static MonsterNameManager Instance
	{
		get
		{
			if (MonsterNameManager._instance == null || !MonsterNameManager._instance)
			{
				MonsterNameManager._instance = (UnityEngine.Object.FindObjectOfType(typeof(MonsterNameManager)) as MonsterNameManager);
			}
			return MonsterNameManager._instance;
		}
	}
	private void Awake()
	{
		MonsterNameManager._instance = this;
	}
	private void OnDestroy()
	{
		// Clearing this makes the next Instance call search the scene again.
		MonsterNameManager._instance = null;
	}
	public GameObject GetNamePrefab()
	{
		return this._monsterName;
	}
}
