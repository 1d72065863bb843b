// Shared set-up for the tests: one run of the game started through the example's GameHost, with
// its printed lines, and the check that no game code threw during its frames.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly StringWriter Output = new StringWriter();
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public GameHost Host { get; private set; }
    readonly int _seed;
    readonly bool _debug;

    public Game(bool debug = false, int seed = 1)
    {
        _seed = seed;
        _debug = debug;
        // Each test is a new run of the game: the banner that Reg keeps and the audio mute flags,
        // both kept for the whole process, start anew.
        typeof(Reg).GetField("_adBanner", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        DarkTonic.MasterAudio.MasterAudio.MixerMuted = false;
        DarkTonic.MasterAudio.MasterAudio.PlaylistsMuted = false;
        Host = new GameHost(DataDir, seed, debug, Output);
    }

    /// <summary>Starts the game again on the same data folder, as a player reopening it.</summary>
    public void Restart()
    {
        Host = new GameHost(DataDir, _seed, _debug, Output);
    }

    public string Text { get { return Output.ToString(); } }

    public string[] Lines { get { return Text.Split('\n').Select(l => l.TrimEnd('\r')).ToArray(); } }

    public void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            Host.Run(command);
        }
    }

    public void Dispose()
    {
        int thrown = EngineHost.ExceptionCount;
        string text = Text;
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
        Assert.True(thrown == 0, "game code threw:\n" + string.Join("\n", text.Split('\n').Where(l => l.StartsWith("exception"))));
    }
}
