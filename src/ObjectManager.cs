/*
 * Exposes a single static list of IObjectEW items that any code can reach without an instance.
 */
using UnityEngine;

using System.Collections.Generic;


public class ObjectManager : MonoBehaviour
{
	public static List<IObjectEW>		ObjectPool = new List<IObjectEW>();
		
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}
}
