/*
 * Disables itself on Awake and stops the Flurry session when destroyed.
 */
using UnityEngine;


public class FlurryBehaviourScript : MonoBehaviour
{
	void Awake()                              
	{                                         
		enabled = false;                  
		useGUILayout=false;               
	}
	
	void OnDestroy ()
	{
		CFlurry.StopSession();
	}
}
