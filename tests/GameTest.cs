// The shared base of the tests: a fresh scene over an empty save folder per test, the example's host to
// drive it, and a test fails when the game logged any exception.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
    protected Host host;

    protected GameTest()
    {
        Directory.CreateDirectory(folder);
        GameServer.Reset();
        Store.Reset();
        NPBinding.Reset();
        UnityEngine.Advertisements.Advertisement.Reset();
        Build();
    }

    /// <summary>
    /// Builds the scene anew over the same save folder (a restart of the app).
    /// </summary>
    protected void Build()
    {
        Scene.Build(folder);
        host = new Host();
    }

    /// <summary>
    /// Executes the command lines; returns what they printed.
    /// </summary>
    protected string Run(params string[] lines)
    {
        return string.Concat(lines.Select(l => host.Execute(l)));
    }

    protected static T Get<T>() where T : Component
    {
        return (T)Scene.Find(typeof(T));
    }

    protected static MainMenu_2m Menu { get { return Get<MainMenu_2m>(); } }
    protected static AccountManager_2m.Info Info { get { return AccountManager_2m.instance.info; } }
    protected static TeamManager_2m Team { get { return TeamManager_2m.instance; } }

    public virtual void Dispose()
    {
        string logged = string.Join("\n", EngineHost.Exceptions.Select(e => e.ToString()));
        EngineHost.Reset();
        try { Directory.Delete(folder, true); } catch (IOException) { }
        Assert.True(logged.Length == 0, "Exceptions logged:\n" + logged);
    }
}
