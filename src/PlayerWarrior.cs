/// <summary>
/// Drives a player character on top of ActionController, keeping hit points and power points capped
/// by maxima stored in _hit_params and reporting every change through OnPlayerHPChange and
/// OnPowerPointChange, which Start connects to CombatController. Awake registers the object with
/// CombatController. OnNetworkInstance and Start then decide whether the instance is the local
/// owner or a network mirror. Start loads attributes and equipment, binds input, animation
/// callbacks, camera and indicator, and enters the first state. Equipment items can carry special
/// skills that unlock the dance button, raise the power maximum, recover power by chance or grant
/// one automatic revive. Each state coroutine loops while _inState is true and then calls
/// ChangeState with _nextState. Threat, revive and dance changes go out by RPC or are handled
/// locally depending on the action switch flags.
/// </summary>
public class PlayerWarrior : ActionController {

    /// <summary>
    /// Network id. It indexes the HUD player info and the indicator prefabs, and id 0 picks the
    /// first set of player collision layers where layers depend on the id.
    /// </summary>
    public int _NID;
    private int _level;

    /// <summary>
    /// Arguments are the network id, the new HP as a fraction of the maximum and the fraction
    /// before the change. Start adds CombatController as a listener and OnDestroy clears it.
    /// </summary>
    public System.Action<int, float, float> OnPlayerHPChange;
    /// <summary>
    /// Arguments are the network id and the power as a fraction of the maximum in _hit_params[18].
    /// </summary>
    public System.Action<int, float> OnPowerPointChange;

    public UnityEngine.Transform _criticalBarPos;

    /// <summary>
    /// Prefabs handed to the buffer system by BufferEffectSource, which always spawns them at
    /// _bufferEffectPos.
    /// </summary>
    public UnityEngine.GameObject _attackBufferEffect;
    public UnityEngine.GameObject _defenseBufferEffect;
    public UnityEngine.Transform _bufferEffectPos;

    /// <summary>
    /// Static switch read by InitEquips: when true, equipment comes from the prefab through the
    /// base class, otherwise from the player profile.
    /// </summary>
    public static bool equipmentFormPrefab = false;

    private bool _isAttackBuffActive;
    /// <summary>
    /// Set to true only by ActiveEquipmentSkill, for a GANGNUM_STYLE_DANCE item when
    /// CombatController allows it. CanDance also requires _gangnum to exist.
    /// </summary>
    private bool _canDance;

    /// <summary>
    /// Skill of the last special item found by ActiveEquipmentSkill. AUTO_REVIVE_ONCE is read by
    /// HandleDie, STATE_DIE and STATE_REVIVE, and STATE_REVIVE resets it to NORMAL once used.
    /// </summary>
    public EQUIPMENT_SKILL_TYPE _specialEquipmentSkillType;

    /// <summary>
    /// Chance and strength for the power skills, both filled by GetSpecialEquipmentInfo. The ratio
    /// is compared against a random draw in OnHandleSepcialEquipmentSkill.
    /// </summary>
    private float fancyHatSkillRatio;
    private float fancyHatSkillValue;

    public string _NickName = string.Empty;

    private bool _isDefendBuffActive;

    /// <summary>
    /// Set only through SetScoresAndRank; Awake starts them at 0 and an empty string.
    /// </summary>
    private string _rank = string.Empty;

    private int _totalScore;

    public int Level {
        get {
            return this._level;
        }
        set {
            this._level = value;
        }
    }

    /// <summary>
    /// Only stores the flag. AddAttBuff sets it to true alongside the matching action switch flag.
    /// </summary>
    public bool IsAttackGBuffActive {
        get {
            return this._isAttackBuffActive;
        }
        set {
            this._isAttackBuffActive = value;
        }
    }

    public bool IsDedendBuffActive {
        get {
            return this._isDefendBuffActive;
        }
        set {
            this._isDefendBuffActive = value;
        }
    }
    public override float HitPoint {
        get {
            return this._hitPoint;
        }
        // The value is capped at the maximum _hit_params[0] but has no lower bound. The old
        // fraction is read before the assignment, so listeners get both values. Example: maximum
        // 200, HP 150, set to 250 stores 200 and reports 1.0 after and 0.75 before.
        set {
            float preHpPercent = this._hitPoint / this._hit_params[0];
            this._hitPoint = value;
            if (this._hitPoint > this._hit_params[0]) {
                this._hitPoint = this._hit_params[0];
            }
            if (this.OnPlayerHPChange != null) {
                this.OnPlayerHPChange(this._NID, this._hitPoint / this._hit_params[0], preHpPercent);
            }
        }
    }

    /// <summary>
    /// True while the _gangnum component reports itself enabled, which OnGangnumEnabled toggles at
    /// the start and end of the dance state.
    /// </summary>
    public bool DanceIsCD {
        get {
            return _gangnum != null && _gangnum.IsEnabled();
        }
    }

    public bool CanDance {
        get {
            return _gangnum != null && _canDance;
        }
    }

    public string Rank {
        get {
            return this._rank;
        }
    }

    public int TotalScore {
        get {
            return this._totalScore;
        }
    }
    public override float PowerPoint {
        get {
            return this._powerPoint;
        }
        // Clamped to the range 0 to _hit_params[18], unlike HitPoint which has no floor. Example:
        // maximum 100 and value 130 stores 100 and reports 1.0; value -5 stores 0.
        set {
            this._powerPoint = UnityEngine.Mathf.Clamp(value, 0, this._hit_params[18]);
            if (this.OnPowerPointChange != null) {
                this.OnPowerPointChange(this._NID, this._powerPoint / this._hit_params[18]);
            }
        }
    }


    /// <summary>
    /// Runs before Start. A prefab already flagged ACTION_SWITCH_PLAYER_COPY is marked as not the
    /// local player and gets IS_NOT_PLAYER_SELF. That flag later sends threat and dance changes
    /// through RPCs instead of local calls.
    /// </summary>
    protected override void Awake() {
        Logger.log(LOG_TYPE.NetworkDebug, "spawn PlayerWarrior");
        base.Awake();

        ObjectType = EW_OBJECT_TYPE.OBJ_PLAYER;
        _canAccetInput = true;
        _nextState = EW_STATE_LIST.STATE_IDLE;
        _currentWeaponSet = 0;
        _attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON;
        _attackNoneLayer = EW_CONST.LAYER_NONE;

        SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVINCIBLE); // 剛出場無敵

        if (HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_PLAYER_COPY)) {
            IsPlayerSelf = false;
            SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_IS_NOT_PLAYER_SELF);
        }
        else {
            IsPlayerSelf = true;
        }

        // Undone by OnRemoveFromThreat. OnAddToThreat checks Contains, so adding the player back
        // after a revive creates no duplicates.
        if (CombatController.Instance != null) {
            CombatController.Instance.Players.Add(base.gameObject);
            CombatController.Instance.PlayerControllers.Add(this);
        }

        SetScoresAndRank(0, string.Empty);
    }

    /// <summary>
    /// Clearing both delegates drops the CombatController listeners added in Start. The level-up
    /// unsubscribe mirrors BindCameraAndLight, which subscribes only for the local player.
    /// OnRemoveFromThreat takes the player out of enemy threat lists and CombatController's player
    /// lists before the HUD slot for _NID is hidden.
    /// </summary>
    public override void OnDestroy() {
        base.OnDestroy();
        this.OnPlayerHPChange = null;
        this.OnPowerPointChange = null;


        if (CombatController.Instance) {
            if (IsPlayerSelf && GameManager.Instance) {
                GameManager.Instance.PlayerProfile.OnLevelUp -= this.OnLevelUp;
            }
            this.OnRemoveFromThreat();

            // The HUD slot is indexed by _NID, so the id must be within playersHudInfo.
            if (CombatController.Instance._hud
                && CombatController.Instance._hud.playersHudInfo[this._NID]) {
                CombatController.Instance._hud.playersHudInfo[this._NID].RenderEnabled(false);
                CombatController.Instance._hud.HideOtherTitle();

                if (!IsMine) {
                    CombatController.Instance.HideReviveButton();
                }
            }
        }

        if (MaterialManager.Instance) {
            MaterialManager.Instance.UnregisterMaterial(this.thisObject);
        }

        // _arrow is the indicator created by the BindPlayerIndicator coroutines; it is not a child
        // of this object and is destroyed separately.
        if (_arrow && GameManager.Instance) {
            GameManager.Instance.DestoryObject(_arrow.gameObject);
        }

        BufferEffect.StopAllBuffer(this);
    }

    /// <summary>
    /// Callback for the buffer system that picks the effect prefab by buffer type. For any other
    /// type, sourceEffect keeps the value passed in, while bufferPos is always replaced.
    /// </summary>
    public override void BufferEffectSource(
        ref UnityEngine.GameObject sourceEffect, ref UnityEngine.Transform bufferPos, EW_BUFFER_TYPE bufferType) {
        if (bufferType == EW_BUFFER_TYPE.ATTACK) {
            sourceEffect = _attackBufferEffect;
        }
        else if (bufferType == EW_BUFFER_TYPE.DEFENSE) {
            sourceEffect = _defenseBufferEffect;
        }
        bufferPos = _bufferEffectPos;
    }

    /// <summary>
    /// Subscribed to the profile only for the local player. UpdateDataFromLevel refreshes the level
    /// and maximum HP. The power maximum is reset to the base constant, replacing any value set by
    /// EXTRA_RECOVER_MP_MAX. HP is then refilled to the new maximum.
    /// </summary>
    public void OnLevelUp(int level) {
        this.PlayEffect("LevelUp");
        this.UpdateDataFromLevel();
        _hit_params[18] = GameManager.Instance.LateGameConst.MPMaxForPlayer;
        this.HitPoint = this._hit_params[0];
    }

    /// <summary>
    /// Called by Resurge just before the revive state is requested. It points the camera at the
    /// CameraTarget child. STATE_REVIVE then moves the object to LAYER_DIE, and ResetData sets the
    /// layer again when it spawns.
    /// </summary>
    public void OnRevive() {
        UnityEngine.GameObject cameraTarget = Utils.GetNode("CameraTarget", thisObject);
        CameraController INS_CameraController = CameraController.Inst();
        INS_CameraController.SetTarget(cameraTarget.transform);
        this.PlayEffect("Revive");
        // In PvP every player gets LAYER_PLAYER here. Outside PvP, id 0 gets LAYER_PLAYER and the
        // others get LAYER_PLAYER_2.
        if (NetworkManager.Instance.IsPVPEnabled) {
            this.thisObject.layer = EW_CONST.LAYER_PLAYER;
        }
        else {
            if (_NID == 0) {
                this.thisObject.layer = EW_CONST.LAYER_PLAYER;
            }
            else {
                this.thisObject.layer = EW_CONST.LAYER_PLAYER_2;
            }
        }
    }

    public void OnHandleSepcialEquipmentSkill(EQUIPMENT_SKILL_TYPE specialEquipmentSkillType) {
        // Chance gate: a draw between 0.01 and 1 that is above fancyHatSkillRatio returns early. A
        // ratio of 0.3 passes about 30% of calls, and a ratio of 1 always passes. The gate also
        // applies to EXTRA_RECOVER_MP_MAX, so the call from ActiveEquipmentSkill may leave the
        // maximum unchanged.
        float randomValue = UnityEngine.Random.Range(0.01f, 1f);
        if (randomValue > fancyHatSkillRatio) {
            return;
        }
        switch (specialEquipmentSkillType) {
            case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_BY_CURE_MECHANISM:
                // Adds a share of the maximum. For example, maximum 100 and value 0.1 adds 10, and
                // the setter clamps any overflow.
                if (!IsPowerPointFull) {
                    this.PowerPoint += this._hit_params[18] * this.fancyHatSkillValue;
                }
                break;
            case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_CRITIAL:
                // Adds a flat amount and shows that amount as floating text.
                if (!IsPowerPointFull) {
                    this.PowerPoint += this.fancyHatSkillValue;
                    CombatController.Instance.ShowFloatUpRageRecover(this.fancyHatSkillValue);
                }
                break;
            case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_MAX:
                // Scales the base constant, not the current maximum, so repeated calls do not
                // compound: base 100 and value 0.2 gives 120 every time. Current power is not
                // raised here.
                this._hit_params[18] = GameManager.Instance.LateGameConst.MPMaxForPlayer + GameManager.Instance.LateGameConst.MPMaxForPlayer * this.fancyHatSkillValue;
                if (ConsoleManager.Instance && ConsoleManager.Instance.IsActive) {
                    ConsoleManager.Instance.OutputToConsole("total rage = " + this._hit_params[18], EW_OUTPUT_TYPE.DAMAGE);
                }
                break;
            default:
                break;
        }
    }

    public override void OnCure(float curePoint) {
        // The base class applies the cure; this override only adds the Cure effect. OnPowerFull
        // does the same with the Rage effect.
        base.OnCure(curePoint);
        this.PlayEffect("Cure");
    }

    public override void OnPowerFull(float point) {
        base.OnPowerFull(point);
        this.PlayEffect("Rage");
    }

    public void AddAttBuff() {
        // Strength is the game constant divided by 100, for example 20 becomes 0.2. The action
        // switch flag set after it marks the buff for the state system.
        BufferEffect.AddBufferTo(this, GameManager.Instance._gameConst.AttackBuffEffect / 100.0f, EW_BUFFER_TYPE.ATTACK);
        this.IsAttackGBuffActive = true;
        SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_ATTACK_BUFF);
    }
    public void AddDefBuff() {
        BufferEffect.AddBufferTo(this, GameManager.Instance._gameConst.DefendBuffEffect / 100.0f, EW_BUFFER_TYPE.DEFENSE);
        this.IsDedendBuffActive = true;
        SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEFEND_BUFF);
    }

    /// <summary>
    /// Runs when the networked instance appears. The owner takes its id and nickname from
    /// NetworkManager and shows the name. Any other instance becomes a mirror: it takes no input,
    /// is flagged network invisible and has its Direction_halo child turned off. Both paths end in
    /// Initialize.
    /// </summary>
    public override void OnNetworkInstance() {
        UnityEngine.Debug.Log("OnNetworkInstance Player isMine = " + this.IsMine);
        if (this.IsMine) {
            Logger.log(LOG_TYPE.NetworkDebug, "Player New object instanted by me");
            Logger.log(LOG_TYPE.NetworkDebug, "OnNetworkInstance with me pos = " + this.thisTransform.position);
            this._NID = NetworkManager.Instance.NID;
            this._NickName = NetworkManager.Instance.NickName;
            CombatController.Instance.OnSetNickNameText(_NID, this._NickName);
            this.IsPlayerSelf = true;
            // A networked copy of the player: Start and the equipment update tell the others.
            this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_IS_NOT_PLAYER_SELF);
        }
        else {
            this.IsPlayerSelf = false;
            this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_NETWORK_MIRROR);
            this._canAccetInput = false;
            this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_NETWORK_INVISIBLE);

            UnityEngine.GameObject indicator = Utils.GetNode("Direction_halo", this.thisObject);
            indicator.SetActiveRecursively(false);
        }

        this.Initialize();
    }
    /// <summary>
    /// Tears down each equipment slot. Model parts listed in EquipList with a non-empty name go
    /// back under the list's transform with a reset pose and the list's scale. Attack equipment
    /// leaves _currentWeapon and its hit object moves to the no-collision layer. Finally the
    /// instance is detached, destroyed and its slot set to null.
    /// </summary>
    protected override void DestoryEquips(UnityEngine.GameObject[] equipList) {
        if (equipList != null) {
            for (int i = 0; i < equipList.Length; i++) {
                if (equipList[i] != null) {
                    EquipList eqEqupList = equipList[i].GetComponent<EquipList>();
                    if (eqEqupList != null && eqEqupList._modelList != null) {
                        for (int index = 0; index < eqEqupList._modelList.Length; ++index) {
                            if (eqEqupList._modelList[index]._name.Length > 0
                                && eqEqupList._modelList[index]._model != null) {
                                eqEqupList._modelList[index]._model.transform.parent = eqEqupList.transform;
                                eqEqupList._modelList[index]._model.transform.localPosition = UnityEngine.Vector3.zero;
                                eqEqupList._modelList[index]._model.transform.localRotation = UnityEngine.Quaternion.identity;
                                eqEqupList._modelList[index]._model.transform.localScale = eqEqupList.transform.localScale;
                            }
                        }
                    }

                    // The type is read from _equiptInstance and the weapon from _equip at the same
                    // index i. ForecUpdateAllEquipsAndData passes _equiptInstance itself as
                    // equipList.
                    IObjectEW obj = this._equiptInstance[i].GetComponent<IObjectEW>();
                    if (obj != null && obj.ObjectType == EW_OBJECT_TYPE.OBJ_ATTACK) {
                        Attacker weapon = this._equip[i] as Attacker;
                        this._currentWeapon.Remove(weapon);
                        weapon._hitObject.layer = this._attackNoneLayer;
                    }

                    equipList[i].transform.parent = null;
                    equipList[i].transform.localPosition = UnityEngine.Vector3.zero;
                    // Object.Destroy only takes effect later in the frame, so the slot is nulled
                    // at once and the loop and later callers see an empty slot.
                    UnityEngine.Object.Destroy(equipList[i]);
                    equipList[i] = null;
                }
            }
        }
    }
    /// <summary>
    /// The order of steps matters. Base attributes are copied into _hit_params first. Level data
    /// then overwrites maximum HP. Old equipment is torn down before the new set is attached.
    /// Equipment stats are applied on top, and skills are activated last from the profile's item
    /// ids.
    /// </summary>
    protected override void ForecUpdateAllEquipsAndData(UnityEngine.GameObject[] equipments) {
        // Copies only the overlapping length, so a shorter attribute list leaves the rest of
        // _hit_params unchanged.
        System.Array.Copy(_attributeList._attribute, this._hit_params, UnityEngine.Mathf.Min(_hit_params.Length, _attributeList._attribute.Length));
        UpdateDataFromLevel();
        this.DestoryEquips(this._equiptInstance);
        this.EquipAllIntance(equipments);
        this.EquitWeaponAndArmorData();

        // Ten slots, the same count InitEquips uses for equipment instances. string.Join writes
        // any entry left null as an empty field.
        string[] itemIds = new string[10];
        GameManager.Instance.PlayerProfile.GetEquipmentItemIds(itemIds);

        this.ActiveEquipmentSkill(itemIds);

        // Only an owned instance flagged IS_NOT_PLAYER_SELF broadcasts. It sends the item ids,
        // every hit parameter as comma-joined text, the craft level of the local player
        // controller's first weapon and full HP. Buffered mode also delivers the call to clients
        // that join later.
        if (HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_IS_NOT_PLAYER_SELF) && this.IsMine) {
            string equipmentItemIdsStr = string.Join(",", itemIds);

            string[] arStr = new string[39];
            for (int i = 0; i < Hit_Params.Length; i++) {
                string v = Hit_Params[i].ToString(System.Globalization.CultureInfo.InvariantCulture);
                arStr[i] = v;
            }
            string sss = string.Join(",", arStr);

            Attacker weapon = CombatController.Instance.PlayerController._currentWeapon[0] as Attacker;
            this.SendRPC("OnRPCRebindEquip", UnityEngine.RPCMode.OthersBuffered, new object[] { equipmentItemIdsStr, sss, weapon.WeaponCraftLvl, this.FullHpValue });
        }
    }

    /// <summary>
    /// First clears dance availability and hides button 8, then checks each item id in slot order.
    /// Every special item sets SPECIAL_WARRIOR and overwrites _specialEquipmentSkillType, so with
    /// several special items the last one wins. AUTO_REVIVE_ONCE needs no setup here.
    /// </summary>
    public void ActiveEquipmentSkill(string[] itemIds) {
        this._canDance = false;
        CombatController.Instance._buttonInput._button8.Hide(true);
        CombatController.Instance._buttonInput._button8.gameObject.SetActiveRecursively(false);
        EQUIPMENT_SKILL_TYPE specialEquipmentSkillType = EQUIPMENT_SKILL_TYPE.NORMAL;
        bool isSpecialEquipment = false;
        foreach (string itemId in itemIds) {
            isSpecialEquipment = GameManager.Instance.IsSpecialEquipment(itemId, ref specialEquipmentSkillType);
            if (isSpecialEquipment) {
                this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_SPECIAL_WARRIOR);
                this._specialEquipmentSkillType = specialEquipmentSkillType;
                switch (specialEquipmentSkillType) {
                    case EQUIPMENT_SKILL_TYPE.GANGNUM_STYLE_DANCE:
                        // The dance button is shown only when CombatController allows the dance in
                        // this level.
                        if (CombatController.Instance.CanUseGangnan) {
                            this._canDance = true;
                            CombatController.Instance._buttonInput._button8.Hide(false);
                            CombatController.Instance._buttonInput._button8.gameObject.SetActiveRecursively(true);
                        }
                        break;
                    case EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE:
                        break;
                    case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_BY_CURE_MECHANISM:
                    case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_CRITIAL:
                        GameManager.Instance.GetSpecialEquipmentInfo(itemId, ref this.fancyHatSkillRatio, ref this.fancyHatSkillValue);
                        break;
                    case EQUIPMENT_SKILL_TYPE.EXTRA_RECOVER_MP_MAX:
                        // The maximum bonus is applied here at once, through the chance gate; the
                        // other power skills only load their values now and fire on later events.
                        GameManager.Instance.GetSpecialEquipmentInfo(itemId, ref this.fancyHatSkillRatio, ref this.fancyHatSkillValue);
                        this.OnHandleSepcialEquipmentSkill(specialEquipmentSkillType);
                        break;
                    default:
                        break;
                }
            }
        }
    }

    protected override void InitEquips() {
        // The prefab path applies equipment stats to the base class's equipment. The profile path
        // rebuilds everything, and only when GameManager exists.
        if (PlayerWarrior.equipmentFormPrefab) {
            base.InitEquips();
            this.EquitWeaponAndArmorData();
        }
        else {
            if (GameManager.Instance != null) {
                UnityEngine.GameObject[] equiptInstance = new UnityEngine.GameObject[10];
                GameManager.Instance.PlayerProfile.GetEquipmentInstance(equiptInstance);
                this.ForecUpdateAllEquipsAndData(equiptInstance);
            }
        }
    }
    /// <summary>
    /// Mirrors return without changes; only the owner reads its level and level HP from the
    /// profile. The danger threshold is 20% of maximum HP, for example 500 gives 100.
    /// </summary>
    private void UpdateDataFromLevel() {
        if (!IsMine) {
            return;
        }

        this._level = GameManager.Instance.PlayerProfile.CurrentLevel;
        this._hit_params[0] = GameManager.Instance.PlayerProfile.GetCurrentLevelHp();
        this.HitPoint = this._hit_params[0];
        this._dangerousHP = this._hit_params[0] * 0.2f;

    }
    protected override void Start() {

        // An owned instance flagged IS_NOT_PLAYER_SELF broadcasts its id, nickname, the damage,
        // rage and special levels of its attack, defense and charge skills, and two profile
        // values. Outside PvP it uses the first player layers; in PvP id 0 uses the first and
        // other ids the second.
        if (HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_IS_NOT_PLAYER_SELF) && this.IsMine) {
            int damageLevel = CurrentAttackSkill.CurrentDamageLvl;
            int ragelevel = CurrentAttackSkill.CurrentRageLvl;
            int speciallevel = CurrentAttackSkill.CurrentSpecialLvl;

            int damageLevel1 = CurrentDefenseSkill.CurrentDamageLvl;
            int ragelevel1 = CurrentDefenseSkill.CurrentRageLvl;
            int speciallevel1 = CurrentDefenseSkill.CurrentSpecialLvl;

            int damageLevel2 = CurrentChargeSkill.CurrentDamageLvl;
            int ragelevel2 = CurrentChargeSkill.CurrentRageLvl;
            int speciallevel2 = CurrentChargeSkill.CurrentSpecialLvl;
            
            SendRPC("OnRPCGetPlayerInfo", UnityEngine.RPCMode.OthersBuffered,
                                       new object[] {
                                           _NID, this._NickName,
                                           damageLevel,ragelevel,speciallevel,
                                           damageLevel1,ragelevel1,speciallevel1,
                                           damageLevel2,ragelevel2,speciallevel2,
                                           GameManager.Instance.PlayerProfile.DragonPoint,
                                           GameManager.Instance.CanSelfGetArenaReward
                                       });

            if (!NetworkManager.Instance.IsPVPEnabled) {
                this._attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON;
                this.thisObject.layer = EW_CONST.LAYER_PLAYER;
            }
            else {
                if (_NID == 0) {
                    this._attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON;
                    this.thisObject.layer = EW_CONST.LAYER_PLAYER;
                }
                else {
                    this._attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON_2;
                    this.thisObject.layer = EW_CONST.LAYER_PLAYER_2;
                }
            }

            this.StartCoroutine(this.BindPlayerIndicator(_NID));
        }

        // In single-player dragon or arena levels, an indicator is bound from slot 0 regardless of
        // _NID.
        if (CombatController.Instance.IsDragonLevel() || CombatController.Instance.IsArenaLevel()) {
            if (GameManager.Instance.SelectedGameMode == GameManager.GameMode.SinglePlay) {
                this.StartCoroutine(this.BindPlayerIndicatorInDragon());
            }
        }

        // The revive timer starts at zero. STATE_REVIVE later sets it from _reviveBase.
        _reviveTime = 0;
        this.Initialize();

        // Only the local player becomes CombatController.PlayerController, which
        // ForecUpdateAllEquipsAndData reads for the weapon craft level.
        if (_isPlayerSelf) {
            CombatController.Instance.PlayerController = this;
        }

        this.OnPlayerHPChange += CombatController.Instance.OnPlayerHPChange;
        this.OnPowerPointChange += CombatController.Instance.OnPowerPointChange;

        // The owner copies base attributes and builds equipment. A mirror only applies equipment
        // stats to the parameters it already has.
        if (this.IsMine) {
            System.Array.Copy(_attributeList._attribute, this._hit_params, UnityEngine.Mathf.Min(_hit_params.Length, _attributeList._attribute.Length));
            this.InitEquips();
        }
        else {
            this.EquitWeaponAndArmorData();
        }


        this.BindCameraAndLight();
        AiManager.Instance.CurrentTicketsCount = 0;
        
        // Every instance that is not owned is a mirror from here on, so only owned ones connect
        // button and joystick input below.
        if (!IsMine) {
            SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_NETWORK_MIRROR);
        }

        if (!this.HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_NETWORK_MIRROR)) {
            CombatController.Instance._buttonInput.ConnectionFunction(this.ButtonAction);
            CombatController.Instance._joyStick.ConnectionFunction(this.StickAction);
        }

        AniViewer.ConnectFuntion(ref AniViewer.PlayParticleEffect, this.PlayParticleEffect);
        AniViewer.ConnectFuntion(ref AniViewer.AttackIsStart, this.AttackStart);
        AniViewer.ConnectFuntion(ref AniViewer.AttackIsEnd, this.AttackEnd);
        AniViewer.ConnectFuntion(ref AniViewer.FireBullet, this.FireBullet);

        // HP and power start full. Their setters fire the HUD callbacks connected above.
        this.HitPoint = this._hit_params[0];
        this.PowerPoint = this._hit_params[18];

        this._dangerousHP = this._hit_params[0] * 0.2f;

        // Removes the spawn invincibility set in Awake, unless _noHurtAction keeps it on.
        if (_noHurtAction) {
            this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVINCIBLE);
        }
        else {
            this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVINCIBLE);
        }

        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DYING);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_AIRBORNE);

        // Starts the first state coroutine, idle unless something changed _nextState before Start.
        this.ChangeState((int)this._nextState);


        MaterialManager materialManager = MaterialManager.Instance;
        MaterialAnimUtil.RegisterActor(materialManager, this);

        MaterialAnimUtil.EnableHero(materialManager, this.thisObject, SceneSettings.g_lightInfo);

        // The critical bar follows only the owned player.
        if (IsMine) {
            EZCriticalBar.Instance.Anchor = _criticalBarPos;
        }

        this._isSpawned = true;

        // Only primary and secondary weapons get their craft level applied to their material
        // animation.
        for (int i = 0; i < this._equiptInstance.Length; i++) {
            if (this._equiptInstance[i] != null) {
                Attacker weapon = this._equiptInstance[i].GetComponent<Attacker>();
                if (weapon != null) {
                    if (weapon.WeaponType == EW_WEAPON_TYPE.WEAPON_PRIMARY
                        || weapon.WeaponType == EW_WEAPON_TYPE.WEAPON_SECONDARY) {
                        MaterialAnimUtil.SetWeaponLevel(materialManager, weapon.WeaponCraftLvl, weapon);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Death loop. After HandleDie, the body is flagged invisible and dead and stays so until
    /// _inState turns false. With AUTO_REVIVE_ONCE, once more than 4 seconds have built up from
    /// frame deltas, OnHandleAutoRevive is called. This check runs on every frame the state
    /// continues.
    /// </summary>
    protected override System.Collections.IEnumerator STATE_DIE() {
        this.HandleDie();
        float timeCount = 0f;

        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVISIBLE);
        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEAD);
        while (this._inState) {
            timeCount += UnityEngine.Time.deltaTime;

            if (timeCount > 4.0f
                && this._specialEquipmentSkillType == EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE) {
                this.OnHandleAutoRevive();
            }

            yield return null;
        }
        // Flags are cleared before the next state starts, so a revive state can set its own.
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVISIBLE);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEAD);
        this.ChangeState(this._nextState);
    }

    /// <summary>
    /// isEnd is false only while AUTO_REVIVE_ONCE is held. A player copy reports its own IsMine;
    /// any other instance always reports as local.
    /// </summary>
    protected override void HandleDie() {
        base.HandleDie();
        this.RemoveFromThreat();

        if (CombatController.Instance != null) {
            bool isEnd = true;
            if (_specialEquipmentSkillType == EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE) {
                isEnd = false;
            }
            if (HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_PLAYER_COPY)) {
                CombatController.Instance.PlayerDeadNotification(this.IsMine, isEnd);
            }
            else {
                CombatController.Instance.PlayerDeadNotification(true, isEnd);
            }
        }
    }

    /// <summary>
    /// OnRevive runs before the state request. The true argument is passed through to SetNextState
    /// as in the other forced changes.
    /// </summary>
    public void Resurge() {
		OnRevive();
        this.SetNextState(EW_STATE_LIST.STATE_REVIVE, true);
    }

    public void Die() {
        this.SetNextState(EW_STATE_LIST.STATE_DIE, true);
    }

    /// <summary>
    /// Ending _inState lets the running state loop exit and move to _nextState.
    /// </summary>
    private void RebornAniOver(int param) {
        this._inState = false;
    }


    /// <summary>
    /// Only the local player binds the scene lighting and listens for profile level-ups. OnDestroy
    /// removes that listener under the same condition.
    /// </summary>
    private void BindCameraAndLight() {
        if (!CombatController.Instance) {
            return;
        }
        if (IsPlayerSelf) {
            SceneSettings g_lightInfo = SceneSettings.g_lightInfo;
            if (g_lightInfo != null) {
                g_lightInfo.BindLightingData();
            }
            GameManager.Instance.PlayerProfile.OnLevelUp += this.OnLevelUp;
        }
    }

    /// <summary>
    /// Waits in 0.2 second steps, by starting itself again, until CombatController has a Player. It
    /// then creates the indicator prefab for slot NID, links the local player and this object, and
    /// hands it to SetArrow. The owner gets PLAYER_INDICATOR and others get AVATAR_INDICATOR.
    /// </summary>
    public System.Collections.IEnumerator BindPlayerIndicator(int NID) {

        if (!CombatController.Instance.Player) {
            yield return new UnityEngine.WaitForSeconds(0.2f);
            yield return this.StartCoroutine(this.BindPlayerIndicator(NID));
            yield break;
        }

        UnityEngine.GameObject playerIndicator = ArrowManager.Instance.PlayerIndicators[NID];
        playerIndicator = GameManager.Instance.InstanceObject(playerIndicator, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);

        Arrow arrow = playerIndicator.GetComponent<Arrow>();
        arrow.PlayerTransform = CombatController.Instance.Player.transform;
        arrow.Self = this.thisTransform;

        if (IsMine) {
            arrow._type = ARROW_TYPE.PLAYER_INDICATOR;
        }
        else {
            arrow._type = ARROW_TYPE.AVATAR_INDICATOR;
        }

        arrow.Anchor = Utils.GetNode("IndicatorPoint", this.thisObject).transform;
        this.SetArrow(arrow);
    }

    /// <summary>
    /// Same binding as BindPlayerIndicator, but always with slot 0 and PLAYER_INDICATOR, and with
    /// no wait for CombatController.Player.
    /// </summary>
    public System.Collections.IEnumerator BindPlayerIndicatorInDragon() {
        UnityEngine.GameObject playerIndicator = ArrowManager.Instance.PlayerIndicators[0];
        playerIndicator = GameManager.Instance.InstanceObject(playerIndicator, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);

        Arrow arrow = playerIndicator.GetComponent<Arrow>();
        arrow.PlayerTransform = CombatController.Instance.Player.transform;
        arrow.Self = this.thisTransform;
        arrow._type = ARROW_TYPE.PLAYER_INDICATOR;
        arrow.Anchor = Utils.GetNode("IndicatorPoint", this.thisObject).transform;
        this.SetArrow(arrow);
        yield break;
    }
    /// <summary>
    /// The revive sequence starts with HP at 1, the object on LAYER_DIE and flags that keep it
    /// invisible, dead and flying. It plays the revive clip chosen by _reviveBase.
    /// </summary>
    protected override System.Collections.IEnumerator STATE_REVIVE() {

        this._currentState = EW_STATE_LIST.STATE_REVIVE;
        this.thisObject.layer = EW_CONST.LAYER_DIE;
        int rr = (int)this._currentState;
        this.HitPoint = 1f;
        this.CurrentAniCodeIdx = _reviveBase.CurrnetAniPoint;
        this.AniViewer.OnChangeState(this._stateCode[rr].code[this.CurrentAniCodeIdx]);

        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVISIBLE);
        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEAD);
        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_FLYING);

        this._inState = true;
        this._moveSpeed = UnityEngine.Vector3.zero;

        // Precedence for index 17: _reviveBase's value, replaced by ReviveDamage when
        // CombatController exists, then by ReviveDamageForDragon in a dragon level without
        // DragonNomalEnemy. AUTO_REVIVE_ONCE overrides all of them.
        this._hit_params[17] = _reviveBase._reviveDamagePercent;
        if (CombatController.Instance != null) {
            this._hit_params[17] = GameManager.Instance._gameConst.ReviveDamage;
            if (CombatController.Instance.IsDragonLevel()
                && !CombatController.Instance.DragonNomalEnemy) {
                this._hit_params[17] = GameManager.Instance._gameConst.ReviveDamageForDragon;
            }
        }

        if (_specialEquipmentSkillType == EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE) {
            _hit_params[17] = GameManager.Instance._gameConst.ReviveDamageForAutoRevive;
        }

        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_LIMITED_BUFF);

        // Game-speed and range-damage animation events are connected only for the revive and
        // disconnected after the loop.
        AniViewer.ConnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.ConnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);

        this._damageSet = 65535;
        // When the current clip ends, the next revive clip plays if _reviveBase.NextAni is
        // positive; otherwise idle is requested, which ends the loop.
        while (this._inState) {
            if (this.AniViewer.AllOver()) {
                if (this._reviveBase.NextAni > 0) {
                    this.CurrentAniCodeIdx = this._reviveBase.CurrnetAniPoint;
                    this.AniViewer.OnChangeState(this._stateCode[rr].code[this.CurrentAniCodeIdx]);
                }
                else {
                    this.SetNextState(EW_STATE_LIST.STATE_IDLE, true);
                }
            }
            yield return null;
        }


        AniViewer.DisconnectFuntion(ref AniViewer.ChangeGameSpeed, ChangeGameSpeed);
        AniViewer.DisconnectFuntion(ref AniViewer.FireRangeDamage, FireRangeDamage);

        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVISIBLE);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEAD);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_LIMITED_BUFF);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_FLYING);


        // After the loop, index 17 goes back to 1 and _reviveTime takes _reviveBase's value.
        _reviveTime = this._reviveBase._reviveTime;
        this._hit_params[17] = 1f;

        // Spawn refills HP and power through ResetData, so both are saved first. With
        // AUTO_REVIVE_ONCE, HP becomes the saved value plus a share of full HP, for example 1 +
        // 500 × 0.3 = 151. Power is restored to its saved value, and the skill is set to NORMAL so
        // it fires only once.
        float hpValue = this.HitPoint;
        float powerValue = this.PowerPoint;
        this.Spawn();
        if (_specialEquipmentSkillType == EQUIPMENT_SKILL_TYPE.AUTO_REVIVE_ONCE) {
            this.HitPoint = hpValue + this.FullHpValue * GameManager.Instance.LateGameConst.FancyHatHpRecoverPercent;
            _specialEquipmentSkillType = EQUIPMENT_SKILL_TYPE.NORMAL;
            this.PowerPoint = powerValue;
        }
        this.AddToThreat();
    }

    /// <summary>
    /// Plays the first stand clip and waits for StandAniOver, connected to AnimationOver, to end
    /// _inState. It then goes to STATE_THREADHOLD, set here as the next state.
    /// </summary>
    protected override System.Collections.IEnumerator STATE_STAND() {
        this._currentState = EW_STATE_LIST.STATE_STAND;
        int rr = (int)this._currentState;

        CurrentAniCodeIdx = 0;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx]);

        this._nextState = EW_STATE_LIST.STATE_THREADHOLD;

        this._inState = true;
        this.AniViewer.ConnectFuntion(ref this.AniViewer.AnimationOver, this.StandAniOver);

        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_FLYING);
        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVISIBLE);
        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEAD);

        while (this._inState) {
            yield return null;
        }

        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVISIBLE);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEAD);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_FLYING);
        this.AniViewer.DisconnectFuntion(ref this.AniViewer.AnimationOver, this.StandAniOver);
        this.ChangeState(this._nextState);
    }

    /// <summary>
    /// Returns early if _hit_params does not exist yet. Otherwise it refills HP and power and sets
    /// the layer: outside PvP always LAYER_PLAYER, in PvP by _NID. Only the PvP branch for a
    /// non-zero id changes the weapon layer. State changes are unlocked at the end.
    /// </summary>
    public override void ResetData() {
        if (_hit_params == null)
            return;

        this.HitPoint = this._hit_params[0];
        this.PowerPoint = this._hit_params[18];

        if (!NetworkManager.Instance.IsPVPEnabled) {
            this.thisObject.layer = EW_CONST.LAYER_PLAYER;
        }
        else {
            if (_NID == 0) {
                this.thisObject.layer = EW_CONST.LAYER_PLAYER;
            }
            else {
                this._attackColliLayer = EW_CONST.LAYER_PLAYER_WEAPON_2;
                this.thisObject.layer = EW_CONST.LAYER_PLAYER_2;
            }
        }
        this._lockStateChange = false;
    }

    /// <summary>
    /// Used by STATE_REVIVE; ResetData runs before the idle coroutine starts.
    /// </summary>
    public void Spawn() {
        this.ResetData();
        this.ChangeState(EW_STATE_LIST.STATE_IDLE);
    }
    /// <summary>
    /// Instances flagged IS_NOT_PLAYER_SELF ask the server by RPC. Others act locally unless
    /// flagged PLAYER_COPY, in which case nothing happens. AddToThreat routes the same way.
    /// </summary>
    public void RemoveFromThreat(){

        if (HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_IS_NOT_PLAYER_SELF)) {
            this.SendRPC("OnRPCRemoveFromThreat", UnityEngine.RPCMode.Server);
        }
        else {
            if(!HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_PLAYER_COPY)){
                this.OnRemoveFromThreat();
            }
        }
    }

    /// <summary>
    /// Every enemy with an AI drops this player as a target. The player also leaves
    /// CombatController's lists, which OnAddToThreat restores.
    /// </summary>
    public void OnRemoveFromThreat(){
        foreach (ActionController player in CombatController.Instance.Enemys) {
            if (player != null
                && player.AI_NPC != null) {
                player.AI_NPC.RemoveThreatTarget(this);
            }
        }
        
        CombatController.Instance.Players.Remove(thisObject);
        CombatController.Instance.PlayerControllers.Remove(this);
    }

    public void AddToThreat(){
        
        if (HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_IS_NOT_PLAYER_SELF)) {
            this.SendRPC("OnRPCAddToThreat", UnityEngine.RPCMode.Server);
        }
        else {
            if(!HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_PLAYER_COPY)){
                this.OnAddToThreat();
            }
        }
    }

    /// <summary>
    /// Contains checks keep the lists free of duplicates. Every enemy with an AI then gets threat
    /// 10 toward this player.
    /// </summary>
    public void OnAddToThreat(){
        
        if (!CombatController.Instance.Players.Contains(this.thisObject)) {
            CombatController.Instance.Players.Add(this.thisObject);
        }
        
        if (!CombatController.Instance.PlayerControllers.Contains(this)) {
            CombatController.Instance.PlayerControllers.Add(this);
        }

        foreach (ActionController player in CombatController.Instance.Enemys) {
            if (player != null
                && player.AI_NPC != null) {
                player.AI_NPC.SetThreat(10f, this);
            }
        }
    }

    

    /// <summary>
    /// Only the owner reports the stage and level and revives. Every instance sends
    /// DisableFancyHatEffect to each equipment piece, ignoring pieces without a receiver. An owned
    /// player copy then tells other clients by RPC.
    /// </summary>
    public void OnHandleAutoRevive(){
        if (IsMine) {
            FlurryManager.Instance.SendEvent_FancyHatRevive(GameManager.Instance.SelectedStageId, GameManager.Instance.PlayerProfile.CurrentLevel);
            this.Resurge();
        }

        foreach (IObjectEW asd in AllEquipments) {
            if (asd != null) {
                asd.SendMessage("DisableFancyHatEffect", UnityEngine.SendMessageOptions.DontRequireReceiver);
            }
        }
        
        if (HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_PLAYER_COPY) && this.IsMine) {
            this.SendRPC("OnRPCAutoRevive", UnityEngine.RPCMode.Others);
        }        
    }

    public void SetScoresAndRank(int totalScore, string rank) {
        this._totalScore = totalScore;
        this._rank = rank;
    }

    /// <summary>
    /// Entered through ForceToIdleSP. It loops the special idle clip with zero movement and with
    /// invisible, dead and flying flags set until _inState ends.
    /// </summary>
    private System.Collections.IEnumerator STATE_IDLE_SPECIAL() {
        this._currentState = EW_STATE_LIST.STATE_IDLE_SPECIAL;
        int rr = (int)this._currentState;
        CurrentAniCodeIdx = 0;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true, 1.0f);

        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVISIBLE);
        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEAD);
        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_FLYING);
        this._moveSpeed = UnityEngine.Vector3.zero;
        this._inState = true;
        while (this._inState) {
            yield return null;
        }
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVISIBLE);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEAD);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_FLYING);

        this.ChangeState(this._nextState);
    }

    /// <summary>
    /// Uses the same routing as RemoveFromThreat, except the RPC goes to all clients, including
    /// this one. StopGangnum does the same with false.
    /// </summary>
    private void StartGangnum() {
        if (HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_IS_NOT_PLAYER_SELF)) {
            this.SendRPC("OnRPCGangnumEnabled", UnityEngine.RPCMode.All, new object[] { true });
        }
        else {
            if(!HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_PLAYER_COPY)){
                this.OnGangnumEnabled(true);
            }
        }
    }

    private void StopGangnum() {
        if (HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_IS_NOT_PLAYER_SELF)) {
            this.SendRPC("OnRPCGangnumEnabled", UnityEngine.RPCMode.All, new object[] { false });
        }
        else {
            if(!HasActionSwitchFlag(ActionSwitch.ACTION_SWITCH_PLAYER_COPY)){
                this.OnGangnumEnabled(false);
            }
        }
    }

    /// <summary>
    /// Passes the flag to each current weapon's DisableWeapon and to _gangnum, whose state
    /// DanceIsCD reads.
    /// </summary>
    public void OnGangnumEnabled(bool isEnabled) {
        foreach (Attacker weapon in _currentWeapon) {
            weapon.DisableWeapon(isEnabled);
        }
        this._gangnum.SetEnabled(isEnabled);
    }

    /// <summary>
    /// Dance state. Run speed is scaled to 0.3, and StartGangnum enables the dance for this player.
    /// It lasts the clip length times _gangnum._aniLoopCount, for example 2 s × 3 = 6 s, before the
    /// closing clip.
    /// </summary>
    private System.Collections.IEnumerator STATE_RUN_SPECIAL() {
        this._currentState = EW_STATE_LIST.STATE_RUN_SPECIAL;
        int rr = (int)this._currentState;
        this.CurrentAniCodeIdx = _gangnum.NextAni;
        UnityEngine.Vector3 angleDirection = CameraController.Inst().MainCamera.transform.eulerAngles;
        AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true, 1.0f);
        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVISIBLE);

        this._runSpeedScale = 0.3f;
        this.StartGangnum();

        this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_FLYING);
        this._moveSpeed = UnityEngine.Vector3.zero;
        this._inState = true;

        float timeCount = this.AniViewer.GetCurrentAniLength() * _gangnum._aniLoopCount;
        while (this._inState) {
            // Each frame the character faces away from the camera's forward flattened to the
            // ground. If movement is between 45 and 135 degrees off that facing, the sign of the
            // ground-plane cross product picks a 20 degree turn one way or the other. Facing is
            // reset every frame, so this is a fixed offset, not a spin.
            angleDirection = CameraController.Inst().MainCamera.transform.forward;

            angleDirection.y = 0;
            if (!angleDirection.Equals(UnityEngine.Vector3.zero)) {
                this.thisTransform.forward = -angleDirection;
                if (!this._moveSpeed.Equals(UnityEngine.Vector3.zero)) {
                    float angleV = UnityEngine.Vector3.Angle(this._moveSpeed, this.thisTransform.forward);

                    if (angleV > 45f && angleV < 135) {
                        UnityEngine.Vector3 ms = this._moveSpeed.normalized;
                        float zz = ms.z * this.thisTransform.forward.x - ms.x * this.thisTransform.forward.z;

                        if (zz > 0f) {
                            this.thisTransform.Rotate(UnityEngine.Vector3.up, -20f);
                        }
                        else if (zz < 0f) {
                            this.thisTransform.Rotate(UnityEngine.Vector3.up, 20f);
                        }
                    }
                }
            }

            // When time runs out, GetEndAni gives the closing clip. A negative index requests
            // idle; otherwise the closing clip plays for its own length with the dead flag set,
            // and then the end check runs again.
            if (timeCount > 0.0f) {
                timeCount -= UnityEngine.Time.deltaTime;
            }
            else {
                CurrentAniCodeIdx = _gangnum.GetEndAni();
                if (CurrentAniCodeIdx < 0) {
                    this.SetNextState(EW_STATE_LIST.STATE_IDLE);
                }
                else {
                    AniViewer.OnChangeState(_stateCode[rr].code[CurrentAniCodeIdx], true, 1.0f);
                    timeCount = AniViewer.GetCurrentAniLength();
                    this.SetActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEAD);
                }
            }
            yield return null;
        }

        // On exit the player is added back to threat lists, speed returns to normal and the dance
        // is disabled before the flags are cleared.
        AddToThreat();
        this._runSpeedScale = 1.0f;

        this.StopGangnum();
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_INVISIBLE);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_DEAD);
        this.ClearActionSwitchFlag(ActionSwitch.ACTION_SWITCH_FLYING);
        this.ChangeState(this._nextState);
    }

    /// <summary>
    /// Ignored when the player is not alive; otherwise the special idle state is forced.
    /// </summary>
    public void ForceToIdleSP() {
        if (!this.IsAlive) {
            return;
        }
        this.SetNextState(EW_STATE_LIST.STATE_IDLE_SPECIAL, true);
    }

    /// <summary>
    /// Ignored when the player is not alive; otherwise the defense part fires a parry toward
    /// tarPos.
    /// </summary>
    public void ForceToFireParry(UnityEngine.Vector3 tarPos) {
        if (!this.IsAlive) {
            return;
        }
        _defenseBase.ForceFireParry(tarPos);
    }
    /// <summary>
    /// Starts the coroutine for the requested state. State coroutines end by calling this method
    /// themselves. An unknown value logs an error and falls back to idle.
    /// </summary>
    protected override void ChangeState(EW_STATE_LIST Function) {
        switch (Function) {
            case EW_STATE_LIST.STATE_IDLE:
                this.StartCoroutine(this.STATE_IDLE());
                break;
            case EW_STATE_LIST.STATE_ATTACK:
                this.StartCoroutine(this.STATE_ATTACK());
                break;
            case EW_STATE_LIST.STATE_RUN:
                this.StartCoroutine(this.STATE_RUN());
                break;
            case EW_STATE_LIST.STATE_SKILL:
                this.StartCoroutine(this.STATE_SKILL());
                break;
            case EW_STATE_LIST.STATE_HURT:
                this.StartCoroutine(this.STATE_HURT());
                break;
            case EW_STATE_LIST.STATE_DIE:
                this.StartCoroutine(this.STATE_DIE());
                break;
            case EW_STATE_LIST.STATE_BORN:
                this.StartCoroutine(this.STATE_BORN());
                break;
            case EW_STATE_LIST.STATE_THREADHOLD:
                this.StartCoroutine(this.STATE_THREADHOLD());
                break;
            case EW_STATE_LIST.STATE_DESTORY:
                this.StartCoroutine(this.STATE_DESTORY());
                break;
            case EW_STATE_LIST.STATE_STAND:
                this.StartCoroutine(this.STATE_STAND());
                break;
            case EW_STATE_LIST.STATE_DEFENCE:
                this.StartCoroutine(this.STATE_DEFENCE());
                break;
            case EW_STATE_LIST.STATE_CHARGE:
                this.StartCoroutine(this.STATE_CHARGE());
                break;
            case EW_STATE_LIST.STATE_REVIVE:
                this.StartCoroutine(this.STATE_REVIVE());
                break;
            case EW_STATE_LIST.STATE_IDLE_SPECIAL:
                this.StartCoroutine(this.STATE_IDLE_SPECIAL());
                break;
            case EW_STATE_LIST.STATE_RUN_SPECIAL:
                this.StartCoroutine(this.STATE_RUN_SPECIAL());
                break;
            default:
                UnityEngine.Debug.LogError("miss state function");
                this.StartCoroutine(this.STATE_IDLE());
                break;
        }
    }
}
