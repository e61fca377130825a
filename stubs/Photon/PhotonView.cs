// Stand-in for Photon's PhotonView and PhotonViewID: a view id on an object, found by number, and
// RPCs delivered by name to the [RPC] methods of the components on the view's object. Targets that
// mean this game (All, AllBuffered, the master client when it is this one) run the method here at
// once; the others of the room (All, Others, their buffered kinds, a master client elsewhere) get
// it through the server. A view this game owns is written by the OnPhotonSerializeView of the
// components on its object, and read back by the same method on the other games' view.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class PhotonViewID
{
	public readonly int ID;
	public readonly PhotonPlayer owner;

	public PhotonViewID(int id, PhotonPlayer owner)
	{
		ID = id;
		this.owner = owner;
	}

	public override string ToString()
	{
		return "(" + ID + ") owner: " + owner;
	}
}

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	AllBuffered,
	OthersBuffered
}

public class PhotonView : MonoBehaviour
{
	static readonly List<PhotonView> views = new List<PhotonView>();
	PhotonViewID id = new PhotonViewID(0, null);

	public PhotonViewID viewID
	{
		get { return id; }
		set
		{
			id = value ?? new PhotonViewID(0, null);
			if (!views.Contains(this)) views.Add(this);
		}
	}

	public PhotonPlayer owner { get { return id.owner; } }

	public static PhotonView Find(int viewID)
	{
		views.RemoveAll(v => v == null);
		foreach (PhotonView v in views)
			if (v.id.ID == viewID) return v;
		return null;
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!PhotonNetwork.connected)
		{
			Debug.LogError("PhotonView.RPC " + methodName + ": not connected");
			return;
		}
		bool all = target == PhotonTargets.All || target == PhotonTargets.AllBuffered;
		bool master = target == PhotonTargets.MasterClient;
		object[] args = parameters ?? new object[0];
		if (!master || !PhotonNetwork.isMasterClient)
			PhotonNetwork.SendRpc(master ? 1 : 0, target == PhotonTargets.AllBuffered || target == PhotonTargets.OthersBuffered, id.ID, methodName, args);
		if (all || (master && PhotonNetwork.isMasterClient))
			RunRpc(methodName, args, new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time));
	}

	internal static List<PhotonView> All()
	{
		views.RemoveAll(v => v == null);
		return new List<PhotonView>(views);
	}

	/// <summary>Runs the [RPC] method of that name on the components of the view's object.</summary>
	internal void RunRpc(string methodName, object[] args, PhotonMessageInfo info)
	{
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			MethodInfo m = FindRpc(mb.GetType(), methodName, args.Length);
			if (m == null) continue;
			object[] call = args;
			if (m.GetParameters().Length == args.Length + 1)
			{
				call = new object[args.Length + 1];
				args.CopyTo(call, 0);
				call[args.Length] = info;
			}
			try { m.Invoke(mb, call); }
			catch (TargetInvocationException e) { Debug.LogError((e.InnerException ?? e).ToString()); }
		}
	}

	/// <summary>Has the components of the view's object write (or read) their state.</summary>
	internal void Serialize(PhotonStream stream, PhotonMessageInfo info)
	{
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
		{
			if (!mb.enabled) continue;
			MethodInfo m = mb.GetType().GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) continue;
			try { m.Invoke(mb, new object[] { stream, info }); }
			catch (TargetInvocationException e) { Debug.LogError((e.InnerException ?? e).ToString()); }
		}
	}

	static MethodInfo FindRpc(Type type, string name, int argCount)
	{
		for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
		{
			foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != name) continue;
				bool isRpc = false;
				foreach (object a in m.GetCustomAttributes(true))
					if (a.GetType().Name == "RPCAttribute") isRpc = true;
				if (!isRpc) continue;
				ParameterInfo[] ps = m.GetParameters();
				if (ps.Length == argCount
					|| (ps.Length == argCount + 1 && ps[argCount].ParameterType == typeof(PhotonMessageInfo)))
					return m;
			}
		}
		return null;
	}

	void OnDestroy()
	{
		views.Remove(this);
	}
}
