/*
 * Sits on a dual-weapon item: the weapon prefabs the item splits into, one per hand slot, when it
 * is equipped.
 */
using UnityEngine;

public class AttackerSet : MonoBehaviour
{
    public GameObject[] _attackerSet;
}
