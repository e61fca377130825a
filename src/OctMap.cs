/*
 * A terrain lighting quad of the combat map. SceneSettings turns on the one that suits the device
 * and points Target at the player's "Terrain Light" node; while enabled it keeps itself under that
 * node on the ground plane. There is no renderer: the light itself is not drawn.
 */
using UnityEngine;

public class OctMap : MonoBehaviour
{
    public Transform Target;

    void LateUpdate()
    {
        if (Target != null)
        {
            Vector3 pos = transform.position;
            pos.x = Target.position.x;
            pos.z = Target.position.z;
            transform.position = pos;
        }
    }
}
