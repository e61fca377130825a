/*
 * Growth of an endless level's enemies per loop: for each stat, the share added per loop.
 */
using System;

[Serializable]
public class EndlessData
{
    public string _levelId;
    public float _hp;
    public float _attack;
    public float _defence;
    public float _fireAttack;
    public float _fireResist;
    public float _posionAttack;
    public float _posionResist;
    public float _iceAttack;
    public float _iceResist;
    public float _thunderAttack;
    public float _thunderResist;
    public float _exp;
    public float _thresholdMax;
}
