/*
 * The animation clips of a model as the game's stand-in for the engine's clip data: each clip has
 * a name, a length in seconds, whether it loops, and timed events that name the viewer callback
 * to fire (AttackIsStart, AttackIsEnd, AttackIsOver, AnimationOver, FireRangeDamage,
 * ChangeGameSpeed, PlayParticleEffect, RotateToTarget, FireBullet) with an int parameter.
 * AnimationViewer.RefreshAniInfo reads it from the unit's model node.
 */
using System;
using UnityEngine;

public class AniClip : MonoBehaviour
{
    [Serializable]
    public class ClipEvent
    {
        public float _time;
        public string _function;
        public int _param;
    }

    [Serializable]
    public class ClipData
    {
        public string name;
        public float length = 1.0f;
        public bool loop;
        public ClipEvent[] _events;

        // Cleared for clips that end without sending AnimationOver (die clips).
        [NonSerialized]
        public bool _initiative = true;
    }

    public ClipData[] _clips;
}
