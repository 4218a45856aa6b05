/*
 * Drives the built game as a separate dotnet process. A GameRun holds the data folder, extra
 * environment variables and the start scene. Play writes its commands to standard input, then
 * collects everything the process prints plus its error log. Screen.Parse splits that output into
 * screens, and each Screen answers text lookups by returning the number that starts the matched
 * line. Reusing one GameRun passes the same DataPath to every Play, so files the game writes there
 * remain for the next run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

// Runs the host program (example) in a child process as a player would, and reads the screens it prints.
public sealed class GameRun
{
    public static readonly string Root = FindRoot();
    public readonly string DataPath;
    public readonly Dictionary<string, string> Env = new Dictionary<string, string>();
    public string Log { get; private set; } = "";
    public string Scene;   // the scene the host starts on (its one argument); null: "Boot"

    public GameRun(string dataPath = null)
    {
        // Each run gets its own temp folder unless a path is passed, so separate GameRuns do not
        // share saves.
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "klrun-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataPath);
    }

    static string FindRoot()
    {
        // Walks up from the test binaries to the folder holding Assembly-CSharp.csproj, the base
        // for paths such as the certificate in WithServers.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (!File.Exists(Path.Combine(dir.FullName, "Assembly-CSharp.csproj"))) dir = dir.Parent;
        return dir.FullName;
    }

    // Points the game at the servers stand-in (SERVERS_PORT) as its proxy.
    public GameRun WithServers()
    {
        // Both proxy variables point at the same local port, 18080 unless SERVERS_PORT is set.
        // Returning this lets calls chain into Play.
        var proxy = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("SERVERS_PORT") ?? "18080");
        Env["http_proxy"] = proxy;
        Env["https_proxy"] = proxy;
        Env["SSL_CERT_FILE"] = Path.Combine(Root, "stubs", "Servers", "ca.crt");
        return this;
    }

    public List<Screen> Play(params string[] commands)
    {
        var dll = Path.Combine(AppContext.BaseDirectory, "example.dll");
        var psi = new ProcessStartInfo("dotnet", "\"" + dll + "\" " + Scene)
        {
            RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8, StandardErrorEncoding = Encoding.UTF8, UseShellExecute = false,
        };
        psi.Environment["UNITY_PERSISTENT_DATA_PATH"] = DataPath;
        // Env is applied after the data path, so an Env entry named UNITY_PERSISTENT_DATA_PATH
        // would replace it.
        foreach (var e in Env) psi.Environment[e.Key] = e.Value;
        using (var p = Process.Start(psi))
        {
            // Standard error is drained in the background before input is written and output is
            // read, so a full error pipe cannot stall the child while the test waits on standard
            // output.
            var err = p.StandardError.ReadToEndAsync();
            // The writer has no byte order mark, so the first command does not start with one.
            // Closing it ends the game's input.
            var input = new StreamWriter(p.StandardInput.BaseStream, new UTF8Encoding(false));
            foreach (var c in commands) input.WriteLine(c);
            input.Close();
            var output = p.StandardOutput.ReadToEnd();
            // Waits up to 240 seconds after output ends, then kills the process; the error log is
            // read either way.
            if (!p.WaitForExit(240000)) p.Kill();
            Log = err.Result;
            return Screen.Parse(output);
        }
    }
}

public sealed class Screen
{
    public string After;
    public string Page;
    public readonly List<string> Lines = new List<string>();
    public override string ToString() { return "== " + After + "\npage: " + Page + "\n" + string.Join("\n", Lines); }

    public static List<Screen> Parse(string output)
    {
        var screens = new List<Screen>();
        foreach (var line in output.Split('\n').Select(l => l.TrimEnd('\r')))
        {
            // A line starting "== " opens a new screen whose After is the rest of the line. Text
            // before the first such line is dropped, "page: " sets Page, blank lines are skipped,
            // and the rest become Lines with any trailing \r removed.
            if (line.StartsWith("== ")) screens.Add(new Screen { After = line.Substring(3) });
            else if (screens.Count == 0) continue;
            else if (line.StartsWith("page: ")) screens[screens.Count - 1].Page = line.Substring(6);
            else if (line.Length > 0) screens[screens.Count - 1].Lines.Add(line);
        }
        return screens;
    }

    // The number of the first line whose text contains every part.
    public int Find(params string[] parts)
    {
        var line = Lines.FirstOrDefault(l => parts.All(l.Contains));
        if (line == null) throw new Exception("Not on screen: " + string.Join(" ", parts) + "\n" + this);
        // The number is the text before the first space, so "12 /Panel/..." gives 12. A line with
        // no space, or with a non-numeric prefix, throws.
        return int.Parse(line.Substring(0, line.IndexOf(' ')));
    }

    public bool Has(params string[] parts) { return Lines.Any(l => parts.All(l.Contains)); }

    // The number of the block drawn at board cell (x, y), counted from the lower left.
    public int Block(int x, int y)
    {
        // Cells are 220 units apart, so Block(1, 2) looks for a draggable block line containing
        // "(220, 440)".
        return Find("/Panel/Block(Clone) [drag]", "(" + x * 220 + ", " + y * 220 + ")");
    }

    public string Text(params string[] parts)
    {
        var line = Lines.First(l => parts.All(l.Contains));
        // The pattern is greedy, so it returns the text from the first to the last quote on the
        // line. First throws when no line matches.
        var m = Regex.Match(line, "\"(.*)\"");
        return m.Groups[1].Value;
    }
}
