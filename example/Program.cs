using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: does the engine's part for level 1. It prepares a run as the team screen would,
/// builds the level's scene and runs its frames for the given simulated seconds (default 90).
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 90f;
        if (Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") == null)
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", Path.Combine(Path.GetTempPath(), "level1-example"));
        }

        Session session = Session.getInstance();
        session.PrepareForGame(1, 1, false, false);
        session.players[0].SelectAlly(0, AllyDescriptor.AType.ALLIGATOR_PRIEST);
        session.players[0].SelectAlly(1, AllyDescriptor.AType.GENTLEMAN_SNAKE);

        Level1Scene scene = Level1Scene.Build();
        EngineHost.Run(seconds);
        Debug.Log("After " + seconds + " s: " + scene.waves.wavesLeft + " waves left, " + scene.master.bigUnits + " big and " + scene.master.smallUnits + " small units alive");
    }
}
