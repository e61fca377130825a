/*
 * Asset holding the upgrade levels of one skill's routes.
 */
using UnityEngine;

public class SkillUpgradeDataBase : ScriptableObject
{
    public SkillUpgradeData[] _dataTable = new SkillUpgradeData[0];
}
