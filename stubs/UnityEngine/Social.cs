// Stand-in for Unity's Social: the social platform (Game Center / Play Games). Its local user is
// never signed in, so sign-in and reports call back with false and loads with nothing.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active = new Local();

        public static ISocialPlatform Active { get { return active; } set { active = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }

        public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
        public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
