// The start: registers the scenes and prefabs, starts the player on "Boot" (or the scene named by the one argument),
// then reads typed commands (screen, tap N, drag N dx dy, type N text, key Escape, wait S, pause, resume, quit) and
// prints the screen after each.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const float Settle = 1.2f;

    public static int Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Console.InputEncoding = Encoding.UTF8;
        Host.Register();
        var first = args.Length > 0 ? args[0] : "Boot";
        Player.Start(first);
        if (first == "Boot") Player.RunUntil(() => SceneManager.GetActiveScene().name == "Main" && UISceneManager.current != null, 30);
        Player.RunFor(Settle);
        Print("start");
        string line;
        while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
        {
            var parts = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) continue;
            bool ok = true;
            switch (parts[0])
            {
                case "screen": break;
                case "tap": ok = Player.Tap(int.Parse(parts[1])); break;
                case "drag": ok = Player.Drag(int.Parse(parts[1]), Number(parts[2]), Number(parts[3])); break;
                case "type": ok = Player.Type(int.Parse(parts[1]), parts.Length > 2 ? line.Trim().Split(new[] { ' ' }, 3)[2] : ""); break;
                case "key": Player.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), parts[1])); break;
                case "wait": Player.RunFor(Number(parts[1])); break;
                case "pause": Player.Pause(true); break;
                case "resume": Player.Pause(false); break;
                case "quit": Application.Quit(); break;
                default: ok = false; break;
            }
            if (!ok) Console.WriteLine("?? " + line);
            Player.RunFor(Settle);
            Print(line);
        }
        return 0;
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Print(string after)
    {
        Console.WriteLine("== " + after);
        if (Player.QuitRequested) { Console.WriteLine("quit"); return; }
        Console.WriteLine("page: " + (UISceneManager.current == null ? "none" : UISceneManager.current.currentPageID));
        Player.PrintScreen(Console.Out);
        Console.Out.Flush();
    }
}
