/*
 * Drives the "pages" lobby scene through host commands that click, set, type, submit or wait on UI
 * objects named by path. Each test then checks labels, active flags, loaded levels and the test
 * server's tables, queues and gifts. The path constants build those names. Game opens one game
 * type and one tab of the preload panel, and most flows start from it. Tops fixes the random seed
 * before the lobby starts, so the tops page opens the same way each run. Server state is read or
 * changed only under a lock on Server.State, through TableOf and Seed.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pages lobby from the start, and the rules it rests on.</summary>
public class PagesLobbyTests : LobbyTest
{
    /// <summary>
    /// Path prefixes. Rows of the tables grid G are named by three comma-separated numbers; the
    /// second is the table id, and for a running game the third is that game's id (1,102,501 for
    /// game 501).
    /// </summary>
    const string P = "UIRoot/panelPreload/", T = "UIRoot/panelTables/", N = T + "tabNewGame/",
        G = T + "tab02/backTables/panelScrollTables/grid", K = "UIRoot/TopPage/Panel/", M = K + "Middle/",
        C = "UIRoot/panelShop/modalGift/", S = C + "panelGiftSend/", U = S + "backUsers/";
    Host H;

    string X(string cmd) { return H.Execute(cmd); }
    GameObject Go(string path) { return H.Find(path); }
    /// <summary>
    /// The trailing slash is trimmed so prefix constants such as M can be passed directly.
    /// </summary>
    bool On(string path) { return H.Find(path.TrimEnd('/')).activeSelf; }
    string Txt(string path) { return H.Find(path).GetComponent<UILabel>().text; }
    MainManager Mm { get { return GameObject.FindGameObjectWithTag("MainManager").GetComponent<MainManager>(); } }
    void Lobby(string hash = "test1") { H = Start("pages", hash); X("wait 2"); }
    /// <summary>
    /// OnClickGame picks the game type first, so the tab clicked next opens for that type.
    /// </summary>
    void Game(int type, string tab) { X("call UIRoot OnClickGame " + type); X("click " + P + tab); }
    /// <summary>
    /// The seed is set before the lobby starts so the page's random choices repeat. The tests still
    /// read which game was chosen rather than assume it.
    /// </summary>
    void Tops() { UnityEngine.Random.seed = 7; Lobby(); X("click " + P + "btnTops"); X("wait 2"); }
    /// <summary>
    /// Clicks a games-list entry by child index and waits for its top list to load.
    /// </summary>
    void TopGame(int child) { TopPage.Instance.gamesListGrid.transform.GetChild(child).gameObject.SendMessage("OnClick"); X("wait 1"); }
    /// <summary>
    /// Returns the first table that seats the user, or null when the user holds none.
    /// </summary>
    GameServer.Table TableOf(int user) { lock (Server.State) return Server.State.Tables.FirstOrDefault(t => t.Users.Contains(user)); }
    /// <summary>
    /// Runs a change to the server state under the same lock as the reads.
    /// </summary>
    void Seed(Action<GameServer.State> change) { lock (Server.State) change(Server.State); }

    // ------------------------------------------------------------------ flows

    [Fact]
    public void MainMenu_StatsCountsTabsRulesAndHelp()
    {
        Lobby();
        // Extra time for the user-info poll to fill the top panel labels.
        X("wait 3");
        Assert.Equal(new[] { "1520", "12", "1500", "3000" }, new[] { "txtRate", "txtHeat", "txtDolphins", "txtEnergy" }.Select(l => Txt("UIRoot/panelUp/" + l)));
        Assert.Equal(1, Mm._myId);
        // Player counts shown on the card and table game buttons.
        Assert.Equal(("70", "88"), (Txt("UIRoot/panelGame/btnCardGame/txtPls"), Txt("UIRoot/panelGame/btnTableGame/txtPls")));
        X("click UIRoot/panelGame/btnCardGame");
        Assert.True(On("UIRoot/panelGame/cardGames") && !On("UIRoot/panelGame/tableGames"));
        X("click UIRoot/panelGame/btnTableGame");
        X("click UIRoot/panelGame/tableGames/8");
        // Opening tile 8 shows its game's name and player count on the preload panel and hides the
        // games list.
        Assert.Equal(("Нарды длинные", "20"), (Txt(P + "imgGameType/txtType"), Txt(P + "imgGameType/playersTXT")));
        Assert.False(On("UIRoot/panelGame"));
        X("click " + P + "btnExit");                 // the games list and its tiles come back
        Assert.True(On("UIRoot/panelGame") && On("UIRoot/panelGame/tableGames/8") && !On("UIRoot/panelPreload"));
        X("click UIRoot/panelGame/tableGames/8");
        X("click " + P + "btnRules");
        X("wait 1");
        // Only one rules child is active, the one for the chosen game.
        Assert.Equal(new[] { "NardsLong" }, Go("UIRoot/modalRules/Games").transform.Cast<Transform>().Where(c => c.gameObject.activeSelf).Select(c => c.name));
        X("click UIRoot/modalRules/btnClose");
        X("click UIRoot/back/btnQuest");
        X("wait 1");
        Assert.True(!On("UIRoot/modalRules") && On("UIRoot/modalHelp"));
        X("click " + P + "btnGamesList");
        Assert.True(On("UIRoot/panelGame") && !On("UIRoot/panelPreload"));
        X("click UIRoot/panelGame/btnCardGame");
        // Reloading the level keeps the manager, and it reopens the card tab that was last chosen.
        X("level Lobby");                          // the kept manager reopens the card tab
        X("wait 1");
        Assert.True(On("UIRoot/panelGame/cardGames") && !On("UIRoot/panelGame/tableGames"));
        X("call UIRoot GotoEmptyScene");
        Assert.Equal("Empty", EngineHost.LoadedLevel);
        Assert.Empty(Errors());
    }

    [Fact]
    public void TopsPage_ListsGameChoiceAndGift()
    {
        Tops();
        Transform top = Go(M + "scrollTop100/grid").transform;
        // Five rows, with only the player's own row, named "1", highlighted; the place label
        // repeats that row's number.
        Assert.Equal(5, top.childCount);
        Transform me = top.Find("1");
        Assert.Equal(new[] { "1" }, top.Cast<Transform>().Where(r => r.Find("bgSelect").gameObject.activeSelf).Select(r => r.name));
        Assert.Equal("Вы на " + me.Find("txtNumber").GetComponent<UILabel>().text, Txt(M + "txtMyPlace"));
        X("click " + M + "btnTopMy");
        X("wait 1");
        Assert.True(On(M + "scrollTopMy") && !On(M + "scrollTop100"));
        Assert.Equal(5, Go(M + "scrollTopMy/grid").transform.childCount);
        X("click " + K + "header/btnGameActions");
        Assert.False(On(M));
        string before = Txt(K + "header/lblGameName");
        // Index 0 or 17 chooses the game the header does not show now, so the click below must
        // change the header.
        int pick = before == "Домино" ? 0 : 17;    // Domino, or Chess
        TopGame(pick);
        Assert.Equal(pick == 17 ? ("Домино", "preDomino") : ("Шахматы", "preChess"),
            (Txt(K + "header/lblGameName"), Go(K + "header/imgGameType").GetComponent<UISprite>().spriteName));
        Assert.True(On(M));
        X("wait 8");                                         // wobbles from 10 s to 22 s
        Assert.True(Go(K + "Gift").GetComponent<TweenRotation>().enabled);
        X("click " + K + "Gift");
        Assert.True(On(K + "panelSuperBonus"));
        X("click " + K + "btnClose");
        X("wait 1");
        Assert.False(On(K));
        Assert.Empty(Errors());
    }

    [Fact]
    public void RandomGame_BetRunCancelAndStart()
    {
        Lobby();
        Game(13, "btnRandom");
        // Preset from 3000 chips, which falls in the "2.5k" band.
        Assert.Equal("2.5k", Txt(N + "bet/txtBet"));       // preset from 3000 chips
        // 0.15 lies in the 0.13 band, so the bet reads 500 (see BetBands).
        X("set " + N + "bet/ScrollBar 0.15");
        Assert.Equal("500", Txt(N + "bet/txtBet"));
        X("click " + N + "btnRun");
        Assert.True(On(N + "btnCansel") && !On(N + "bet"));
        X("click " + N + "btnCansel");
        X("wait 1");
        Assert.True(On(N + "btnRun") && On(N + "bet"));
        lock (Server.State) Assert.DoesNotContain(Server.State.Queues, q => q.Users.Contains(1));
        int checks = 0;
        // Counts games_check requests, to prove that a cancel made in the same frame stops polling
        // before it starts.
        Server.OnRequest = r => { if (r.StartsWith("games/main/games_check")) checks++; };
        Go(N + "btnRun").SendMessage("OnClick");             // cancelled in the same frame, before games_go's reply
        Go(N + "btnCansel").SendMessage("OnClick");
        X("wait 2");
        Assert.Equal(0, checks);
        lock (Server.State) Assert.DoesNotContain(Server.State.Queues, q => q.Users.Contains(1));
        X("click " + N + "btnRun");
        X("wait 2.1");
        // The queue wait timer reads 0:02 after 2.1 s.
        Assert.Equal("0:02", Txt(N + "randomGame/txtTimer"));
        X("wait 2");
        // A full queue starts the game, loading WebPlaying with the chosen type.
        Assert.Equal("WebPlaying", EngineHost.LoadedLevel);
        Assert.Equal((GlobalData.PAGES.WebPlaying, 13), (Mm._page, GlobalData.game_ss_type));
        Assert.Empty(Errors());
    }

    [Fact]
    public void Tables_JoinLeaveCreateSwitchAndStart()
    {
        Lobby();
        Game(9, "btnTables");
        X("wait 2.5");
        // Table 101 has one of four seats taken, a bet of 500 and a join button.
        Assert.Equal(("1/4", "500", "Сесть"), (Txt(G + "/2,101,0/txtPlayers"), Txt(G + "/2,101,0/numBet"), Txt(G + "/2,101,0/btn/txt")));
        Assert.Equal(("Gleb", "пусто", false), (Txt(G + "/2,103,0/0/login"), Txt(G + "/2,103,0/1/login"), On(G + "/2,103,0/2")));
        X("click " + T + "tab02/btnJoin");                 // no table selected: nothing
        Assert.Null(TableOf(1));
        X("click " + G + "/2,101,0/btn");
        Assert.Equal(101, TableOf(1).Id);
        X("click " + T + "tab02/btnCancel");
        Assert.Null(TableOf(1));
        Assert.True(On(T + "tab02/btnNewTable"));
        X("click " + T + "tab02/btnNewTable");
        X("click " + N + "randomGame/Pl_03");
        // 0.02 is under 0.06, so the bet is the lowest band, 100.
        X("set " + N + "bet/ScrollBar 0.02");
        X("click " + N + "btnRun");
        GameServer.Table mine = TableOf(1);
        // Clicking Pl_03 gives the new table 3 seats; its bet is stored as the text shown.
        Assert.Equal((9, 3, "100"), (mine.Type, mine.Seats, mine.Bet));
        X("click " + G + "/2,103,0");                        // switch tables
        // Joining another table while holding one moves the user there.
        X("click " + T + "tab02/btnJoin");
        X("wait 0.1");
        Assert.Equal(103, TableOf(1).Id);
        X("click " + T + "ico03");
        Assert.True(On("UIRoot/TournamentPage/panelEveryWeek"));
        X("click UIRoot/TournamentPage/panelEveryWeek/btnTournInfo");
        X("click UIRoot/imgTourn/btnClose");
        X("wait 1");
        Assert.Equal("WebPlaying", EngineHost.LoadedLevel);   // table 103 is full: its game starts
        Assert.Empty(Errors());
    }

    [Theory]
    [InlineData(-1, false, false)]
    [InlineData(30, false, true)]
    [InlineData(-1, true, true)]
    public void WatchingIsForProOrAdmin(int proDays, bool admin, bool watches)
    {
        User(1).ProDays = proDays;
        User(1).Admin = admin;
        Lobby();
        Game(1, "btnTables");
        X("wait 2.5");
        Assert.Equal("Смотреть", Txt(G + "/1,102,501/btn/txt"));
        X("click " + G + "/1,102,501/btn");
        X("wait 0.5");
        // Null means no level was loaded; without pro days or admin, the pro purchase panel opens.
        Assert.Equal(watches ? "WebPlaying" : null, EngineHost.LoadedLevel);
        // Watching loads the game whose id is the row name's third number.
        if (watches) Assert.Equal(501, GlobalData.game_ss_idnt);
        else Assert.True(On(T + "PanelProAccBuy"));
        Assert.Empty(Errors());
    }

    [Fact]
    public void Gifts_ChooseRecipientAndSend()
    {
        UnityEngine.Random.seed = 7;
        Lobby();
        X("click " + P + "btnTops");                       // the tops cache the players' logins
        X("click " + C + "btnShow");
        X("wait 2");
        Transform cat = Go(C + "catalogue/grid").transform;
        // Seven catalogue items, one per seeded gift.
        Assert.Equal(7, cat.childCount);
        X("click " + C + "catalogue/grid/1,Rose");
        X("click " + C + "catalogue/grid/7,Car");            // the new choice takes the only cell
        // Sits at the origin of the send view, since only one item is kept there.
        Assert.Equal(Vector3.zero, Go(S + "sendView/grid/7,Car").transform.localPosition);
        X("wait 1");
        Assert.Equal("1000", Txt(S + "btnSend/txtPrize"));
        X("click " + U + "btnPlus");
        X("type " + U + "InputName Nobody");
        X("submit " + U + "InputName");
        // An unknown login turns the input gray and is not accepted.
        Assert.Equal(Color.gray, Go(U + "InputName").GetComponent<UIInput>().activeTextColor);
        X("type " + U + "InputName Boris");
        X("submit " + U + "InputName");
        // Return confirms the login, which then fills the recipient label and shows the remove
        // button.
        X("key Return");
        X("wait 1");
        Assert.Equal(("Boris", true), (Txt(U + "txt"), On(U + "btnDelPlayer")));
        X("type " + S + "inputText Hi");
        X("click " + S + "btnSend");
        X("wait 1");
        Assert.False(On(S));
        lock (Server.State) Assert.Contains(Server.State.SentGifts, g => g.GiftId == 7 && g.To == 2 && g.Text == "Hi");
        // The gift cost 1000, so gold falls from 1500 to 500.
        Assert.Equal(500, User(1).Gold);
        X("click " + C + "catalogue/grid/7,Car");   // 500 gold left: not_money
        X("click " + U + "btnPlus");
        X("type " + U + "InputName Boris");
        X("submit " + U + "InputName");
        X("click " + U + "btnEnterUser");
        X("click " + S + "btnSend");
        X("wait 1");
        // A refused send keeps the send panel open and logs not_money.
        Assert.True(On(S));
        Assert.Contains("not_money", EngineHost.Log);
        Assert.Empty(Errors());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AdminLogAfterLevelReload(bool admin)
    {
        User(1).Admin = admin;
        Lobby();
        Assert.False(On("UIRoot/LogsPage/btnOnOffLogs"));     // asked before the admin reply
        X("level Lobby");
        X("wait 1");
        // Reloading the level leaves exactly one of each tagged manager, not a copy.
        Assert.Single(GameObject.FindGameObjectsWithTag("MainManager"));
        Assert.Single(GameObject.FindGameObjectsWithTag("NetworkManager"));
        Assert.Equal(admin, On("UIRoot/LogsPage/btnOnOffLogs"));
        // IsRelease is the opposite of the admin flag.
        Assert.Equal(!admin, GlobalData.IsRelease);
        Mm.AddLogs("one");
        Mm.AddLogs("two");
        // Each log line gets a running number and a ")" before its text, and the simple log shows
        // only the newest.
        Assert.Equal(new[] { "1)one", "2)two" }, Go("UIRoot/LogsPage/Log/back/TextList").GetComponent<UITextList>().lines);
        Assert.Equal("2)two", Go("UIRoot/LogsPage/SimpleLog").GetComponent<GUIText>().text);
        X("click UIRoot/LogsPage/btnOnOffLogs");
        Assert.True(On("UIRoot/LogsPage/Log"));
        Assert.Empty(Errors());
    }

    // ------------------------------------------------------------------ rules

    [Theory]
    [InlineData("nobody", "")]                              // auth_error: the labels keep their text
    public void UserInfoPoll_FillsLabelsOnlyForAKnownHash(string hash, string rate)
    {
        // An unknown hash gets auth_error, so the rate label keeps its empty starting text.
        Lobby(hash);
        Assert.Equal(rate, Txt("UIRoot/panelUp/txtRate"));
        Assert.Empty(Errors());
    }

    [Fact]
    public void BetBands()
    {
        Lobby();
        Game(1, "btnRandom");
        // Each pair is a scrollbar value and the text shown for it. The band edge lies between
        // 0.059, still "100", and 0.06, which gives "250".
        var bands = new[] { (0f, "100"), (0.059f, "100"), (0.06f, "250"), (0.13f, "500"), (0.2f, "1k"), (0.26f, "2.5k"), (0.33f, "5k"),
            (0.4f, "10k"), (0.46f, "25k"), (0.53f, "50k"), (0.6f, "100k"), (0.66f, "250k"), (0.73f, "500k"), (0.8f, "1m"), (0.86f, "5m"), (0.95f, "10m") };
        foreach (var (v, text) in bands)
        {
            // The value is formatted invariantly so the decimal point survives any culture.
            X("set " + N + "bet/ScrollBar " + v.ToString(System.Globalization.CultureInfo.InvariantCulture));
            Assert.Equal(text, Txt(N + "bet/txtBet"));
        }
    }

    [Theory]
    [InlineData(250, "100")]
    [InlineData(500, "250")]
    [InlineData(1000, "500")]
    [InlineData(2500, "1k")]
    [InlineData(10000, "5k")]
    [InlineData(100000, "50k")]
    [InlineData(100001, "50k")]
    public void BetPresetFromChips_OnFirstOpenOnly(int energy, string bet)
    {
        User(1).Energy = energy;
        Lobby();
        Game(1, "btnRandom");
        Assert.Equal(bet, Txt(N + "bet/txtBet"));
        // After the user picks 1m, leaving for another tab and coming back keeps it, so the preset
        // is applied only on the first open.
        X("set " + N + "bet/ScrollBar 0.8");
        X("click " + T + "ico02");
        X("click " + T + "ico01");
        Assert.Equal("1m", Txt(N + "bet/txtBet"));
    }

    [Theory]
    [InlineData(1, true, "", 2)]
    [InlineData(17, true, "Pl_03", 2)]                      // two-player game: the seat is hidden, a click there is no one's
    [InlineData(9, true, "", 2)]
    [InlineData(9, true, "Pl_03 Pl_04", 4)]
    [InlineData(19, true, "Pl_03", 3)]
    [InlineData(19, true, "Pl_04", 4)]
    [InlineData(13, true, "Pl_03", 4)]
    [InlineData(15, false, "", 4)]
    [InlineData(19, false, "", 3)]
    [InlineData(9, false, "", 2)]
    public void SeatCountPerGameType(int type, bool table, string clicks, int seats)
    {
        Lobby();
        Game(type, table ? "btnTables" : "btnRandom");
        if (table) X("click " + T + "tab02/btnNewTable");
        // Games 1 and 17 hide Pl_03 even on a new table; random games hide it for every type.
        bool hidden = type == 1 || type == 17;
        Assert.Equal(table && !hidden, On(N + "randomGame/Pl_03"));
        foreach (string seat in clicks.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            if (On(N + "randomGame/" + seat)) X("click " + N + "randomGame/" + seat);
        X("set " + N + "bet/ScrollBar 0");
        X("click " + N + "btnRun");
        lock (Server.State)
            Assert.Equal(seats, table ? TableOf(1).Seats : Server.State.Queues.First(q => q.Users.Contains(1)).Seats);
    }

    [Theory]
    [InlineData(1, "", "1,1;2,1;3,1;4,30;5,1;6,0")]
    [InlineData(6, "cornerGame/btnConventions/back/listPlasement 3", "1,1;2,1;3,1;4,30;5,1;6,0;7,3")]
    [InlineData(7, "nardsShot/btnConventions/back/btnDouble true", "1,1;2,1;3,30;4,1")]
    [InlineData(8, "", "1,1;2,1;3,30")]
    [InlineData(9, "foolClasicGame/btnConventions/back/listTimes 2", "1,1;2,1;3,1;4,2;5,30")]
    [InlineData(10, "", "1,1;2,1;3,1;4,30")]
    [InlineData(11, "", "1,1;2,1;3,30;4,0;5,0;6,0")]
    [InlineData(12, "belotGame/btnConventions/back/btnKapo true", "1,1;2,1;3,30;4,0;5,0;6,1")]
    [InlineData(13, "bridgeGame/btnConventions/back/btnRating false", "1,0;2,30")]
    [InlineData(14, "", "1,1;2,30;3,10;4,1;5,0;6,0;7,1")]
    [InlineData(15, "", "1,1;2,30;3,10;4,1;5,0;6,0;7,1;8,0")]
    [InlineData(16, "mahjongGame/btnConventions/back/txtTimeR 15", "1,1;2,1;3,1;4,30;5,15;6,10;7,10;8,0;9,0")]
    [InlineData(18, "", "1,1;2,1;3,1;4,1;5,30;6,1;7,0;8,0;9,0;10,0;11,0")]
    [InlineData(19, "", "1,1;2,1;3,30")]
    [InlineData(20, "", "1,1;2,30")]
    [InlineData(1, "chessGame/btnConventions/back/chatTxt x", null)]   // not a number: no table
    public void NewTableSendsTheChosenGamesSettings(int type, string set, string settings)
    {
        Lobby();
        Game(type, "btnTables");
        X("click " + T + "tab02/btnNewTable");
        if (set.Length > 0) X("set " + N + set);
        X("set " + N + "bet/ScrollBar 0");
        X("click " + N + "btnRun");
        // Null when no table was made for the user.
        Assert.Equal(settings, TableOf(1)?.Params);
        // A non-number setting logs exactly one error and creates no table.
        Assert.Equal(settings == null ? 1 : 0, Errors().Length);
    }

    [Fact]
    public void TablesInfo_ReusesRowsRemovesVanishedAndClearsOnEmpty()
    {
        Lobby();
        Game(9, "btnTables");
        X("wait 2.5");
        GameObject first = Go(G + "/2,101,0");
        Transform grid = Go(G).transform;
        Func<string> rows = () => string.Join(" ", grid.Cast<Transform>().Select(t => t.Find("txtNumTable").GetComponent<UILabel>().text));
        // Adds table 110 of the shown type so the next poll has a new row to show.
        Seed(s => s.Tables.Add(new GameServer.Table { Id = 110, Type = 9, Seats = 2, Users = new[] { 5, 0, 0, 0 }, Bet = "250" }));
        X("wait 4");
        Assert.Equal("101 103 110", rows());
        // The first row keeps its GameObject; rows are reused, not rebuilt.
        Assert.Same(first, grid.GetChild(0).gameObject);
        Seed(s => s.Tables.RemoveAll(t => t.Id == 101));
        X("wait 4");
        Assert.Equal("103 110", rows());
        Assert.Same(first, grid.GetChild(0).gameObject);     // the first row now shows table 103
        Transform row = grid.GetChild(0);
        // Table 103 has one of two seats taken by player 4, and its bet icon is hidden.
        Assert.Equal(("1/2", false, "Gleb"), (row.Find("txtPlayers").GetComponent<UILabel>().text, row.Find("icoBet").gameObject.activeSelf,
            row.Find("0/login").GetComponent<UILabel>().text));
        // Widening to three seats and filling the third shows the seat the row had hidden, and the
        // count turns to 2/3.
        Seed(s => { GameServer.Table t = s.Tables.First(x => x.Id == 103); t.Seats = 3; t.Users[2] = 3; });
        X("wait 4");                                         // a seat the row hid is taken now
        Assert.Equal(("2/3", true), (row.Find("txtPlayers").GetComponent<UILabel>().text, row.Find("2").gameObject.activeSelf));
        Seed(s => s.Tables.RemoveAll(t => t.Type == 9));
        X("wait 4");
        // An empty list clears every row.
        Assert.Equal(0, grid.childCount);
        Assert.Empty(Errors());
    }

    [Fact]
    public void TableSwitch_RefusedJoinStillLeavesTheOldTable()
    {
        Lobby();
        Game(9, "btnTables");
        X("wait 2.5");
        X("click " + G + "/2,101,0/btn");
        Seed(s => s.Tables.First(t => t.Id == 103).Users[1] = 5);   // 103 is full now
        X("click " + G + "/2,103,0");
        X("click " + T + "tab02/btnJoin");
        X("wait 0.1");
        // The join was refused, but the old table 101 was still left, so the user holds none.
        Assert.Null(TableOf(1));
        // The buttons return to the state of holding no table.
        Assert.True(On(T + "tab02/btnNewTable") && !On(T + "tab02/btnCancel"));
    }

    [Theory]
    [InlineData("test3", null, 1f, "Недоступны")]            // Vera: 200 chips, free chips not available
    [InlineData("test1", 0, 1f, "Готово. Заберите фишки в магазине!")]
    [InlineData("test2", 3, 1.5f, "00:00:02")]
    [InlineData("test2", 3, 4.5f, "Готово. Заберите фишки в магазине!")]
    public void BetAboveChips_ShowsFreeChipsCountdown(string hash, int? freeIn, float wait, string text)
    {
        Lobby(hash);
        Game(1, "btnRandom");
        X("set " + N + "bet/ScrollBar 0.6");                // 100k
        GameServer.User me = Server.State.Users.First(u => u.Hash == hash);
        // Null means no free chips. Otherwise the chips become free about freeIn minus 0.5 seconds
        // from now.
        lock (Server.State) me.FreeChipsAt = freeIn == null ? (DateTime?)null : DateTime.UtcNow.AddSeconds(freeIn.Value - 0.5);
        X("click " + N + "btnRun");
        X("wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture));
        // A bet above the chips shows the no-energy panel and never queues, so run stays visible
        // and cancel stays hidden.
        Assert.True(On(T + "noEnergy") && On(N + "btnRun") && !On(N + "btnCansel"));
        Assert.Equal(text, Txt(T + "noEnergy/txtFishkaFree"));
    }

    [Fact]
    public void TopInfo_RowsAndShortReplyDropped()
    {
        // A login with a comma must still appear intact in its row.
        User(1).Login = "Anna, Jr";
        Tops();
        Transform me = Go(M + "scrollTop100/grid/1").transform;
        Assert.Equal(("Anna, Jr", "7", "340/500"), (me.Find("info/lbl_name").GetComponent<UILabel>().text,
            me.Find("Level/txtNum").GetComponent<UILabel>().text, me.Find("ProgressBar/txtPercent").GetComponent<UILabel>().text));
        // The bar fills 340/500 = 0.68, matching the "340/500" label.
        Assert.Equal(0.68f, me.Find("ProgressBar/fg").GetComponent<UISprite>().fillAmount, 3);
        Assert.Equal(4, me.Find("info/avatar/Texture").GetComponent<UITexture>().mainTexture.width);  // downloaded, not the 2x2 default
        int pick = Txt(K + "header/lblGameName") == "Домино" ? 0 : 17;
        Seed(s => s.Users.RemoveAll(u => u.Id > 4));        // another game with four rows
        TopGame(pick);
        // Another game's top list is rebuilt with the four rows that remain.
        Assert.Equal(4, Go(M + "scrollTop100/grid").transform.childCount);
        Seed(s => s.Users.RemoveAll(u => u.Id > 3));        // three rows
        X("click " + M + "btnTopMy");
        X("wait 1");
        Assert.Equal(3, Go(M + "scrollTopMy/grid").transform.childCount);
        // The changed hash makes the server answer auth_error for the next game. The reply is
        // dropped, the rows are kept, and the error is logged.
        User(1).Hash = "gone";                               // auth_error for the next game: dropped
        TopGame(17 - pick);
        Assert.Equal(3, Go(M + "scrollTopMy/grid").transform.childCount);
        Assert.Contains("error: TopInfo", EngineHost.Log);
    }

    [Fact]
    public void GiftCatalogue_NoRepeatsAcrossCategoriesAndReopening()
    {
        // One gift in three categories, to test that it is shown only once.
        Seed(s => s.Gifts.Add(new GameServer.Gift { Id = 8, Name = "Star", Price = 5, Picture = "/gifts/8.png", Cats = { 1, 2, 3 } }));
        Lobby();
        X("click " + C + "btnShow");
        X("wait 2");
        X("click " + C + "btnShow");
        X("wait 2");
        Transform cat = Go(C + "catalogue/grid").transform;
        // Opened twice, the catalogue still lists each of ids 1 through 8 exactly once, and each
        // is cached on MainManager.
        Assert.Equal(Enumerable.Range(1, 8).Select(i => i.ToString()), cat.Cast<Transform>().Select(t => t.name.Split(',')[0]).OrderBy(int.Parse));
        Assert.All(Enumerable.Range(1, 8), i => Assert.NotNull(Mm.GetGift(i)));
    }

    [Theory]
    [InlineData("Boris", true)]
    [InlineData("boris", false)]
    public void TryFindLogin_KnownLoginsOnly(string login, bool found)
    {
        Lobby();
        // Puts the login into the cache that TryFindLogin searches.
        Mm.AddAvaItem(2, "/ava/2.png", "Boris", new Texture2D(2, 2));
        GiftsPage gp = Go("UIRoot/panelShop").GetComponent<GiftsPage>();
        UIInput input = gp._userNameFull;
        input.activeTextColor = Color.black;
        gp.TryFindLogin(login);
        // A match turns the input white, and a miss turns it gray. The match is case-sensitive, so
        // "boris" is not found.
        Assert.Equal(found ? Color.white : Color.gray, input.activeTextColor);
        gp.SetUser();                                        // confirms only a found login
        Assert.Equal(found, On(U + "btnDelPlayer"));
    }
}
