using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Starts the client against the server stand-in and steps frames until Application.Quit.
/// Arguments: the server-info URL (default http://127.0.0.1:12000/, the stand-in's default HTTP
/// port) and the data folder (default ./data). The log goes to the console.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string url = args.Length > 0 ? args[0] : "http://127.0.0.1:12000/";
        string data = Path.GetFullPath(args.Length > 1 ? args[1] : "data");
        Directory.CreateDirectory(data);
        EngineHost.Reset(data);
        EngineHost.Echo = true;
        Boot.Create(url);
        EngineHost.RunUntilQuit();
    }
}
