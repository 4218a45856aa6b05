/*
 * Tests for a tween library and a localization library, run with xUnit against UnityEngine
 * objects. Each test builds nodes or prefabs through the Lib helpers and starts tweens or players.
 * It then advances time with Player.RunFor, RunUntil or RunFrames and asserts transforms, colors,
 * event order or text. TweenTests covers the fluent Tween builder, its modes, matrix spaces and
 * inverse play, the serialized player components and eases. LocalizeTests loads CSV tables from an
 * in-memory dictionary and checks fallback, formatting and the UI label. Both classes share the
 * "game" collection, so xUnit runs their tests one after another rather than in parallel.
 */
using System;
using System.Collections.Generic;
using UAnimation;
using ULocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

#pragma warning disable 612, 618 // the animation assets are marked obsolete by the game

// Tweens, their players, components and eases.
[Collection("game")]
public class TweenTests
{
    /// <summary>
    /// Lib.Ensure runs before every test, because xUnit builds a new instance of the class for each
    /// test.
    /// </summary>
    public TweenTests() { Lib.Ensure(); }

    /// <summary>
    /// Compares the three components pairwise with a tolerance of 0.01, so matrix-mapped positions
    /// with float rounding still match.
    /// </summary>
    static void Near(Vector3 e, Vector3 a) { Assert.Equal(new[] { e.x, e.y, e.z }, new[] { a.x, a.y, a.z }, (x, y) => Math.Abs(x - y) < 0.01f); }

    [Fact]
    public void Tween_MovesScalesRotatesFades_AfterDelay_WithStartEventAndCompletion()
    {
        // Nothing moves during the 0.2 s delay, so after 0.1 s the position is still zero and no
        // callback has fired.
        var go = Lib.Node("Tweened");
        var image = go.AddComponent<Image>();
        var log = new List<string>();
        // The event at 0.15 s is expected to fire after OnStart and before the completion
        // callback, which gives the exact order start, event, done.
        Tween.Make(go).MoveTo(new Vector3(10, 20, 0)).ScaleTo(new Vector3(2, 2, 1)).RotateTo(new Vector3(0, 0, 90)).AlphaTo(1, 0.25f)
            .Duration(0.3f).Delay(0.2f).OnStart(() => log.Add("start")).AddEvent(0.15f, () => log.Add("event")).Go(() => log.Add("done"));
        Player.RunFor(0.1f);
        Assert.Equal(Vector3.zero, go.transform.localPosition);
        Assert.Empty(log);
        Assert.True(Player.RunUntil(() => log.Contains("done"), 2));
        Assert.Equal(new[] { "start", "event", "done" }, log);
        Assert.Equal(new Vector3(10, 20, 0), go.transform.localPosition);
        Assert.Equal(new Vector3(2, 2, 1), go.transform.localScale);
        Assert.Equal(90f, go.transform.localRotation.eulerAngles.z, 2);
        Assert.Equal(0.25f, image.color.a);
        // After completion the node should have no animation attached.
        Assert.Null(Tween.GetAnimation(go));
        UnityEngine.Object.Destroy(go);
    }

    /// <summary>
    /// Each case sets normalized time 1.25 on a 0 to 10 tween: Normal clamps to 10 and stops, Loop
    /// wraps to 0.25 giving 2.5, PingPong reflects to 0.75 giving 7.5, and Clamp holds 10 but stays
    /// alive.
    /// </summary>
    [Theory]
    [InlineData(TweenMode.Normal, 10f, false)]
    [InlineData(TweenMode.Loop, 2.5f, true)]
    [InlineData(TweenMode.PingPong, 7.5f, true)]
    [InlineData(TweenMode.Clamp, 10f, true)]
    public void Modes_MapTimePastTheEnd_OnlyNormalFinishes(TweenMode mode, float value, bool keepsRunning)
    {
        var go = Lib.Node("Mode");
        float v = -1;
        var tween = Tween.Make(go).ValueTo(0, 10, x => v = x).Mode(mode).Duration(0.2f).Go();
        tween.SetNormalizedTime(1.25f);
        Assert.Equal(value, v, 3);
        Player.RunFor(0.5f);
        // The tween's bool conversion is expected to be false once a Normal tween has finished and
        // true while the other modes keep running.
        Assert.Equal(keepsRunning, (bool)tween);
        UnityEngine.Object.Destroy(go);
    }

    [Fact]
    public void GoInverse_RunsBackToTheStart_MatricesMapTargetsFromAnotherSpace()
    {
        // Parent sits at x 10, and Space is at x 100 with scale 2. A target given in Space maps to
        // world as 100 + 2·p, so (1,2,0) becomes (102,4,0).
        var parent = Lib.Node("Parent");
        parent.transform.localPosition = new Vector3(10, 0, 0);
        var space = Lib.Node("Space");
        space.transform.localPosition = new Vector3(100, 0, 0);
        space.transform.localScale = new Vector3(2, 2, 2);
        var inSpace = Lib.Node("InSpace", parent.transform);
        var inWorld = Lib.Node("InWorld", parent.transform);
        var back = Lib.Node("Back");
        back.transform.localPosition = new Vector3(3, 0, 0);
        int done = 0;
        Tween.Make(inSpace).SetMatrixSpace(space.transform).MoveTo(new Vector3(1, 2, 0)).Duration(0.2f).Go(() => done++);
        // SetMatrixWorld treats 15 as a world x, so under the parent at 10 the expected local x is
        // 5.
        Tween.Make(inWorld).SetMatrixWorld().MoveTo(new Vector3(15, 0, 0)).Duration(0.2f).Go(() => done++);
        // Back starts at x 3 and moves by 6. GoInverse puts it at the end, x 9, right away, then
        // runs it back to 3.
        Tween.Make(back).Move(new Vector3(6, 0, 0)).Duration(0.2f).OnCompleted(() => done++).GoInverse();
        Assert.Equal(new Vector3(9, 0, 0), back.transform.localPosition);
        var again = Lib.Node("Again", parent.transform);
        // Go followed at once by GoInverse must map the target through Space only once, or the
        // position would be mapped twice.
        Tween.Make(again).SetMatrixSpace(space.transform).MoveTo(new Vector3(1, 2, 0)).Duration(0.2f).Go().GoInverse();
        Near(new Vector3(102, 4, 0), again.transform.position); // mapped once, not once per Go
        var scaled = Lib.Node("Scaled", parent.transform);
        // Scale (1,1,1) in a space scaled by 2 gives (2,2,2). The x 100 offset of Space is not
        // added, because a scale maps as a vector.
        Tween.Make(scaled).SetMatrixSpace(space.transform).ScaleTo(Vector3.one, Vector3.one).Duration(0.2f).Go();
        Near(new Vector3(2, 2, 2), scaled.transform.localScale); // a scale maps as a vector: no translation
        // Three tweens count into done, so waiting for 3 means every completion callback has run.
        Assert.True(Player.RunUntil(() => done == 3, 2));
        Near(new Vector3(102, 4, 0), inSpace.transform.position);
        Near(new Vector3(5, 0, 0), inWorld.transform.localPosition);
        Assert.Equal(new Vector3(3, 0, 0), back.transform.localPosition);
        foreach (var o in new[] { parent, space, back }) UnityEngine.Object.Destroy(o);
    }

    /// <summary>
    /// Builds a serialized action of the given type from name/value pairs, so calls must have an
    /// even length. Each method name is looked up by reflection, and its value is stored as that
    /// method's first parameter.
    /// </summary>
    static TweenPlayer.TweenActionSerialized Action(Type type, params object[] calls)
    {
        var action = new TweenPlayer.TweenActionSerialized { type = type };
        for (int i = 0; i < calls.Length; i += 2)
        {
            var f = new TweenPlayer.TweenFunc();
            f.Set(type.GetMethod((string)calls[i]));
            f.GetParam(0).value = calls[i + 1];
            action.AddFunc(f);
        }
        return action;
    }

    [Fact]
    public void TweenPlayer_PlaysItsSerializedActionsAndInheritedData_ForwardAndInverse()
    {
        // The ScaleTo action and the "mid" sender come from a shared data asset, and the player is
        // expected to merge them with its own MoveTo action.
        var data = ScriptableObject.CreateInstance<TweenDataObject>();
        data.tweenData.AddAction(Action(typeof(ScaleTo), "To", new Vector3(3, 3, 1)));
        var sender = new TweenEventSender { time = 0.1f };
        Lib.Set(sender, "_eventName", "mid");
        data.tweenData.AddEventSender(sender);
        var prefab = Lib.Prefab(go =>
        {
            var p = go.AddComponent<TweenPlayer>();
            Lib.Set(p, "_duration", 0.2f);
            Lib.Set(p, "_tweenInheritedData", data);
            // The linear ease is picked by its long name in code form.
            Lib.Set(p, "_ease", new EaseFuncSelector { codeImplements = true, funcLongName = "Assembly-CSharp/UAnimation.Tween+EaseFunc/EaseLinear" });
            p.AddAction(Action(typeof(MoveTo), "From", new Vector3(0, -50, 0), "To", new Vector3(0, 50, 0)));
            var mark = Lib.Node("Mark", go.transform);
            mark.SetActive(false);
            var evt = new TweenPlayer.TweenEventSerialized { time = 0.05f };
            var e = new UnityEvent();
            // A persistent listener survives Instantiate, so the clone's own Mark should be
            // activated by the event at 0.05 s.
            e.AddPersistentListener((UnityAction<bool>)mark.SetActive, true);
            Lib.Set(evt, "_event", e);
            p.AddEvent(evt);
        });
        // The test plays the clone rather than the prefab, so serialized fields and listeners have
        // to carry over through instantiation.
        var clone = UnityEngine.Object.Instantiate(prefab);
        var player = clone.GetComponent<TweenPlayer>();
        var log = new List<string>();
        player.AddEventListener("mid", s => log.Add(s.eventName));
        player.Play();
        Player.RunFor(0.4f);
        Assert.Equal(new Vector3(0, 50, 0), clone.transform.localPosition);
        Assert.Equal(new Vector3(3, 3, 1), clone.transform.localScale);
        Assert.True(clone.transform.Find("Mark").gameObject.activeSelf);
        Assert.Equal(new[] { "mid" }, log);
        // PlayInverse leaves the node at the To position (0,50,0) at once, and 0.4 s later it has
        // run back to From (0,-50,0).
        player.PlayInverse();
        Assert.Equal(new Vector3(0, 50, 0), clone.transform.localPosition);
        Player.RunFor(0.4f);
        Assert.Equal(new Vector3(0, -50, 0), clone.transform.localPosition);
        UnityEngine.Object.Destroy(clone);
    }

    [Fact]
    public void TweenAnimationPlayer_AutoPlaysItsDefaultBunch_AndReportsTheLastAnimationsEnd()
    {
        var move = ScriptableObject.CreateInstance<TweenMoveAnimation>();
        // Both ends are relative, so the move starts from wherever the clone stands: x 5 is set
        // after Instantiate and should end at (5,30,0).
        move.fromMode = move.toMode = RelativeMode.Relative;
        move.to = new Vector3(0, 30, 0);
        move.duration = 0.2f;
        var scale = ScriptableObject.CreateInstance<TweenScaleAnimation>();
        scale.from = Vector3.one;
        scale.to = new Vector3(2, 2, 1);
        // Scale ends at 0.1 + 0.3 = 0.4 s, before the fade's 0.5 s.
        scale.delay = 0.1f;
        scale.duration = 0.3f;
        var fade = ScriptableObject.CreateInstance<TweenFadeAnimation>();
        fade.fromAlpha = 1;
        fade.duration = 0.5f; // ends last, so the bunch's end is reported from the fade
        var prefab = Lib.Prefab(go =>
        {
            go.AddComponent<Image>();
            var p = go.AddComponent<TweenAnimationPlayer>();
            var mark = Lib.Node("Mark", go.transform);
            mark.SetActive(false);
            var bunch = new TweenAnimationBunch { onComplete = new UnityEvent() };
            bunch.onComplete.AddPersistentListener((UnityAction<bool>)mark.SetActive, true);
            Lib.Set(bunch, "_animations", new List<TweenAnimationBase> { move, scale, fade });
            // With autoplay on, the bunch under key "in" is expected to start by itself with no
            // Play call.
            Lib.Set(p, "_autoPlay", true);
            Lib.Set(p, "_defaultAnimation", "in");
            Lib.Set(p, "_keys", new List<string> { "in" });
            Lib.Set(p, "_bunches", new List<TweenAnimationBunch> { bunch });
        });
        var clone = UnityEngine.Object.Instantiate(prefab);
        clone.transform.localPosition = new Vector3(5, 0, 0);
        bool done = false;
        clone.GetComponent<TweenAnimationPlayer>().AddOnCompleteEvent("in", () => done = true);
        Assert.True(Player.RunUntil(() => done, 2));
        Assert.Equal(new Vector3(5, 30, 0), clone.transform.localPosition);
        Assert.Equal(new Vector3(2, 2, 1), clone.transform.localScale);
        // The fade starts at alpha 1, and with its target left at default the image is expected to
        // end fully transparent.
        Assert.Equal(0f, clone.GetComponent<Image>().color.a);
        Assert.True(clone.transform.Find("Mark").gameObject.activeSelf);
        UnityEngine.Object.Destroy(clone);
    }

    [Fact]
    public void TweenAnimationBunches_SharingAnAnimation_EachReportOnlyTheirOwnEnd()
    {
        // The same move asset is reused in two bunches. Move ends at 0.1 s and fade at 0.2 s, so
        // in the second bunch fade is the last to end.
        var move = ScriptableObject.CreateInstance<TweenMoveAnimation>();
        move.duration = 0.1f;
        var fade = ScriptableObject.CreateInstance<TweenFadeAnimation>();
        fade.duration = 0.2f;
        var ends = new List<string>();
        Func<string, TweenAnimationBase[], TweenAnimationBunch> bunch = (name, animations) =>
        {
            var b = new TweenAnimationBunch { onComplete = Lib.Event(() => ends.Add(name)) };
            Lib.Set(b, "_animations", new List<TweenAnimationBase>(animations));
            return b;
        };
        var go = Lib.Node("Bunches");
        go.AddComponent<Image>();
        bunch("move", new[] { move }).Play(go);
        Player.RunFor(0.3f);
        // The first bunch ran for 0.3 s and already reported. If move's end still signalled
        // "move", the list would gain a second entry.
        bunch("both", new TweenAnimationBase[] { move, fade }).Play(go); // move is not this bunch's last
        Player.RunFor(0.4f);
        // Exactly two entries, in this order, show that each bunch reported once and only for its
        // own last animation.
        Assert.Equal(new[] { "move", "both" }, ends);
        UnityEngine.Object.Destroy(go);
    }

    [Fact]
    public void TweenBaseComponents_PlayWithTheirEase_CodeFunctionOrCurveAsset()
    {
        var quad = Lib.Node("MoveTo").AddComponent<TweenMoveTo>();
        quad.position = new Vector3(8, 0, 0);
        quad.time = 1;
        quad.ease = new EaseFuncSelector { codeImplements = true, funcLongName = "Assembly-CSharp/UAnimation.Tween+EaseFunc/EaseInQuad" };
        quad.Play();
        // EaseInQuad at 0.5 gives 0.25, and 0.25 × 8 = 2.
        Tween.GetAnimation(quad.gameObject).SetNormalizedTime(0.5f);
        Assert.Equal(2f, quad.transform.localPosition.x, 3);

        // The "curve_scale" asset gives 1.1 at 0.7, which overshoots 1.
        Assert.Equal(1.1f, CustomEase.GetEaseFunc("curve_scale")(0.7f), 3);
        Assert.Equal(0.3f, CustomEase.GetEaseFunc("no_such_curve")(0.3f)); // a missing curve eases linearly
        Assert.Equal(0.91f, Tween.EaseFunc.EaseInElastic(0.99f), 2); // nears 1 before the end, no snap
        var curve = Lib.Node("Move").AddComponent<TweenMove>();
        curve.delta = new Vector3(10, 0, 0);
        curve.time = 1;
        // The same curve drives TweenMove, so a delta of 10 at time 0.7 reaches 10 × 1.1 = 11.
        curve.ease.curve = CustomEase.loader("curve_scale");
        curve.Play();
        Tween.GetAnimation(curve.gameObject).SetNormalizedTime(0.7f);
        Assert.Equal(11f, curve.transform.localPosition.x, 2);

        var color = Lib.Node("Color").AddComponent<TweenImageColorTo>();
        color.gameObject.AddComponent<Image>();
        // The time field is left at its default here; the test only waits up to 2 s for onComplete
        // and then checks the exact red.
        color.targetColor = Color.red;
        bool done = false;
        color.onComplete = () => done = true;
        color.Play();
        Assert.True(Player.RunUntil(() => done, 2));
        Assert.Equal(Color.red, color.GetComponent<Image>().color);
        foreach (var c in new Component[] { quad, curve, color }) UnityEngine.Object.Destroy(c.gameObject);
    }
}

// Localize with fallback languages, LocalizeModule, LocalizeUIText.
[Collection("game")]
public class LocalizeTests
{
    /// <summary>
    /// German lacks lib_b, and English has CRLF endings, a blank line and a value that contains a
    /// comma. lib_b must therefore come from English, and only the first comma may split key from
    /// value.
    /// </summary>
    static readonly Dictionary<string, string> Files = new Dictionary<string, string> {
        { "Localization/lib/German.csv", "lib_a,Hallo\nlib_fmt,{0} Züge\n" },
        { "Localization/lib/English.csv", "lib_a,Hello\r\nlib_b,Say hi, then go\r\n\r\nlib_fmt,{0} moves\r\n" } };
    /// <summary>
    /// Returns null for any path not in the table, so the French file is always missing.
    /// </summary>
    static TextAsset Loader(string path) { string t; return Files.TryGetValue(path, out t) ? new TextAsset(t) : null; }

    public LocalizeTests()
    {
        Lib.Ensure();
        // Reloads module "lib" before each test, with French first and German then English as
        // fallbacks.
        Localize.Load("lib", "csv", "French", new[] { "German", "English" }, Loader);
    }

    [Fact]
    public void Load_FallsBackPerLanguageAndKey_FormatsArguments()
    {
        // French is missing, so lib_a comes from German even though English also has it.
        Assert.Equal("Hallo", Localize.GetValue("lib_a"));
        Assert.Equal("Say hi, then go", Localize.GetValue("lib_b"));
        Assert.Equal("3 Züge", Localize.GetValue("lib_fmt", 3));
        // A missing key yields an empty string, while an unknown module yields null.
        Assert.Equal("", Localize.GetValue("lib_none"));
        Assert.Equal("", Localize.GetValueFromModule("lib", "lib_none"));
        Assert.Null(Localize.GetValueFromModule("nomodule", "lib_a"));
        // A module with no loadable file in any language is expected to throw a plain Exception.
        Assert.Throws<Exception>(() => Localize.Load("lib_none", "csv", "French", new[] { "Klingon" }, Loader));
    }

    [Fact]
    public void LocalizeUIText_ShowsItsKey_SetByKeyOrByModuleWithArguments()
    {
        var go = Lib.Node("Label");
        // The key is set while the node is inactive, so the text is filled only after activation
        // and one frame.
        go.SetActive(false);
        var text = go.AddComponent<Text>();
        var label = go.AddComponent<LocalizeUIText>();
        Lib.Set(label, "_key", "lib_b");
        go.SetActive(true);
        Player.RunFrames(1);
        Assert.Equal("Say hi, then go", text.text);
        // An unknown key leaves both the key and the shown text unchanged.
        label.Set("lib_missing");
        Assert.Equal("lib_b", label.key);
        Assert.Equal("Say hi, then go", text.text);
        label.Set("lib", "lib_fmt", 12);
        Assert.Equal("12 Züge", text.text);
        // An unknown module likewise keeps the previous text, "12 Züge".
        label.Set("nomodule", "lib_a");
        Assert.Equal("12 Züge", text.text);
        label.Set("lib_a");
        Assert.Equal("Hallo", text.text);
        UnityEngine.Object.Destroy(go);
    }
}
