// Multiplayer played by two games on this machine: this test process is game A (booted as the host
// does) and a second game B runs as the host's own process, fed commands on stdin. Both reach the
// Photon server stand-in at the address of a copy of data/ whose GameConst names a free port of
// 127.0.0.1 (A, the first game there, serves it): the lobby, a room and its match, the Game
// Center invite.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class NetworkTests : IDisposable
{
    static string data;   // data/ with this run's server port
    readonly string before = Assets.Dir;
    GameB b;

    public NetworkTests()
    {
        if (data == null)
        {
            TestGame.Fresh();
            data = Path.Combine(Path.GetTempPath(), "gametest-data-" + Guid.NewGuid().ToString("N"));
            foreach (string f in Directory.GetFiles(Assets.Dir, "*", SearchOption.AllDirectories))
            {
                string to = Path.Combine(data, Path.GetRelativePath(Assets.Dir, f));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(f, to);
            }
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            string gc = Path.Combine(data, "GameConst.json");
            File.WriteAllText(gc, File.ReadAllText(gc).Replace("127.0.0.1:5055", "127.0.0.1:" + port));
        }
        Assets.Dir = data;
    }

    public void Dispose()
    {
        if (b != null) b.Dispose();
        Assets.Dir = before;
    }

    // Game B: the host in its own process on a returning player's save, answering each command.
    sealed class GameB : IDisposable
    {
        readonly Process p;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        /// <summary>What B printed to standard error (its log's errors and exceptions).</summary>
        public readonly ConcurrentQueue<string> Errors = new ConcurrentQueue<string>();

        public GameB(string save)
        {
            ProcessStartInfo si = new ProcessStartInfo("dotnet");
            foreach (string a in new[] { typeof(Program).Assembly.Location, "--data-dir", save, "--assets", data }) si.ArgumentList.Add(a);
            si.RedirectStandardInput = si.RedirectStandardOutput = si.RedirectStandardError = true;
            p = Process.Start(si);
            p.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            p.ErrorDataReceived += (s, e) => { if (e.Data != null) Errors.Enqueue(e.Data); };
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
        }

        /// <summary>Runs the command lines and gives what B printed.</summary>
        public string Do(params string[] commands)
        {
            p.StandardInput.WriteLine(string.Join("\n", commands) + "\nsync");
            StringBuilder sb = new StringBuilder();
            string line;
            while (lines.TryTake(out line, 60000) && !line.StartsWith("> sync")) sb.AppendLine(line);
            lines.TryTake(out line, 60000);   // the help line of the unknown "sync"
            return sb.ToString();
        }

        /// <summary>Lets both games run until B shows the text (at most ten rounds).</summary>
        public bool Shows(string text)
        {
            for (int i = 0; i < 10; i++)
            {
                Wait(0.5f);
                if (Do("wait 0.5", "show").Contains(text)) return true;
            }
            return false;
        }

        public void Dispose()
        {
            p.StandardInput.WriteLine("quit");
            if (!p.WaitForExit(20000)) p.Kill();
        }
    }

    // Lets that many seconds of frames pass here, each frame a few milliseconds of real time, so
    // that what the other game sent comes in over the socket as it would between two players.
    static void Wait(float seconds)
    {
        for (int i = 0; i < Math.Ceiling(seconds * 30); i++)
        {
            System.Threading.Thread.Sleep(5);
            Program.Run(1);
        }
    }

    static void Lobby(Action<string> game)
    {
        game("tap _multiplayerBtn");
        game("tap ServerPanel/ServerList/ServerButton(Clone)/Button");
        game("tap ServerPanel/_okButton");
        game("wait 1");
    }

    // Create (in the lobby), or what leads from the Game Center lobby's create to the tower select,
    // then the first tower's first level.
    static void CreateRoom(string create)
    {
        TestGame.Do("tap " + create);
        TestGame.Do("tap Tower_tower_01/_selectButton");
        Wait(2);
        TestGame.Do("tap _levelSelectButtons_0");
        Wait(1);
    }

    // B starts on a returning player's save; A is a returning player in this process.
    void TwoGames()
    {
        string save = TestGame.Returning();
        b = new GameB(save);
        TestGame.Returning();
        b.Do("wait 1");
    }

    static string Panel() { return TestGame.Find<HomeUIController>().GetComponent<UIPanelManager>().CurrentPanel.name; }

    static string S(string id) { return LanguageTextManager.GetString(id); }

    static PlayerCardBoxController Seat(int i) { return RoomController.Instance._playerListController._playerlist[i].GetComponent<PlayerCardBoxController>(); }

    [Fact]
    public void LobbyListsARoomOfTheOtherGameWhichJoinsLeavesAndQuickJoins()
    {
        TwoGames();
        Lobby(TestGame.Do);
        Lobby(l => b.Do(l));
        // Quick Join on the empty lobby fails with its popup, whose Close brings the list back.
        b.Do("tap LobbyUI/_quickJoinButton");
        Assert.Contains("GeneralPopup(Clone)/_message: " + S("IDS_MULTI_FAILED_QUICK_JOIN_GAME"), b.Do("show"));
        b.Do("tap GeneralPopup(Clone)/_actionButton");
        CreateRoom("LobbyUI/CreateButton");
        string host = NetworkManager.Instance.GetPlayerNameFull(NetworkManager.Instance.NickName);
        Assert.True(b.Shows("RoomCard(Clone)/_membersInfo: 1/2"));
        string lobby = b.Do("show");
        Assert.Contains("RoomCard(Clone)/_roomName: " + host, lobby);
        Assert.Contains("RoomCard(Clone)/_levelName: " + S("IDS_TOWER_01"), lobby);
        Assert.Contains("RoomCard(Clone)/_stageName: Floor 1", lobby);

        b.Do("tap RoomCard(Clone)/_joinButton");
        Assert.True(b.Shows("[panel] HomeUI/RoomPanel"));
        Wait(0.5f);
        Assert.Equal(2, PhotonNetwork.room.playerCount);
        Assert.NotEqual(S("IDS_WAITING"), Seat(1)._playerName.Text);
        Assert.True(RoomController.Instance._startButton.activeSelf);

        // B goes back to the lobby: A's room shows the seat free, and B's Quick Join takes it again.
        b.Do("tap RoomUI/BackButton");
        Assert.True(b.Shows("[panel] HomeUI/LobbyPanel"));
        Wait(0.5f);
        Assert.Equal(S("IDS_WAITING"), Seat(1)._playerName.Text);
        Assert.False(RoomController.Instance._startButton.activeSelf);
        Assert.True(b.Shows("RoomCard(Clone)/_membersInfo: 1/2"));
        b.Do("tap LobbyUI/_quickJoinButton");
        Assert.True(b.Shows("[panel] HomeUI/RoomPanel"));
        Wait(0.5f);
        Assert.Equal(2, PhotonNetwork.room.playerCount);
    }

    [Fact]
    public void MatchRunsInBothGames()
    {
        TwoGames();
        Lobby(TestGame.Do);
        Lobby(l => b.Do(l));
        CreateRoom("LobbyUI/CreateButton");
        Assert.True(b.Shows("RoomCard(Clone)/_membersInfo: 1/2"));
        b.Do("tap RoomCard(Clone)/_joinButton");
        Assert.True(b.Shows("[panel] HomeUI/RoomPanel"));
        Wait(0.5f);
        TestGame.Do("tap RoomUI/StartButton");
        Assert.True(b.Shows("ButtonInput/_hpCount"));
        Wait(1);

        // B's warrior, made here by its spawn RPC, moves as B moves it, to where B has it.
        CombatController cc = CombatController.Instance;
        PlayerWarrior other = UnityEngine.Object.FindObjectsOfType<PlayerWarrior>().Single(p => !p.IsMine);
        Vector3 from = other.transform.position;
        b.Do("stick 1 0", "wait 1", "stick 0 0");
        Wait(1);
        Assert.True(other.transform.position.x > from.x + 1f, from + " to " + other.transform.position);
        // B shows a warrior where this game has it (the random names may be alike in both games).
        Assert.Contains(Units(b.Do("show"), "PlayerWarrior(Clone)"), u => Math.Abs(u[0] - other.transform.position.x) < 0.2f);

        // The zombie's swings so far hit A's idle warrior once each (a claw takes 12.4), not on every
        // frame of a swing.
        Assert.InRange(cc.PlayerController.FullHpValue - cc.PlayerController.HitPoint, 1f, 25f);

        // B's warrior walks to the host's zombie and strikes it: the hits count here, at its owner.
        ActionController zombie = Assert.Single(cc.Enemys);
        float hp = zombie.HitPoint;
        Vector3 to = zombie.transform.position - other.transform.position;
        b.Do(FormattableString.Invariant($"stick {to.x} {to.z}"), "wait 0.7", "stick 0 0", "press ButtonInput/_button0");
        for (int i = 0; i < 10; i++) { b.Do("wait 0.5"); Wait(0.5f); }
        b.Do("release ButtonInput/_button0");
        Assert.True(zombie.HitPoint < hp);

        // A finishes the first zombie, which B's game sees die with the same hit points.
        Kill(zombie);
        Wait(0.5f);
        Assert.Equal((float)Math.Round(zombie.HitPoint), Units(b.Do("wait 0.5", "show"), "zombie_01(Clone)").First()[3]);
        Wait(4);
        // A walks round the next spawn zone (z 10, a unit wide) to near its spawn point (z 16) and
        // swings; B's warrior walks into the zone alone, and the host spawns the zombie, which A
        // steps up to and strikes.
        Transform mine = cc.PlayerController.transform;
        foreach (Vector3 at in new[] { new Vector3(1f, 0f, mine.position.z), new Vector3(1f, 0f, 15f) })
            for (Vector3 d = at - mine.position; d.magnitude > 0.6f; d = at - mine.position)
                TestGame.Do(FormattableString.Invariant($"stick {d.x} {d.z}"));
        TestGame.Do("stick 0 0");
        TestGame.Do("press ButtonInput/_button0");
        for (int i = 0; i < 30; i++)
        {
            float[] me = Units(b.Do("show"), "PlayerWarrior(Clone)").OrderBy(u => Math.Abs(u[0] - mine.position.x) + Math.Abs(u[2] - mine.position.z)).Last();
            if (Math.Abs(me[0]) < 0.5f && Math.Abs(me[2] - 10f) < 0.5f) break;
            b.Do(FormattableString.Invariant($"stick {-me[0]} {10f - me[2]}"), "stick 0 0");
        }
        for (int i = 0; i < 20 && cc.Enemys.Count == 0; i++) Wait(0.1f);
        ActionController zombie2 = Assert.Single(cc.Enemys);
        Vector3 step = zombie2.transform.position - mine.position;
        TestGame.Do(FormattableString.Invariant($"stick {step.x} {step.z}"));
        TestGame.Do("stick 0 0");
        Wait(1);
        Assert.True(zombie2.HitPoint < zombie2.FullHpValue);
        // B takes in the zombie's bind and A's hits in one frame; A kills it.
        b.Do("wait 0.5");
        Kill(zombie2);
        // The host's victory ends B's level too: both show the two-player summary, with each other's
        // name, rank and bonus.
        Assert.True(b.Shows("MultiSummaryUI/_tipsText: " + S("IDS_MULTI_WAIT_HOST")));
        Assert.Contains("MultiSummaryUI/_nickName2: " + NetworkManager.Instance.GetPlayerNameFull(NetworkManager.Instance.NickName), b.Do("show"));
        Wait(4);
        string shown = b.Do("wait 4", "show").Replace("\r", "");
        MultiSummaryController summary = MultiSummaryController.Instance;
        Assert.True(summary.IsShowing);
        Assert.Equal("1P", summary._idText.Text);
        Assert.Equal(NetworkManager.Instance.GetPlayerNameFull(other._NickName), summary._nickName2.Text);
        Assert.Contains("MultiSummaryUI/_rankText: " + summary._rankText2.Text + "\n", shown);
        Assert.Contains("MultiSummaryUI/_rankText2: " + summary._rankText.Text + "\n", shown);
        Assert.Contains("MultiSummaryUI/_moneyCount: " + summary._moneyCount2.Text + "\n", shown);
        Assert.DoesNotContain(b.Errors, e => e.Contains("Exception"));
    }

    // The position (x, y, z) and hit points of each unit of that name in a game's "show".
    static float[][] Units(string show, string name)
    {
        return show.Split('\n').Where(l => l.StartsWith("[unit] " + name) && l.Contains(": position")).Select(l =>
            Regex.Matches(l.Substring(l.IndexOf(": position")), @"-?[\d.]+").Select(m => float.Parse(m.Value, CultureInfo.InvariantCulture)).ToArray()).ToArray();
    }

    // Attack until the enemy is dead (B's frames run alongside), facing it first.
    void Kill(ActionController enemy)
    {
        Transform player = CombatController.Instance.PlayerController.transform;
        TestGame.Do("press ButtonInput/_button0");
        for (int i = 0; i < 100 && enemy.IsAlive; i++)
        {
            Vector3 to = enemy.transform.position - player.position;
            if (Vector3.Angle(player.forward, to) > 50f)
            {
                TestGame.Do(FormattableString.Invariant($"stick {to.x} {to.z}"));
                TestGame.Do("stick 0 0");
            }
            Wait(0.5f);
            b.Do("wait 0.5");
        }
        TestGame.Do("release ButtonInput/_button0");
        Assert.False(enemy.IsAlive);
    }

    [Fact]
    public void GameCenterInviteBringsTheGuestIntoTheHostsRoom()
    {
        TwoGames();
        Lobby(l => b.Do(l));
        b.Do("tap LobbyUI/BackButton");
        // A's player, who never chose a server, invites from Game Center's own app; B accepts in the
        // game's popup.
        TestGame.Do("invite");
        Assert.True(b.Shows(S("IDS_MULTI_INVITE")));
        b.Do("tap GeneralPopup(Clone)/_leftButton");
        // The match connects; the peers' mode messages open both invite lobbies, A hosting.
        Assert.True(b.Shows("GameCenterLobbyUI/_message: " + S("IDS_GAMECENTER_GUEST_MASSAGE")));
        Wait(1);
        Assert.Equal("GameCenterLobbyPanel", Panel());
        Assert.True(NetworkManager.Instance._isGCHost && GameCenterMultiplayerManager.IsConnneted);
        Assert.False(GameCenterLobbyController.Instance._createButton.IsHidden());

        // A's create asks for the server first; its OK goes on to the tower select. A's new room is
        // hidden from the lobby; its name reaches B, which joins it by itself.
        TestGame.Do("tap GameCenterLobbyUI/_createButton");
        CreateRoom("ServerPanel/_okButton");
        Assert.False(PhotonNetwork.room.visible);
        Assert.True(b.Shows("[panel] HomeUI/RoomPanel"));
        Wait(0.5f);
        Assert.Equal(2, PhotonNetwork.room.playerCount);
        Assert.True(RoomController.Instance._startButton.activeSelf);
    }

    [Fact]
    public void RoomOnALevelThePlayerHasNotUnlockedIsNotListed()
    {
        TestGame.Returning();
        Lobby(TestGame.Do);
        GameManager.Instance.SelectedStageId = "tower_02_level_01_normal";
        NetworkManager.Instance.LaunchServer();
        Wait(0.5f);
        Assert.Equal("tower_02_level_01_normal", PhotonNetwork.room.customProperties["LevelID"]);
        RoomCardListController list = LobbyController.Instance._roomCardListController;
        list.StartUpdateRoomList();
        Wait(0.5f);
        Assert.Empty(list.RoomsInfo);
        Assert.Equal(S("IDS_MASSAGE_NO_ROOM_LIST"), LobbyController.Instance._message.Text);
    }
}
