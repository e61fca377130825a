/*
 * Asset holding the dash skill's upgrade tables, one row a level of each upgrade route.
 */
using UnityEngine;

public class DashSkillUpgradeDataList : ScriptableObject
{
    public DashSkillUpgradeData_Damage[] _dashDamage;
    public DashSkillUpgradeData_RageCost[] _dashRage;
    public DashSkillUpgradeData_Special[] _dashSpecial;
}
