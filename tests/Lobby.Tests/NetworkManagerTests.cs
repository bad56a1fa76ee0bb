/*
 * Drives NetworkManager through the host's "net" command on a started mobile scene, then checks
 * both the texts its callbacks logged and the test server's state. Net runs one call and keeps
 * only the output lines of that call's method. Replies scans the whole engine log, so a reply that
 * arrives during a later wait is still seen. Slots reads the two matchmaking slots, random game
 * and table, where -1 means empty. Server state is read or changed under a lock on Server.State,
 * as every test here does.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// NetworkManager's calls that the games and screens outside these scripts make, run on the
/// started mobile scene's NetworkManager through the start's `net` command; then the matchmaking
/// rules the random and table slots follow.
/// </summary>
public class NetworkManagerTests : LobbyTest
{
    /// <summary>
    /// Set by Lobby; Net, Replies-based waits and every "wait" command depend on it, so each test
    /// must call Lobby first.
    /// </summary>
    private Host _host;

    /// <summary>
    /// Read on each use rather than cached, so a test always sees the manager of the scene it
    /// started.
    /// </summary>
    private static NetworkManager Nm { get { return NetworkManager.Instance; } }

    /// <summary>
    /// Found by tag on each access; the profile test reads the users and avatars cached on it.
    /// </summary>
    private static MainManager Mm { get { return GameObject.FindGameObjectWithTag("MainManager").GetComponent<MainManager>(); } }

    /// <summary>The mobile lobby, signed in and polled once.</summary>
    private void Lobby(string hash = "test1")
    {
        // The hash picks the signed-in test user, and "test1" is the default.
        _host = Start("mobile", hash);
        // Lets the first poll finish before any call is made, so its replies cannot mix with a
        // test's own.
        _host.Execute("wait 5");
    }

    /// <summary>Runs "net &lt;call&gt;" and returns the texts its callbacks got meanwhile.</summary>
    private string[] Net(string call)
    {
        // Only the first word of the call selects lines. For example, "EnterUser a b" keeps the
        // lines that start with "net EnterUser -> ". Output from other methods during the same
        // call is dropped, and a call whose callback never fires yields an empty array.
        return Texts(_host.Execute("net " + call).Split('\n'), call.Split(' ')[0]);
    }

    /// <summary>Every text the callbacks of that method got so far (replies landing later too).</summary>
    private static string[] Replies(string method)
    {
        // This also returns earlier replies of the same method, which is why the tests call it
        // only after a single request of that kind.
        return Texts(EngineHost.Log, method);
    }

    private static string[] Texts(System.Collections.Generic.IEnumerable<string> lines, string method)
    {
        // For method "GameCheck", the line "net GameCheck -> ok;9" becomes "ok;9".
        string head = "net " + method + " -> ";
        return lines.Where(l => l.StartsWith(head)).Select(l => l.Substring(head.Length)).ToArray();
    }

    private static int Lid()
    {
        // Reads the private _lid field by reflection; the chat test expects it to equal the last
        // message id its reads returned.
        return (int)typeof(NetworkManager).GetField("_lid", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Nm);
    }

    private int[] Slots()
    {
        // Index 0 is the queued random game type and index 1 is the table's game type.
        return new[] { Nm.IsRunRandomGame(), Nm.IsTableGameType() };
    }

    private GameServer.Queue QueueOf(int user)
    {
        // Returns null when the user is in no queue, which the tests use as "not queued".
        lock (Server.State) return Server.State.QueueOf(user);
    }

    // ------------------------------------------------------------------ flows

    [Fact]
    public void LoginRegistrationAndAccountExit()
    {
        // Set before Lobby so the admin flag is already on the server when IsUserAdmin asks.
        User(1).Admin = true;
        Lobby();

        Assert.Equal(new[] { "1" }, Net("IsUserAdmin"));
        Assert.Equal(new[] { "test1" }, Net("EnterUser anna@example.com anna123"));
        Assert.Equal(new[] { "test2" }, Net("EnterUser boris@example.com boris123"));
        // A wrong password gets the plain "error" reply rather than a hash.
        Assert.Equal(new[] { "error" }, Net("EnterUser anna@example.com wrong"));

        // Registration replies with the new account's hash, which is checked against the server's
        // record.
        string zoe = Net("RegistrNewUser Zoe zoe@example.com pw1").Single();
        Assert.Equal(Server.State.Users.Single(u => u.Login == "Zoe").Hash, zoe);
        // A login already in use is refused before any account is created.
        Assert.Equal(new[] { "login_busy" }, Net("RegistrNewUser Anna x@example.com pw"));
        Assert.Equal(new[] { zoe }, Net("EnterUser zoe@example.com pw1"));

        // a sign-in code the server refuses comes back after "error,"
        Assert.Equal(new[] { "error,abc" }, Net("EnterVk abc"));
        Assert.Equal(new[] { "error,g-17" }, Net("EnterGmail g-17"));

        // Signing in left the user online, so the next check shows that AccountExit changed it.
        Assert.True(User(1).Online);
        Net("AccountExit");
        Assert.False(User(1).Online);
        Assert.Empty(Errors());
    }

    [Fact]
    public void MatchmakingState_QueueTableAndCheck()
    {
        Lobby();
        // Sets the game type that PlayRandomGame queues for.
        Net("game_ss_type 9");

        // a bet above the player's energy: refused, not queued
        Assert.Equal(new[] { "energy_low" }, Net("PlayRandomGame 99999"));
        // A refused bet leaves both slots empty and puts nothing in the queue.
        Assert.Equal(new[] { -1, -1 }, Slots());

        Assert.Equal(new[] { "ok" }, Net("PlayRandomGame 100"));
        Assert.Equal(new[] { 9, -1 }, Slots());
        Assert.Equal(9, QueueOf(1).Type);
        // Starts the polling that CancelRandomGame must stop.
        Net("GameCheck 9 1");
        Assert.True(Nm.IsGameChecking());
        Assert.Equal(new[] { "ok" }, Net("CancelRandomGame"));
        Assert.Equal(new[] { -1, -1 }, Slots());
        Assert.False(Nm.IsGameChecking());
        Assert.Null(QueueOf(1));
        // Waits so a poll still in flight finishes now instead of replying in a later step.
        _host.Execute("wait 1"); // the stopped poll wakes and ends

        string created = Net("TableAddNew 9 2 50").Single();
        Assert.StartsWith("ok,", created);
        // The reply has the form "ok,<id>", so Substring(3) skips "ok," and keeps the new table's
        // id.
        int table = int.Parse(created.Substring(3));
        Assert.Equal(new[] { -1, 9 }, Slots());
        Assert.Equal(new[] { "ok" }, Net("TableExit " + table));
        Assert.Equal(new[] { -1, -1 }, Slots());
        Assert.Equal(new[] { "ok,101" }, Net("TableJoin 9 101"));
        Assert.Equal(new[] { -1, 9 }, Slots());
        // A refused join leaves the slot of the table already held, which is 9.
        Assert.Equal(new[] { "not,999" }, Net("TableJoin 3 999"));
        Assert.Equal(9, Nm.IsTableGameType());

        // from the table to a random game of the chosen type
        Net("game_ss_type 3");
        // Leaves table 101 on the server and queues for type 3, so the slots flip from table to
        // random game.
        Assert.Equal(new[] { "ok" }, Net("PayRandomGameCanselTable 101 100 2"));
        Assert.Equal(new[] { 3, -1 }, Slots());
        Assert.Equal(3, QueueOf(1).Type);
        lock (Server.State) Assert.DoesNotContain(1, Server.State.Tables.Single(t => t.Id == 101).Users);

        // Only the local table slot changes; no reply is checked.
        Net("SaveTableType 7");
        Assert.Equal(7, Nm.IsTableGameType());
        Assert.Empty(Errors());
    }

    [Fact]
    public void Chat_ReadKeepsTheLastIdAndSkipsNot()
    {
        Lobby();

        string first = Net("ChatRead true 1").Single();
        // Three messages split by ';' before the '|'. The tail "|3;3" matches the last id, which
        // becomes Lid, and a count of three.
        Assert.Equal(3, first.Split('|')[0].Split(';').Length);
        Assert.EndsWith("|3;3", first);
        Assert.Equal(3, Lid());
        // A "not" reply fires no callback at all, and the last id stays put.
        Assert.Empty(Net("ChatRead true 1")); // "not": nothing new, no callback
        Assert.Equal(3, Lid());

        Net("ChatSendMsg hello all true 1");
        // An empty message is not stored, so the next read returns only "hello all", with id 5 and
        // a count of 1.
        Net("ChatSendMsg \"\" true 1");
        string next = Net("ChatRead true 1").Single();
        Assert.StartsWith("5<!>1<!>Anna<!>/ava/1.png<!>", next);
        Assert.EndsWith("<!>hello all|5;1", next);
        Assert.Equal(5, Lid());

        // a game's chat from its start
        Net("ChatLidReset");
        Assert.Equal(0, Lid());
        Net("game_ss_type 1");
        Net("game_ss_idnt 501");
        Net("ChatSendMsg gg wp false 0");
        string game = Net("ChatRead false 0").Single();
        Assert.StartsWith("4<!>3<!>Vera<!>/ava/3.png<!>2024-05-02 18:41<!>Good luck;6<!>1<!>Anna<!>", game);
        Assert.EndsWith("|6;2", game);
        Assert.Equal(6, Lid());

        Assert.Equal(new[] { "1,Anna,/ava/1.png,1;2,Boris,/ava/2.png,1;3,Vera,/ava/3.png,1;5,Dasha,/ava/5.png,1" }, Net("ChatPeopleGet"));
        // With an argument, the reply is a shorter list of people than without one.
        Assert.Equal(new[] { "2,Boris,/ava/2.png,1;3,Vera,/ava/3.png,1" }, Net("ChatPeopleGet 2"));
        Assert.Empty(Errors());
    }

    [Fact]
    public void Friends_AddRemoveAndAskButNeverOneself()
    {
        Lobby();
        // A baseline count, so the test holds whatever friend pairs were seeded.
        int pairs = Server.State.Friends.Count;

        Assert.Equal(new[] { "2,Boris,/ava/2.png,1;3,Vera,/ava/3.png,1" }, Net("FriendsRead"));
        Assert.Equal(new[] { "4;ok" }, Net("FriendAdd 4"));
        Assert.Equal(new[] { "4;isset" }, Net("FriendAdd 4"));
        // Adding oneself fires no callback and stores no pair, as the count check two lines down
        // shows.
        Assert.Empty(Net("FriendAdd 1"));
        Assert.Equal(pairs + 1, Server.State.Friends.Count);
        Assert.Equal(new[] { "1" }, Net("FriendIs 4"));
        Assert.Equal(new[] { "0" }, Net("FriendIs 5"));
        Assert.Empty(Net("FriendIs 1"));
        Assert.Equal(new[] { "2,Boris,/ava/2.png,1;3,Vera,/ava/3.png,1;4,Gleb,/ava/4.png,0" }, Net("FriendsRead"));
        Assert.Equal(new[] { "4;ok" }, Net("FriendRemove 4"));
        // Removing a friend a second time answers "not" and leaves the count back at the baseline.
        Assert.Equal(new[] { "4;not" }, Net("FriendRemove 4"));
        Assert.Equal(pairs, Server.State.Friends.Count);
        Assert.Empty(Errors());
    }

    [Fact]
    public void Profiles_InfoStatisticsHistoryAndSeats()
    {
        Lobby();

        Assert.Equal(new[] { "2;Boris;/ava/2.png;1480;5;5;800;1200;-1;1;1" }, Net("LoadProfileInfo 2"));
        Assert.Equal(new[] { "0;4;Gleb;/ava/4.png;1610;20;9;2500;50000;-1;0;0" }, Net("LoadProfileInfo 4 0"));
        // An id of -1 produces no callback.
        Assert.Empty(Net("LoadProfileInfo -1"));
        Assert.Equal(new[] { "1;3;Vera;/ava/3.png" }, Net("UserGetInfo 3 Main 1"));
        Assert.Empty(Net("UserGetInfo 0 Main 1"));

        // Caches the user and avatar on MainManager. Width 4 is the downloaded texture, not a 2x2
        // default.
        Net("LoadingAvaTable 2 Main/TopPanel/Avatar/_ava");
        Assert.Equal("Boris", Mm.GetUser(2).login);
        Assert.Equal(4, Mm.GetAva(2).width);

        Assert.Equal(new[] { "9;40;22;18;0;1480" }, Net("ReadStatistic 1 9"));
        Assert.Equal(new[] { "1;0;0;0;0;1480" }, Net("ReadStatistic 2 1"));
        Assert.Empty(Net("ReadStatistic -1 1"));
        Assert.Equal(new[] { "First win;Ten games;Fifty games" }, Net("ReadAchievements 4 0"));
        Assert.Empty(Net("ReadAchievements -1 0"));
        Assert.Equal(new[] { "480,9,2024-05-01 20:15,250,1/2,1;470,1,2024-04-28 11:05,100,1/4,1" }, Net("ReadGameHistory 1 0"));
        Assert.Equal(new[] { "480,9,2024-05-01 20:15,250,1/2,1" }, Net("ReadGameHistory 1 9"));

        Net("game_ss_type 1");
        Net("game_ss_idnt 501");
        Assert.Equal(new[] { "0,3;Vera;/ava/3.png;4;1420" }, Net("GetPlayerInfo 0"));
        Assert.Equal(new[] { "1,4;Gleb;/ava/4.png;9;1700" }, Net("GetPlayerInfo 1"));
        // An empty seat still answers, with only its index and a comma.
        Assert.Equal(new[] { "2," }, Net("GetPlayerInfo 2"));
        Assert.Empty(Errors());
    }

    [Fact]
    public void ShopAndGifts()
    {
        Lobby();

        // the shop's stand-in sells nothing: every purchase answers unpaid
        Assert.Equal(new[] { "Покупка НЕ прошла!" }, Net("BuyEnergy 100"));
        Assert.Equal(new[] { "nm;Покупка НЕ прошла!" }, Net("BuyPro 300"));
        // Failed purchases leave gold, energy and pro days at their seeded values.
        Assert.Equal(new[] { 1500, 3000, -1 }, new[] { User(1).Gold, User(1).Energy, User(1).ProDays });

        Assert.Equal(new[] { "1;0" }, Net("FishkaGetFree 1"));
        // The "ok" grant raised energy from 3000 to 3500. Asking again while waiting gets a number
        // back in place of "ok".
        Assert.Equal(new[] { "2;ok" }, Net("FishkaGetFree 2"));
        Assert.Equal(new[] { "2;14400" }, Net("FishkaGetFree 2"));
        Assert.Equal(3500, User(1).Energy);

        Assert.Equal(new[] { "1,Rose,10,/gifts/1.png;2,Cake,25,/gifts/2.png;3,Bear,50,/gifts/3.png" }, Net("GiftsReadAll 1 0"));
        Assert.Equal(new[] { "6,Crown,500,/gifts/6.png;7,Car,1000,/gifts/7.png" }, Net("GiftsReadAll 3 0"));
        Assert.Empty(Net("GiftsReadAll 9 0"));
        Assert.Equal(new[] { "ok" }, Net("GiftSend 2 3 for you Vera"));
        Assert.Equal(new[] { "error" }, Net("GiftSend 99 3 none"));
        Assert.StartsWith("3<!>2<!>Cake<!>/gifts/2.png<!>1<!>Anna<!>", Net("GiftUserRead 3").Single());
        Assert.Equal(new[] { "1<!>1<!>Rose<!>/gifts/1.png<!>2<!>Boris<!>2024-05-01 21:00<!>For you" }, Net("GiftUserRead 1"));
        Assert.Empty(Net("GiftUserRead 0"));

        // the lobby took the day's bonus at sign-in
        Assert.Equal(new[] { "not" }, Net("CheckBonus"));
        // Clearing the flag lets CheckBonus answer with a value again instead of "not".
        User(1).BonusTaken = false;
        Assert.Equal(new[] { "2" }, Net("CheckBonus"));
        Assert.Empty(Errors());
    }

    [Fact]
    public void Games_GuestHistoryExitTopsAndLetters()
    {
        Lobby();

        Assert.Equal(new[] { "32;2;1480;7;340;500" }, Net("GameInfo 9"));
        Assert.Equal(new[] { "14;1;1610;7;340;500" }, Net("GameInfo 1"));
        Assert.Equal(new[] { "501;1;0;3,4;e2e4,e7e5,g1f3<501" }, Net("RunGuest 1 501"));
        // A finished game has nothing to watch, so only the "<id" tail comes back.
        Assert.Equal(new[] { "<480" }, Net("RunGuest 9 480")); // finished: nothing to watch

        Net("game_ss_type 9");
        Net("game_ss_idnt 480");
        Assert.Equal(new[] { "480;9;250;1,2;win:1" }, Net("TryRunGameHistory"));
        // Exiting game 480, which is finished, answers "not". A running game 600 is added so
        // GameExit can answer "ok" and mark it finished.
        Assert.Equal(new[] { "not" }, Net("GameExit"));
        lock (Server.State) Server.State.Games.Add(new GameServer.Game { Id = 600, Type = 9, Players = { 1, 2 } });
        Net("game_ss_idnt 600");
        Assert.Equal(new[] { "ok" }, Net("GameExit"));
        Assert.True(Server.State.Games.Single(g => g.Id == 600).Finished);

        Assert.StartsWith("1,1;4;Gleb;/ava/4.png;9;480;700|2;2;Boris;", Net("GetTop 9 1").Single());
        Assert.StartsWith("2,1;4;Gleb;/ava/4.png;9;480;700|2;1;Anna;", Net("GetTop 1 2").Single());

        Assert.Equal(new[] { "6<!>5<!>Dasha<!>/ava/5.png<!>2024-05-03 08:00<!>Hello from Dasha<!>0" }, Net("MessagesReadFromPl 5"));
        Assert.Equal(new[] { "ok" }, Net("MessagesSendMsg 5 see you at 101"));
        // An empty text is not sent, and no callback fires, so the conversation grows by only one
        // message.
        Assert.Empty(Net("MessagesSendMsg 5 \"\""));
        string talk = Net("MessagesReadFromPl 5").Single();
        Assert.Equal(2, talk.Split(';').Length);
        Assert.EndsWith("<!>see you at 101<!>0", talk);

        Assert.Equal(new[] { "4" }, Net("GetNumUsersOnLine"));
        Assert.Empty(Errors());
    }

    // ------------------------------------------------------------------ matchmaking rules

    [Fact]
    public void PlayRandomGame_WhileQueuedSwitchesQueue_AtATableDoesNothing()
    {
        Lobby();
        Net("game_ss_type 9");
        Net("PlayRandomGame 100");
        // Starts polling, so the switch below must stop it.
        Net("GameCheck 9 5");

        // queued: the old queue is left and the new type joined, polling stopped
        Net("game_ss_type 3");
        Assert.Equal(new[] { "ok" }, Net("PlayRandomGame 200 2"));
        Assert.Equal(new[] { 3, -1 }, Slots());
        Assert.False(Nm.IsGameChecking());
        Assert.Equal(3, QueueOf(1).Type);
        // Exactly one queue holds the user, so the old type 9 queue was left and not kept.
        Assert.Equal(1, Server.State.Queues.Count(q => q.Users.Contains(1)));

        // at a table (a table taken leaves the queue first): no request, no callback
        Net("TableAddNew 9 2 50");
        // TableAddNew first leaves the queue and only then asks for a table, so its reply comes
        // after this wait and is read from the log.
        _host.Execute("wait 1.5");
        Assert.StartsWith("ok,", Replies("TableAddNew").Single());
        Assert.Equal(new[] { -1, 9 }, Slots());
        Assert.Null(QueueOf(1));
        // While a table is held, the call sends nothing and fires no callback; the slots and queue
        // stay unchanged.
        Assert.Empty(Net("PlayRandomGame 100"));
        Assert.Equal(new[] { -1, 9 }, Slots());
        Assert.Null(QueueOf(1));
    }

    [Fact]
    public void TableAddNew_RefusedWhileATableIsHeld()
    {
        Lobby();
        Assert.Equal(new[] { "ok,101" }, Net("TableJoin 9 101"));
        int tables = Server.State.Tables.Count;

        // With table 101 held, no new table is requested, and the server's table count stays
        // unchanged.
        Assert.Empty(Net("TableAddNew 9 2 50"));
        Net("SaveTableType 3"); // a table recorded by its caller counts the same
        Assert.Empty(Net("TableAddNew 1 2 0"));
        Assert.Equal(tables, Server.State.Tables.Count);

        // -1 clears the table slot, so the next TableAddNew goes through and takes slot 1.
        Net("SaveTableType -1");
        Assert.StartsWith("ok,", Net("TableAddNew 1 2 0").Single());
        Assert.Equal(new[] { -1, 1 }, Slots());
        Assert.Equal(tables + 1, Server.State.Tables.Count);
    }

    [Theory]
    [InlineData(4, "ok")]  // the queue fills one player a check: two waits, then the game starts
    [InlineData(2, "-1")]  // the server has dropped the player
    public void GameCheck_ClearsBothSlotsOnItsOutcome(int seats, string outcome)
    {
        Lobby();
        Net("game_ss_type 9");
        Net("PlayRandomGame 100 " + seats);
        // Both slots are filled, so the outcome must be seen to clear each of them.
        Net("SaveTableType 9");
        if (outcome == "-1")
            lock (Server.State) Server.State.LeaveWaiting(1);

        Net("GameCheck 9 1");
        _host.Execute("wait 1.5");
        if (outcome == "ok")
        {
            // Midway through the four-seat case, the timer reads 1 and both slots are still held.
            Assert.Equal(1f, Nm.GetTimerOfRandomGame());
            Assert.Equal(new[] { 9, 9 }, Slots());
        }
        _host.Execute("wait 3");

        // Exactly one GameCheck reply, "<outcome>;<type>", and afterwards both slots, the polling
        // flag and the timer are reset.
        Assert.Equal(new[] { outcome + ";9" }, Replies("GameCheck"));
        Assert.Equal(new[] { -1, -1 }, Slots());
        Assert.False(Nm.IsGameChecking());
        Assert.Equal(0f, Nm.GetTimerOfRandomGame());
    }

    [Fact]
    public void ExitsThatFail_LeaveTheSlots()
    {
        Lobby();
        Net("game_ss_type 9");
        Net("PlayRandomGame 100");
        // With the server down, each exit fails without a callback, and the slots keep their
        // values.
        Server.Stop();

        Assert.Empty(Net("CancelRandomGame"));
        Assert.Equal(new[] { 9, -1 }, Slots());

        Net("SaveTableType 9");
        Assert.Empty(Net("TableExit 101"));
        Assert.Empty(Net("PayRandomGameCanselTable 101 100 2"));
        Assert.Equal(new[] { 9, 9 }, Slots());

        // a table while queued: the queue's exit fails, so no table is asked for, now or later
        Net("SaveTableType -1");
        Net("TableAddNew 9 2 50");
        // Restarts on the port of the old URL, so the manager's address still works.
        Server.Start(new System.Uri(Server.Url).Port);
        Assert.Equal(new[] { "ok" }, Net("CancelRandomGame"));
        _host.Execute("wait 2");
        // The TableAddNew made while queued and offline is never sent, even once the queue is
        // cancelled with the server back up.
        Assert.Empty(Replies("TableAddNew"));
        Assert.Equal(new[] { -1, -1 }, Slots());
    }
}
