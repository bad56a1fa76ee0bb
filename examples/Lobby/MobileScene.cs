// The mobile lobby's scene, built in code: only what the scripts look up or use, wired as the scene wires it.
using System.Collections.Generic;
using UnityEngine;
using static Scene;

/// <summary>
/// Builds the mobile lobby scene in code under a "UIRoot" object that holds UIRoot and
/// UIScreenManager, and fills in the fields each screen script reads. It creates the screens with
/// Scene.Screen, registers them on the manager, then adds the bottom bar, back button, exit panel
/// and Messager counter. It also makes the prefabs the manager instantiates (MainManager,
/// GooglePlayMarket and one game per type id 1..20) and separate roots for network, sound, logs and
/// standalone components. Objects made with a null parent land in Scene.Roots, where Host.Find
/// reaches them even when inactive, and Scene.Prefab takes them out again. Host.Start calls Build
/// once and calls it again whenever the "Lobby" level loads.
/// </summary>
public static class MobileScene
{
    // Roulette entries by server type id (1..20): name and category. Table games: ids 1-8 and 16-18
    // (MainMenuPage counts those as board/table games), the other nine are card games.
    static readonly string[] GameNames =
    {
        "Шахматы", "Поддавки (шахматы)", "Шашки", "Поддавки (шашки)", "Шашки в два хода", "Уголки",
        "Короткие нарды", "Длинные нарды", "Дурак", "Переводной дурак", "Деберц", "Белот", "Бридж",
        "Тысяча", "Кинг", "Маджонг", "Реверси", "Домино", "Преферанс", "Ананас",
    };

    /// <summary>
    /// Only ids 1..20 are passed here. For example, 8 and 17 give true (Table) and 9 and 20 give
    /// false (Card).
    /// </summary>
    static bool IsTableGame(int id)
    {
        return id <= 8 || (id >= 16 && id <= 18);
    }

    /// <summary>Builds the scene and returns the UIScreenManager's object ("UIRoot").</summary>
    public static GameObject Build()
    {
        GameObject ui = Child(null, "UIRoot");
        UIRoot root = ui.AddComponent<UIRoot>();
        root.manualHeight = 1136;
        UIScreenManager mgr = ui.AddComponent<UIScreenManager>();
        // The manager keeps the UIRoot it sits beside, so manualHeight 1136 is the height it works
        // with.
        mgr.root = root;

        // Screens: Main first (the root screen), then the others.
        UIScreenMain main = Screen<UIScreenMain>(ui, "Main", "Main");
        BuildMain(main);
        UIScreenChat chat = Screen<UIScreenChat>(ui, "Chat", "Chat");
        UIScreenProfile profile = Screen<UIScreenProfile>(ui, "Profile", "Profile");
        // The trailing true sets isLandscape, and GameInfo is the only landscape screen built
        // here.
        UIScreenGameInfo gameInfo = Screen<UIScreenGameInfo>(ui, "GameInfo", "GameInfo", true);
        // Both ad objects start inactive and are reachable only through gameInfo.ads or by path.
        gameInfo.ads.Add(Child(gameInfo.gameObject, "ad_1", false));
        gameInfo.ads.Add(Child(gameInfo.gameObject, "ad_2", false));
        UIScreenPrivateChat privateChat = Screen<UIScreenPrivateChat>(ui, "PrivateChat", "PrivateChat");
        UIScreenMessages messages = Screen<UIScreenMessages>(ui, "Messages", "Messages");
        BuildMessages(messages);
        BonusPage bonus = Screen<BonusPage>(ui, "BonusPage", "BonusPage");
        BuildBonus(bonus);
        // The bonus screen is built before this assignment, so Main gets a fully populated
        // BonusPage.
        main.BonusPage = bonus;
        mgr.screens = new List<UIScreen> { main, chat, profile, gameInfo, privateChat, messages, bonus };

        // Common screen: the bottom bar and a back button.
        GameObject common = Child(ui, "CommonScreen");
        mgr.CommonScreen = common;
        GameObject bar = Child(common, "BottomPanel");
        // Sprite(Button(...)) puts a "bg" sprite under the button, and the manager field receives
        // that sprite, not the button object.
        mgr.bottom_chat_btn_bg = Sprite(Button(bar, "btnChat", () => mgr.Show("Chat")), "bg", "btn_chat");
        // The static runtime flag is set before Show, so the profile screen opens on the player's
        // own profile rather than one left over from earlier.
        mgr.bottom_profile_btn_bg = Sprite(Button(bar, "btnProfile", () => { UIScreenProfile.runtime.curProfileIsSelf = true; mgr.Show("Profile"); }), "bg", "btn_profile");
        // This button, like btnBack below, is wired by method name through an EventDelegate on the
        // manager rather than by a closure.
        mgr.bottom_settings_button_bg = Sprite(Button(bar, "btnSettings", mgr, "QuitFromMenu"), "bg", "btn_settings");
        GameObject btnMessages = Button(bar, "btnMessages", () => mgr.Show("Messages"));
        Sprite(btnMessages, "bg", "btn_messages");
        Button(common, "btnBack", mgr, "Back");

        // Exit panel: "modalNoEnergy/txtGame" shows while a game runs.
        GameObject exit = Child(ui, "panelExit", false);
        GameObject modal = Child(exit, "modalNoEnergy");
        Label(modal, "txtGame", "Игра будет прервана");
        GameObject yes = Button(modal, "btnYes", mgr, "Quit");
        // Delegates run in the order they were added, so mgr.Quit runs first and the exit panel is
        // hidden afterwards.
        yes.GetComponent<UIButton>().onClick.Add(new EventDelegate(() => exit.SetActive(false)));
        Button(modal, "btnNo", () => exit.SetActive(false));
        mgr.panelExit = exit;

        // Messager: the counter icon sits on the bottom bar's messages button.
        GameObject ico = Sprite(btnMessages, "icoNotif", "notif").gameObject;
        ico.SetActive(false);
        // The Messager gets its own scene root outside UIRoot and reaches the icon only through
        // these two fields.
        Messager messager = Add<Messager>(null, "Messager");
        messager._icoNotif = ico;
        messager._numNotif = Label(ico, "numNotif", "0");
        mgr._Messager = messager;

        // Prefabs the manager instantiates.
        mgr.mainManagerPrefab = MainManagerPrefab();
        GameObject store = Child(null, "GooglePlayMarket");
        // Setting the tag before Prefab means every clone carries it, and the "plugins" command
        // finds the live store by that tag.
        store.tag = "GooglePlayMarket";
        store.AddComponent<GooglePlayMarket>();
        mgr.GooglePlayMarketPrefab = Prefab(store);
        mgr.PrebabGames = new List<GameObject>();
        // Entries are added in id order, so PrebabGames[id - 1] is the game for type id, with 20
        // entries in all.
        for (int id = 1; id <= 20; id++) mgr.PrebabGames.Add(GamePrefab(GlobalData.GetGameTypeById(id)));

        // These three roots sit outside UIRoot because a null parent makes each one its own scene
        // root.
        Network(null);
        Sounds(null);
        Logs(null);
        BuildComponents();
        return ui;
    }

    static void BuildMain(UIScreenMain main)
    {
        GameObject go = main.gameObject;
        GameObject top = Child(go, "TopPanel");
        main.lbl_playerName = Label(top, "lbl_playerName");
        main.lbl_playerName_Pro = Label(top, "lbl_playerName_Pro");
        main.lbl_playerGold = Label(top, "lbl_playerGold", "0");
        main.lbl_playerEnergy = Label(top, "lbl_playerEnergy", "0");
        main.txtNumGamers = Label(top, "txtNumGamers", "0");
        GameObject ava = Child(top, "Avatar");
        main.AvaBorder = Sprite(ava, "AvaBorder", "user_add");
        main._ava = Tex(ava, "_ava");

        // The roulette: its rows come from itemPrefab ("name", "players", "ico") under the grid.
        GameRoulette roulette = Add<GameRoulette>(go, "Roulette");
        roulette.grid = Add<UIGrid>(roulette.gameObject, "Grid");
        roulette.grid.arrangement = UIGrid.Arrangement.Vertical;
        roulette.grid.cellHeight = 120f;
        // The row is built as a root and then turned into the item prefab, so it never stays in
        // the scene or in Scene.Roots.
        GameObject row = Child(null, "GameRow");
        Label(row, "name");
        Label(row, "players", "0");
        Sprite(row, "ico");
        roulette.itemPrefab = Prefab(row);
        for (int id = 1; id <= 20; id++)
        {
            GlobalData.GAME_TYPE type = GlobalData.GetGameTypeById(id);
            // GameNames is zero-based, so id 1 reads GameNames[0]. The icon name is "ico_" plus
            // the GAME_TYPE name, and the category comes from IsTableGame.
            roulette.items.Add(new GameRouletteItemInfo(GameNames[id - 1], "ico_" + type, type, 0,
                IsTableGame(id) ? GameRow_TypeButton.GameType.Table : GameRow_TypeButton.GameType.Card));
        }
        main.roulette = roulette;

        GameObject types = Child(go, "GameTypes");
        main.typeButtons.Add(TypeButton(types, "GameRow_TypeButton_Card", GameRow_TypeButton.GameType.Card, "Карточные"));
        main.typeButtons.Add(TypeButton(types, "GameRow_TypeButton_Table", GameRow_TypeButton.GameType.Table, "Настольные"));
    }

    static GameRow_TypeButton TypeButton(GameObject parent, string name, GameRow_TypeButton.GameType type, string title)
    {
        GameRow_TypeButton b = Add<GameRow_TypeButton>(parent, name);
        b.type = type;
        b.lbl_name = Label(b.gameObject, "lbl_name", title);
        b.lbl_gamesCount = Label(b.gameObject, "lbl_gamesCount");
        b.sprite_highlight = Sprite(b.gameObject, "sprite_highlight", "highlight");
        // Sprite names use the lower-cased enum name, so Card gives "ico_card" and
        // "ico_card_selected".
        b.sprite_ico_normal = Sprite(b.gameObject, "sprite_ico_normal", "ico_" + type.ToString().ToLower());
        b.sprite_ico_selected = Sprite(b.gameObject, "sprite_ico_selected", "ico_" + type.ToString().ToLower() + "_selected");
        return b;
    }

    static void BuildMessages(UIScreenMessages messages)
    {
        GameObject go = messages.gameObject;
        messages.lbl_messagesCount = Label(go, "lbl_messagesCount", "0");
        // The grid sits under a "Scroll View" child, so its path is "Messages/Scroll View/Grid".
        messages.grid = Add<UIGrid>(Child(go, "Scroll View"), "Grid");
        messages.grid.arrangement = UIGrid.Arrangement.Vertical;
        messages.grid.cellHeight = 100f;

        GameObject row = Child(null, "MessageRow");
        MessagesTableItem item = row.AddComponent<MessagesTableItem>();
        item.lbl_userName = Label(row, "userName");
        item.lbl_message = Label(row, "message");
        item.lbl_time = Label(row, "time");
        GameObject badge = Sprite(row, "msgCount", "badge").gameObject;
        item.lbl_msgCount = Label(badge, "count", "0");
        item.ico_online = Sprite(row, "ico_online", "online");
        // The avatar texture is assigned to no field and can only be found by its path
        // "avatar/Texture" under a row.
        Tex(Child(row, "avatar"), "Texture");
        messages.messageItemPrefab = Prefab(row);
    }

    static void BuildBonus(BonusPage bonus)
    {
        bonus.daysPanel = Child(bonus.gameObject, "Days");
        // This makes seven children, Day1..Day7, each with a hidden "mark" sprite, added to
        // bonus.days in day order.
        for (int d = 1; d <= 7; d++)
        {
            GameObject day = Child(bonus.daysPanel, "Day" + d);
            Label(day, "txt", "День " + d);
            Sprite(day, "mark", "mark").gameObject.SetActive(false);
            bonus.days.Add(day);
        }
        // The super bonus panel starts inactive.
        bonus.superBonusPanel = Child(bonus.gameObject, "SuperBonus", false);
        Label(bonus.superBonusPanel, "txt", "Супер бонус");
    }

    /// <summary>A game: root tagged "GUI" with BaseGame, child "GameGUI" with the game GUI and its end
    /// panel's prize slots "prizes/numPls_posPl" (UITexture + "txt" label).</summary>
    static GameObject GamePrefab(GlobalData.GAME_TYPE type)
    {
        GameObject game = Child(null, "Game_" + type);
        game.tag = "GUI";
        BaseGame baseGame = game.AddComponent<BaseGame>();
        GameGui gui = Add<GameGui>(game, "GameGUI");
        gui._currGame = baseGame;
        GameObject end = Child(gui.gameObject, "panelEnd", false);
        GameObject prizes = Child(end, "prizes");
        // This covers 2-, 3- and 4-player endings, giving 2 + 3 + 4 = 9 slots named "n_p", for
        // example "3_2" is the second place of three. All slots start inactive, each with a "txt"
        // label.
        for (int n = 2; n <= 4; n++)
            for (int p = 1; p <= n; p++)
            {
                UITexture slot = Tex(prizes, n + "_" + p);
                slot.gameObject.SetActive(false);
                Label(slot.gameObject, "txt");
            }
        // The GUI reaches the end panel and its slots only through this transform, since the panel
        // itself is inactive.
        gui._panelEnd = end.transform;
        return Prefab(game);
    }

    /// <summary>Components with no lobby page of their own.</summary>
    static void BuildComponents()
    {
        // Everything below is parented under this one "Components" root.
        GameObject comps = Child(null, "Components");

        // Carousel: three linked cards and two arrows.
        VerticalSlider slider = Add<VerticalSlider>(comps, "VerticalSlider");
        slider.arrow_left = Button(slider.gameObject, "arrow_left", slider, "SlideToRight");
        slider.arrow_right = Button(slider.gameObject, "arrow_right", slider, "SlideToLeft");
        for (int i = 1; i <= 3; i++)
        {
            VerticalSliderItem item = Add<VerticalSliderItem>(slider.gameObject, "Item" + i);
            item.tintedWidgets.Add(Sprite(item.gameObject, "bg", "card"));
            slider.items.Add(item);
        }
        // The cards form a chain: Item1 has no left neighbour, Item3 has no right neighbour, and
        // Item2 links to both.
        for (int i = 0; i < 3; i++)
        {
            slider.items[i].leftItem = i > 0 ? slider.items[i - 1] : null;
            slider.items[i].rightItem = i < 2 ? slider.items[i + 1] : null;
        }

        // Spinner: a loading sprite turning around Z.
        UISprite spinnerSprite = Sprite(comps, "Spinner", "spinner");
        // The spinner's one-second tween is added disabled, so it turns only after something
        // enables it.
        TweenRotation360 spin = Tween<TweenRotation360>(spinnerSprite.gameObject, 1f);
        spin.axis = TweenRotation360.Axis.Z;

        // Label background: the sprite follows the label's size plus padding.
        GameObject bg = Child(comps, "LabelBackground");
        UILabel label = Label(bg, "Label", "Label text");
        label.width = 120;
        label.height = 24;
        label.pivot = UIWidget.Pivot.Left;
        // The label's left pivot sits at x = -60 and its width is 120, so the label spans -60..60
        // around its parent.
        label.transform.localPosition = new Vector3(-60f, 0f, 0f);
        UISprite bgSprite = Sprite(bg, "Background", "label_bg");
        UIResizeSpriteRelativeToLabel resize = bgSprite.gameObject.AddComponent<UIResizeSpriteRelativeToLabel>();
        resize.targetLabel = label;
        resize.padding = new Vector2(20f, 10f);
        resize.minSize = new Vector2(60f, 30f);
        resize.changePos = true;

        // Recorder: records AnimObj's motion into a clip and plays it back.
        RecordAnimation rec = Add<RecordAnimation>(comps, "RecordAnimation");
        GameObject animObj = Child(comps, "AnimObj");
        animObj.AddComponent<Animation>();
        rec._animObj = animObj;
        // The recorder writes into this empty clip named "recorded", kept on the RecordAnimation,
        // not on AnimObj.
        rec.clip = new AnimationClip { name = "recorded" };

        // Web view cube: a hit on "Target" alerts the web view demo.
        GameObject cube = Child(comps, "UniWebViewCube");
        cube.AddComponent<BoxCollider>();
        UniWebViewCube webCube = cube.AddComponent<UniWebViewCube>();
        webCube.webViewDemo = Add<UniWebDemo>(comps, "WebViewDemo");
        // Both the cube and "Target" carry BoxColliders, so the "hit UniWebViewCube Target"
        // command can raise OnCollisionEnter on both.
        Child(comps, "Target").AddComponent<BoxCollider>();
    }
}
