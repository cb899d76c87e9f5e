using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the tests share: a fresh engine in a temp folder, and the server stand-in started
/// in-process on free loopback ports.
/// </summary>
public static class TestHost
{
    static GameServer.StandIn standIn;

    /// <summary>The stand-in servers, started once for the whole run.</summary>
    public static GameServer.StandIn Servers
    {
        get
        {
            if (standIn == null)
            {
                standIn = new GameServer.StandIn();
                standIn.Start();
            }
            return standIn;
        }
    }

    /// <summary>Resets the engine into a new empty data folder and returns that folder.</summary>
    public static string FreshEngine()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        ResetSingletons();
        EngineHost.Reset(dir);
        // Reset's OnDisable/OnDestroy calls may have made new singletons under the old folder.
        ResetSingletons();
        return dir;
    }

    /// <summary>The plain singletons (servers, Player, Game...) would carry one test's state into the next.</summary>
    static void ResetSingletons()
    {
        foreach (var type in typeof(MainController).Assembly.GetTypes())
        {
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
            {
                if (field.FieldType == type && !field.IsInitOnly && !field.IsLiteral && !type.IsGenericTypeDefinition)
                {
                    if (field.GetValue(null) is Server server)
                    {
                        server.Close();
                    }
                    field.SetValue(null, null);
                }
            }
        }
    }
}
