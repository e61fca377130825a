/*
 * Area hits without a physics engine: every living unit of a target pool standing within range
 * of a centre on the ground plane, and inside the arc (in degrees, 360 for all around) of the
 * attacker owner's facing, takes the hit (OnHurtRegion) or the damage over time (AddDot).
 */
using System.Collections.Generic;
using UnityEngine;

public static class AttackRegionSys
{
    public static void FireCapsuleDamage(float range, Vector3 center, Attacker attacker, List<ActionController> targetPool, EW_OBJECT_TYPE obj, float angle, EW_HIT_TYPE hitType)
    {
        if (targetPool == null || attacker == null)
        {
            return;
        }
        Vector3 forward = attacker.Owner != null ? attacker.Owner.thisTransform.forward : attacker.transform.forward;
        ActionController[] targets = targetPool.ToArray();
        for (int i = 0; i < targets.Length; i++)
        {
            ActionController target = targets[i];
            if (target != null && target != attacker.Owner && target.IsAlive && InRegion(range, center, forward, angle, target))
            {
                target.OnHurtRegion(attacker, hitType);
            }
        }
    }

    public static void FireCapsuleDot(float range, Vector3 center, List<ActionController> targetPool, EW_OBJECT_TYPE obj, float angle, EW_HIT_DOT_TYPE_SET dotType, float dotTime, float dotValue, ActionController owner)
    {
        if (targetPool == null || dotType == EW_HIT_DOT_TYPE_SET.UNVALID)
        {
            return;
        }
        Vector3 forward = owner != null ? owner.thisTransform.forward : Vector3.forward;
        ActionController[] targets = targetPool.ToArray();
        for (int i = 0; i < targets.Length; i++)
        {
            ActionController target = targets[i];
            if (target != null && target != owner && target.IsAlive && InRegion(range, center, forward, angle, target))
            {
                target.AddDot(dotType, dotTime, dotValue);
            }
        }
    }

    private static bool InRegion(float range, Vector3 center, Vector3 forward, float angle, ActionController target)
    {
        Vector3 delta = target.thisTransform.position - center;
        delta.y = 0.0f;
        if (delta.sqrMagnitude > range * range)
        {
            return false;
        }
        if (angle >= 360.0f || delta.sqrMagnitude < 0.0001f)
        {
            return true;
        }
        forward.y = 0.0f;
        return Vector3.Angle(forward, delta) <= angle * 0.5f;
    }
}
