/*
 * The sword trail under a weapon. ActionController turns Emit on with the attack's trail material
 * while a swing runs and off when it ends. isEffectOn is the device-wide switch GameManager sets;
 * with it off no trail is looked up at all. There is no renderer: the trail keeps its state only.
 */
using UnityEngine;

public class BladeSlide : MonoBehaviour
{
    public static bool isEffectOn = true;

    private bool _emit = false;
    private Material _material;

    public bool Emit
    {
        get { return _emit; }
        set { _emit = value; }
    }

    public Material CurrentMaterial
    {
        get { return _material; }
    }

    public void SetMaterial(Material material)
    {
        _material = material;
    }
}
