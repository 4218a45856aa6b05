using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using CA;
using UnityEngine;
using Xunit;

// Leaderboards, cross-promotion and the test scenes against the servers stand-in (SERVERS_PORT), and the pages with the servers down.
// The player's jobs and the first commit's test scenes run in the host program; other players' posts and the
// cross-promotion rules run in this process through the game's own CloudSocial and CloudAtlas.
[Collection("game")]
public class ServerJobsTests
{
    static readonly string Proxy = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("SERVERS_PORT") ?? "18080");

    // Solves the first level as the tutorial leads (its OK first), ending on PageEnd.
    static readonly string[] SolveFirstLevel =
    {
        "tap 2", "tap 4", "wait 1", "tap 25", "drag 7 0 250", "drag 6 0 250", "drag 10 0 250", "drag 5 0 250",
        "drag 5 250 0", "drag 1 250 0", "drag 1 0 -250",
    };

    [DllImport("libc")] static extern int setenv(string name, string value, int overwrite);

    // This process as the game with WithServers(): the proxy for HttpClient and WebRequest, and the test
    // authority for TLS (OpenSSL reads SSL_CERT_FILE from the native environment, once).
    static readonly Lazy<bool> s_Servers = new Lazy<bool>(() =>
    {
        HttpClient.DefaultProxy = new WebProxy(Proxy);
#pragma warning disable SYSLIB0014
        WebRequest.DefaultWebProxy = HttpClient.DefaultProxy;   // kept from its first use, as by the Main scene's request
#pragma warning restore SYSLIB0014
        setenv("SSL_CERT_FILE", Path.Combine(GameRun.Root, "stubs", "Servers", "ca.crt"), 1);
        return true;
    });

    public ServerJobsTests()
    {
        _ = s_Servers.Value;
        MainScene.Ensure();
    }

    static List<string> Texts(Screen s, string part)
    {
        return s.Lines.Where(l => l.Contains(part)).Select(l => Regex.Match(l, "\"(.*)\"").Groups[1].Value).ToList();
    }

    static List<CloudSocial.RankItem> Board(string key)
    {
        var req = CloudSocial.RequestRank(key);
        Assert.True(Player.RunUntil(() => !req.keepWaiting, 10));
        Assert.True(req.success);
        return req.items;
    }

    [Fact]
    public void GlobalBoardPostsProgressListsEightRowsAndOwnRowAndPages()
    {
        // Sixteen players ahead of a new one (score 1), so pages 1 and 2 are full and the player's row is on neither.
        var posts = Enumerable.Range(0, 16).Select(i => CloudSocial.PostScore("A_5_KL_998", "g-" + Guid.NewGuid().ToString("N"), "P" + i, 100 + i)).ToList();
        Assert.True(Player.RunUntil(() => posts.All(p => !p.keepWaiting), 10));
        Assert.All(posts, p => Assert.True(p.success, p.error));

        var run = new GameRun().WithServers();
        var me = "Gil" + Guid.NewGuid().ToString("N").Substring(0, 4);
        run.Env["UNITY_DEVICE_ID"] = "g-" + me;
        var s = run.Play("tap 4", "type 14 " + me, "tap 15", "tap 31", "tap 29");
        Assert.Equal("PageInput", s[1].Page);
        Assert.Equal(15, s[1].Find("PageInput/OK [button]"));
        foreach (var (page, first) in new[] { (s[3], 1), (s[4], 9), (s[5], 1) })
        {
            Assert.Equal("PageRank", page.Page);
            var no = Texts(page, "/Rows/RankItem(Clone)/No ");
            Assert.Equal(Enumerable.Range(first, 8).Select(n => "NO." + n), no.Take(8));
            Assert.Equal(9, no.Count);
            Assert.True(int.Parse(no[8].Substring(3)) > 16);
            Assert.Equal(me, Texts(page, "/Rows/RankItem(Clone)/Name ").Last());
            Assert.Equal("1", Texts(page, "/Rows/RankItem(Clone)/Score ").Last());
            Assert.Equal(29, page.Find("BG/PrePage [button]"));
            Assert.Equal(31, page.Find("BG/NextPage [button]"));
            Assert.Equal(first == 1, page.Has("BG/PrePage [button] [disabled]"));
            Assert.False(page.Has("BG/NextPage [button] [disabled]"));
        }
    }

    [Fact]
    public void LevelBoardListsPostedReplaysAndOpensAnotherPlayersReplay()
    {
        var tag = Guid.NewGuid().ToString("N").Substring(0, 4);
        string bob = "Bob" + tag, ann = "Ann" + tag;
        var first = new GameRun().WithServers();
        first.Env["UNITY_DEVICE_ID"] = "l-" + bob;
        var s = first.Play(SolveFirstLevel.Concat(new[] { "tap 29", "type 31 " + bob, "tap 32" }).ToArray());
        Assert.Equal("PageEnd", s[11].Page);
        Assert.Equal(29, s[11].Find("PageEnd/Rank [button]"));
        Assert.Equal(31, s[12].Find("PageInput/Input"));
        Assert.Equal("PageRank", s[14].Page);
        Assert.Contains("PostLevelReplay completed", first.Log);

        // Bob's best replay is on the level's board; Ann pages to it (rows with a replay have a play button).
        var items = Board(UIPageRank.KEY_Level + "1");
        int i = items.FindIndex(x => x.uuid == "l-" + bob);
        Assert.True(i >= 0);
        Assert.Equal(1, items[i].hasExtra);
        Assert.Equal("5", items[i].score);
        Func<IEnumerable<CloudSocial.RankItem>, int> lines = rows => rows.Sum(x => x.hasExtra == 1 ? 5 : 3);
        var commands = SolveFirstLevel.Concat(new[] { "tap 29", "type 31 " + ann, "tap 32" }).ToList();
        for (int p = 0; p < i / 8; p++)
            commands.Add("tap " + (26 + lines(items.Skip(p * 8).Take(8)) + 3));
        commands.Add("tap " + (26 + lines(items.Skip(i / 8 * 8).Take(i % 8)) + 4));
        commands.Add("tap 43");

        var second = new GameRun().WithServers();
        second.Env["UNITY_DEVICE_ID"] = "l-" + ann;
        s = second.Play(commands.ToArray());
        var board = s[s.Count - 3];
        Assert.Equal("PageRank", board.Page);
        Assert.Equal(board.Find("LevelRankItem(Clone)/No \"NO." + (i + 1) + "\""), board.Find("LevelRankItem(Clone)/Name \"" + bob + "\"") - 1);
        Assert.Contains(Board(UIPageRank.KEY_Level + "1"), x => x.uuid == "l-" + ann && x.hasExtra == 1 && x.score == "5");

        var replay = s[s.Count - 2];
        Assert.Equal("PageReplay", replay.Page);
        Assert.Equal("Replay from--" + bob, replay.Text("PageReplay/GameBox(Clone)/ReplayModeUI/From"));
        Assert.Equal("Steps:0", replay.Text("PageReplay/GameBox(Clone)/Step"));
        Assert.Equal(43, replay.Find("PageReplay/Next [button]"));
        // Bob's first move: the soldier at (2,2) up.
        var next = s[s.Count - 1];
        Assert.Equal("Steps:1", next.Text("PageReplay/GameBox(Clone)/Step"));
        Assert.True(next.Has("PageReplay/GameBox(Clone)/Panel/Block(Clone) image:avatar_s_0 (440, 660)"));
        Assert.False(next.Has("PageReplay/GameBox(Clone)/Panel/Block(Clone) image:avatar_s_0 (440, 440)"));
    }

    [Fact]
    public void CrossPromotionIsCachedThenShownFromTheSecondSessionOncePerHalfHour()
    {
        var run = new GameRun().WithServers();
        var s = run.Play("wait 3"); // the request and the image downloads finish in the background
        var ca = Path.Combine(run.DataPath, "CA");
        Assert.Contains("\"appName\": \"Lanterns\"", File.ReadAllText(Path.Combine(ca, "adInfo.json")));
        // Portrait: the horizontal image and the icon, under their escaped URLs.
        Assert.True(new FileInfo(Path.Combine(ca, "https%3a%2f%2fads.example%2fads%2fhorizontal.png")).Length > 0);
        Assert.True(new FileInfo(Path.Combine(ca, "https%3a%2f%2fads.example%2fads%2ficon.png")).Length > 0);
        Assert.False(s[0].Has("CA_Portrait_Display"));

        s = run.Play("tap 21");
        Assert.Equal("Lanterns", s[0].Text("CA_Portrait_Display(Clone)/Panel/AppName"));
        Assert.Equal("Light every lantern on the river.", s[0].Text("CA_Portrait_Display(Clone)/Panel/Des"));
        Assert.Equal(21, s[0].Find("CA_Portrait_Display(Clone)/Panel/Download [button]"));
        Assert.Contains("Already exist image in cache", run.Log);
        Assert.Contains("Application.OpenURL: https://ads.example/download/com.example.lanterns", run.Log);
        Assert.False(s[1].Has("CA_Portrait_Display"));

        s = run.Play();
        Assert.False(s[0].Has("CA_Portrait_Display"));
    }

    static void EnsureAd()
    {
        if (CloudAtlas.hasCachedAd) return;
        CloudAtlas.Request("default");
        Assert.True(Player.RunUntil(() => CloudAtlas.hasCachedAd && !CloudAtlas.isFetching, 10));
    }

    [Fact]
    public void CrossPromotionWaitsItsHoursAndSessionsAfterAShow()
    {
        EnsureAd();
        CloudAtlas.internalHour = 0;
        CloudAtlas.internalSessions = 0;
        Database.totalSessionCount = Math.Max(Database.totalSessionCount, CloudAtlas.initSilentSessionCount);
        Assert.True(CloudAtlas.canShow);
        CloudAtlas.Show();
        CloudAtlas.Hide();
        Assert.True(CloudAtlas.canShow);
        CloudAtlas.internalSessions = 1;
        Assert.False(CloudAtlas.canShow);
        Database.totalSessionCount++;
        Assert.True(CloudAtlas.canShow);
        CloudAtlas.internalHour = 0.5f;
        Assert.False(CloudAtlas.canShow);
        CloudAtlas.internalHour = 0;
        CloudAtlas.internalSessions = 0;
    }

    // The first commit's Test scene: its ad shows from the second session on one data path; a failed request shows its error.
    [Fact]
    public void TestSceneRequestsShowsAndClosesTheAd()
    {
        var down = new GameRun { Scene = "Test" }.WithServers();
        down.Env["https_proxy"] = "http://127.0.0.1:" + ClosedPort();
        Assert.Contains("refused", down.Play("tap 2")[1].Text("Canvas/Status"));

        var run = new GameRun().WithServers();
        run.Scene = "Test";
        var s = run.Play("tap 2", "wait 2", "tap 4");
        Assert.Equal("not init", s[0].Text("Canvas/Status"));
        Assert.Equal("Get Ad success,canShow = False", s[2].Text("Canvas/Status"));
        Assert.False(s[3].Has("CA_Portrait_Display"));

        s = run.Play("tap 2", "wait 2", "tap 4", "tap 13");
        Assert.Equal("Get Ad success,canShow = True", s[2].Text("Canvas/Status"));
        Assert.Equal("Lanterns", s[3].Text("CA_Portrait_Display(Clone)/Panel/AppName"));
        Assert.Equal(13, s[3].Find("CA_Portrait_Display(Clone)/Panel/Close [button]"));
        Assert.False(s[3].Has("?? tap 13"));
        Assert.False(s[4].Has("CA_Portrait_Display"));
    }

    // The first commit's CloudTestExample scene posts the typed score, and its next start lists it; a score that is
    // not a number posts nothing (the listener's exception is logged) and the scene goes on.
    [Fact]
    public void CloudTestExamplePostsAScoreThatItsBoardThenLists()
    {
        // Above any earlier run's score for u0 (the board keeps the better one), so only a listing after this post shows it.
        var score = ((int)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 1700000000)).ToString();
        var run = new GameRun().WithServers();
        run.Scene = "CloudTestExample";
        var s = run.Play("type 1 " + score, "tap 2", "wait 2", "type 1 abc", "tap 2", "screen");
        Assert.Equal(2, s[0].Find("Canvas/Button [button]"));
        Assert.Single(Regex.Matches(run.Log, "Complete post"));
        Assert.Contains("FormatException", run.Log);
        Assert.Equal("abc", s[6].Text("Canvas/InputField"));

        run.Play("wait 2");
        Assert.Contains("[RankItem]name = testname,uuid = u0,score = " + score + ",", run.Log);
    }

    static int ClosedPort()
    {
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        var port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        return port;
    }

    [Fact]
    public void PagesFailQuietlyWhenTheServersAreDown()
    {
        var run = new GameRun().WithServers();
        run.Env["http_proxy"] = run.Env["https_proxy"] = "http://127.0.0.1:" + ClosedPort();
        var s = run.Play("tap 4", "type 14 Dan", "tap 15", "tap 6");
        var rank = s[3];
        Assert.Equal("PageRank", rank.Page);
        Assert.False(rank.Has("RankItem"));
        Assert.True(rank.Has("BG/PrePage [button] [disabled]"));
        Assert.True(rank.Has("BG/NextPage [button] [disabled]"));
        Assert.Equal(6, rank.Find("BG/Back [button]"));
        Assert.Equal("PageMenu", s[4].Page);
        Assert.Contains("Error: Response is null", run.Log);
        Assert.False(File.Exists(Path.Combine(run.DataPath, "CA", "adInfo.json")));
    }
}
