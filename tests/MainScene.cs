using System;
using System.IO;
using UnityEngine;

// Starts the game in this process once, as the host does (Boot, then Main), on a fresh persistentDataPath.
// Player.Start may run only once per process: every in-process test that needs the Main scene calls Ensure.
public static class MainScene
{
    static readonly Lazy<bool> s_Started = new Lazy<bool>(() =>
    {
        var data = Path.Combine(Path.GetTempPath(), "klmain-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(data);
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
        Host.Register();
        Player.Start("Boot");
        var up = Player.RunUntil(() => UISceneManager.current != null, 30);
        Player.RunFor(1.2f);
        return up;
    });

    public static void Ensure()
    {
        if (!s_Started.Value) throw new Exception("The Main scene did not start");
    }
}
