using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays the host's scenes in its own temporary folder: a copy of the game's data as the
/// working folder, and persistentDataPath inside it. Nothing tracked is written.
/// </summary>
public abstract class Play : IDisposable
{
    readonly string home = Directory.GetCurrentDirectory();
    protected readonly string Dir = Directory.CreateTempSubdirectory("game").FullName;
    protected readonly Shell Sh = new Shell();

    static Play() => Scenes.Register();

    protected Play()
    {
        string data = Path.Combine(Dir, "Assets", "Resources");
        Directory.CreateDirectory(data);
        foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources")))
            File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
        Directory.SetCurrentDirectory(Dir);
        Application.persistentDataPath = Path.Combine(Dir, "data");
        Host.Reset();
        UnityEngine.Random.InitState(42);
    }

    /// <summary>Runs the host's commands and returns what they printed.</summary>
    protected string Do(params string[] commands) => string.Concat(commands.Select(Sh.Run));

    protected string NewGame()
    {
        Sh.Start();
        return Do("click New Game");
    }

    /// <summary>Starts a new game, clicks the location and waits for its dialogue (or fight) to be under way.</summary>
    protected string Visit(string location, string wait = "wait 15")
    {
        NewGame();
        return Do("click " + location, wait);
    }

    /// <summary>Picks the shown option with that text by keys, plays it and waits for its lines.</summary>
    protected string Choose(string option)
    {
        int i = Options().IndexOf(option);
        Assert.True(i >= 0, option + " is not shown");
        for (int k = 0; k <= i; k++) Do("key DownArrow");
        return Do("key Return", "wait 15");
    }

    protected static List<string> Options() => Find<JDialogClass>().JDM.ActiveOptions.ConvertAll(o => o.selectionText);

    protected static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    protected static Unit U(string name) => UnitManager.UMRef.GetUnitByName(name);

    public void Dispose()
    {
        string[] errors = Host.Errors.ToArray();
        Host.Reset();
        Directory.SetCurrentDirectory(home);
        Directory.Delete(Dir, true);
        Assert.Empty(errors);
    }
}
