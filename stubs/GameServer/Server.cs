// The game server's stand-in (not the real server): HttpListener on 127.0.0.1, POST /api.php routed by api/func, blank PNGs for picture paths.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace GameServer
{
    public class Server
    {
        private HttpListener _listener;
        private Task _loop;
        private int _port;

        public State State { get; private set; }

        public string Url { get { return "http://127.0.0.1:" + _port + "/api.php"; } }

        /// <summary>Every request and reply, for logging ("api/func → reply").</summary>
        public Action<string> OnRequest;

        public Server(string seedPath = null)
        {
            if (seedPath == null)
            {
                string dir = Path.GetDirectoryName(typeof(Server).Assembly.Location);
                seedPath = Path.Combine(string.IsNullOrEmpty(dir) ? AppContext.BaseDirectory : dir, "seed.json");
            }
            State = State.Load(seedPath);
        }

        /// <summary>Starts listening on 127.0.0.1:port (0 = a free port). Returns the port.</summary>
        public int Start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                int p = port != 0 ? port : FreePort();
                var listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
                try
                {
                    listener.Start();
                }
                catch (HttpListenerException)
                {
                    listener.Close();
                    if (port != 0 || attempt >= 5) throw;
                    continue;
                }
                _listener = listener;
                _port = p;
                break;
            }
            _loop = Task.Run(Loop);
            return _port;
        }

        public void Stop()
        {
            HttpListener l = _listener;
            _listener = null;
            if (l == null) return;
            try { l.Stop(); } catch (ObjectDisposedException) { }
            l.Close();
        }

        private static int FreePort()
        {
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            int p = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            return p;
        }

        private async Task Loop()
        {
            while (true)
            {
                HttpListener l = _listener;
                if (l == null || !l.IsListening) return;
                HttpListenerContext ctx;
                try
                {
                    ctx = await l.GetContextAsync();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            try
            {
                HttpListenerRequest req = ctx.Request;
                string path = req.Url.AbsolutePath;
                if (path.EndsWith("/api.php", StringComparison.OrdinalIgnoreCase))
                {
                    Dictionary<string, string> form = ReadForm(req);
                    string reply;
                    lock (State)
                        reply = Answer(form);
                    Action<string> log = OnRequest;
                    if (log != null)
                        log(Get(form, "api") + "/" + (form.ContainsKey("api_2") ? Get(form, "api_2") + "/" : "") + Get(form, "func") + " -> " + reply);
                    Write(ctx.Response, 200, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(reply));
                }
                else if (req.HttpMethod == "GET" && IsPicture(path))
                {
                    Write(ctx.Response, 200, "image/png", Png.Blank);
                }
                else
                {
                    Write(ctx.Response, 404, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes("not found"));
                }
            }
            catch (Exception e)
            {
                try { Write(ctx.Response, 500, "text/plain; charset=utf-8", Encoding.UTF8.GetBytes(e.Message)); }
                catch (Exception) { }
            }
        }

        private static bool IsPicture(string path)
        {
            string ext = Path.GetExtension(path).ToLowerInvariant();
            return ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".gif";
        }

        private static void Write(HttpListenerResponse resp, int status, string type, byte[] body)
        {
            resp.StatusCode = status;
            resp.ContentType = type;
            resp.ContentLength64 = body.Length;
            resp.OutputStream.Write(body, 0, body.Length);
            resp.OutputStream.Close();
        }

        private static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            var form = new Dictionary<string, string>();
            Parse(req.Url.Query.TrimStart('?'), form);
            if (req.HasEntityBody)
            {
                using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                    Parse(reader.ReadToEnd(), form);
            }
            return form;
        }

        private static void Parse(string text, Dictionary<string, string> form)
        {
            if (string.IsNullOrEmpty(text)) return;
            foreach (string pair in text.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string val = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                form[key] = val;
            }
        }

        private static string Get(Dictionary<string, string> f, string key)
        {
            string v;
            return f.TryGetValue(key, out v) ? v ?? "" : "";
        }

        private static int Int(Dictionary<string, string> f, string key, int def = 0)
        {
            int v;
            return int.TryParse(Get(f, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
        }

        private static string N(long v)
        {
            return v.ToString(CultureInfo.InvariantCulture);
        }

        // ================================================================ routing

        /// <summary>Computes the reply to one posted form (the caller holds the state's lock).</summary>
        public string Answer(Dictionary<string, string> f)
        {
            string api = Get(f, "api");
            string api2 = Get(f, "api_2");
            string func = Get(f, "func");
            User me = State.ByHash(Get(f, "hash"));

            switch (api)
            {
                case "user": return UserApi(func, f, me);
                case "games":
                    if (api2 == "main") return GamesMain(func, f, me);
                    if (api2 == "dop") return GamesDop(func, f, me);
                    int type;
                    if (int.TryParse(api2, NumberStyles.Integer, CultureInfo.InvariantCulture, out type)) return GameOfType(type, func, f, me);
                    return "error";
                case "stols": return Stols(func, f, me);
                case "chat": return ChatApi(func, f, me);
                case "shop": return Shop(func, f, me);
                case "gifts": return GiftsApi(func, f, me);
                case "message": return MessageApi(func, f, me);
            }
            return "error";
        }

        private const string AuthError = "auth_error";

        // ================================================================ user

        private string UserApi(string func, Dictionary<string, string> f, User me)
        {
            State s = State;
            switch (func)
            {
                // ---- no session needed
                case "auth":
                    if (me == null) return "error";
                    me.Online = true;
                    return "ok," + me.Login + "," + me.Avatar;
                case "online":
                    return N(s.Users.Count(u => u.Online));
                case "user_info":
                {
                    User u = s.ById(Int(f, "guid"));
                    return u == null ? "" : u.Login + ";" + u.Avatar;
                }
                case "glid_reg":
                {
                    string login = Get(f, "login").Trim();
                    string mail = Get(f, "mail").Trim();
                    string pass = Get(f, "password");
                    if (!State.ValidLogin(login) || mail.IndexOf('@') < 1 || pass.Length == 0) return "error";
                    if (s.Users.Any(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase))) return "login_busy";
                    if (s.Users.Any(u => string.Equals(u.Mail, mail, StringComparison.OrdinalIgnoreCase))) return "mail_busy";
                    return s.Register(login, mail, pass).Hash;
                }
                case "glid_auth":
                {
                    string mail = Get(f, "mail").Trim();
                    string pass = Get(f, "password");
                    User u = s.Users.FirstOrDefault(x => string.Equals(x.Mail, mail, StringComparison.OrdinalIgnoreCase) && x.Password == pass);
                    return u == null ? "error" : u.Hash;
                }
                case "vk_auth":
                case "gp_auth":
                    return "error"; // those sign-in services are not here
                case "user_top":
                    return Top(Int(f, "tid"), Int(f, "list", 1), me);
                case "auth_info":
                {
                    // empty = no unfinished game (also for an unknown hash: the client reads any text as a game)
                    Game g = me == null ? null : s.UnfinishedGameOf(me.Id);
                    return g == null ? "" : "game," + N(g.Type) + "," + N(g.Id);
                }
            }

            if (me == null) return AuthError;

            switch (func)
            {
                case "is_admin":
                    return me.Admin ? "1" : "0";
                case "info":
                    return N(me.Rating) + ";" + N(me.Heat) + ";" + N(me.Level) + ";" + N(me.Gold) + ";" + N(me.Energy) + ";" + N(me.ProDays) + ";" + N(me.Id);
                case "bonus":
                    if (me.BonusDay > 0 && !me.BonusTaken)
                    {
                        me.BonusTaken = true;
                        return N(me.BonusDay);
                    }
                    return "not";
                case "info_profile":
                {
                    User u = s.ById(Int(f, "guid"));
                    if (u == null) return "";
                    return u.Login + ";" + u.Avatar + ";" + N(u.Rating) + ";" + N(u.Heat) + ";" + N(u.Level) + ";" + N(u.Gold) + ";"
                        + N(u.Energy) + ";" + N(u.ProDays) + ";" + (u.Online ? "1" : "0") + ";" + (s.AreFriends(me.Id, u.Id) ? "1" : "0");
                }
                case "info_profile_stat":
                {
                    User u = s.ById(Int(f, "guid"));
                    if (u == null) return "";
                    int tid = Int(f, "tid");
                    int[] st;
                    if (!u.Stats.TryGetValue(N(tid), out st) || st == null || st.Length < 5) st = new[] { 0, 0, 0, 0, u.Rating };
                    return N(tid) + ";" + N(st[0]) + ";" + N(st[1]) + ";" + N(st[2]) + ";" + N(st[3]) + ";" + N(st[4]);
                }
                case "info_profile_achievements":
                {
                    User u = s.ById(Int(f, "guid"));
                    return u == null ? "" : string.Join(";", u.Achievements.Select(State.Clean));
                }
                case "users_games_list":
                {
                    int guid = Int(f, "guid");
                    int tid = Int(f, "tid");
                    var rows = s.Games
                        .Where(g => g.Players.Contains(guid) && (tid == 0 || g.Type == tid))
                        .OrderByDescending(g => g.Id)
                        .Select(g => N(g.Id) + "," + N(g.Type) + "," + g.Date + "," + g.Bet + "," + string.Join("/", g.Players) + "," + (g.Finished ? "1" : "0"));
                    return string.Join(";", rows);
                }
                case "friends_add":
                {
                    User u = s.ById(Int(f, "guid"));
                    if (u == null || u.Id == me.Id) return "error";
                    if (s.AreFriends(me.Id, u.Id)) return "isset";
                    s.Friends.Add(new[] { me.Id, u.Id });
                    return "ok";
                }
                case "friends_del":
                {
                    int guid = Int(f, "guid");
                    int removed = s.Friends.RemoveAll(x => x.Length > 1 && ((x[0] == me.Id && x[1] == guid) || (x[0] == guid && x[1] == me.Id)));
                    return removed > 0 ? "ok" : "not";
                }
                case "friends_isset":
                    return s.AreFriends(me.Id, Int(f, "guid")) ? "1" : "0";
                case "message_count":
                    return N(s.Messages.Count(m => m.To == me.Id && !m.Read));
                case "glid_exit":
                    me.Online = false;
                    s.LeaveWaiting(me.Id);
                    return "ok";
            }
            return "error";
        }

        /// <summary>Rows "place;id;name;avatar;level;progress;max" joined by '|': list 1 = top 100, list 2 = around my place.</summary>
        private string Top(int tid, int list, User me)
        {
            List<User> sorted = State.Users.OrderByDescending(u => u.RatingFor(tid)).ThenBy(u => u.Id).ToList();
            int from = 0, to = Math.Min(sorted.Count, 100);
            if (list != 1)
            {
                if (me == null) return AuthError;
                int mine = sorted.FindIndex(u => u.Id == me.Id);
                from = Math.Max(0, mine - 10);
                to = Math.Min(sorted.Count, mine + 11);
            }
            var rows = new List<string>();
            for (int i = from; i < to; i++)
            {
                User u = sorted[i];
                rows.Add(N(i + 1) + ";" + N(u.Id) + ";" + u.Login + ";" + u.Avatar + ";" + N(u.Level) + ";" + N(u.Exp) + ";" + N(u.ExpMax));
            }
            return string.Join("|", rows);
        }

        // ================================================================ games

        private string GamesMain(string func, Dictionary<string, string> f, User me)
        {
            State s = State;
            if (func == "games_players")
                return string.Join(";", Enumerable.Range(1, 20).Select(t => N(s.PlayersOfType(t))));

            if (me == null) return AuthError;
            int tid = Int(f, "tid");
            switch (func)
            {
                case "games_info":
                    return N(s.PlayersOfType(tid)) + ";" + N(s.Tables.Count(t => t.Type == tid)) + ";" + N(me.RatingFor(tid)) + ";"
                        + N(me.Level) + ";" + N(me.Exp) + ";" + N(me.ExpMax);
                case "games_go":
                {
                    string bet = Get(f, "chips");
                    long value = State.ParseBet(bet);
                    int seats = Int(f, "cp", 2);
                    if (value < 0 || tid < 1 || tid > 20 || seats < 2 || seats > 4) return "error";
                    if (value > me.Energy) return "energy_low";
                    me.PendingStart = 0;
                    s.Enqueue(me.Id, tid, seats, bet);
                    return "ok";
                }
                case "games_exit":
                    foreach (Queue q in s.Queues) q.Users.Remove(me.Id);
                    s.Queues.RemoveAll(q => q.Users.Count == 0);
                    return "ok";
                case "games_check":
                {
                    if (me.PendingStart != 0)
                    {
                        me.PendingStart = 0;
                        return "ok";
                    }
                    if (s.QueueOf(me.Id) == null && s.WaitingTableOf(me.Id) == null) return "-1";
                    Game g = s.MatchStep(me, tid);
                    if (g != null)
                    {
                        me.PendingStart = 0;
                        return "ok";
                    }
                    return "wait";
                }
            }
            return "error";
        }

        /// <summary>games/dop/info: the player at seat u (0-based) of game gid: "id;login;avatar;level;rating".</summary>
        private string GamesDop(string func, Dictionary<string, string> f, User me)
        {
            if (me == null) return AuthError;
            if (func != "info") return "error";
            Game g = State.Games.FirstOrDefault(x => x.Id == Int(f, "gid"));
            int seat = Int(f, "u", -1);
            if (g == null || seat < 0 || seat >= g.Players.Count) return "";
            User u = State.ById(g.Players[seat]);
            if (u == null) return "";
            return N(u.Id) + ";" + u.Login + ";" + u.Avatar + ";" + N(u.Level) + ";" + N(u.RatingFor(g.Type));
        }

        /// <summary>The game data string: "gameId;type;bet;player1,player2,...;data".</summary>
        private static string GameData(Game g)
        {
            return N(g.Id) + ";" + N(g.Type) + ";" + g.Bet + ";" + string.Join(",", g.Players) + ";" + g.Data;
        }

        private string GameOfType(int type, string func, Dictionary<string, string> f, User me)
        {
            if (me == null) return AuthError;
            Game g = State.Games.FirstOrDefault(x => x.Id == Int(f, "gid") && x.Type == type);
            switch (func)
            {
                case "init_guest":
                    return g == null || g.Finished ? "" : GameData(g);
                case "init_restart":
                    return g == null || g.Finished || !g.Players.Contains(me.Id) ? "" : GameData(g);
                case "init_history":
                    return g == null ? "" : GameData(g);
                case "exit":
                    // gid 0: the client knows no game id (a game started by games_check) - the player's own unfinished game of that type
                    if (g == null && Int(f, "gid") == 0)
                        g = State.Games.Where(x => !x.Finished && x.Type == type && x.Players.Contains(me.Id)).OrderByDescending(x => x.Id).FirstOrDefault();
                    if (g == null || g.Finished || !g.Players.Contains(me.Id)) return "not";
                    State.FinishGame(g);
                    return "ok";
            }
            return "error";
        }

        // ================================================================ tables

        private static string TableRow(Table t)
        {
            return N(t.Id) + "," + N(t.Seats) + "," + N(t.Users.Take(t.Seats).Count(id => id != 0)) + ","
                + string.Join(",", t.Users.Select(N)) + "," + N(t.GameId) + "," + (State.ParseBet(t.Bet) > 0 ? t.Bet : "0");
        }

        private static string N(int v)
        {
            return v.ToString(CultureInfo.InvariantCulture);
        }

        private string Stols(string func, Dictionary<string, string> f, User me)
        {
            State s = State;
            if (func == "list")
            {
                int tid = Int(f, "tid");
                return string.Join(";", s.Tables.Where(t => t.Type == tid).OrderBy(t => t.Id).Select(TableRow));
            }
            if (me == null) return AuthError;
            switch (func)
            {
                case "create":
                {
                    int tid = Int(f, "tid");
                    int seats = Int(f, "cp", 2);
                    string bet = Get(f, "chips");
                    long value = State.ParseBet(bet);
                    if (value < 0 || tid < 1 || tid > 20 || seats < 2 || seats > 4) return "error";
                    if (value > me.Energy) return "energy_low";
                    me.PendingStart = 0;
                    Table table = s.CreateTable(me.Id, tid, seats, bet);
                    table.Params = Get(f, "params");
                    return "ok," + N(table.Id);
                }
                case "add":
                {
                    Table t = s.Tables.FirstOrDefault(x => x.Id == Int(f, "sid"));
                    if (t == null || t.GameId != 0) return "not";
                    if (t.Users.Contains(me.Id)) return "ok";
                    int free = Array.IndexOf(t.Users, 0);
                    if (free < 0 || free >= t.Seats) return "full";
                    if (State.ParseBet(t.Bet) > me.Energy) return "energy_low";
                    s.LeaveWaiting(me.Id);
                    me.PendingStart = 0;
                    t.Users[free] = me.Id;
                    return "ok";
                }
                case "exit":
                {
                    Table t = s.Tables.FirstOrDefault(x => x.Id == Int(f, "sid"));
                    if (t == null || !t.Users.Contains(me.Id)) return "not";
                    if (t.GameId == 0)
                    {
                        for (int i = 0; i < 4; i++) if (t.Users[i] == me.Id) t.Users[i] = 0;
                        if (t.Users.All(id => id == 0)) s.Tables.Remove(t);
                    }
                    // a table whose game runs keeps its seats until the game ends
                    return "ok";
                }
            }
            return "error";
        }

        // ================================================================ chat

        private string ChatApi(string func, Dictionary<string, string> f, User me)
        {
            State s = State;
            if (me == null) return AuthError;
            switch (func)
            {
                case "get_chat":
                {
                    int lid = Int(f, "lid");
                    int gt = Int(f, "gt");
                    int gid = Int(f, "gid");
                    List<ChatLine> lines = s.Chat.Where(c => c.Gt == gt && c.Gid == gid && c.Id > lid).OrderBy(c => c.Id).ToList();
                    if (lines.Count > 50) lines = lines.Skip(lines.Count - 50).ToList();
                    if (lines.Count == 0) return "not";
                    var recs = lines.Select(c =>
                    {
                        User u = s.ById(c.From);
                        return N(c.Id) + "<!>" + N(c.From) + "<!>" + (u == null ? "" : u.Login) + "<!>" + (u == null ? "" : u.Avatar) + "<!>" + c.Date + "<!>" + c.Text;
                    });
                    return string.Join(";", recs) + "|" + N(lines[lines.Count - 1].Id) + ";" + N(lines.Count);
                }
                case "add_chat":
                {
                    string text = Get(f, "text");
                    if (string.IsNullOrWhiteSpace(text)) return "error";
                    s.AddChat(me.Id, Int(f, "gt"), Int(f, "gid"), text);
                    return "ok";
                }
                case "get_chat_list":
                case "get_footer_list":
                {
                    int list = Int(f, "list", 1);
                    bool onlineOnly = func == "get_chat_list" ? list == 1 : Int(f, "online") == 1;
                    IEnumerable<User> users = list == 2
                        ? s.Users.Where(u => u.Id != me.Id && s.AreFriends(me.Id, u.Id))
                        : s.Users.Where(u => u.Online || u.Id == me.Id);
                    if (onlineOnly) users = users.Where(u => u.Online);
                    var rows = users.OrderBy(u => u.Id).Select(u => N(u.Id) + "," + u.Login + "," + u.Avatar + "," + (u.Online ? "1" : "0")).ToList();
                    if (rows.Count == 0) return func == "get_chat_list" ? "not" : "";
                    return string.Join(";", rows);
                }
            }
            return "error";
        }

        // ================================================================ shop

        private string Shop(string func, Dictionary<string, string> f, User me)
        {
            if (func == "shop_energy" || func == "shop_pro")
                return "nm"; // the stand-in sells nothing
            if (me == null) return AuthError;
            if (func != "bonus") return "error";

            int type = Int(f, "type", 1);
            if (me.FreeChipsAt == null) return "-1";
            int left = (int)Math.Ceiling((me.FreeChipsAt.Value - DateTime.UtcNow).TotalSeconds);
            if (left < 0) left = 0;
            if (type == 2)
            {
                if (left > 0) return N(left);
                me.Energy += State.FreeChipsAmount;
                me.FreeChipsAt = DateTime.UtcNow.AddSeconds(State.FreeChipsPeriod);
                return "ok";
            }
            return N(left);
        }

        // ================================================================ gifts

        private string GiftsApi(string func, Dictionary<string, string> f, User me)
        {
            State s = State;
            if (func == "get_items_list")
            {
                int cat = Int(f, "cat");
                return string.Join(";", s.Gifts.Where(g => g.Cats.Contains(cat)).OrderBy(g => g.Id)
                    .Select(g => N(g.Id) + "," + g.Name + "," + N(g.Price) + "," + g.Picture));
            }
            if (me == null) return AuthError;
            switch (func)
            {
                case "add_item":
                {
                    Gift gift = s.Gifts.FirstOrDefault(g => g.Id == Int(f, "gid"));
                    User to = s.ById(Int(f, "uid"));
                    if (gift == null || to == null) return "error";
                    if (me.Gold < gift.Price) return "not_money";
                    me.Gold -= gift.Price;
                    s.SendGift(me.Id, to.Id, gift, Get(f, "text"));
                    return "ok";
                }
                case "get_items":
                {
                    int uid = Int(f, "uid");
                    var recs = s.SentGifts.Where(x => x.To == uid).OrderByDescending(x => x.Id).Select(x =>
                    {
                        Gift g = s.Gifts.FirstOrDefault(y => y.Id == x.GiftId);
                        User from = s.ById(x.From);
                        return N(x.Id) + "<!>" + N(x.GiftId) + "<!>" + (g == null ? "" : g.Name) + "<!>" + (g == null ? "" : g.Picture) + "<!>"
                            + N(x.From) + "<!>" + (from == null ? "" : from.Login) + "<!>" + x.Date + "<!>" + x.Text;
                    });
                    return string.Join(";", recs);
                }
            }
            return "error";
        }

        // ================================================================ private messages

        private string MessageApi(string func, Dictionary<string, string> f, User me)
        {
            State s = State;
            if (me == null) return AuthError;
            switch (func)
            {
                case "get_list":
                {
                    // one record per sender: the newest letter from them, read flag and unread count
                    var recs = s.Messages.Where(m => m.To == me.Id).GroupBy(m => m.From).Select(grp =>
                    {
                        Message last = grp.OrderByDescending(m => m.Id).First();
                        int unread = grp.Count(m => !m.Read);
                        return new { last, unread };
                    }).OrderByDescending(x => x.last.Id).Select(x =>
                    {
                        User u = s.ById(x.last.From);
                        return N(x.last.Id) + "<!>" + N(x.last.From) + "<!>" + (u == null ? "" : u.Login) + "<!>" + (u == null ? "" : u.Avatar) + "<!>"
                            + x.last.Date + "<!>" + x.last.Text + "<!>" + (x.unread > 0 ? "0" : "1") + "<!>" + N(x.unread);
                    });
                    return string.Join(";", recs);
                }
                case "get_user_list":
                {
                    int uid = Int(f, "uid");
                    List<Message> talk = s.Messages.Where(m => (m.From == me.Id && m.To == uid) || (m.From == uid && m.To == me.Id)).OrderBy(m => m.Id).ToList();
                    var recs = talk.Select(m =>
                    {
                        User u = s.ById(m.From);
                        return N(m.Id) + "<!>" + N(m.From) + "<!>" + (u == null ? "" : u.Login) + "<!>" + (u == null ? "" : u.Avatar) + "<!>"
                            + m.Date + "<!>" + m.Text + "<!>" + (m.Read ? "1" : "0");
                    }).ToList();
                    foreach (Message m in talk.Where(m => m.To == me.Id)) m.Read = true;
                    return string.Join(";", recs);
                }
                case "add_item":
                {
                    User to = s.ById(Int(f, "uid"));
                    string text = Get(f, "text");
                    if (to == null || string.IsNullOrWhiteSpace(text)) return "error";
                    s.AddMessage(me.Id, to.Id, text);
                    return "ok";
                }
            }
            return "error";
        }
    }
}
