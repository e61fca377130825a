/*
 * A point of the combat map where units enter. The player's spawn point gives the facing the player
 * and the camera start with. An enemy spawn point belongs to the wave group of _triggerId: when
 * the player walks into the ENEMY_SPAWN (or BRANCH_ENEMY_SPAWN) trigger with that id,
 * CombatController spawns _enemyIds here, one wave after another; the group's waves are numbered
 * by _waveIndex. When every enemy of the group is dead, its _door opens. _timeLimit, when
 * positive, is the group's time limit in seconds.
 */
using UnityEngine;

public class SpawnPointInfo : MonoBehaviour
{
    public float _spawnFaceToAngle = 0f;

    public int _triggerId = 0;
    public int _waveIndex = 0;
    public string[] _enemyIds = new string[0];
    public GameObject _door;
    public float _timeLimit = 0f;

    /// <summary>
    /// The rotation that faces _spawnFaceToAngle degrees about world up.
    /// </summary>
    public Quaternion FaceRotation
    {
        get { return Quaternion.AngleAxis(_spawnFaceToAngle, Vector3.up); }
    }
}
