// The game server's stand-in (not the real server): `dotnet run --project stubs/GameServer -- --port N [--seed path] [--quiet]`.
using System.Globalization;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 0;
            string seed = null;
            bool quiet = false;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    if (!int.TryParse(args[++i], NumberStyles.Integer, CultureInfo.InvariantCulture, out port) || port < 0 || port > 65535)
                    {
                        Console.Error.WriteLine("bad port: " + args[i]);
                        return 2;
                    }
                }
                else if (args[i] == "--seed" && i + 1 < args.Length)
                    seed = args[++i];
                else if (args[i] == "--quiet")
                    quiet = true;
                else
                {
                    Console.Error.WriteLine("usage: GameServer --port N [--seed seed.json] [--quiet]");
                    return 2;
                }
            }

            var server = new Server(seed);
            if (!quiet)
                server.OnRequest = line => Console.WriteLine(line);
            server.Start(port);
            Console.WriteLine("game server stand-in listening: " + server.Url + "  (pictures under " + server.Url.Replace("/api.php", "") + "/...)");
            Console.WriteLine("seeded users: " + string.Join(", ", server.State.Users.Select(u => u.Login + " (hash " + u.Hash + ")")));
            Console.WriteLine("Ctrl+C to stop.");

            var done = new ManualResetEventSlim(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
            AppDomain.CurrentDomain.ProcessExit += (s, e) => done.Set();
            done.Wait();
            server.Stop();
            return 0;
        }
    }
}
