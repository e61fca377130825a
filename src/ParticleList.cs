/*
 * Serializable inspector entry naming a particle prefab, its anchor, follow flags, and a runtime
 * id starting at -1.
 */
using UnityEngine;

[System.Serializable]
public class ParticleList
{
	public string			_name;
	public GameObject		_particle;
	[Anchor]
	public Transform		_pos;
	public bool				_followPlayer;
	public bool				_followPlayerAll;
	
	int _pid = -1;
	public int Pid
	{
		get{ return _pid; }
		set{ _pid = value; }
	}
}
