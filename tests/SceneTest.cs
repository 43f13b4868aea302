using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Boots the example's scene in a fresh player for each test, with a PlayerPrefs file and a
/// leaderboard server of this run's own, and keeps the log lines.
/// </summary>
public abstract class SceneTest : IDisposable
{
    protected static readonly int Port = FreePort();

    /// <summary>Hops onto the three blue blocks from the start and walks across them.</summary>
    protected const string StompBlues = "key right down; frames 11; key space down; frames 2; key space up; frames 50; key right up";

    /// <summary>Hops onto the joker and two reds from the start and walks across them.</summary>
    protected const string StompReds = "key left down; frames 11; key space down; frames 2; key space up; frames 50; key left up";

    /// <summary>Two matches within five seconds: the joker and reds, then the blues.</summary>
    protected const string Chain = StompReds + "; frames 40; key right down; frames 65; key space down; frames 2; key space up; frames 50; key right up";

    protected readonly List<string> Log = new List<string>();

    static SceneTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Path.Combine(Path.GetTempPath(), "playerprefs-" + Port + ".txt"));
        Environment.SetEnvironmentVariable("SCORE_SERVER_PORT", Port.ToString());
        new ScoreServer(Port);
    }

    protected SceneTest()
    {
        PlayerPrefs.DeleteAll();
        Application.logMessageReceived += OnLog;
        Host.Boot(0);
    }

    public void Dispose() => Application.logMessageReceived -= OnLog;

    private void OnLog(string message, string stackTrace, LogType type) => Log.Add(message);

    protected static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    /// <summary>Typed commands of the start, separated by semicolons.</summary>
    protected static void Run(string commands)
    {
        foreach (string command in commands.Split(';'))
        {
            Host.Execute(command);
        }
    }

    protected static T Get<T>(string name) => Host.Find<T>(name);

    protected static bool Active(string name) => Host.Find<Transform>(name).gameObject.activeInHierarchy;

    protected static Vector3 PlayerPosition => PlayerControl.Instance.transform.position;

    protected static string Text(string name) => Get<TMPro.TextMeshProUGUI>(name).text;

    protected static object Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    protected static GameState State => GameManager.Instance.GetGameState();

    /// <summary>Runs frames until the condition holds, at most the given number.</summary>
    protected static void Until(System.Func<bool> condition, int frames = 1200)
    {
        for (int i = 0; i < frames && !condition(); i++)
        {
            Run("frames 1");
        }
        Assert.True(condition());
    }

    protected int Count(string line) => Log.Count(l => l == line);

    protected void NoErrors() => Assert.DoesNotContain(Log, l => l.StartsWith("Error") || l.Contains("Exception"));
}
