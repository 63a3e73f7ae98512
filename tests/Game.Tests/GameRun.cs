using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: NewWorld]

/// <summary>After each test the next one gets a new server and a new device, as a new process would.</summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
public sealed class NewWorldAttribute : Xunit.Sdk.BeforeAfterTestAttribute
{
    public override void After(MethodInfo methodUnderTest) { GameRun.NewWorld(); }
}

/// <summary>
/// The game as the start joins it, with the server stand-in in this process, driven through the
/// console as a user would.
/// </summary>
public sealed class GameRun
{
    static GameServer server;
    /// <summary>The server stand-in of the running test.</summary>
    public static GameServer Server { get { if (server == null) NewWorld(); return server; } }

    /// <summary>A new server from its seed and a new device.</summary>
    internal static void NewWorld()
    {
        server?.Dispose();
        server = GameServer.Start(0);
        WWW.serverUrl = "http://127.0.0.1:" + server.Port;
        PlayerLoop.Reset();
        LocalSaveData.Instance.delete();
        LocalSaveData.CreateInstance();
    }

    readonly StringWriter output = new StringWriter();
    readonly GameConsole console;
    public PartManager PartManager { get; private set; }

    GameRun() { console = new GameConsole(output); }

    /// <summary>A new scene from the start; with newUser, the device's save is gone first.</summary>
    public static GameRun Start(bool newUser = false)
    {
        if (server == null) NewWorld();
        PlayerLoop.Reset();
        // What a new process would start with: input on, no load in progress, no exceptions seen.
        Input.resetCount();
        typeof(Loader).GetField("bLoading", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        PlayerLoop.exceptions.Clear();
        if (newUser)
        {
            LocalSaveData.Instance.delete();
            LocalSaveData.CreateInstance();
        }
        var run = new GameRun();
        run.PartManager = Program.Start();
        return run;
    }

    /// <summary>
    /// Runs console commands, one a line; gives what they printed. Fails the test when a command
    /// finds no object at its path, unless mayMiss (a test that means to miss).
    /// </summary>
    public string Do(string commands, bool mayMiss = false)
    {
        output.GetStringBuilder().Clear();
        foreach (var line in commands.Split('\n')) console.Execute(line);
        var miss = Regex.Match(output.ToString(), "^(tap|drag|tree): no active object at .*|^type: no input field at .*|^slide: no slider at .*", RegexOptions.Multiline);
        Assert.False(miss.Success && !mayMiss, miss.Value);
        return output.ToString();
    }

    /// <summary>Runs the game until the condition holds, failing after maxSeconds of game time.</summary>
    public void WaitUntil(Func<bool> condition, float maxSeconds = 30f)
    {
        float end = Time.time + maxSeconds;
        while (!condition())
        {
            Assert.True(Time.time < end, "timed out");
            PlayerLoop.Step();
        }
    }

    public GameObject Find(string path) { return GameConsole.Find(path); }
}
