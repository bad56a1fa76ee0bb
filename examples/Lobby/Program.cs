// The start: dotnet run --project examples/Lobby -- mobile|pages <api-url> <hash>
// Builds that lobby's scene, hands in "hash;url", then runs one command per line of standard input.
using System;

public static class Program
{
    /// <summary>
    /// Returns 2 on bad arguments and 0 once input ends or quit runs.
    /// </summary>
    public static int Main(string[] args)
    {
        if (args.Length < 3 || (args[0] != "mobile" && args[0] != "pages"))
        {
            Console.Error.WriteLine("usage: LobbyStart mobile|pages <api-url> <hash>");
            Console.Error.WriteLine("commands: click <path> [Method [arg]] | call <path> <Method> [arg] | type <path> <text> | submit <path>");
            Console.Error.WriteLine("          drag <path> <dx> <dy> | move <path> <x> <y> [z] | key <KeyCode> | gui <label> | hit <pathA> <nameB> | wait <seconds>");
            Console.Error.WriteLine("          show <path> | set <path> <value> | level <name> | log | plugins | net <Method> [args] | quit");
            return 2;
        }

        Host host = Host.Start(args[0], args[1], args[2]);
        // The startup log is printed before any command is read.
        Print(host.Log());

        string line;
        // ReadLine gives null at end of input, which ends the loop.
        while ((line = Console.ReadLine()) != null)
        {
            // Blank lines and lines whose first non-space character is "#" are skipped without
            // echo.
            if (line.Trim().Length == 0 || line.TrimStart().StartsWith("#")) continue;
            Console.WriteLine("> " + line.Trim());
            Print(host.Execute(line));
            // quit is executed first so its output still prints; "quit now" does not stop the
            // loop.
            if (line.Trim() == "quit") break;
        }
        return 0;
    }

    static void Print(string text)
    {
        // Null or empty results print nothing, so no blank line appears.
        if (!string.IsNullOrEmpty(text)) Console.WriteLine(text);
    }
}
