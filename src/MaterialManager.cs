/*
 * Keeps the material look of every registered actor: the shader kind it shows and its material
 * effect state (lighting, rim colour, flash, fade-out, weapon glow level), kept by MaterialAnimUtil.
 * Actors register when they spawn and unregister when they go; Clear forgets all of them between
 * scenes. There is no renderer: the looks are kept for the game and its checks.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialManager : MonoBehaviour
{
    /// <summary>
    /// What one actor's material shows.
    /// </summary>
    public class ActorMaterial
    {
        public EWShaderType ShaderType = EWShaderType.EWShaderType_Default;
        public bool Enabled;
        public bool IsHero;
        public bool RimLight;
        public Color RimColor;
        public Color CustomColor;
        public Transform LightProvider;
        public Color FlashColor;
        public float FlashEndTime;
        public float FadeStartTime;
        public float FadeEndTime;
        public int WeaponLevel;
    }

    private static MaterialManager _instance = null;
    private Dictionary<GameObject, ActorMaterial> _actors = new Dictionary<GameObject, ActorMaterial>();

    public static MaterialManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(MaterialManager)) as MaterialManager;
            }
            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Registers on first use, so a look can be set on any object.
    /// </summary>
    public ActorMaterial RegisterMaterial(GameObject obj)
    {
        ActorMaterial actor;
        if (!_actors.TryGetValue(obj, out actor))
        {
            actor = new ActorMaterial();
            _actors[obj] = actor;
        }
        return actor;
    }

    /// <summary>
    /// Null for an object that is not registered.
    /// </summary>
    public ActorMaterial GetMaterial(GameObject obj)
    {
        ActorMaterial actor;
        _actors.TryGetValue(obj, out actor);
        return actor;
    }

    public void UnregisterMaterial(GameObject obj)
    {
        _actors.Remove(obj);
    }

    public void SetMaterial(GameObject obj, EWShaderType shaderType)
    {
        RegisterMaterial(obj).ShaderType = shaderType;
    }

    public void Clear()
    {
        _actors.Clear();
    }
}
