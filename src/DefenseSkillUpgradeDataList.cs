/*
 * Asset holding the defence skill's upgrade tables, one row a level of each upgrade route.
 */
using UnityEngine;

public class DefenseSkillUpgradeDataList : ScriptableObject
{
    public DefenseSkillUpgradeData_Damage[] _defenseDamage;
    public DefenseSkillUpgradeData_RageCost[] _defenseRage;
    public DefenseSkillUpgradeData_Special[] _defenseSpecial;
}
