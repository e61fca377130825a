// Stand-in for Unity's default social platform: no service to sign in to, so the local user stays
// signed out, sign-in and reports call back with false, and no achievements load.
using System;

namespace UnityEngine.SocialPlatforms
{
    public class Local : ISocialPlatform
    {
        class User : ILocalUser
        {
            public bool authenticated { get { return false; } }
            public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
        }

        class Achievement : IAchievement
        {
            readonly Local platform;
            public Achievement(Local platform) { this.platform = platform; }
            public string id { get; set; }
            public double percentCompleted { get; set; }
            public void ReportProgress(Action<bool> callback) { platform.ReportProgress(id, percentCompleted, callback); }
        }

        readonly ILocalUser user = new User();

        public ILocalUser localUser { get { return user; } }

        public IAchievement CreateAchievement() { return new Achievement(this); }

        public void LoadAchievements(Action<IAchievement[]> callback) { if (callback != null) callback(new IAchievement[0]); }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }

        public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }

        public void ShowLeaderboardUI() { }
    }
}
