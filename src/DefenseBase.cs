/*
 * Base of a unit's block module (WarriorDefense). The unit's defence state steps it through
 * EW_DEFENCE_ACTION with ChangeStep and UpdateLogic; hits ask CanBlock and report through Onblock
 * and BlockTarget. It keeps the step, the pending block (direction, bullet or not) and the skill's
 * upgrade levels, and its area hit (FireCapsuleDamage) strikes the other side all around the unit.
 */
using UnityEngine;

public class DefenseBase : MonoBehaviour
{
    public Material _bladeSlide;
    // Radius of the defence's area hit.
    public float _fireRange = 3.0f;

    protected EW_DEFENCE_ACTION _defenseStep = EW_DEFENCE_ACTION.DISABLE;
    protected bool _inBlock;
    protected bool _inBlockBullet;
    protected Vector3 _inBlockDirection;
    protected Vector3 _inBlockSpeed;
    protected bool _parryAttIsOver;
    protected int _currentDamageLvl;
    protected int _currentRageLvl;
    protected int _currentSpecialLvl;

    public EW_DEFENCE_ACTION DefenseStep
    {
        get { return _defenseStep; }
    }

    public int CurrentDamageLvl
    {
        get { return _currentDamageLvl; }
    }

    public int CurrentRageLvl
    {
        get { return _currentRageLvl; }
    }

    public int CurrentSpecialLvl
    {
        get { return _currentSpecialLvl; }
    }

    public virtual void InitStateAni(ref EW_State_code[] stateCode, ref AnimationViewer aniViewer)
    {
    }

    public virtual void ChangeStep(EW_DEFENCE_ACTION eda)
    {
        _defenseStep = eda;
    }

    public virtual void UpdateLogic()
    {
    }

    public virtual bool CanBlock()
    {
        return false;
    }

    public virtual bool Onblock(ref Vector3 direction, bool isBullet)
    {
        return false;
    }

    public virtual bool OnEnableDefense(bool df)
    {
        return false;
    }

    public virtual void BlockTarget(Attacker weapon, EW_HIT_TYPE eht)
    {
    }

    public virtual void ForceFireParry(Vector3 pos)
    {
    }

    public virtual void FireBullet()
    {
    }

    public virtual void AttackEnd()
    {
    }

    public virtual void PlayEffect(Attacker weapon)
    {
    }

    /// <summary>
    /// All-around knock hit from the weapon's owner on the other side's units.
    /// </summary>
    public void FireCapsuleDamage(Attacker attacker)
    {
        ActionController owner = attacker.Owner;
        if (owner == null || CombatController.Instance == null)
        {
            return;
        }
        if (owner.ObjectType == EW_OBJECT_TYPE.OBJ_PLAYER)
        {
            AttackRegionSys.FireCapsuleDamage(_fireRange, owner.thisTransform.position, attacker, CombatController.Instance.Enemys, EW_OBJECT_TYPE.OBJ_ENEMY, 360.0f, attacker.HitType);
        }
        else
        {
            AttackRegionSys.FireCapsuleDamage(_fireRange, owner.thisTransform.position, attacker, CombatController.Instance.PlayerControllers, EW_OBJECT_TYPE.OBJ_PLAYER, 360.0f, attacker.HitType);
        }
    }
}
