/*
 * Material effects on actors, kept through MaterialManager: registering an actor with its
 * equipment, turning its scene lighting on (with rim light for elites, hero lighting for players)
 * or off, a colour flash for a time, a fade-out after a delay, and a weapon's glow by craft level.
 * Every helper does nothing when there is no manager.
 */
using UnityEngine;

public static class MaterialAnimUtil
{
    public static void RegisterActor(MaterialManager manager, ActionController actor)
    {
        if (manager != null && actor != null)
        {
            manager.RegisterMaterial(actor.thisObject);
        }
    }

    public static void EnableActor(MaterialManager manager, GameObject obj, Transform lightProvider, SceneSettings lightInfo)
    {
        if (manager == null || obj == null)
        {
            return;
        }
        MaterialManager.ActorMaterial actor = manager.RegisterMaterial(obj);
        actor.Enabled = true;
        actor.LightProvider = lightProvider;
    }

    public static void EnableActorWithRimLight(MaterialManager manager, GameObject obj, Transform lightProvider, SceneSettings lightInfo,
        bool isUseNormalTex, Color rimColor, Color customColor)
    {
        if (manager == null || obj == null)
        {
            return;
        }
        EnableActor(manager, obj, lightProvider, lightInfo);
        MaterialManager.ActorMaterial actor = manager.GetMaterial(obj);
        actor.RimLight = true;
        actor.RimColor = rimColor;
        actor.CustomColor = customColor;
    }

    public static void EnableHero(MaterialManager manager, GameObject obj, SceneSettings lightInfo)
    {
        if (manager == null || obj == null)
        {
            return;
        }
        EnableActor(manager, obj, lightInfo != null ? lightInfo._lightSource : null, lightInfo);
        manager.GetMaterial(obj).IsHero = true;
    }

    public static void DisableActor(MaterialManager manager, GameObject obj)
    {
        if (manager == null || obj == null)
        {
            return;
        }
        MaterialManager.ActorMaterial actor = manager.GetMaterial(obj);
        if (actor != null)
        {
            actor.Enabled = false;
        }
    }

    /// <summary>
    /// The flash holds colour until time seconds from now.
    /// </summary>
    public static void FlashActor(MaterialManager manager, GameObject obj, Color color, float time)
    {
        if (manager == null || obj == null)
        {
            return;
        }
        MaterialManager.ActorMaterial actor = manager.RegisterMaterial(obj);
        actor.FlashColor = color;
        actor.FlashEndTime = Time.time + time;
    }

    /// <summary>
    /// The fade starts delay seconds from now and lasts time seconds.
    /// </summary>
    public static void FadeoutEffect(MaterialManager manager, GameObject obj, float delay, float time)
    {
        if (manager == null || obj == null)
        {
            return;
        }
        MaterialManager.ActorMaterial actor = manager.RegisterMaterial(obj);
        actor.FadeStartTime = Time.time + delay;
        actor.FadeEndTime = actor.FadeStartTime + time;
    }

    public static void SetWeaponLevel(MaterialManager manager, int craftLevel, Attacker weapon)
    {
        if (manager == null || weapon == null)
        {
            return;
        }
        manager.RegisterMaterial(weapon.gameObject).WeaponLevel = craftLevel;
    }
}
