/*
 * The named particle effects of a unit (a child called ParticleListArray). PlayParticle plays the
 * entry of that name at its anchor, or at the unit, through the particle manager, and lets it
 * follow the unit when the entry asks for it.
 */
using UnityEngine;

public class ParticleListArray : MonoBehaviour
{
    public ParticleList[] _particleList;

    public void PlayParticle(string name)
    {
        if (_particleList == null || ParticleManager.Instance == null)
        {
            return;
        }
        for (int i = 0; i < _particleList.Length; i++)
        {
            ParticleList pl = _particleList[i];
            if (pl == null || pl._name != name || pl._particle == null)
            {
                continue;
            }
            Transform anchor = pl._pos != null ? pl._pos : transform;
            Vector3 position = anchor.position;
            int pid = -1;
            ParticleManager.Instance.PlayDirectly(pl._particle, -1.0f, ref position, out pid, pl._followPlayer ? anchor : null);
            pl.Pid = pid;
            if (pl._followPlayerAll)
            {
                ParticleManager.Instance.SetFollowTransform(pid, true);
            }
        }
    }
}
