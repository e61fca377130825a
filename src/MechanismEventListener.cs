/*
 * Hides its GameObject and all children when OnObjDesappear is called.
 */
using UnityEngine;

public class MechanismEventListener : MonoBehaviour
{
    private GameObject obj;

    void Awake()
    {
        obj = this.gameObject;
    }

    void OnObjDesappear()
    {
        obj.SetActiveRecursively(false);
    }
}
