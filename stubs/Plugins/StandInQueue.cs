// Shared helper of the SDK stand-ins (Photon and the platform plugins), no SDK of its own: the
// answers an SDK would send back later (billing results, alert buttons, Photon callbacks) are
// queued here and delivered by a hidden object at the end of the next frame, never inside the
// call that asked; plugin calls are recorded and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class StandInQueue : MonoBehaviour
{
	static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
	static StandInQueue runner;

	/// <summary>Runs the action at the end of the next frame.</summary>
	internal static void Later(Action action)
	{
		if (!Running())
		{
			pending.Clear();
			GameObject go = new GameObject("~SdkStandInQueue");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<StandInQueue>();
		}
		pending.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}

	/// <summary>Runs the action once that many seconds have passed, as a server's answer comes.</summary>
	internal static void After(float seconds, Action action)
	{
		float due = Time.realtimeSinceStartup + seconds;
		Later(delegate { if (Time.realtimeSinceStartup >= due) action(); else After(due - Time.realtimeSinceStartup, action); });
	}

	// The runner must be a live object of the engine (EngineLoop.Reset forgets every object).
	static bool Running()
	{
		if (runner == null) return false;
		foreach (UnityEngine.Object o in FindObjectsOfType(typeof(StandInQueue)))
			if (ReferenceEquals(o, runner)) return true;
		return false;
	}

	/// <summary>Sends a message by name, later, to the object of that name, as the plugins
	/// answer through UnitySendMessage.</summary>
	internal static void SendLater(string objectName, string method, object arg)
	{
		if (string.IsNullOrEmpty(objectName) || string.IsNullOrEmpty(method)) return;
		Later(delegate
		{
			GameObject go = GameObject.Find(objectName);
			if (go != null) go.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
			else Debug.Log("[stand-in] no object " + objectName + " for " + method);
		});
	}

	/// <summary>Records a plugin call in the given list and prints it.</summary>
	internal static void Record(List<string> calls, string call)
	{
		calls.Add(call);
		Debug.Log("[stand-in] " + call);
	}

	void LateUpdate()
	{
		List<Action> now = new List<Action>();
		pending.RemoveAll(delegate (KeyValuePair<int, Action> p)
		{
			if (p.Key >= Time.frameCount) return false;
			now.Add(p.Value);
			return true;
		});
		foreach (Action a in now)
		{
			try { a(); }
			catch (Exception e) { Debug.LogError(e.ToString()); }
		}
	}

	void OnDestroy()
	{
		if (runner == this)
		{
			runner = null;
			pending.Clear();
		}
	}
}
