/*
 * Checks the word filter and the asset bundle lookup against the game's data, after
 * MainScene.Ensure runs in the constructor.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game's data as the game reads it: the word list, bundle lookup.
[Collection("game")]
public class DataTests
{
    public DataTests() { MainScene.Ensure(); }

    [Fact]
    public void WordListDetectsAndMasksSensitiveWords()
    {
        // DetectIllegalWords maps each match's start index to its length: "idiot" starts at 4 with
        // length 5, and "笨蛋" starts at 10. Filter masks every matched character and leaves spaces
        // and other words alone.
        var found = IllegalWordDetection.DetectIllegalWords("you idiot 笨蛋");
        Assert.Equal(new[] { 4, 10 }, found.Keys.OrderBy(k => k).ToArray());
        Assert.Equal(5, found[4]);
        Assert.Equal("you ***** ** ok", IllegalWordDetection.Filter("you idiot 笨蛋 ok", "*"));
        Assert.Empty(IllegalWordDetection.DetectIllegalWords("无名"));
    }

    [Fact]
    public void AssetsAreFoundThroughTheirFolderAndUnknownPathsLogAnError()
    {
        var sprite = UAssets.LoadAsset<Sprite>("Assets/Images/avatar_v2/avatar_0.jpg");
        Assert.NotNull(sprite);
        var log = new StringWriter();
        var stderr = Console.Error;
        // The missing-asset error goes to standard error, so it is captured here and restored in
        // finally even if the assertion fails.
        Console.SetError(log);
        try { Assert.Null(UAssets.LoadAsset<Sprite>("Assets/Nowhere/x.png")); }
        finally { Console.SetError(stderr); }
        Assert.Contains("Can not find bundleName by assetPath = Assets/Nowhere/x.png", log.ToString());
    }
}
