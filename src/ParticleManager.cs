/*
 * Spawns particle effects in the combat scene and keeps each live one under an integer id.
 * InitPlayer creates an effect and returns its id or its ParticlePlayer without playing it;
 * PlayDirectly plays an id, or spawns and plays a prefab at once. Effects can follow the parent
 * they were spawned under, and StopParticle ends one after a delay. Effects destroy themselves
 * when done, which frees their id.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticleManager : MonoBehaviour
{
    private static ParticleManager _instance = null;

    private Dictionary<int, ParticlePlayer> _players = new Dictionary<int, ParticlePlayer>();
    private int _nextId = 0;

    public static ParticleManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ParticleManager)) as ParticleManager;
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
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// The number of live effects, for checks.
    /// </summary>
    public int Count
    {
        get { return _players.Count; }
    }

    public ParticlePlayer GetPlayer(int pid)
    {
        ParticlePlayer player;
        if (_players.TryGetValue(pid, out player) && player != null)
        {
            return player;
        }
        return null;
    }

    /// <summary>
    /// A null prefab gives -1 and no player.
    /// </summary>
    public void InitPlayer(GameObject prefab, float lifeTime, ref Vector3 pos, out int pid)
    {
        ParticlePlayer player = CreatePlayer(prefab, lifeTime, pos, null);
        pid = player != null ? player.Id : -1;
    }

    public void InitPlayer(GameObject prefab, float lifeTime, ref Vector3 pos, out ParticlePlayer player)
    {
        player = CreatePlayer(prefab, lifeTime, pos, null);
    }

    public void PlayDirectly(int pid)
    {
        ParticlePlayer player = GetPlayer(pid);
        if (player != null)
        {
            player.Play();
        }
    }

    public void PlayDirectly(GameObject prefab, float lifeTime, ref Vector3 pos)
    {
        ParticlePlayer player = CreatePlayer(prefab, lifeTime, pos, null);
        if (player != null)
        {
            player.Play();
        }
    }

    /// <summary>
    /// The effect is placed under parent when one is given; SetFollowTransform makes it follow it.
    /// </summary>
    public void PlayDirectly(GameObject prefab, float lifeTime, ref Vector3 pos, out int pid, Transform parent)
    {
        ParticlePlayer player = CreatePlayer(prefab, lifeTime, pos, parent);
        pid = -1;
        if (player != null)
        {
            pid = player.Id;
            player.Play();
        }
    }

    public void SetFollowTransform(int pid, bool follow)
    {
        ParticlePlayer player = GetPlayer(pid);
        if (player != null)
        {
            player.SetFollow(follow);
        }
    }

    public void StopParticle(int pid, float delay)
    {
        ParticlePlayer player = GetPlayer(pid);
        if (player != null)
        {
            player.Stop(delay);
        }
    }

    /// <summary>
    /// Called by a player that has destroyed itself.
    /// </summary>
    public void Forget(int pid)
    {
        _players.Remove(pid);
    }

    private ParticlePlayer CreatePlayer(GameObject prefab, float lifeTime, Vector3 pos, Transform parent)
    {
        if (prefab == null)
        {
            return null;
        }
        GameObject obj = Instantiate(prefab, pos, Quaternion.identity) as GameObject;
        ParticlePlayer player = obj.GetComponent<ParticlePlayer>();
        if (player == null)
        {
            player = obj.AddComponent<ParticlePlayer>();
        }
        int pid = _nextId++;
        player.Init(pid, this, lifeTime, parent, null);
        _players[pid] = player;
        return player;
    }
}
