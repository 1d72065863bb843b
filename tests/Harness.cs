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

    /// <summary>
    /// From the logo to the main menu with the tutorial switched off through the save, as
    /// finishing it would; the setup runs there and is saved with the rest.
    /// </summary>
    void ToMenu(Action setup)
    {
        Run("wait 4");
        Reg.Instance.Tutorial_Enabled = false;
        if (setup != null) setup();
        Reg.Instance.Save();
    }

    /// <summary>On to the map, whose opening transition ends (and shows the banner) about 3 s after the click.</summary>
    public void ToMap(Action setup = null)
    {
        ToMenu(setup);
        Run("click MainMenuManager.ButtonLoadGameScene", "wait 3");
    }

    /// <summary>On through the map into a normal round, waiting for Ready/Go to end.</summary>
    public void ToRound(Action setup = null)
    {
        ToMenu(setup);
        Run("click MainMenuManager.ButtonLoadGameScene", "wait 2", "click CharacterMapManager.ButtonLoadGameScene", "wait 4");
        for (int i = 0; i < 20 && (!Reg.Instance.GameRunning || Reg.Instance.GameCutscene); i++) Run("wait 0.5");
        Assert.True(Reg.Instance.GameRunning && !Reg.Instance.GameCutscene, "the round did not start");
    }

    /// <summary>The save key of the character with that ball type.</summary>
    public static Guid Key(int ballTypeId)
    {
        return new TableData_Characters().LocalData.First(c => c.BallTypeID == ballTypeId).CharacterSaveFileKey;
    }

    public static void Unlock(int ballTypeId, int order, int experience = 0, bool viewed = false)
    {
        Reg.Instance.UnlockCharacter(new Reg.CharacterProgress { CharacterGUID = Key(ballTypeId), UnlockOrder = order, ExperienceGained = experience, ViewedOnce = viewed });
    }

    public void Dispose()
    {
        int thrown = EngineHost.ExceptionCount;
        string text = Text;
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
        Assert.True(thrown == 0, "game code threw:\n" + string.Join("\n", text.Split('\n').Where(l => l.StartsWith("exception"))));
    }
}
