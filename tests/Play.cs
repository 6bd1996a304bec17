using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays in its own temporary folder: a copy of the game's data as the working folder,
/// and persistentDataPath inside it. Nothing tracked is written.
/// </summary>
public abstract class Play : IDisposable
{
    readonly string home = Directory.GetCurrentDirectory();
    protected readonly string Dir = Directory.CreateTempSubdirectory("game").FullName;

    protected Play()
    {
        string data = Path.Combine(Dir, "Assets", "Resources");
        Directory.CreateDirectory(data);
        foreach (string f in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources")))
            File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
        Directory.SetCurrentDirectory(Dir);
        Application.persistentDataPath = Path.Combine(Dir, "data");
        Host.Reset();
    }

    public void Dispose()
    {
        string[] errors = Host.Errors.ToArray();
        Host.Reset();
        Directory.SetCurrentDirectory(home);
        Directory.Delete(Dir, true);
        Assert.Empty(errors);
    }
}
