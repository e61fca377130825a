/*
 * Runs the player model on a showcase screen: it builds and attaches ten equipment slots, keeps
 * the stat parameters derived from them, and cycles idle animations. Start records the home
 * position, initializes, builds equipment through InitEquips, hooks animation callbacks and enters
 * the idle state machine. InitEquips gets instances from prefab fields or from the player profile.
 * ForecUpdateAllEquipsAndData then resets stats, decides dual-wield from slots 5 and 6, destroys
 * the old instances and attaches the new ones. STATE_IDLE alternates with a variant state chosen
 * by dual-wield, and Show moves the model between home and a hidden position.
 */
using UnityEngine;
using System.Collections;

public class PlayerSimple : ActionController
{
    /// <summary>
    /// Cached by Instance and cleared in OnDestroy, so a later lookup finds the new object.
    /// </summary>
    private static PlayerSimple _instance;
    private bool _isShow = true;
    /// <summary>
    /// Static, so the choice between prefab fields and the profile in InitEquips applies to every
    /// instance.
    /// </summary>
    public static bool equipmentFormPrefab = false;
    public GameObject _levelUpEffect;
    public GameObject _reviveEffect;
    public GameObject _rageEffect;

    public Camera _menuCamera;

    public Transform _player;
    /// <summary>
    /// Show(false) parks the model at this transform's position instead of deactivating it.
    /// </summary>
    public Transform _hidePlayerTrans;

    /// <summary>
    /// Local scale given to weapon models while dual-wielding.
    /// </summary>
    public Vector3 _dualWeaponScale;
    public Vector3 _heavyWeaponScale;

    /// <summary>
    /// Home position captured in Start before anything moves _player; Show(true) returns the model
    /// here.
    /// </summary>
    private Vector3 _playerOriginPos;

    public bool IsShow
    {
        set { _isShow = value; }
        get { return _isShow; }
    }

    public static PlayerSimple Instance
    {
        get
        {
            // The second test uses Unity's overloaded bool conversion, which is false for a
            // destroyed object, so a stale reference triggers a new FindObjectOfType search.
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(PlayerSimple)) as PlayerSimple;
            }
            return _instance;
        }
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        _instance = null;
    }

    protected override void Awake()
    {
        base.Awake();
        this.ObjectType = EW_OBJECT_TYPE.OBJ_PLAYER;

        // Prepares the showcase player: it accepts input, starts in idle with weapon set 0, uses
        // the player weapon layer and the empty layer for hits, and is marked as the player's own
        // character.
        _canAccetInput = true;

        _nextState = EW_STATE_LIST.STATE_IDLE;
        _currentWeaponSet = 0;

        _attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON;
        _attackNoneLayer = EW_CONST.LAYER_NONE;
        // 設定角色的can change flag
        SetActionSwitchFlag(EW_ACTION_FLAG.CAN_CHANGE_BEHIT);

        this.IsPlayerSelf = true;
    }

    /// <summary>
    /// Moves _player instead of toggling its activity, so its components keep running while it is
    /// hidden.
    /// </summary>
    public void Show(bool showAll)
    {
        if (showAll)
        {
            IsShow = true;
            _player.position = _playerOriginPos;
        }
        else
        {
            _player.position = _hidePlayerTrans.position;
            IsShow = false;
        }
    }

    /// <summary>
    /// Undoes the attachment made in EquitWeaponAndArmorModule for every non-null entry, then
    /// destroys the entry and clears its slot. Each named sub-model goes back under its EquipList
    /// root at zero offset with the root's scale. Those models were reparented to body nodes, so
    /// destroying the root alone would leave them on the character.
    /// </summary>
    protected override void DestoryEquips(GameObject[] equipList)
    {
        if (equipList != null)
        {
            for (int i = 0; i < equipList.Length; i++)
            {
                if (equipList[i] != null)
                {
                    EquipList equiplist = equipList[i].GetComponent<EquipList>();
                    if (equiplist != null && equiplist._modelList != null)
                    {
                        for (int j = 0; j < equiplist._modelList.Length; j++)
                        {

                            if (equiplist._modelList[j]._name.Length > 0 && equiplist._modelList[j]._model != null)
                            {
                                equiplist._modelList[j]._model.transform.parent = equiplist.transform;
                                equiplist._modelList[j]._model.transform.localPosition = Vector3.zero;
                                equiplist._modelList[j]._model.transform.localRotation = Quaternion.identity;
                                equiplist._modelList[j]._model.transform.localScale = equiplist.transform.localScale;
                            }
                        }
                    }

                    // Reads _equiptInstance and _equip at the same index. The shown call passes
                    // _equiptInstance itself, so both refer to the same slot. The attacker leaves
                    // _currentWeapon, and its hit object moves to _attackNoneLayer.
                    IObjectEW obj = _equiptInstance[i].GetComponent<IObjectEW>();
                    if (obj != null && obj.ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
                    {
                        Attacker attacker = _equip[i] as Attacker;
                        _currentWeapon.Remove(attacker);
                        attacker._hitObject.layer = _attackNoneLayer;
                    }

                    equipList[i].transform.parent = null;
                    equipList[i].transform.localPosition = Vector3.zero;

                    Destroy(equipList[i]);
                    // The slot is nulled in the array that was passed in, which here is
                    // _equiptInstance, so a later rebuild sees it as empty.
                    equipList[i] = null;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds stats and equipment from a 10-slot array. Every hit parameter is zeroed first so
    /// nothing from the previous set survives, and HP is reloaded for the profile's current level.
    /// The old instances are destroyed before EquipAllIntance takes in the new ones, and
    /// EquitWeaponAndArmorData runs last, once the new instances are in place.
    /// </summary>
    protected override void ForecUpdateAllEquipsAndData(GameObject[] equipments)
    {
        for (int i = 0; i < this._hit_params.Length; i++)
        {
            _hit_params[i] = 0;
        }

        _hit_params[(int)EW_MONSTER_PARAM.HP] = GameManager.Instance.PlayerProfile.GetCurrentLevelHp();
        _hit_params[(int)EW_MONSTER_PARAM.CROSSDEFANCE] = 0;
        _hit_params[(int)EW_MONSTER_PARAM.CROSSATTACK] = 0;
        // can use dual
        if (equipments[5] != null && equipments[6] != null)
        {
            // Dual-wield needs both slot 5 and slot 6 filled; in prefab order these hold _weapon11
            // and _weapon12. The flag is also copied into GameManager.
            GameManager.Instance._playerWithDual = true;
            this._useDual = true;
        }
        else
        {
            GameManager.Instance._playerWithDual = false;
            this._useDual = false;
        }

        DestoryEquips(_equiptInstance);
        EquipAllIntance(equipments);
        EquitWeaponAndArmorData();
    }

    /// <summary>
    /// Attaches the active instance in each of the ten slots to the character. Weapons are
    /// registered with this controller and put on the no-hit layer. The first WEAPON_MAIN goes to
    /// node_left_weapon, while a second WEAPON_MAIN is retyped as secondary and goes to
    /// node_right_weapon. Other models attach to the node named by their own entry, and inactive
    /// instances are only parented to the character.
    /// </summary>
    protected override void EquitWeaponAndArmorModule()
    {
        bool firstWeapon = false;
        for (int i = 0; i < 10; i++)
        {
            if (_equiptInstance[i] != null && _equiptInstance[i].active)
            {
                Vector3 scale = new Vector3(1f, 1f, 1f);
                _equip[i] = _equiptInstance[i].GetComponent<IObjectEW>();
                if (_equip[i] != null && _equip[i].ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK)
                {
                        string attachNodeName = string.Empty;
                        Attacker attacker = (_equip[i] as Attacker);
                        attacker.Owner = this;
                        _currentWeapon.Add(attacker);
                    	attacker._hitObject.layer = _attackNoneLayer;
                        // While dual-wielding, weapon models take _dualWeaponScale; otherwise each
                        // model copies its new parent node's local scale.
                        if (_useDual)
                        {
                            scale = _dualWeaponScale;
                        }
                        else
                        {
                            scale = _heavyWeaponScale;
                        }
                        switch (attacker.WeaponType)
                        {
                            case EW_WEAPON_TYPE.WEAPON_MAIN:
                                // firstWeapon is shared across the whole slot loop, so when there
                                // are two main weapons the lower slot index gets the left node.
                                if (!firstWeapon)
                                {
                                    firstWeapon = true;
                                    attachNodeName = "node_left_weapon";

                                }
                                else
                                {
                                    attachNodeName = "node_right_weapon";
                                    attacker.WeaponType = EW_WEAPON_TYPE.WEAPON_SECONDARY;

                                }

                                break;
                            case EW_WEAPON_TYPE.WEAPON_SECONDARY:
                                break;

                            case EW_WEAPON_TYPE.HEAD:
                            case EW_WEAPON_TYPE.SHOULDER_LEFT:
                            case EW_WEAPON_TYPE.SHOULDER_RIGHT:
                                break;
                        }

                        EquipList equiplist = _equiptInstance[i].GetComponent<EquipList>();
                        if (equiplist != null && equiplist._modelList != null)
                        {
                            for (int j = 0; j < equiplist._modelList.Length; j++)
                            {

                                // Entries with an empty name or no model are skipped.
                                if (equiplist._modelList[j]._name.Length > 0 && equiplist._modelList[j]._model != null)
                                {

                                    // An empty attachNodeName, as for secondary, head and shoulder
                                    // types, means the entry's own name picks the body node.
                                    if (attachNodeName.Length != 0)
                                        equiplist._modelList[j]._model.transform.parent = Utils.GetNode(attachNodeName, thisObject).transform;
                                    else
                                    {
                                        equiplist._modelList[j]._model.transform.parent = Utils.GetNode(equiplist._modelList[j]._name, thisObject).transform;
                                    }

                                    equiplist._modelList[j]._model.transform.localPosition = Vector3.zero;
                                    equiplist._modelList[j]._model.transform.localRotation = Quaternion.identity;
                                    if (_useDual)
                                    {
                                        equiplist._modelList[j]._model.transform.localScale = scale;
                                    }
                                    else
                                        equiplist._modelList[j]._model.transform.localScale = equiplist._modelList[j]._model.transform.parent.localScale;
                                }
                            }
                        }
                }
                else
                {
                    EquipList equiplist = _equiptInstance[i].GetComponent<EquipList>();
                    if (equiplist != null && equiplist._modelList != null)
                    {
                        for (int j = 0; j < equiplist._modelList.Length; j++)
                        {

                            if (equiplist._modelList[j]._name.Length > 0 && equiplist._modelList[j]._model != null)
                            {
                                equiplist._modelList[j]._model.transform.parent = Utils.GetNode(equiplist._modelList[j]._name, thisObject).transform;
                                equiplist._modelList[j]._model.transform.localPosition = Vector3.zero;
                                equiplist._modelList[j]._model.transform.localRotation = Quaternion.identity;
                                equiplist._modelList[j]._model.transform.localScale = equiplist._modelList[j]._model.transform.parent.localScale;
                            }

                        }
                    }
                }
                // The instance root follows the character at zero offset, wherever its models were
                // attached.
                _equiptInstance[i].transform.parent = this.thisTransform;
                _equiptInstance[i].transform.localPosition = Vector3.zero;
                SetRenderQueue(_equiptInstance[i].transform, 2000);
            }
            else if (_equiptInstance[i] != null && !_equiptInstance[i].active)
            {
                _equiptInstance[i].transform.parent = this.thisTransform;
            }

        }
        // _weaponTrail always has one slot per registered weapon, in _currentWeapon order; with
        // BladeSlide effects off, every slot is null.
        if (BladeSlide.isEffectOn)
        {
            _weaponTrail = new BladeSlide[_currentWeapon.Count];
            for (int i = 0; i < _currentWeapon.Count; i++)
            {
                _weaponTrail[i] = (_currentWeapon[i] as Attacker)._weaponTrail;
            }
        }
        else
        {
            _weaponTrail = new BladeSlide[_currentWeapon.Count];
            for (int i = 0; i < _currentWeapon.Count; i++)
            {
                _weaponTrail[i] = null;
            }
        }
    }

    /// <summary>
    /// Rebuilds the equipment and then flips visibility: a shown model is hidden and a hidden one
    /// is shown. Idle is requested afterwards.
    /// </summary>
    public void UpdateEquips()
    {
        InitEquips();
        if (IsShow)
            Show(false);
        else
            Show(true);
        SetNextState(EW_STATE_LIST.STATE_IDLE);
    }

    protected override void InitEquips()
    {
        // Prefab mode instantiates the ten serialized fields in slot order; otherwise the profile
        // fills a ten-slot array.
        if (equipmentFormPrefab)
        {
            GameObject[] source = new GameObject[] { _helm, _shoulder, _breast, _arm, _leg, _weapon11, _weapon12, _weapon21, _weapon22, _weaponSp };

            GameObject[] instances = new GameObject[10];

            for (int i = 0; i < source.Length; i++)
            {
                if (source[i] != null)
                {
                    // An instance that carries an AttackerSet is split: each attacker in the set
                    // is instantiated into consecutive slots as a single attacker, and the
                    // container is destroyed.
                    GameObject obj = Instantiate(source[i]) as GameObject;
                    AttackerSet attackerSet = obj.GetComponent<AttackerSet>();
                    if (attackerSet != null && attackerSet._attackerSet != null)
                    {
                        // A set found at slot 6 is moved back to start at slot 5. Trace for a
                        // two-attacker set at slot 5 or 6: it fills slots 5 and 6, i ends at 7,
                        // is stepped back to 6, and the outer loop's own increment continues at 7.
                        if (i == 6)
                        {
                            i--;
                        }

                        for (int j = 0; j < attackerSet._attackerSet.Length; j++)
                        {
                            instances[i] = Instantiate(attackerSet._attackerSet[j]) as GameObject;
                            instances[i].transform.parent = null;
                            attackerSet._attackerSet[j] = null;
                            Attacker attacker = instances[i].GetComponent<Attacker>();
                            attacker._isSingle = true;
                            i++;
                        }
                        i--;
                        Destroy(obj);
                    }
                    else
                        instances[i] = obj;
                }
            }

            ForecUpdateAllEquipsAndData(instances);
        }
        else
        {
            // Without a GameManager nothing is equipped, but the material registration below still
            // runs.
            if (GameManager.Instance != null)
            {
                GameObject[] equipments = new GameObject[10];
                GameManager.Instance.PlayerProfile.GetEquipmentInstance(equipments);
                ForecUpdateAllEquipsAndData(equipments);
            }
        }

        // Materials are registered again after every rebuild, so the new equipment is included.
        // The craft level is then set for each main or secondary weapon instance.
        MaterialManager mmgr = MaterialManager.Instance;
        mmgr.UnregisterMaterial(thisObject);
        MaterialAnimUtil.RegisterActor(mmgr, this);
        MaterialAnimUtil.EnableActor(mmgr, thisObject, null, null);

        for (int i = 0; i < _equiptInstance.Length; i++)
        {
            if (_equiptInstance[i] != null)
            {
                Attacker attacker = _equiptInstance[i].GetComponent<Attacker>();
                if (attacker != null)
                {
                    if (attacker.WeaponType == EW_WEAPON_TYPE.WEAPON_MAIN || attacker.WeaponType == EW_WEAPON_TYPE.WEAPON_SECONDARY)
                    {
                        MaterialAnimUtil.SetWeaponLevel(mmgr, attacker.WeaponCraftLvl, attacker);
                    }
                }
            }
        }
    }

    protected override void Start()
    {
        // Copied before Initialize and InitEquips run, so it holds the position the model was
        // placed at in the scene.
        _playerOriginPos = new Vector3(_player.position.x, _player.position.y, _player.position.z);
        Initialize();
        InitEquips();
        // These callbacks are connected once, here; UpdateEquips does not reconnect them.
        AniViewer.ConnectFuntion(ref AniViewer.PlayParticleEffect, PlayParticleEffect);
        AniViewer.ConnectFuntion(ref AniViewer.AttackIsStart, AttackStart);
        AniViewer.ConnectFuntion(ref AniViewer.AttackIsEnd, AttackEnd);
        AniViewer.ConnectFuntion(ref AniViewer.FireBullet, FireBullet);
        // HP comes from the parameters InitEquips just rebuilt. Heat is fixed at 100 and copied
        // into PowerPoint, as in ResetData.
        this.HitPoint = _hit_params[(int)EW_MONSTER_PARAM.HP];
        this._hit_params[(int)EW_MONSTER_PARAM.HEAT] = 100f;
        this.PowerPoint = _hit_params[(int)EW_MONSTER_PARAM.HEAT];

        if (!_noHurtAction)
            ClearActionSwitchFlag(EW_ACTION_FLAG.CAN_CHANGE_BEHIT);
        else
        {
            SetActionSwitchFlag(EW_ACTION_FLAG.CAN_CHANGE_BEHIT);
        }
        // CAN_CHANGE_BEHIT, set in Awake, stays only when _noHurtAction is set. The state machine
        // starts at _nextState, which Awake set to idle.
        ChangeState((int)_nextState);
    }


    /// <summary>
    /// Waits about three seconds of frame time, then sets the default shader on this object.
    /// </summary>
    IEnumerator SetDefaultMaterial()
    {
        float timer = 3;
        while (timer > 0)
        {
            timer -= Time.deltaTime;
            yield return null;
        }
        MaterialManager.Instance.SetMaterial(thisObject, EWShaderType.EWShaderType_Default);
    }

    public override void ResetData()
    {
        // Without hit parameters there is nothing to restore.
        if (_hit_params == null)
            return;
        this.HitPoint = _hit_params[(int)EW_MONSTER_PARAM.HP];
        this._hit_params[(int)EW_MONSTER_PARAM.HEAT] = 100f;
        this.PowerPoint = _hit_params[(int)EW_MONSTER_PARAM.HEAT];
        // Beyond the HP and heat values that Start also sets, this restores the player layer and
        // unlocks state changes.
        this.thisObject.layer = EW_CONST.LAYER_PLAYER;
        _lockStateChange = false;
    }

    #region unused update function

    /// <summary>
    /// Empty override, so the base per-frame update never runs; states advance in coroutines
    /// instead.
    /// </summary>
    protected override void Update()
    {
    }

    #endregion

    #region Action State Machine

    protected override IEnumerator STATE_IDLE()
    {
        _currentState = EW_STATE_LIST.STATE_IDLE;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int np = (int)_currentState;
        // Animation index 1 is used while dual-wielding and index 0 otherwise.
        if (_useDual)
            CurrentAniCodeIdx = 1;
        else
            CurrentAniCodeIdx = 0;

        if (AniViewer)
            AniViewer.OnChangeState(_stateCode[np].code[CurrentAniCodeIdx]);

        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_THREADHOLD;
        _inState = true;

        // The integer overload Random.Range(1, 2) excludes 2 and always returns 1, so the wait is
        // one clip length: a 2.5 s clip gives 2.5 s.
        float timeCount = AniViewer.GetCurrentAniLength() * UnityEngine.Random.Range(1, 2);
        while (_inState)
        {
            timeCount -= Time.deltaTime;
            // Once the wait expires, the variant is requested again every frame until _inState
            // ends: STATE_IDLE_DUAL1 while dual-wielding, otherwise STATE_IDLE_1.
            if (timeCount < 0)
            {
                if (_useDual)
                    SetNextState(EW_STATE_LIST.STATE_IDLE_DUAL1);
                else
                    SetNextState(EW_STATE_LIST.STATE_IDLE_1);
            }
            yield return null;
        }
        ChangeState(_nextState);
    }

    protected IEnumerator STATE_IDLE_1()
    {
        _currentState = EW_STATE_LIST.STATE_IDLE_1;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int np = (int)_currentState;
        // Any of this state's animation codes may be chosen; the integer Random.Range excludes its
        // upper bound, so with 3 codes the index is 0, 1 or 2.
        CurrentAniCodeIdx = UnityEngine.Random.Range(0, _stateCode[np].code.Length);
        if (AniViewer)
            AniViewer.OnChangeState(_stateCode[np].code[CurrentAniCodeIdx]);

        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_IDLE;
        _inState = true;
        while (_inState)
        {
            // When the variant animation finishes, control returns to the looping idle.
            if (AniViewer.AllOver())
            {
                SetNextState(EW_STATE_LIST.STATE_IDLE);
            }
            yield return null;
        }
        ChangeState(_nextState);
    }

    /// <summary>
    /// Works like STATE_IDLE_1 but draws from the animation codes of STATE_IDLE_DUAL1.
    /// </summary>
    protected IEnumerator STATE_IDLE_DUAL1()
    {
        _currentState = EW_STATE_LIST.STATE_IDLE_DUAL1;
        _beHitType = EW_HIT_TYPE.NORMAL;
        int np = (int)_currentState;
        CurrentAniCodeIdx = UnityEngine.Random.Range(0, _stateCode[np].code.Length);
        if (AniViewer)
            AniViewer.OnChangeState(_stateCode[np].code[CurrentAniCodeIdx]);

        _moveSpeed = Vector3.zero;
        _nextState = EW_STATE_LIST.STATE_IDLE;
        _inState = true;
        while (_inState)
        {
            if (AniViewer.AllOver())
            {
                SetNextState(EW_STATE_LIST.STATE_IDLE);
            }
            yield return null;
        }
        ChangeState(_nextState);
    }
    #endregion

    /// <summary>
    /// Only the three idle states are handled; any other value, including the THREADHOLD
    /// placeholder, logs an error and restarts idle.
    /// </summary>
    protected override void ChangeState(EW_STATE_LIST Function)
    {
        switch (Function)
        {
            case EW_STATE_LIST.STATE_IDLE:
                StartCoroutine(STATE_IDLE());
                break;
            case EW_STATE_LIST.STATE_IDLE_DUAL1:
                StartCoroutine(STATE_IDLE_DUAL1());
                break;
            case EW_STATE_LIST.STATE_IDLE_1:
                StartCoroutine(STATE_IDLE_1());
                break;
            default:
                Debug.LogError("miss state function");
                StartCoroutine(STATE_IDLE());
                break;
        }
    }

    /// <summary>
    /// Turns by angle degrees about the local up axis.
    /// </summary>
    public void Rotate(float angle)
    {
        transform.Rotate(new Vector3(0, angle, 0));
    }
}
