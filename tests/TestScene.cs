using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// Session, ConversationManager and TranslationHandler are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class TestScene
{
    public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);

    [ModuleInitializer]
    internal static void PointDataPath()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
    }

    /// <summary>
    /// An empty scene and a first-start session with no save file.
    /// </summary>
    public static Session NewSession()
    {
        EngineHost.ClearScene();
        foreach (string file in Directory.GetFiles(Application.persistentDataPath))
        {
            File.Delete(file);
        }
        return ReloadSession();
    }

    /// <summary>
    /// A new Session, as the next start of the game makes it from the save file.
    /// </summary>
    public static Session ReloadSession()
    {
        typeof(Session).GetField("sessionInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        return Session.getInstance();
    }

    public static T Make<T>(string name = "Widget") where T : Component, new()
    {
        return new GameObject(name).AddComponent<T>();
    }
}
