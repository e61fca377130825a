/*
 * Asset holding the equipment with special abilities.
 */
using UnityEngine;

public class SpecialEquipmentList : ScriptableObject
{
    public SpecialEquipment[] _dataTable = new SpecialEquipment[0];
}
