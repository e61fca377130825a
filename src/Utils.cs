/*
 * Small helpers: finding a named node in a model's hierarchy, setting a bit in a flag set, the
 * MD5 of a text (as lower-case hex) and Base64 decoding of downloaded data into text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class Utils
{
	/// <summary>
	/// The first object named name in root's hierarchy, root included, searched depth first;
	/// null if there is none.
	/// </summary>
	public static GameObject GetNode(string name, GameObject root)
	{
		if (root == null)
		{
			return null;
		}
		Transform found = FindInChildren(root.transform, name);
		return (found == null) ? null : found.gameObject;
	}

	private static Transform FindInChildren(Transform parent, string name)
	{
		if (parent.name == name)
		{
			return parent;
		}
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform found = FindInChildren(parent.GetChild(i), name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public static void SetFlag(int bit, ref int flags)
	{
		flags |= (1 << bit);
	}

	public static string Md5Sum(string text)
	{
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// Decodes Base64 data and reads the bytes as text in the named encoding ("utf-8").
	/// </summary>
	public static string DecodeBase64(string encodingName, string data)
	{
		byte[] bytes = Convert.FromBase64String(data);
		return Encoding.GetEncoding(encodingName).GetString(bytes);
	}
}
