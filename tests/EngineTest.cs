/*
 * Gives every test a reset engine, data and persistent paths under a fresh temporary folder, and
 * helpers to make components and observe a single frame. Parallel runs are turned off because
 * Engine and Application hold static state that every test shares.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty engine with its own data folders.</summary>
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own GUID-named folder.
    /// </summary>
    protected readonly string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected EngineTest()
    {
        Engine.Reset();
        Application.dataPath = Path.Combine(folder, "data");
        Application.persistentDataPath = Path.Combine(folder, "persistent");
        Directory.CreateDirectory(Application.dataPath);
        Directory.CreateDirectory(Application.persistentDataPath);
    }

    public void Dispose()
    {
        Engine.Reset();
        // If the folder cannot be deleted, the test result is left untouched.
        try { Directory.Delete(folder, true); } catch (IOException) { }
    }

    /// <summary>Runs one frame and returns what <paramref name="read"/> saw during its Update, where scripts read input.</summary>
    protected static TResult DuringFrame<TResult>(System.Func<TResult> read)
    {
        var probe = new GameObject("probe").AddComponent<Probe>();
        TResult seen = default;
        probe.onUpdate = () => seen = read();
        Engine.RunFrames(1);
        // The probe is removed at once so that later frames never run its callback.
        UnityEngine.Object.DestroyImmediate(probe.gameObject);
        return seen;
    }

    protected static T Make<T>(string name = null, Transform parent = null) where T : Component
    {
        var go = new GameObject(name ?? typeof(T).Name);
        // Passing false keeps the new object's local values unchanged under the parent.
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }
}

public class Probe : MonoBehaviour
{
    public System.Action onUpdate;
    void Update() => onUpdate?.Invoke();
}
