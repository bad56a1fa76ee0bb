using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in and the lobby keep static state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base of the tests: a fresh game server stand-in on a free port, and the lobby's and the
/// plug-ins' static state put back as a new process has it.
/// </summary>
public abstract class LobbyTest : IDisposable
{
    protected readonly GameServer.Server Server = new GameServer.Server();

    protected LobbyTest()
    {
        ResetStatics(typeof(MainManager).Assembly);
        ResetStatics(typeof(EventDelegate).Assembly);
        EngineHost.Reset();
        Server.Start();
    }

    /// <summary>The seeded user with that id, for a test's own changes to the seed.</summary>
    protected GameServer.User User(int id)
    {
        return Server.State.Users.First(u => u.Id == id);
    }

    /// <summary>Starts a lobby from the start's own scene building, as the program does.</summary>
    protected Host Start(string mode, string hash = "test1")
    {
        return Host.Start(mode, Server.Url, hash);
    }

    /// <summary>Debug lines logged as errors (scripts' exceptions land there too).</summary>
    protected static string[] Errors()
    {
        return EngineHost.Log.Where(l => l.StartsWith("ERROR: ")).ToArray();
    }

    private static void ResetStatics(Assembly assembly)
    {
        foreach (Type type in assembly.GetTypes())
        {
            if (type.Namespace == "UnityEngine" || type.IsGenericTypeDefinition)
                continue;
            foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!field.IsInitOnly && !field.IsLiteral)
                    field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
            }
            if (type.TypeInitializer != null)
                type.TypeInitializer.Invoke(null, null);
        }
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Server.Stop();
    }
}
