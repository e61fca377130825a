/*
 * The attributes of one equipment item, the first being its main value (attack or defence).
 * AddParam appends an attribute, by stat or by stat name; GetAttCount counts the attributes
 * beside the main value.
 */
using UnityEngine;
using System;

public class EquipAttList : ScriptableObject
{
    public EquipAttributes[] _equipAttributes = new EquipAttributes[0];

    public void AddParam(string hitParam, float value, bool isNature)
    {
        AddParam(CraftManager.ParseAttribute(hitParam), value, isNature);
    }

    public void AddParam(EW_HIT_PARAMS hitParam, float value, bool isNature)
    {
        EquipAttributes att = new EquipAttributes();
        att.HitParames = hitParam;
        att.HitValues = value;
        att.IsNature = isNature;
        Array.Resize(ref _equipAttributes, _equipAttributes.Length + 1);
        _equipAttributes[_equipAttributes.Length - 1] = att;
    }

    public int GetAttCount()
    {
        return Mathf.Max(0, _equipAttributes.Length - 1);
    }
}
