using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets a fresh engine, a data folder of its own and the server stand-in in-process on a free loopback port.
public abstract class GameTest : IDisposable
{
    protected Server server;
    protected readonly string dataDir;

    /// <summary>
    /// Host, GameManager and the environment variables are process-wide, which is why parallel runs
    /// are disabled for the assembly.
    /// </summary>
    protected GameTest()
    {
        dataDir = Path.Combine(Path.GetTempPath(), "som-tests", GetType().Name, Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("SOM_DATA_DIR", dataDir);
        // Port 0 lets the OS pick a free port. The listener is stopped so the server can bind that
        // port.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
        free.Stop();
        Environment.SetEnvironmentVariable("SOM_SERVER", url);
        server = new Server(url, Path.Combine(dataDir, "players.json"));
        server.Start();
        // The engine is reset before the layouts are registered, so registration lands on the
        // fresh host.
        Host.Reset();
        Layouts.RegisterAll();
        GameManager.Get().tplayer = new PlayerState();
        // what the game keeps between scenes does not pass from one test to the next
        GameManager.Get().treeSceneTime = GameManager.Get().basketSceneTime = 0;
        GameManager.Get().isWatchAD = false;
    }

    protected static PlayerState Player => GameManager.Get().tplayer;

    protected static string Scene => SceneManager.GetActiveScene().name;

    // The player's start: Scene_Intro, INIT and LOGIN against the server, then Scene_Tree.
    protected void Login()
    {
        Program.Start();
        Host.Run(1);
        Assert.Equal("Scene_Tree", Scene);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            // Every command must be accepted. A false return fails the test at that command.
            Assert.True(Program.Run(command));
        }
    }

    public void Dispose()
    {
        // Dispose stops only `server`, so a test that starts another server stops it itself.
        Host.Reset();
        server.Stop();
    }
}
