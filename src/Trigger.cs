/*
 * A box-collider zone that reacts when an object tagged "Player" enters or leaves. Start
 * subscribes HandleTrigger to the combat or tutorial handler that matches Type, and OnDestroy
 * unsubscribes it and clears it. On entry, types with a handler forward the zone collider, the
 * entering collider, the checked id and ENTER. The two camera types get no handler and instead ask
 * CombatController to change the camera state, only for the locally owned player. Exit is
 * forwarded only for MECHANISM_LOOP.
 */
using UnityEngine;

[AddComponentMenu("Trigger/Trigger")]
public class Trigger : MonoBehaviour
{
    public enum TYPE
    {
        ENEMY_SPAWN = 0,
        CLOSE_DOOR = 1,
        MECHANISM_ONCE = 2,
        MECHANISM_ONCE_AUTOLOOP = 3,
        MECHANISM_LOOP = 4,
        MECHANISM_AUTO_ACTIVE = 5,
        MECHANISM_DESTROYABLE = 6,
        BRANCH_ENEMY_SPAWN = 7,
        TUTORIAL = 8,
        TUTORIAL_BLOCK = 9,
        CAMERA_NORMAL = 10,                 //镜头默认
        CAMERA_FOCUS = 11,                  //镜头聚焦默认
    };

    public TYPE Type;

    public int _triggerId;
    public int TriggerId 
    {
        get
        { 
            // Spawn ids must lie in 0..29. An id outside that range logs an error and yields 0, so
            // 30 returns 0. Other types return _triggerId unchanged.
            if(Type == TYPE.ENEMY_SPAWN || Type == TYPE.BRANCH_ENEMY_SPAWN)
            {
                if(_triggerId < 0 || _triggerId >29)
                {
                    Logger.logError(LOG_TYPE.Normal, "TriggerID is wrong: "+_triggerId);
                    return 0;
                }
            }
            return _triggerId;
        }
    }

    public bool IsTriggerEnabled
    {
        // Write-only; it relies on _bc having been fetched in Awake.
        set { _bc.enabled = value; }
    }

    BoxCollider _bc;

    public EquipAttList AttributeListOverride;

    /// <summary>
    /// Called with the zone's BoxCollider, the entering collider, TriggerId and whether the player
    /// entered or left.
    /// </summary>
    public System.Action<Collider, Collider, int, TRIGGER_STATE> HandleTrigger;

    void Awake()
    {
        // These two types skip the collider setup, so _bc stays null for them; Start also
        // subscribes no handler for them.
        if(Type == TYPE.MECHANISM_AUTO_ACTIVE || Type == TYPE.MECHANISM_DESTROYABLE)
        {
        	return;
        }
        _bc = GetComponent<BoxCollider>();
        // With isTrigger set, Unity sends OnTriggerEnter and OnTriggerExit instead of resolving a
        // physical collision.
        _bc.isTrigger = true;
    }

    void Start()
    {
        switch (Type)
        {
            case TYPE.ENEMY_SPAWN:
                HandleTrigger +=  CombatController.EnemySpawnTrigger;
                break;
            case TYPE.CLOSE_DOOR:
                HandleTrigger += CombatController.CloseDoorTrigger;
                break;
            case TYPE.MECHANISM_ONCE:
            case TYPE.MECHANISM_ONCE_AUTOLOOP:
            case TYPE.MECHANISM_LOOP:
                HandleTrigger += CombatController.ActiveMechanismTrigger;
                break;
            case TYPE.BRANCH_ENEMY_SPAWN:
                HandleTrigger +=  CombatController.BranchEnemySpawnTrigger;
                break;
            case TYPE.TUTORIAL:
                HandleTrigger += TutorialManager.HandleTrigger;
                break;
            case TYPE.TUTORIAL_BLOCK:
                HandleTrigger += CombatController.OnTutorialBlock;
                break;
        }
    }
    public void OnDestroy()
    {
         switch (Type)
        {
            case TYPE.ENEMY_SPAWN:
                HandleTrigger -=  CombatController.EnemySpawnTrigger;
                break;
            case TYPE.CLOSE_DOOR:
                HandleTrigger -= CombatController.CloseDoorTrigger;
                break;
            case TYPE.MECHANISM_ONCE:
            case TYPE.MECHANISM_ONCE_AUTOLOOP:
            case TYPE.MECHANISM_LOOP:
                HandleTrigger -= CombatController.ActiveMechanismTrigger;
                break;
            case TYPE.BRANCH_ENEMY_SPAWN:
                HandleTrigger -=  CombatController.BranchEnemySpawnTrigger;
                break;
            case TYPE.TUTORIAL:
                HandleTrigger -= TutorialManager.HandleTrigger;
                break;
             case TYPE.TUTORIAL_BLOCK:
                HandleTrigger -= CombatController.OnTutorialBlock;
                break;
		}
		// Setting the delegate to null after the removals also drops any subscribers that were
		// added from elsewhere.
		HandleTrigger = null;
    }
    
    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag.Equals("Player"))
        {
            if(HandleTrigger != null)
            {
                // The collider is disabled before the handler runs, so the zone fires only once.
                // MECHANISM_LOOP stays enabled so that it fires on every entry and exit.
                if(Type != TYPE.MECHANISM_LOOP)
                    IsTriggerEnabled = false;
                HandleTrigger(_bc, other, TriggerId, TRIGGER_STATE.ENTER);
            }
            else if (Type == TYPE.CAMERA_NORMAL)
            {
                ActionController ac = other.gameObject.GetComponent<ActionController>();
                // Only the locally owned player's ActionController changes the camera; other
                // players' avatars are ignored.
                if (!ac.IsMine) return;

                CombatController.Instance.OnRPCChangeCameraState((int)CameraController.StateType.eNormal, (int)CameraController.StateSubType.eCameraTrigger_Focus, null);
            }
            else if (Type == TYPE.CAMERA_FOCUS)
            {
                ActionController ac = other.gameObject.GetComponent<ActionController>();
                if (!ac.IsMine) return;

                // The focus target name uses the raw _triggerId, not TriggerId, so id 3 gives
                // "cameraTrigger_Focus_3".
                CombatController.Instance.OnRPCChangeCameraState((int)CameraController.StateType.eFocus, (int)CameraController.StateSubType.eCameraTrigger_Focus, "cameraTrigger_Focus_" + _triggerId);
            }
        }

    }
    
    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject.tag.Equals("Player"))
        {
            if(HandleTrigger != null)
            {
                // Only looping mechanisms receive EXIT, which pairs with the ENTER they receive
                // each time.
                if(Type == TYPE.MECHANISM_LOOP)
                    HandleTrigger(_bc, other, TriggerId, TRIGGER_STATE.EXIT);
            }
        }
    }

}
