/*
 * The bullets an attack or a defence can fire, and the emitters that fire one of them again and
 * again; attacks name them by index.
 */
using UnityEngine;

public class BulletArray : MonoBehaviour
{
    public BulletInfo[] _bulletInfo;
    public BulletEmitterInfo[] _emitterInfo;
}
