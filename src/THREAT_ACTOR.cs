/*
 * An AI's threat table: how much each opposing unit has drawn its attention. Damage taken and
 * taunts add threat; the target is the living unit with the most threat (the earliest on a tie).
 */
using System.Collections.Generic;

public class THREAT_ACTOR
{
    private List<ActionController> _actors = new List<ActionController>();
    private List<float> _threats = new List<float>();

    public ActionController TargetActor
    {
        get
        {
            ActionController target = null;
            float best = 0.0f;
            for (int i = 0; i < _actors.Count; i++)
            {
                ActionController ac = _actors[i];
                if (ac == null || !ac.IsAlive)
                {
                    continue;
                }
                if (target == null || _threats[i] > best)
                {
                    target = ac;
                    best = _threats[i];
                }
            }
            return target;
        }
    }

    public void SetThreat(float threat, ActionController actor)
    {
        if (actor == null)
        {
            return;
        }
        int idx = _actors.IndexOf(actor);
        if (idx < 0)
        {
            _actors.Add(actor);
            _threats.Add(threat);
        }
        else
        {
            _threats[idx] += threat;
        }
    }

    public void RemoveThreatTarget(ActionController actor)
    {
        int idx = _actors.IndexOf(actor);
        if (idx >= 0)
        {
            _actors.RemoveAt(idx);
            _threats.RemoveAt(idx);
        }
    }

    public void Reset()
    {
        _actors.Clear();
        _threats.Clear();
    }
}
