/*
 * The debug console: while active, lines sent to it by category (damage, score, save, network
 * ...) are printed to the log and kept, most recent last.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConsoleManager : MonoBehaviour
{
	public const int MAX_LINES = 100;

	public bool _isActive = false;

	private static ConsoleManager _instance = null;
	private List<string> _lines = new List<string>();

	public static ConsoleManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType(typeof(ConsoleManager)) as ConsoleManager;
				if (_instance == null)
				{
					GameObject go = new GameObject("ConsoleManager");
					DontDestroyOnLoad(go);
					_instance = go.AddComponent<ConsoleManager>();
				}
			}
			return _instance;
		}
	}

	public bool IsActive
	{
		get { return _isActive; }
		set { _isActive = value; }
	}

	public List<string> Lines
	{
		get { return _lines; }
	}

	void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void OutputToConsole(string message, EW_OUTPUT_TYPE type)
	{
		if (!_isActive)
		{
			return;
		}
		string line = "[" + type.ToString() + "] " + message;
		_lines.Add(line);
		if (_lines.Count > MAX_LINES)
		{
			_lines.RemoveAt(0);
		}
		Debug.Log(line);
	}
}
