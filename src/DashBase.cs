/*
 * A unit's dash move: its clips fill the dash row of the animation table, and while it runs the
 * weapons deal its element set at its damage scale, the other weapons taking their share of the
 * main weapon through GetAspDamage. _isHitTarget records that the dash struck something.
 */
using UnityEngine;

public class DashBase : MonoBehaviour
{
    public string[] _aniClipName;
    public Material _bladeSlide;
    public float _damageScale = 1.0f;
    // Share of the main weapon's base value given to the other weapons.
    public float _aspDamage = 0.4f;
    public DamageSetEnabled _damageSetEnabled;

    [HideInInspector]
    public bool _isHitTarget;

    private int[] _aniCode;

    public int DamageSet
    {
        get { return _damageSetEnabled != null ? _damageSetEnabled._damageSet : System.UInt16.MaxValue; }
    }

    void Awake()
    {
        if (_damageSetEnabled != null)
        {
            _damageSetEnabled.UpdateDamageSet();
        }
    }

    public void GetAspDamage(Attacker weapon0, Attacker asp)
    {
        asp.BaseValue = weapon0.BaseValue * _aspDamage;
        asp._baseDamageScale = _aspDamage;
    }

    public void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
    {
        if (_aniClipName == null || aniViewer == null)
        {
            return;
        }
        if (_aniCode == null || _aniCode.Length == 0)
        {
            _aniCode = new int[_aniClipName.Length];
            for (int i = 0; i < _aniCode.Length; i++)
            {
                _aniCode[i] = aniViewer.GetAniCode(_aniClipName[i]);
                aniViewer.SetAniLoop(_aniCode[i], WrapMode.Once);
            }
        }
        stateCode[(int)EW_STATE_LIST.STATE_DASH].code = _aniCode;
    }
}
