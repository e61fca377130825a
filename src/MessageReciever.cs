/*
 * Sits on the collider object of a weapon or bullet and points back at what owns it, so a
 * character that the collider touches can find the attacker (parent) or the bullet (_bParent)
 * that hit it.
 */
using UnityEngine;

public class MessageReciever : MonoBehaviour
{
	public Attacker parent;
	public BulletBase _bParent;
}
