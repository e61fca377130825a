/*
 * Gives the display text of a string id (IDS_...). The table is data/strings.json, one id to one
 * English text, read once on first use from StringsPath: the host may set it, otherwise it is
 * strings.json in Application.dataPath, or else in the data folder found by walking up from the
 * current directory. An id the table lacks is shown as itself, so a missing text never breaks
 * a screen. CurSystemLang is the language code the screens test for word order and store
 * bundles.
 */
using System.Collections.Generic;
using System.IO;
using LitJson;

public class LanguageTextManager
{
	public static string StringsPath = null;
	public static string CurSystemLang = "en";

	private static Dictionary<string, string> _table = null;

	public static string GetString(string id)
	{
		if (string.IsNullOrEmpty(id))
		{
			return string.Empty;
		}
		if (_table == null)
		{
			Load();
		}
		string text;
		if (_table.TryGetValue(id, out text))
		{
			return text;
		}
		return id;
	}

	public static bool HasString(string id)
	{
		if (_table == null)
		{
			Load();
		}
		return id != null && _table.ContainsKey(id);
	}

	/// <summary>
	/// Reads the table again, e.g. after the host points StringsPath elsewhere.
	/// </summary>
	public static void Load()
	{
		_table = new Dictionary<string, string>();
		string path = StringsPath ?? FindDataFile("strings.json");
		if (path == null || !File.Exists(path))
		{
			UnityEngine.Debug.Log("LanguageTextManager: no strings table found");
			return;
		}
		JsonData root = JsonMapper.ToObject(File.ReadAllText(path));
		foreach (string key in root.Keys)
		{
			_table[key] = root[key].ToString();
		}
	}

	/// <summary>
	/// NAME in Application.dataPath, or data/NAME in the current directory or the nearest parent
	/// that has it; null if none does.
	/// </summary>
	public static string FindDataFile(string name)
	{
		string appPath = Path.Combine(UnityEngine.Application.dataPath, name);
		if (File.Exists(appPath))
		{
			return appPath;
		}
		DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory());
		while (dir != null)
		{
			string path = Path.Combine(dir.FullName, "data", name);
			if (File.Exists(path))
			{
				return path;
			}
			dir = dir.Parent;
		}
		return null;
	}
}
