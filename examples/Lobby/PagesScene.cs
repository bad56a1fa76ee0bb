// The pages lobby's scene, built in code: only the objects, components, names, tags and links that
// MainMenuPage, TopPage, TablesPage, GiftsPage, LogsPage, PreLoadGame, ProfilePage, ShopPage,
// TournamentPage and SoundManager look up or use, wired as the engine's scene would wire them. No art.
using System.Collections.Generic;
using UnityEngine;

public static class PagesScene
{
    // One main menu tile: server type id (also the tile's name, which OnClickGame parses), the
    // rules child's name in the rules panel, sprite and title.
    struct Tile
    {
        public int type; public string rules, sprite, title;
        public Tile(int type, string rules, string sprite, string title) { this.type = type; this.rules = rules; this.sprite = sprite; this.title = title; }
    }

    // _gameBoard in the order TopPage reads it (index -> game).
    static readonly Tile[] Board =
    {
        new Tile(1, "Chess", "icoChess", "Шахматы"),
        new Tile(5, "CheckersTwoSteps", "icoCheckersTwoSteps", "Шашки\nв два хода"),
        new Tile(6, "Corners", "icoCorners", "Уголки"),
        new Tile(4, "CheckersGiveaway", "icoCheckersGiveaway", "Шашки\nподдавки"),
        new Tile(18, "Domino", "icoDomino", "Домино"),
        new Tile(17, "Reversi", "icoReversi", "Реверси"),
        new Tile(8, "NardsLong", "icoNardsLong", "Нарды\nдлинные"),
        new Tile(7, "NardsShort", "icoNardsShort", "Нарды\nкороткие"),
        new Tile(16, "Mahjong", "icoMahjong", "Маджонг"),
        new Tile(3, "Checkers", "icoCheckers", "Шашки"),
        new Tile(2, "ChessGiveaway", "icoChessGiveaway", "Шахматы\nподдавки"),
    };

    // _gameCards in the order TopPage reads it. Pineapple (20) has no rules child: OpenRules names none.
    static readonly Tile[] Cards =
    {
        new Tile(13, "Bridge", "icoBridge", "Бридж"),
        new Tile(15, "King", "icoKing", "Кинг"),
        new Tile(19, "Preferance", "icoPreference", "Преферанс"),
        new Tile(20, null, "icoPineapple", "Ананас"),
        new Tile(14, "Thousand", "icoThousand", "Тысяча"),
        new Tile(11, "Deberch", "icoDeberch", "Деберц"),
        new Tile(12, "Belot", "icoBelot", "Белот"),
        new Tile(9, "FoolClassic", "icoFoolClassic", "Дурак\nклассический"),
        new Tile(10, "FoolTransfer", "icoFoolTransfer", "Дурак\nпереводной"),
    };

    // The 15 settings blocks of the new-table form and the controls AddTable reads under
    // "<block>/btnConventions/back": btn* = UIToggle, list* = UIPopupList, others = UIInput (numbers).
    static readonly string[][] Blocks =
    {
        new[] { "chessGame", "btnRating", "listMatches", "listTimes", "chatTxt", "listColors", "btnChangeColor" },
        new[] { "cornerGame", "btnRating", "listMatches", "listTimes", "chatTxt", "listColors", "btnChangeColor", "listPlasement" },
        new[] { "nardsShot", "btnRating", "listMatches", "chatTxt", "btnDouble" },
        new[] { "nardsLong", "btnRating", "listMatches", "chatTxt" },
        new[] { "mahjongGame", "btnRating", "listMatches", "listRules", "txtTime", "txtTimeR", "txtTimeGrap", "txtTimeHouse", "btnDouble", "btnMizer" },
        new[] { "dominoGame", "btnRating", "listMatches", "listNumGames", "listTimes", "txtTime", "listLenthOfMatch", "btnBonus", "btnFish", "btnRule13", "btnFirstInDouble", "btnDouble" },
        new[] { "pineapple", "btnRating", "txtTime" },
        new[] { "foolClasicGame", "btnRating", "listMatches", "listNumGames", "listTimes", "txtTime" },
        new[] { "foolTransferGame", "btnRating", "listNumGames", "listTimes", "txtTime" },
        new[] { "bridgeGame", "btnRating", "txtTime" },
        new[] { "kingGame", "btnRating", "txtTime", "txtMaxTime", "listOtbiv", "btnEralash", "btnEralashPlus", "listMatches", "btnKing" },
        new[] { "thousandGame", "btnRating", "txtTime", "txtMaxTime", "listMatches", "btnGoldCircle", "btnTwoOnBarrel", "listFill" },
        new[] { "deberchGame", "btnRating", "listMatches", "txtTime", "btnMars", "btnDouble", "btnFour7" },
        new[] { "belotGame", "btnRating", "listMatches", "txtTime", "btnMars", "btnDoezd", "btnKapo" },
        new[] { "preferanceGame", "btnRating", "listMatches", "txtTime" },
    };

    /// <summary>Builds the scene (call between EngineHost.BeginLoad and EndLoad) and returns the
    /// MainMenuPage's object, the one the host sends "set_hash" to.</summary>
    public static GameObject Build()
    {
        GameObject mmPrefab = Scene.MainManagerPrefab();
        GameObject nmPrefab = Scene.Prefab(Scene.Network(null));

        GameObject root = Scene.Child(null, "UIRoot");
        root.tag = "UI_RootPanels";
        root.AddComponent<UIRoot>();
        MainMenuPage menu = root.AddComponent<MainMenuPage>();
        menu.mainManagerPrefab = mmPrefab;
        menu.PrefabNetworkManager = nmPrefab;
        menu._avaDefault = Scene.Blank();

        Scene.Sounds(root);
        BuildProfile(root);
        BuildMenu(root, menu);
        TablesPage tables = BuildTables(root);
        BuildPreload(root, menu, tables);
        BuildTop(root);
        BuildShopAndGifts(root);
        Scene.Logs(root);
        return root;
    }

    // ---------------------------------------------------------------- main menu
    static void BuildMenu(GameObject root, MainMenuPage menu)
    {
        GameObject back = Scene.Child(root, "back");
        Scene.Button(back, "btnQuest", menu, "OpenHelp");
        Scene.Child(back, "btnCallToAdmin");

        GameObject up = Scene.Child(root, "panelUp");
        up.AddComponent<UIPanel>();
        Scene.Child(Scene.Child(up, "back"), "icoDelphin");
        menu._rateTXT = Scene.Label(up, "txtRate");
        menu._heatTXT = Scene.Label(up, "txtHeat");
        menu._dolphinNumTXT = Scene.Label(up, "txtDolphins");
        menu._energyNumTXT = Scene.Label(up, "txtEnergy");
        menu._energyIco = Scene.Sprite(up, "icoEnergy", "icoEnergy");

        Scene.Child(root, "panelDown").AddComponent<UIPanel>();
        Scene.Child(root, "panelPreloader", false);

        // The games list: the two tabs and their tiles.
        GameObject game = Scene.Child(root, "panelGame");
        game.AddComponent<UIPanel>();
        menu._listGames = game;
        menu._btnCardGame = Scene.Button(game, "btnCardGame", menu, "ShowCardsGame");
        menu._btnCardGame.AddComponent<UISprite>().spriteName = "tabCards";
        menu._txtPlsCards = Scene.Label(menu._btnCardGame, "txtPls", "0");
        menu.selCardGame = Scene.Child(game, "selCardGame");
        menu._btnTableGame = Scene.Button(game, "btnTableGame", menu, "ShowTableGame");
        menu._btnTableGame.AddComponent<UISprite>().spriteName = "tabTables";
        menu._txtPlsDesc = Scene.Label(menu._btnTableGame, "txtPls", "0");
        menu.selTableGame = Scene.Child(game, "selTableGame");
        menu._tableGames = Scene.Child(game, "tableGames");
        menu._cardGames = Scene.Child(game, "cardGames", false);

        // _txtNumPlayers[i] is the count of the game with server type i + 1 (the reply's order).
        UILabel[] counts = new UILabel[20];
        menu._gameBoard = Tiles(menu._tableGames, Board, menu, counts);
        menu._gameCards = Tiles(menu._cardGames, Cards, menu, counts);
        menu._txtNumPlayers = new List<UILabel>(counts);

        // Help and rules panels slide in from above; their tweens end in the Finish… handlers.
        menu._modalHelp = Scene.Child(root, "modalHelp", false);
        Tween<TweenPosition>(menu._modalHelp, menu, "FinishTweenPosHelp");
        Scene.Button(menu._modalHelp, "btnClose", menu, "ClothHelp");

        menu._modalRules = Scene.Child(root, "modalRules", false);
        Tween<TweenPosition>(menu._modalRules, menu, "FinishTweenPosRules");
        Scene.Button(menu._modalRules, "btnClose", menu, "ClothRules");
        GameObject rules = Scene.Child(menu._modalRules, "Games");
        foreach (Tile t in Board) RulesChild(rules, t);
        foreach (Tile t in Cards) RulesChild(rules, t);
    }

    static List<GameObject> Tiles(GameObject parent, Tile[] tiles, MainMenuPage menu, UILabel[] counts)
    {
        List<GameObject> list = new List<GameObject>();
        foreach (Tile t in tiles)
        {
            string id = t.type.ToString();
            GameObject tile = Scene.Button(parent, id, menu, "OnClickGame", id);
            tile.AddComponent<UISprite>().spriteName = t.sprite;
            TweenScale ts = Scene.Tween<TweenScale>(tile);
            ts.from = new Vector3(0.8f, 0.8f, 1f);
            ts.to = Vector3.one;
            Scene.Label(tile, "txt", t.title);
            counts[t.type - 1] = Scene.Label(tile, "txtNum", "0");
            list.Add(tile);
        }
        return list;
    }

    static void RulesChild(GameObject games, Tile t)
    {
        if (t.rules == null) return;
        GameObject child = Scene.Child(games, t.rules, false);
        Scene.Add<UIScrollBar>(child, "Scroll Bar");
        Scene.Label(child, "txt", t.title);
    }

    // ---------------------------------------------------------------- preloader (chosen game)
    static void BuildPreload(GameObject root, MainMenuPage menu, TablesPage tables)
    {
        // PreLoadGame sits on an object active from the start (Instance is set in its Awake) and
        // shows or hides the panel.
        PreLoadGame pre = Scene.Add<PreLoadGame>(root, "PreLoadGame");
        menu._preLoader = pre;
        GameObject panel = Scene.Child(root, "panelPreload", false);
        panel.AddComponent<UIPanel>();
        menu.panelPreload = panel;
        pre.panelPreload = panel;

        GameObject img = Scene.Child(panel, "imgGameType");
        img.AddComponent<UISprite>();
        Scene.Label(img, "txtType");
        Scene.Label(img, "playersTXT");
        pre.imgGameType = img.transform;
        pre.trLevels = Levels(panel).transform;

        Scene.Button(panel, "btnExit", menu, "OnClickExit");
        Scene.Button(panel, "btnGamesList", menu, "ShowGamesList");
        Scene.Button(panel, "btnRules", menu, "OpenRules");
        Scene.Button(panel, "btnRandom", tables, "OpenRandomTab");
        Scene.Button(panel, "btnTables", tables, "OpenTables");
        Scene.Button(panel, "btnTurnaments", tables, "OpenTournamentTab");
        // btnTops is wired in BuildTop (TopPage.ShowTop).
    }

    static GameObject Levels(GameObject parent)
    {
        GameObject lv = Scene.Child(parent, "levels");
        Scene.Label(Scene.Child(lv, "backLvl"), "txt");
        GameObject il = Scene.Child(lv, "imgLevel");
        Scene.Label(il, "txtLevel");
        Scene.Sprite(il, "level", "levelBar");
        return lv;
    }

    // ---------------------------------------------------------------- tables page
    static TablesPage BuildTables(GameObject root)
    {
        TablesPage tp = Scene.Add<TablesPage>(root, "TablesPage");
        tp._icoNoOne = Scene.Blank();
        tp._items = new List<GameObject>();

        GameObject panel = Scene.Child(root, "panelTables", false);
        panel.AddComponent<UIPanel>();
        tp.panelTables = panel;
        Tween<TweenPosition>(panel, tp, "FinishTableTween");

        GameObject backUp = Scene.Child(panel, "backUp");
        GameObject img = Scene.Child(backUp, "imgGameType");
        img.AddComponent<UISprite>();
        Scene.Label(img, "txtType");
        Scene.Label(img, "playersTXT");
        Levels(backUp);
        Scene.Button(backUp, "btnClose", tp, "CloseTable");

        // Tab icons: a click opens the tab named after the icon; the tab's icon hides while open.
        tp.ico01 = Scene.Button(panel, "ico01", tp, "OpenTab", "ico01");
        tp.ico02 = Scene.Button(panel, "ico02", tp, "OpenTab", "ico02");
        tp.ico03 = Scene.Button(panel, "ico03", tp, "OpenTab", "ico03");
        tp.ico04 = Scene.Button(panel, "ico04", tp, "OpenTab", "ico04");
        tp.tab01 = Scene.Child(panel, "tab01", false);
        tp.tab02 = Scene.Child(panel, "tab02", false);
        tp.tab03 = Scene.Child(panel, "tab03", false);
        tp.tab04 = Scene.Child(panel, "tab04", false);

        // Table list tab.
        Scene.Button(tp.tab02, "btnNewTable", tp, "NewTable");
        Scene.Button(tp.tab02, "btnCancel", tp, "ExitFromMyTable").SetActive(false);
        Scene.Button(tp.tab02, "btnJoin", tp, "JointToGame");
        Scene.Button(tp.tab02, "btnLook", tp, "OnTableLookGame");
        GameObject list = Scene.Child(Scene.Child(tp.tab02, "backTables"), "panelScrollTables");
        list.AddComponent<BoxCollider>();
        tp._tableScroll = list.AddComponent<UIScrollView>();
        tp._tableGride = List(list);
        tp._tableScrollBar = Scene.Add<UIScrollBar>(tp.tab02.transform.Find("backTables").gameObject, "scrollBar");
        tp._tableItemPrefab = TableRow(tp);

        // Tournaments: the blocks (TournamentPage, awake from the start; the weekly one shows on
        // tab03) and the tournament picture, which slides in from above.
        TournamentPage tour = Scene.Add<TournamentPage>(root, "TournamentPage");
        tour.panelEveryWeek = Scene.Child(tour.gameObject, "panelEveryWeek", false);
        tp.imgTourn = Scene.Child(root, "imgTourn", false);
        Tween<TweenPosition>(tp.imgTourn, tp, "TweenPosFinish");
        Scene.Button(tp.imgTourn, "btnClose", tp, "ClothTournament");
        Scene.Button(tour.panelEveryWeek, "btnTournInfo", tp, "OpenTournamentImg");

        // New game / new table form: the seat panel, the bet and the 15 settings blocks.
        GameObject tabNew = Scene.Child(panel, "tabNewGame", false);
        tp.tabNewGame = tabNew.transform;
        Scene.Button(tabNew, "btnRun", tp, "RunRandomGame");
        Scene.Button(tabNew, "btnCansel", tp, "CanselRandomGame").SetActive(false);

        GameObject rnd = Scene.Child(tabNew, "randomGame");
        tp.randomGame = rnd.transform;
        TweenScale rs = Scene.Tween<TweenScale>(rnd);
        rs.from = new Vector3(0.8f, 0.8f, 1f);
        rs.to = Vector3.one;
        Scene.Tex(Scene.Child(rnd, "myAva"), "ava");
        Scene.Child(rnd, "title01");
        Scene.Child(rnd, "imageVS");
        foreach (string pl in new[] { "Pl_02", "Pl_03", "Pl_04" })
        {
            GameObject seat = Scene.Button(rnd, pl, tp, "OnClickGameAva", pl, rnd.transform);
            Scene.Tex(seat, "ava");
            Scene.Child(seat, "select", false);     // the seat's mark: not chosen
        }
        Scene.Label(rnd, "Info", "Случайный соперник");
        Scene.Child(rnd, "imageFind", false);
        Scene.Label(rnd, "txt", "Поиск соперника").gameObject.SetActive(false);
        tp.txtRandomTimer = Scene.Label(rnd, "txtTimer", "00:00");
        tp.txtRandomTimer.gameObject.SetActive(false);

        tp._bet = Scene.Child(tabNew, "bet");
        tp._BetScrollBar = Scene.Add<UIScrollBar>(tp._bet, "ScrollBar");
        EventDelegate.Add(tp._BetScrollBar.onChange, new EventDelegate(tp, "BetChange"));
        tp._betTxt = Scene.Label(tp._bet, "txtBet", "100");

        Transform[] blocks = new Transform[Blocks.Length];
        for (int i = 0; i < Blocks.Length; i++) blocks[i] = SettingsBlock(tabNew, Blocks[i], tp);
        tp.chessGame = blocks[0];
        tp.cornerGame = blocks[1];
        tp.nardsShot = blocks[2];
        tp.nardsLong = blocks[3];
        tp.mahjongGame = blocks[4];
        tp.dominoGame = blocks[5];
        tp.pineapple = blocks[6];
        tp.foolClasicGame = blocks[7];
        tp.foolTransferGame = blocks[8];
        tp.bridgeGame = blocks[9];
        tp.kingGame = blocks[10];
        tp.thousandGame = blocks[11];
        tp.deberchGame = blocks[12];
        tp.belotGame = blocks[13];
        tp.preferanceGame = blocks[14];

        // The no-chips notice and the pro-account offer.
        GameObject noEnergy = Scene.Child(panel, "noEnergy", false);
        tp.trNoEnergy = noEnergy.transform;
        tp._txtFishkaFree = Scene.Label(noEnergy, "txtFishkaFree");
        Scene.Button(noEnergy, "btnClose", tp, "CloseNoEnergy");
        tp.PanelProAccBuy = Scene.Child(panel, "PanelProAccBuy", false);
        return tp;
    }

    static Transform SettingsBlock(GameObject parent, string[] spec, TablesPage tp)
    {
        GameObject block = Scene.Child(parent, spec[0], false);
        TweenScale bs = Scene.Tween<TweenScale>(block);
        bs.from = new Vector3(0.8f, 0.8f, 1f);
        bs.to = Vector3.one;
        GameObject conv = Scene.Child(block, "btnConventions");
        Scene.Button(conv, null, tp, "Convention", conv.transform);
        Scene.Child(conv, "ico");
        // The block's settings start collapsed (scale y 0, hidden); Convention expands them.
        GameObject back = Scene.Child(conv, "back", false);
        back.transform.localScale = new Vector3(1f, 0f, 1f);
        TweenScale ts = Tween<TweenScale>(back, tp, "EndConventionTweenScale", back.transform);
        ts.from = new Vector3(1f, 0f, 1f);
        ts.to = Vector3.one;
        for (int i = 1; i < spec.Length; i++)
        {
            string n = spec[i];
            if (n.StartsWith("btn"))
                Scene.Add<UIToggle>(back, n).value = n == "btnRating";
            else if (n.StartsWith("list"))
            {
                UIPopupList pl = Scene.Add<UIPopupList>(back, n);
                pl.items = new List<string> { "1", "2", "3" };
                pl.value = "1";
            }
            else
                Scene.Add<UIInput>(back, n).value = n == "chatTxt" || n == "txtTime" ? "30" : "10";
        }
        return block.transform;
    }

    // A row of the table list, as TablesInfo fills it: seats "0".."3" with login and avatar.
    static GameObject TableRow(TablesPage tp)
    {
        GameObject row = Scene.Child(null, "tableItem");
        row.AddComponent<UISprite>();
        // A click selects the row by its current name ("count,tableId,gameId", set by TablesInfo);
        // its button selects it and does what its text says: "Смотреть" watches (OnTableLookGame),
        // otherwise it joins (JointToGame: sit, switch, or nothing on the own table).
        EventDelegate.Add(row.AddComponent<UIButton>().onClick, new EventDelegate(RowCallback(row.transform, nameof(SelectRow))));
        Scene.Label(row, "txtNumTable");
        Scene.Label(row, "txtPlayers");
        GameObject btn = Scene.Child(row, "btn");
        UIButton bb = btn.AddComponent<UIButton>();
        EventDelegate.Add(bb.onClick, new EventDelegate(RowCallback(row.transform, nameof(RowButton))));
        Scene.Label(btn, "txt");
        Scene.Label(row, "txtBet", "без ставки");
        Scene.Child(row, "icoBet", false);
        Scene.Label(row, "numBet");
        Scene.Child(row, "selection", false);
        for (int j = 0; j < 4; j++)
        {
            GameObject seat = Scene.Child(row, j.ToString());
            Scene.Label(seat, "login");
            Scene.Tex(seat, "ava");
        }
        return Scene.Prefab(row);
    }

    // ---------------------------------------------------------------- tops page
    static void BuildTop(GameObject root)
    {
        TopPage top = Scene.Add<TopPage>(root, "TopPage");
        GameObject panel = Scene.Child(top.gameObject, "Panel", false);
        panel.AddComponent<UIPanel>();
        top.Panel = panel;
        Tween<TweenPosition>(panel, top, "TweenPosFinish");
        Scene.Button(panel, "btnClose", top, "Close");
        Scene.Button(root.transform.Find("panelPreload").gameObject, "btnTops", top, "ShowTop");

        GameObject head = Scene.Child(panel, "header");
        top.lbl_selectedGameName = Scene.Label(head, "lblGameName");
        top.ImgGameType = Scene.Sprite(head, "imgGameType");
        Scene.Button(head, "btnGameActions", top, "BtnGameActionsClicked");

        GameObject middle = Scene.Child(panel, "Middle");
        top.Middle = middle;
        top._btnTop100 = Scene.Button(middle, "btnTop100", top, "Top100");
        top._btnTop100.SetActive(false);
        top._backTop100 = Scene.Child(middle, "backTop100");
        top._btnTopMy = Scene.Button(middle, "btnTopMy", top, "TopMy");
        top._backTopMy = Scene.Child(middle, "backTopMy", false);
        top.scrollTop100 = Scene.Add<UIScrollView>(middle, "scrollTop100");
        top.gridTop100 = List(top.scrollTop100.gameObject);
        top.scrollTopMy = Scene.Add<UIScrollView>(middle, "scrollTopMy");
        top.scrollTopMy.gameObject.SetActive(false);
        top.gridTopMy = List(top.scrollTopMy.gameObject);
        top._MyPlace = Scene.Label(middle, "txtMyPlace");

        GameObject games = Scene.Child(panel, "GamesList");
        games.AddComponent<UIPanel>();
        top.GamesListPanel = games;
        TweenAlpha ta = Scene.Tween<TweenAlpha>(games);
        ta.from = 0f;
        ta.to = 1f;
        top.gamesListScroll = Scene.Add<UIScrollView>(games, "scroll");
        top.gamesListGrid = List(top.gamesListScroll.gameObject);

        // Game-list entry: its click selects the game (StatisticGameItem -> TopPage.SelectGame).
        GameObject item = Scene.Child(null, "itemGame");
        item.AddComponent<UIButton>();
        StatisticGameItem sg = item.AddComponent<StatisticGameItem>();
        Scene.Sprite(item, "ico");
        sg.lbl_name = Scene.Label(item, "lbl");
        top.PrefabItemTopGameSel = Scene.Prefab(item);

        // Top row: place, name, avatar, level, progress; own row marked.
        GameObject row = Scene.Child(null, "itemTop");
        Scene.Label(row, "txtNumber");
        Scene.Child(row, "bgSelect", false);
        GameObject info = Scene.Child(row, "info");
        Scene.Label(info, "lbl_name");
        Scene.Tex(Scene.Child(info, "avatar"), "Texture");
        Scene.Label(Scene.Child(row, "Level"), "txtNum");
        GameObject bar = Scene.Child(row, "ProgressBar");
        Scene.Label(bar, "txtPercent");
        Scene.Sprite(bar, "fg", "progress");
        top.PrefabItemStatisticTop = Scene.Prefab(row);

        // Gift: wobbles (TweenRotation) while the page is shown; a click opens the super bonus.
        top.Gift = Scene.Button(panel, "Gift", top, "OpenGifts");
        TweenRotation tr = Scene.Tween<TweenRotation>(top.Gift);
        tr.from = new Vector3(0f, 0f, -10f);
        tr.to = new Vector3(0f, 0f, 10f);
        tr.style = UITweener.Style.PingPong;   // a wobble: back and forth until StopGiftMoving disables it
        top.panelSuperBonus = Scene.Child(panel, "panelSuperBonus", false);
    }

    // ---------------------------------------------------------------- shop and gifts
    static void BuildShopAndGifts(GameObject root)
    {
        // The shop holds the gifts: its goods grid is the gift catalogue, whose choice it drops once
        // a gift has been sent.
        GameObject shop = Scene.Child(root, "panelShop");
        ShopPage sh = shop.AddComponent<ShopPage>();
        GiftsPage gp = shop.AddComponent<GiftsPage>();
        GameObject modal = Scene.Child(shop, "modalGift");
        gp._modalGift = modal;
        Scene.Button(modal, "btnShow", gp, "OnShowPanel");
        GameObject cat = Scene.Child(modal, "catalogue");
        gp._tableGiftScroll = cat.AddComponent<UIScrollView>();
        gp._tableGiftGride = Scene.Add<UIGrid>(cat, "grid");
        gp._tableGiftGride.maxPerLine = 4;
        gp._tableGiftScrollBar = Scene.Add<UIScrollBar>(modal, "scrollBar");
        sh._goodsGrid = gp._tableGiftGride;

        // Catalogue item: a click chooses it for sending (SendGift(Transform) with the item).
        GameObject item = Scene.Child(null, "itemGift");
        item.AddComponent<UISprite>();
        Scene.Button(item, null, gp, "SendGift", item.transform);
        Scene.Label(item, "txtPrice");
        Scene.Tex(item, "texture2d");
        Scene.Child(item, "border", false);
        Scene.Child(item, "backCheck");
        gp._itemGiftPrefab = Scene.Prefab(item);

        // Send panel: scale and position tweens, the chosen gift, the recipient and the text.
        GameObject send = Scene.Child(modal, "panelGiftSend", false);
        gp.panelGiftSend = send;
        // Both tweens play together; the one updated last (position) reports the end.
        Scene.Tween<TweenScale>(send).from = new Vector3(0.1f, 0.1f, 1f);
        TweenPosition sp = Tween<TweenPosition>(send, gp, "FinishGiftSendTween");
        sp.from = new Vector3(0f, -200f, 0f);
        sp.to = Vector3.zero;
        Scene.Child(send, "backDack", false);
        Scene.Tex(Scene.Child(send, "panelGift"), "texture2d");
        Scene.Label(Scene.Button(send, "btnSend", gp, "OnClickSendGift"), "txtPrize");
        Scene.Button(send, "btnClose", gp, "CloseGiftSend");
        gp._inputText = Scene.Add<UIInput>(send, "inputText");
        GameObject sv = Scene.Child(send, "sendView");
        gp._sendView = sv.AddComponent<UIScrollView>();
        gp._sendGride = Scene.Add<UIGrid>(sv, "grid");
        gp._sendScrollBar = Scene.Add<UIScrollBar>(send, "scrollBar");

        GameObject users = Scene.Child(send, "backUsers");
        Scene.Button(users, "btnPlus", gp, "PlusUserBtn");
        Scene.Button(users, "btnEnterUser", gp, "SetUser").SetActive(false);
        gp._userNameFull = Scene.Add<UIInput>(users, "InputName");
        gp._userNameFull.gameObject.SetActive(false);
        Scene.Child(users, "backAva", false);
        Scene.Tex(users, "ava").gameObject.SetActive(false);
        Scene.Child(users, "backText", false);
        Scene.Label(users, "txt").gameObject.SetActive(false);
        Scene.Button(users, "btnDelPlayer", gp, "CancelPlayer").SetActive(false);
    }

    // ---------------------------------------------------------------- profile, sound, logs
    static ProfilePage BuildProfile(GameObject root)
    {
        // The page's script is awake from the start; its panel opens later (hidden: no profile open).
        ProfilePage pp = Scene.Add<ProfilePage>(root, "ProfilePage");
        pp.panelProfile = Scene.Child(root, "panelProfile", false);
        pp.panelProfile.AddComponent<UIPanel>();
        pp._uiAva = Scene.Tex(pp.panelProfile, "ava");
        return pp;
    }

    // ---------------------------------------------------------------- helpers
    /// <summary>NGUI binds a click's argument to the row's name; here a callback bound to the row's
    /// transform, which Instantiate re-points to each copy, hands TablesPage the copy's name.</summary>
    static EventDelegate.Callback RowCallback(Transform row, string method)
    {
        return (EventDelegate.Callback)System.Delegate.CreateDelegate(typeof(EventDelegate.Callback), row,
            typeof(PagesScene).GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static));
    }

    static void SelectRow(Transform row)
    {
        TablesPage.Instance.SelectTable(row.name);
    }

    static void RowButton(Transform row)
    {
        SelectRow(row);
        if (row.Find("btn/txt").GetComponent<UILabel>().text == "Смотреть")
            TablesPage.Instance.OnTableLookGame();
        else
            TablesPage.Instance.JointToGame();
    }

    /// <summary>A one-column list grid named "grid".</summary>
    static UIGrid List(GameObject parent)
    {
        UIGrid g = Scene.Add<UIGrid>(parent, "grid");
        g.arrangement = UIGrid.Arrangement.Vertical;
        g.cellHeight = 100f;
        return g;
    }

    /// <summary>A tween added disabled whose onFinished calls target.method(args).</summary>
    static T Tween<T>(GameObject go, MonoBehaviour target, string method, params object[] args) where T : UITweener
    {
        T t = Scene.Tween<T>(go);
        EventDelegate.Add(t.onFinished, new EventDelegate(target, method, args));
        return t;
    }
}
