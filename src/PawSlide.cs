/*
 * The claw trail of a clawed attacker. ActionController enables it with the attack's claw material
 * while a swing runs and disables it when the swing ends. There is no renderer: it keeps its state
 * only.
 */
using UnityEngine;

public class PawSlide : MonoBehaviour
{
    private bool _isEnabled = false;
    private Material _material;

    public bool IsEnabled
    {
        get { return _isEnabled; }
    }

    public void SetMaterial(Material material)
    {
        _material = material;
    }

    public void Enable()
    {
        _isEnabled = true;
    }

    public void Disable()
    {
        _isEnabled = false;
    }
}
