/*
 * Debug screen where each button calls one GetUserInfo getter and adds the result to the top of a
 * text log drawn below the buttons. A final button clears the log.
 */
using UnityEngine;

public class TestGetUserInfoLib : MonoBehaviour 
{
	private string m_labelMessage;	
	
	void Start () 
	{
	}
	
	void OnGUI()
	{
		// The nine buttons share a 450 by 500 area and all expand, so each gets roughly a ninth of
		// the height, about 55 pixels.
		GUILayout.BeginArea(new Rect(0, 0, 450, 500));
		
		if (GUILayout.Button("GetMacaddress", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			string msg = GetUserInfo.GetMacaddress();
			PostLogMessage(msg);
		}		
		
		if (GUILayout.Button("GetUDID", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			string msg = GetUserInfo.GetUDID();
			PostLogMessage(msg);
		}
		
		if (GUILayout.Button("GetOpenUDID", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			string msg = GetUserInfo.GetOpenUDID();
			PostLogMessage(msg);
		}
		
		if (GUILayout.Button("GetSecureUDID", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			string msg = GetUserInfo.GetSecureUDID();
			PostLogMessage(msg);
		}
		
		if (GUILayout.Button("GetCurrentVersionString", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			string msg = GetUserInfo.GetCurrentVersionString();
			PostLogMessage(msg);
		}
		
		if (GUILayout.Button("GetCurrentBuildString", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			string msg = GetUserInfo.GetCurrentBuildString();
			PostLogMessage(msg);
		}
		
		if (GUILayout.Button("GetIOSVersionString", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			string msg = GetUserInfo.GetIOSVersionString();
			PostLogMessage(msg);
		}
		
		if (GUILayout.Button("GetCurrentPlatformName", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			string msg = GetUserInfo.GetCurrentPlatformName();
			PostLogMessage(msg);
		}		
		
		if (GUILayout.Button("ClearMessage", GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true)))
		{
			ClearMessage();
		}

		GUILayout.EndArea();
		
		// The label is drawn after EndArea at y 500, just below the 500-high button area, so the
		// log never overlaps the buttons.
		GUI.Label(new Rect(10, 500, 450, 1000), m_labelMessage);

		
	}
	
	void Update () 
	{
	}  		
	
	void ClearMessage()
	{
		// The log is reset to an empty string. PostLogMessage also works while the log is still
		// null, because concatenation treats null as empty.
		m_labelMessage = "";
	}
	
	void PostLogMessage(string msg)
	{
		// The newest message goes on top. Posting A to a fresh log gives "A\n", then posting B
		// gives "B\nA\n".
		m_labelMessage = msg+"\n"+m_labelMessage;
	}
}
