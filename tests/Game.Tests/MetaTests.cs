// Daily bonus, missions, options, notifications, gifts and plugins, as a returning player meets
// them on the home screen.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class MetaTests
{
    /// <summary>
    /// Read through GameManager.Instance on each access instead of being kept, so after a relaunch
    /// it gives whatever profile the running game then holds.
    /// </summary>
    static PlayerProfile Profile { get { return GameManager.Instance.PlayerProfile; } }

    // A start of the game in dir; set may point GameConst's URLs elsewhere before the first frame.
    static void Launch(string dir, Action<GameConst> set = null)
    {
        // Ending the running game first lets Home and the gift test launch twice on the same
        // directory within one test.
        EngineLoop.Reset();
        // Set before BuildBoot, which is the step that starts the game, so the new start works in
        // dir.
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", dir);
        Scenes.BuildBoot();
        if (set != null) set(GameManager.Instance.LateGameConst);
        // One second of frames lets the boot run past its first frame before the caller looks at
        // the game.
        TestGame.Wait(1);
    }

    // A player who has finished the tutorial, started again: the home screen.
    static string Home(Action<GameConst> set = null)
    {
        // The first start runs on an empty directory and only serves to write a save with the
        // tutorial marked done.
        string dir = TestGame.Fresh();
        Launch(dir);
        TutorialManager.Instance.IsTutorialLevelFinish = true;
        TutorialManager.Instance.IsTutorialUIFInish = true;
        // Saved at once because the next Launch reads the same directory; without it, the second
        // start could still show the tutorial.
        GameManager.Instance.SaveImmediately();
        // Only this second start gets set, so any redirected URLs apply to the home screen the
        // tests use and not to the throwaway first start.
        Launch(dir, set);
        // Drains whatever notifications the start queued, so a test that reads NotificationControl
        // sees only the ones it causes.
        while (NotificationConfig.next() != null) { }
        return dir;
    }

    // Into the store and back home: the home checks run.
    static void BackHome()
    {
        TestGame.Do("tap StoreButton");
        TestGame.Do("tap _storeBack");
    }

    /// <summary>
    /// With which null every object of type T passes. The result is the first match's text in
    /// FindObjectsOfType order, or null when nothing matches.
    /// </summary>
    static string Text<T>(Func<T, SpriteText> field, Func<T, bool> which = null) where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectsOfType<T>().Where(which ?? (x => true)).Select(x => field(x).Text).FirstOrDefault();
    }

    // A gift and push server on this machine, on a free port: answers GETs with reply(path) (null: 404)
    // and keeps every request as "METHOD path body".
    sealed class Server : IDisposable
    {
        readonly HttpListener http = new HttpListener();
        /// <summary>
        /// Filled by the listener task and read by the test thread, hence a concurrent queue.
        /// </summary>
        public readonly ConcurrentQueue<string> Got = new ConcurrentQueue<string>();
        public readonly string Url;

        public Server(Func<string, string> reply)
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            http.Prefixes.Add(Url);
            http.Start();
            // Requests are served one at a time on a background task, so the game's calls never
            // block the test thread.
            Task.Run(delegate
            {
                while (http.IsListening)
                {
                    HttpListenerContext c;
                    // Once Dispose closes the listener, GetContext throws and the task ends here.
                    try { c = http.GetContext(); } catch { return; }
                    string body = new StreamReader(c.Request.InputStream).ReadToEnd();
                    // The body is URL-decoded before it is stored, so tests can match form fields
                    // such as "fid=" and JSON text as plain strings.
                    Got.Enqueue(c.Request.HttpMethod + " " + c.Request.Url.AbsolutePath + " " + WebUtility.UrlDecode(body));
                    // Only GETs go through reply; every other method, such as the clear and
                    // register POSTs, gets "ok".
                    string text = c.Request.HttpMethod == "GET" ? reply(c.Request.Url.AbsolutePath) : "ok";
                    // A null reply becomes a 404 with an empty body; in the first gift test this
                    // happens on every GET after the first.
                    if (text == null) c.Response.StatusCode = 404;
                    byte[] b = Encoding.UTF8.GetBytes(text ?? "");
                    c.Response.OutputStream.Write(b, 0, b.Length);
                    c.Response.Close();
                }
            });
        }

        /// <summary>
        /// Shaped as an Action&lt;GameConst&gt; so it can be handed to Home or Launch as their set
        /// argument.
        /// </summary>
        public void Here(GameConst g)
        {
            g.GiftDataUrl = Url + "gift/{0}/{1}/{2}";
            // Live and stage clear and register URLs both point here, so whichever one the game
            // picks reaches this server.
            g.GiftDataClearUrl_Live = g.GiftDataClearUrl_Stage = Url + "gift/clear";
            g.registerPush_Url_Live = g.registerPush_Url_Stage = Url + "push/register";
        }

        /// <summary>
        /// Closing the listener is also what stops the request loop.
        /// </summary>
        public void Dispose() { http.Close(); }
    }

    // The gift server's encoding of its JSON (and the purchase record's): base64, each character
    // swapped along GiftManager's table.
    static string EncodeGift(string json)
    {
        char[] s = Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).ToCharArray();
        for (int i = 0; i < s.Length; i++)
        {
            // A character missing from Key (k is -1) stays as it is; one found at index k becomes
            // Value's character at the same index.
            int k = GiftManager.Key.IndexOf(s[i]);
            if (k >= 0) s[i] = GiftManager.Value[k];
        }
        return new string(s);
    }

    // ---------------- 17 daily bonus ----------------

    [Fact]
    public void DailyBonusGrantsTheStreakDayAndShowsItsCards()
    {
        Home();
        // A combo of 3 with the last bonus 25 hours ago makes this visit streak day 4.
        Profile.DailyBonusCombo = 3;
        Profile.LastDailyBonusTime = DateTime.UtcNow.AddHours(-25);
        // Counted before the visit so the assertion below can check the gain of exactly two.
        int potions = Profile.PlayerInventory.GetDrugCount(0);
        BackHome();

        Assert.Equal(4, Profile.DailyBonusCombo);
        Assert.Equal(potions + 2, Profile.PlayerInventory.GetDrugCount(0));   // day 4: two health potions
        Assert.True(HomeUIController.Instance.isShowingDailyBonus);
        Assert.Equal(7, UnityEngine.Object.FindObjectsOfType<ItemDailyBonusCard>().Length);
        // Only the card labelled "Today" is read, so the order of cards in the scene does not
        // matter.
        Assert.Equal("x2", Text<ItemDailyBonusCard>(c => c._amount, c => c._dayText.Text == "Today"));
        Assert.Equal("x10", Text<ItemDailyBonusCard>(c => c._amount, c => c._dayText.Text == "After Day 6"));
        TestGame.Do("tap DailyBonusUI/_btnOK");
        Assert.False(HomeUIController.Instance.isShowingDailyBonus);
    }

    [Fact]
    public void DailyBonusWaitsAFullDayRestartsAfterTwoAndKeepsTheLastRewardBeyondTheTable()
    {
        Home();
        Profile.DailyBonusCombo = 5;
        // Twenty-three hours is less than a full day, so the combo stays at 5 and no popup opens.
        Profile.LastDailyBonusTime = DateTime.UtcNow.AddHours(-23);
        BackHome();
        Assert.Equal(5, Profile.DailyBonusCombo);
        Assert.False(HomeUIController.Instance.isShowingDailyBonus);

        int sc = Profile.CurrentSoftCurrency;
        // With fifty hours since the last bonus the streak breaks and restarts at day 1, which
        // pays 100 coins.
        Profile.LastDailyBonusTime = DateTime.UtcNow.AddHours(-50);
        BackHome();
        Assert.Equal(1, Profile.DailyBonusCombo);
        Assert.Equal(sc + 100, Profile.CurrentSoftCurrency);

        int hc = Profile.CurrentHardCurrency;
        // Combo 8 plus one day gives day 9, past the table's end, and the popup shows ten cards.
        Profile.DailyBonusCombo = 8;
        Profile.LastDailyBonusTime = DateTime.UtcNow.AddHours(-25);
        BackHome();
        Assert.Equal(hc + 10, Profile.CurrentHardCurrency);   // day 9 takes the table's last day
        Assert.Equal(10, UnityEngine.Object.FindObjectsOfType<ItemDailyBonusCard>().Length);
    }

    // ---------------- 18 missions ----------------

    [Fact]
    public void FinishedMissionIsAnnouncedAndItsRewardMovesTheCardOn()
    {
        Home();
        // Twelve kills exceed the mission's target of ten; the card then shows the count capped at
        // "10/10".
        Profile.KillEnemy["normal"] = 12;
        BackHome();
        Assert.True(Profile.MissionIsFinished("mission_kill_01"));
        // Half a second leaves time for the queued notification to appear before its text is read.
        TestGame.Wait(0.5f);
        Assert.Equal("Quests finished: 1", TestGame.Find<NotificationControl>()._messageText.Text);

        TestGame.Do("tap QuestButton");
        ItemMissionCardController card = MissionUIController.Instance.Cards[0];
        Assert.Equal("10/10", card._countText.Text);
        Assert.True(card._btnGetReward.controlIsEnabled);
        int sc = Profile.CurrentSoftCurrency;
        TestGame.Do("tap _btnGetReward");
        Assert.Equal(sc + 100, Profile.CurrentSoftCurrency);
        Assert.True(Profile.MissionHasGetReward("mission_kill_01"));
        Assert.Equal("Collect 1,000 coins", card._desText.Text);   // the group's next mission
        // The coin mission's count is taken from TotalSc, so it already shows coins gathered
        // before the mission became current.
        Assert.Equal(Profile.TotalSc + "/1000", card._countText.Text);
        Assert.False(card._btnGetReward.controlIsEnabled);
    }

    [Fact]
    public void TheTutorialsKillCountsOnTheKillQuestCard()
    {
        string dir = TestGame.Fresh();
        Launch(dir);
        // Holding attack for twenty seconds of the tutorial level is what makes the one kill the
        // quest card then counts.
        TestGame.Do("press ButtonInput/_button0");
        TestGame.Wait(20);
        TestGame.Do("release ButtonInput/_button0");
        TestGame.Wait(6);
        // The tutorial flags are set and saved by hand, as in Home, so the relaunch opens on the
        // home screen.
        TutorialManager.Instance.IsTutorialLevelFinish = true;
        TutorialManager.Instance.IsTutorialUIFInish = true;
        GameManager.Instance.SaveImmediately();
        Launch(dir);
        TestGame.Do("tap QuestButton");
        Assert.Equal("1/10", MissionUIController.Instance.Cards[0]._countText.Text);
    }

    // A signed-in player of the social platform, keeping what is reported.
    sealed class SignedIn : ISocialPlatform, ILocalUser
    {
        public readonly ConcurrentQueue<string> Reported = new ConcurrentQueue<string>();
        sealed class Ach : IAchievement
        {
            public SignedIn P;
            public string id { get; set; }
            public double percentCompleted { get; set; }
            /// <summary>
            /// Forwards to the owning SignedIn so that reports made through an achievement object
            /// land in the same queue.
            /// </summary>
            public void ReportProgress(Action<bool> cb) { P.ReportProgress(id, percentCompleted, cb); }
        }
        public ILocalUser localUser { get { return this; } }
        public bool authenticated { get { return true; } }
        /// <summary>
        /// Succeeds at once, so the game never waits on sign-in.
        /// </summary>
        public void Authenticate(Action<bool> cb) { cb(true); }
        public IAchievement CreateAchievement() { return new Ach { P = this }; }
        public void LoadAchievements(Action<IAchievement[]> cb) { cb(new IAchievement[0]); }
        public void ReportProgress(string id, double progress, Action<bool> cb) { Reported.Enqueue(id + " " + progress); cb(true); }
        public void ReportScore(long score, string board, Action<bool> cb) { cb(true); }
        public void ShowLeaderboardUI() { }
    }

    [Fact]
    public void ClaimingTheLastMissionOfAGroupReportsItsAchievement()
    {
        // Kept so the finally block can restore the platform for other tests.
        ISocialPlatform local = Social.Active;
        SignedIn player = new SignedIn();
        try
        {
            Home();
            foreach (string id in new[] { "mission_kill_01", "mission_coins_01", "mission_combo_01", "mission_floor_01" })
            {
                Profile.SetMissionFinishedFlag(id, true);
                Profile.SetMissionGetRewardFlag(id, true);
            }
            // Tower 1's last floor won.
            GameManager.Instance.SelectedTowerId = "tower_01";
            GameManager.Instance.SelectedStageId = "tower_01_level_03_normal";
            GameManager.Instance.GotoState(GameManager.State.COMBAT);
            TestGame.Wait(3);
            // Reports the level won, which marks the tower as conquered.
            CombatController.Instance.MissionFinished(true, true);
            TestGame.Wait(4);
            TestGame.Do("tap SummaryUI/_leftButton");
            TestGame.Wait(3);
            // Back from the inventory goes to the level select, then the tower select, then home.
            TestGame.Do("tap _inventoryBack");
            TestGame.Do("key Escape");
            TestGame.Do("key Escape");
            // Swapped in only after returning home, so the claim's report is the only one
            // recorded.
            Social.Active = player;
            TestGame.Do("tap QuestButton");
            ItemMissionCardController card = MissionUIController.Instance.Cards[0];
            Assert.Equal("Conquer Tower of Dawn", card._desText.Text);
            Assert.True(card._btnGetReward.controlIsEnabled);
            TestGame.Do("tap _btnGetReward");
            // Exactly one report: the tower's achievement at 100 percent.
            Assert.Equal(new[] { "ach_tower_01 100" }, player.Reported.ToArray());
            Assert.False(card._finishedMark.IsHidden());   // the group has no next: it stays, claimed
            Assert.True(card._btnGetReward.IsHidden());
        }
        finally { Social.Active = local; }
    }

    // ---------------- 23 options ----------------

    [Fact]
    public void OptionsSwitchMusicSoundAndNotificationsAndScrollTheAboutText()
    {
        try
        {
            Home();
            TestGame.Do("tap OptionsButton");
            OptionsController o = OptionsController.Instance;
            Assert.Equal("On", o._musicButton.Text);
            TestGame.Do("tap _musicButton");
            Assert.False(SoundManager.Instance.EnableBGM);
            Assert.Equal("Off", o._musicButton.Text);
            TestGame.Do("tap _soundButton");
            Assert.False(SoundManager.Instance.EnableSFX);
            TestGame.Do("tap _soundTab");
            Assert.Equal("Off", o._soundButton.Text);
            bool hide = Profile.IsHideStoreItemByPower;
            TestGame.Do("tap _hideItemInStoreButton");
            Assert.Equal(!hide, Profile.IsHideStoreItemByPower);
            TestGame.Do("tap _moreGame");
            // Only the most recent ads call is checked, so earlier calls during the start do not
            // matter.
            Assert.Equal("PlayHaven.Show more_games", AAds.Calls.Last());

            // The current setting is read first, so the test passes whichever way the preference
            // started.
            bool was = PlayerPrefs.GetString("AndroidNotifications") == "true";
            TestGame.Do("tap _notificationButton");
            Assert.Equal(was ? "false" : "true", PlayerPrefs.GetString("AndroidNotifications"));
            Assert.Equal(!was, ANotificationManager.Enabled);
            // The one tap must change the stored preference, the notification manager and the
            // plugin flag together.
            Assert.Equal(!was, PluginManager._localPushNotification);

            Assert.StartsWith("Version " + AJavaTools.GameInfo.GetVersionName(), o._aboutText.Text);
            TestGame.Do("tap _aboutTab");
            TestGame.Do("tap _musicButton");   // on the Sound page, out of sight
            Assert.False(SoundManager.Instance.EnableBGM);
            TestGame.Wait(2);
            // After two seconds on the About tab the text has scrolled on by itself.
            float pos = o._aboutList.ScrollPosition;
            Assert.True(pos > 0.05f);
            TestGame.Do("tap _soundTab");
            TestGame.Wait(1);
            // Leaving the tab freezes the scroll: the position matches to two decimal places.
            Assert.Equal(pos, o._aboutList.ScrollPosition, 2);
            // The Server page has no OK into the multiplayer lobby: the player stays in the options.
            TestGame.Do("tap _serverTab");
            TestGame.Do("tap Options/ServerPanel/_okButton");
            Assert.Equal("Options", TestGame.Find<HomeUIController>().GetComponent<UIPanelManager>().CurrentPanel.name);
        }
        finally
        {
            // Restores the static switches directly, since the taps above change state that lives
            // on into other tests.
            SoundManager._enableBGM = SoundManager._enableSFX = PluginManager._localPushNotification = true;
        }
    }

    // ---------------- 24 notifications ----------------

    [Fact]
    public void NotificationsShowOneAtATimeInTheirOrder()
    {
        Home();
        NotificationControl n = TestGame.Find<NotificationControl>();
        // Two notifications of one second each are queued at once; they must not overlap.
        NotificationConfig.createNotification("first", 1f);
        NotificationConfig.createNotification("second", 1f);
        TestGame.Wait(0.5f);
        Assert.Equal("first", n._messageText.Text);
        Assert.True(n._panel.IsShowing);
        TestGame.Wait(0.8f);   // shown its second, then the gap: still nothing new
        Assert.False(n._panel.IsShowing);
        Assert.Equal("first", n._messageText.Text);
        // About 1.8 seconds in, the first has gone and the second is showing.
        TestGame.Wait(0.5f);
        Assert.Equal("second", n._messageText.Text);
        Assert.True(n._panel.IsShowing);
        // Showing the second took it from the queue, leaving nothing.
        Assert.Null(NotificationConfig.next());
    }

    // ---------------- 25 gifts ----------------

    [Fact]
    public void GiftFromTheServerIsGrantedThroughTheHomePopupAndCleared()
    {
        // One gift, a sword, encoded as the server sends it.
        string gift = EncodeGift("{\"Timestamp\": 1700000000, \"Gift\": [{\"productID\": \"sword_02\", \"Count\": 1, \"TextType\": \"hat\"}]}");
        int gets = 0;
        // The counter makes only the first GET return the gift; later GETs get a 404.
        using (Server server = new Server(path => gets++ == 0 ? gift : null))   // served once
        {
            // Only the second start inside Home reaches this server, and that start fetches,
            // stores and clears the gift.
            string dir = Home(server.Here);
            string file = Path.Combine(dir, "giftData");
            // Polls for at most five seconds (50 waits of 0.1) for the clear request.
            for (int i = 0; i < 50 && !server.Got.Any(g => g.StartsWith("POST /gift/clear")); i++) TestGame.Wait(0.1f);
            Assert.True(File.Exists(file));
            Assert.Single(server.Got, g => g.StartsWith("GET /gift/android/"));
            Assert.Single(server.Got, g => g.StartsWith("POST /gift/clear fid="));   // the server is told to drop it
            // Fetching only stores the gift; nothing is granted until a start offers it.
            Assert.False(Profile.PlayerInventory.HasItemWithId("sword_02"));

            // This start reads the stored file and offers the gift in a popup.
            Launch(dir, server.Here);   // the next start offers it
            Assert.Contains("gift", Text<GeneralPopupControl>(p => p._upperMessage));
            TestGame.Do("tap PopupManager/_popupAnchor/GeneralPopup(Clone)/_actionButton");
            Assert.True(Profile.PlayerInventory.HasItemWithId("sword_02"));
            // Granting empties the gift list and deletes the stored file.
            Assert.Null(GiftManager.Instance.GiftDataList);
            Assert.False(File.Exists(file));
            Assert.True(HomeUIController.Instance.isShowingInventory);
        }
    }

    [Fact]
    public void GiftDataThatDoesNotDecodeIsNeitherKeptNorCleared()
    {
        // Every GET gets text that does not decode as gift data.
        using (Server server = new Server(path => "not gift data"))
        {
            string dir = Home(server.Here);
            TestGame.Wait(1);
            // Exactly one gift request, the fetch, and no clear, since nothing decoded.
            Assert.Single(server.Got, g => g.Contains("/gift/"));   // fetched, never cleared
            Assert.False(File.Exists(Path.Combine(dir, "giftData")));
            Assert.Null(GiftManager.Instance.GiftDataList);
        }
    }

    // ---------------- 26 plugins ----------------

    [Fact]
    public void TapjoyPointsEarnedAreCreditedAndShownWhenTheGameComesBack()
    {
        Home();
        int hc = Profile.CurrentHardCurrency;
        // Points waiting on the offer wall; pause then resume is when the game collects them.
        AAds.Tapjoy.Points = 25;   // earned on the offer wall
        TestGame.Do("pause");
        TestGame.Do("resume");
        TestGame.Wait(1);
        Assert.Equal(hc + 25, Profile.CurrentHardCurrency);
        Assert.Equal("25 gems awarded!", Text<GeneralPopupControl>(p => p._message));
        Assert.True(HomeUIController.Instance.isShowingAnyPopUp);
    }

    [Fact]
    public void PausingSchedulesTheEveningReminderOnlyWhenNotificationsAreOn()
    {
        try
        {
            Home();
            TestGame.Do("pause");
            // Exactly one reminder is scheduled when the game pauses.
            ANotificationManager.Notification n = Assert.Single(ANotificationManager.Scheduled);
            Assert.Equal("Your warriors are calling you!", n.message);
            // The reminder falls due in the 20 o'clock hour, local time.
            Assert.Equal(20, DateTime.Now.AddSeconds(n.secondsFromNow + 1).Hour);
            TestGame.Do("resume");
            // Resuming cancels the pending reminder.
            Assert.Empty(ANotificationManager.Scheduled);

            // With notifications off, pausing schedules nothing.
            PluginManager._localPushNotification = false;
            TestGame.Do("pause");
            Assert.Empty(ANotificationManager.Scheduled);
        }
        finally { PluginManager._localPushNotification = true; }
    }

    [Fact]
    public void DeviceIsRegisteredWithThePushServerAtStart()
    {
        // Every GET gets a 404; the register POST still gets "ok".
        using (Server server = new Server(path => null))
        {
            Home(server.Here);
            // Polls for at most three seconds for the register request.
            for (int i = 0; i < 30 && !server.Got.Any(g => g.StartsWith("POST /push/register")); i++) TestGame.Wait(0.1f);
            string post = server.Got.First(g => g.StartsWith("POST /push/register"));
            // The body holds the device token and the player's level as JSON fields.
            Assert.Contains("\"token\":\"local-device-token\"", post);
            Assert.Contains("\"level\":" + Profile.CurrentLevel, post);
        }
    }

    // ---------------- the editor's context menu ----------------

    [Fact]
    public void MenuParseDataReadsThePurchaseRecordSoTheStoreOffersTheOneTimePack()
    {
        string dir = Home();
        // The purchase record uses the same encoding as gift data: a last and biggest purchase of
        // the one-dollar gem pack.
        File.WriteAllText(Path.Combine(dir, "iapPurchasedData"), EncodeGift("{\"last_iap_id\": \"iap_hc_1\", \"last_iap_price\": 0.99, \"biggest_iap_id\": \"iap_hc_1\", \"biggest_iap_price\": 0.99}"));
        // The menu command reads the file just written, which makes the store offer the one-time
        // pack.
        TestGame.Do("menu Parse Data");
        TestGame.Do("tap StoreButton");
        TestGame.Wait(1);
        Assert.Equal("Chest of Gems", TestGame.Find<IapOneTimeRecommendPopupController>()._packNameText.Text);
    }

    [Fact]
    public void MenuInviteRequestShowsTheInvitePopup()
    {
        Home();
        TestGame.Do("menu inviteRequestWasReceived");
        Assert.Equal("You are invited to a match. Join?", Text<GeneralPopupControl>(p => p._message));
    }

    [Fact]
    public void HardCurrencySpentInGameIsTrackedAsConsumableAndInMission()
    {
        Home();
        // Cleared so that only the calls made by this tracking are compared.
        Zenmetor.Kontagent.Kontagent.Calls.Clear();
        int level = Profile.CurrentLevel;
        // Spending 5 gems on a rage potion in game.
        PluginManager.Instance.trackHcConsume(PluginManager.HcSource.E_HCS_IN_GAME, "rage", PluginManager.HcConsumeType2.rage, 5);
        // Four events in this order, each with the player's level; the sink event carries the
        // amount as -5.
        Assert.Equal(new[]
        {
            "Kontagent.LogEvent rage|In_Game|Rage_Potion||" + level + "|5",
            "Kontagent.LogEvent Sink|SINK_SOURCE|HC||" + level + "|-5",
            "Kontagent.LogEvent Rage_Potion|HC_CONSUMABLE_PURCHASED|Rage_Potion||" + level + "|5",
            "Kontagent.LogEvent Rage_Potion|IN_MISSION_PURCHASE|Rage_Potion_In_Game||" + level + "|5",
        }, Zenmetor.Kontagent.Kontagent.Calls);
        CFlurry.Calls.Clear();
        EngineLoop.Reset();   // the game ends: the Flurry session with it
        Assert.Contains("CFlurry.StopSession", CFlurry.Calls);
    }
}
