// Stand-in for the Android Java tools plugin: build type, locale, tag and version are plain
// settings; the files folder is Application.persistentDataPath (moved by env UNITY_DATA_PATH);
// the first launch is told by a marker file there; alerts and the exit prompt show nothing and
// answer, at the end of the next frame, with the button set in UI.Answer.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class AJavaTools
{
	public static readonly List<string> Calls = new List<string>();

	static void Record(string call) { StandInQueue.Record(Calls, call); }

	/// <summary>Starts a run of the game: tells a first launch by the marker file and leaves it.</summary>
	public static void Init()
	{
		Record("AJavaTools.Init");
		Util.Launch();
	}

	public static class Util
	{
		static bool? firstLaunch;

		internal static void Launch()
		{
			string marker = Path.Combine(GameInfo.GetFilesPath(), "launched");
			firstLaunch = !File.Exists(marker);
			File.WriteAllText(marker, System.DateTime.UtcNow.ToString("o"));
		}

		public static void VerifySignature() { Record("AJavaTools.Util.VerifySignature"); }

		/// <summary>True through the run in which no earlier run had left the marker file.</summary>
		public static bool IsFirstLaunch()
		{
			if (firstLaunch == null) Launch();
			return firstLaunch.Value;
		}
	}

	public static class UI
	{
		/// <summary>Alert buttons as Android numbers them.</summary>
		public const int POSITIVE = -1, NEGATIVE = -2, NEUTRAL = -3;

		/// <summary>The button the user presses on every alert and exit prompt; set by the host or
		/// a test. The default is the negative one (no, cancel).</summary>
		public static int Answer = NEGATIVE;

		/// <summary>Answers by calling method(answer as text) on the object named gameObjectName.</summary>
		public static void ShowAlert(string gameObjectName, string method, string title, string message,
			string positiveButton, string negativeButton, string neutralButton)
		{
			Record("AJavaTools.UI.ShowAlert " + title + ": " + message + " -> " + Answer);
			StandInQueue.SendLater(gameObjectName, method, Answer.ToString());
		}

		/// <summary>The exit prompt: a positive answer quits the application, after calling back
		/// when an object and method are given.</summary>
		public static void ShowExitPrompt(string gameObjectName, string method)
		{
			Record("AJavaTools.UI.ShowExitPrompt -> " + Answer);
			StandInQueue.SendLater(gameObjectName, method, Answer.ToString());
			if (Answer == POSITIVE) StandInQueue.Later(Application.Quit);
		}
	}

	public static class Properties
	{
		/// <summary>"google" or "amazon".</summary>
		public static string BuildType = "google";
		/// <summary>"default", "ko" or "ja".</summary>
		public static string BuildLocale = "default";
		public static string BuildTag = string.Empty;
		public static string TapjoyPPASubscription = string.Empty;

		public static string GetBuildType() { return BuildType; }
		public static string GetBuildLocale() { return BuildLocale; }
		public static string GetBuildTag() { return BuildTag; }
		public static string GetTapjoyPPASubscription() { return TapjoyPPASubscription; }
	}

	public static class GameInfo
	{
		public static string VersionName = "1.0";

		/// <summary>The app's files folder: Application.persistentDataPath, created if missing.</summary>
		public static string GetFilesPath()
		{
			string path = Application.persistentDataPath;
			Directory.CreateDirectory(path);
			return path;
		}

		public static string GetVersionName() { return VersionName; }
	}

	public static class Backup
	{
		public static void DataChanged() { Record("AJavaTools.Backup.DataChanged"); }
	}
}
