/*
 * Exercises UI components (pooled lists, game events, actors, status control, sprite and tween
 * animations, scroll pulls and buttons) by building small GameObject trees in code. Their
 * serialized fields are filled by name through Lib.Set, and time is driven with Player frames or
 * seconds. Many setups keep the root inactive until fields and listeners are in place, so Awake
 * and OnEnable run on a finished object. Prefab-based tests check that persistent calls still act
 * on the clone's own children after Instantiate. Each test destroys what it made, since the test
 * classes share one game state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CynoVik;
using UAnimation;
using ULocalization;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Xunit;

#pragma warning disable 612, 618

// Dynamic lists, events and inspector state, small components.
[Collection("game")]
public class LibraryPartsTests
{
    public LibraryPartsTests() { Lib.Ensure(); }

    /// <summary>
    /// Sizes the RectTransform on the node Lib.Node returns; the lists and scroll views below take
    /// their visible area from these sizes.
    /// </summary>
    static RectTransform Rect(string name, Transform parent, float w, float h)
    {
        var rt = Lib.Node(name, parent).GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(w, h);
        return rt;
    }
    /// <summary>
    /// Sprites without a texture, named so a test can tell which frame or state is shown by name
    /// alone.
    /// </summary>
    static Sprite Sprite(string name) { var s = UnityEngine.Sprite.Create(null, new Rect(0, 0, 1, 1), Vector2.zero); s.name = name; return s; }
    /// <summary>
    /// The event is built as a persistent call with a bound bool argument, the form inspector
    /// entries take, which is what the prefab tests expect to survive Instantiate.
    /// </summary>
    static UnityEvent SetActive(GameObject go, bool value)
    {
        var e = new UnityEvent();
        e.AddPersistentListener((UnityAction<bool>)go.SetActive, value);
        return e;
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DynamicList_ShowsVisibleRows_RecyclesThemThroughThePool_RefreshesChangedRows(bool horizontal)
    {
        // The root stays inactive until the ScrollRect, layout group, list view and pool are
        // attached and wired, so no layout runs on a half-built list.
        var root = Rect("List", null, 300, 300).gameObject;
        root.SetActive(false);
        var scroll = root.AddComponent<ScrollRect>();
        var content = Rect("Content", Rect("Viewport", root.transform, 300, 300), 0, 0);
        // Vertical content is anchored to the top edge with its pivot at the top. Horizontal
        // content is anchored to the left edge and stretched in height. Either way, items grow
        // away from the start.
        content.anchorMin = horizontal ? Vector2.zero : new Vector2(0, 1);
        content.anchorMax = horizontal ? new Vector2(0, 1) : new Vector2(1, 1);
        content.pivot = horizontal ? new Vector2(0, 0.5f) : new Vector2(0.5f, 1);
        if (horizontal) content.gameObject.AddComponent<HorizontalLayoutGroup>(); else content.gameObject.AddComponent<VerticalLayoutGroup>();
        scroll.viewport = (RectTransform)content.parent;
        scroll.content = content;
        scroll.horizontal = horizontal;
        scroll.vertical = !horizontal;
        if (horizontal) root.AddComponent<UIHorizontalDynamicListView>(); else root.AddComponent<UIVerticalDynamicListView>();
        var list = root.AddComponent<CommonPoolList>();
        root.SetActive(true);
        int made = 0;
        var mark = "";
        var data = Enumerable.Range(0, 20).Cast<object>().ToList();
        // onNew is the only place rows are created, and made counts each call. onRefresh writes
        // the data followed by mark. It gives item 0 a preferred size of 250 on both axes, while
        // the others get -1, which a LayoutElement treats as no preference.
        list.Setup(new CommonPoolList.Config {
            minItemSize = 100, data = data,
            onNew = () => { made++; var go = Lib.Node("Row"); go.AddComponent<LayoutElement>(); return go.AddComponent<Text>().gameObject; },
            onRefresh = (go, d) => { go.GetComponent<Text>().text = d + mark; var e = go.GetComponent<LayoutElement>(); e.preferredWidth = e.preferredHeight = Equals(d, 0) ? 250 : -1; } });
        // Reads, in order, the text of the item container's children that are active.
        Func<string> rows = () => string.Join(" ", list.dynamicList.itemContainer.Cast<Transform>()
            .Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<Text>().text));
        Player.RunFrames(3);
        Assert.Equal("0 1 2", rows());
        // progress 1 scrolls to the end, where the last three of the twenty items show.
        list.dynamicList.progress = 1;
        Player.RunFrames(3);
        Assert.Equal("17 18 19", rows());
        var changed = data.ToArray();
        changed[18] = "new";
        // UpdateDatas takes the changed array, and after two frames the row shown for index 18
        // reads new.
        list.UpdateDatas(changed);
        Player.RunFrames(2);
        Assert.Equal("17 new 19", rows());
        mark = "*";
        // mark is now "*", but only row 17 is marked dirty, so only it gains the star. made
        // staying at 3 shows that scrolling across twenty items reused the same three rows.
        list.dynamicList.MarkItemDirty(17);
        Player.RunFrames(2);
        Assert.Equal("17* new 19", rows());
        Assert.Equal(3, made);
        // Row 0 (250 high, measured when it was shown) keeps its size when data is inserted before it.
        list.dynamicList.InsertDataFront(new object[] { "a" });
        list.dynamicList.InsertData(1, new object[] { "b" });
        // After a is inserted at the front and b at index 1, going back to the start shows a, b
        // and the old item 0. UpdateIfDirty refreshes all three without waiting a frame, so all
        // three carry the star.
        list.dynamicList.progress = 0;
        list.dynamicList.UpdateIfDirty();
        Assert.Equal("a* b* 0*", rows());
        UnityEngine.Object.Destroy(root);
    }

    [Fact]
    public void GameEvents_FireToRegisteredReceivers_PersistentAndRuntimeCalls()
    {
        // The root stays inactive so the manager, firer and receiver start together once the
        // receiver's event name and calls are set.
        var root = Lib.Node("GameEvents");
        root.SetActive(false);
        root.AddComponent<GameEventManager>();
        var firer = root.AddComponent<GameEventFirer>();
        var receiver = Lib.Node("Receiver", root.transform).AddComponent<GameEventReceiver>();
        receiver.eventName = "win";
        var mark = Lib.Node("Mark", root.transform);
        mark.SetActive(false);
        // The persistent call shows Mark and the runtime listener counts, so one Fire checks both
        // kinds of call.
        receiver.onFire = SetActive(mark, true);
        int runtime = 0;
        receiver.onFire.AddListener(() => runtime++);
        root.SetActive(true);
        firer.Fire("win");
        Assert.True(mark.activeSelf);
        Assert.Equal(1, runtime);
        // Destroy takes effect at the end of the frame, hence the frame run before firing again. A
        // destroyed receiver must no longer be reached, so runtime stays 1.
        UnityEngine.Object.Destroy(receiver.gameObject);
        Player.RunFrames(1);
        firer.Fire("win");
        Assert.Equal(1, runtime);
        UnityEngine.Object.Destroy(root);
    }

    /// <summary>
    /// Builds an action entry the way the inspector stores one: id, type, one persistent call, an
    /// empty event list, and optionally one event of type on holding onCall, added through
    /// EnsureEvent.
    /// </summary>
    static Actor.ActionEntry Entry(string id, Actor.ActionType type, FunctionPersistent call, Actor.ActionEventType? on = null, FunctionPersistent onCall = null)
    {
        var entry = new Actor.ActionEntry();
        Lib.Set(entry, "_actionID", id);
        Lib.Set(entry, "_type", type);
        var calls = new FunctionGroupPersistent();
        calls.Add(call);
        Lib.Set(entry, "_persistentCalls", calls);
        Lib.Set(entry, "_events", new List<Actor.ActionEvent>());
        if (on != null) entry.EnsureEvent(on.Value).persistentCalls.Add(onCall);
        return entry;
    }

    [Fact]
    public void ActorAndEventFirer_InvokeTheirPersistentCallsAfterInstantiate_ThenRuntimeListeners()
    {
        // Every call targets children of the prefab, so the assertions on the clone's Open, Closed
        // and Label show that the calls were carried over to the clone.
        var prefab = Lib.Prefab(go =>
        {
            var open = Lib.Node("Open", go.transform);
            var closed = Lib.Node("Closed", go.transform);
            open.SetActive(false);
            closed.SetActive(false);
            var label = Lib.Node("Label", go.transform).AddComponent<Text>();
            Lib.Set(go.AddComponent<Actor>(), "_actions", new List<Actor.ActionEntry> {
                Entry("open", Actor.ActionType.Status, Lib.Call(open, "SetActive", true), Actor.ActionEventType.OnDeactive, Lib.Call(open, "SetActive", false)),
                Entry("close", Actor.ActionType.Status, Lib.Call(closed, "SetActive", true), Actor.ActionEventType.OnDeactive, Lib.Call(closed, "SetActive", false)),
                Entry("ping", Actor.ActionType.Event, Lib.Call(label, "set_text", "pinged")) });
            go.AddComponent<EventFirer>().events.EnsureEntry("hit").persistentCalls.Add(Lib.Call(label, "set_text", "hit"));
        });
        var clone = UnityEngine.Object.Instantiate(prefab);
        var actor = clone.GetComponent<Actor>();
        var log = new List<string>();
        actor.AddListener("open", Actor.ActionEventType.OnActive, () => log.Add("open on"));
        actor.AddActionListener("ping", () => log.Add("ping"));
        Func<string, bool> shown = n => clone.transform.Find(n).gameObject.activeSelf;
        var text = clone.GetComponentInChildren<Text>();
        // Status actions replace one another. Acting close runs open's OnDeactive call and hides
        // Open while Closed shows, and the final open hides Closed the same way.
        actor.Act("open");
        Assert.True(shown("Open"));
        actor.Act("close");
        Assert.False(shown("Open"));
        Assert.True(shown("Closed"));
        // An Event action runs its calls without becoming the current status, so actionID is still
        // close afterwards.
        actor.Act("ping");
        Assert.Equal("pinged", text.text);
        Assert.Equal("close", actor.actionID);
        actor.Act("open");
        Assert.False(shown("Closed"));
        // open's OnActive listener fires each time open is acted, so it is logged on both sides of
        // ping.
        Assert.Equal(new[] { "open on", "ping", "open on" }, log);

        var firer = clone.GetComponent<EventFirer>();
        // onCall logs the label text when fired. It reads hit, so the entry's persistent call had
        // already set the text before onCall ran.
        firer.events.FindEntry("hit").onCall = () => log.Add(text.text);
        firer.Fire("hit");
        Assert.Equal("hit", log.Last());
        UnityEngine.Object.Destroy(clone);
    }

    [Fact]
    public void StatusControl_KeepsItsInspectorDataThroughInstantiate()
    {
        // on shows Mark on Enter and hides it on Leave. off has no entries in the prefab, so its
        // Enter entry is created on the clone by EnsureEntry.
        var prefab = Lib.Prefab(go =>
        {
            var mark = Lib.Node("Mark", go.transform);
            mark.SetActive(false);
            var on = new UIStatusControl.Status();
            Lib.Set(on, "_name", "on");
            Lib.Set(on.EnsureEntry(UIStatusControl.StatusEventType.Enter), "_event", SetActive(mark, true));
            Lib.Set(on.EnsureEntry(UIStatusControl.StatusEventType.Leave), "_event", SetActive(mark, false));
            var off = new UIStatusControl.Status();
            Lib.Set(off, "_name", "off");
            Lib.Set(go.AddComponent<UIStatusControl>(), "_statusList", new List<UIStatusControl.Status> { on, off });
        });
        var clone = UnityEngine.Object.Instantiate(prefab);
        var status = clone.GetComponent<UIStatusControl>();
        var mark = clone.transform.Find("Mark").gameObject;
        int entered = 0;
        status.GetStatus("off").EnsureEntry(UIStatusControl.StatusEventType.Enter).evt.AddListener(() => entered++);
        // Switching from on to off runs on's Leave, hiding Mark, and off's Enter, counted once. A
        // name not in the list throws.
        status.status = "on";
        Assert.True(mark.activeSelf);
        status.status = "off";
        Assert.False(mark.activeSelf);
        Assert.Equal(1, entered); // an entry made at run time
        Assert.Throws<Exception>(() => status.status = "none");
        UnityEngine.Object.Destroy(clone);
    }

    /// <summary>
    /// At 10 frames per second, each sprite holds for a tenth of a second. Loop wraps from 2 back
    /// to 0, PingPong turns at 2, Clamp stops on 2 and stays shown, and Once stops and hides the
    /// image. Across the four cases, only Once raises onCompleted.
    /// </summary>
    [Theory]
    [InlineData(SpriteAnimation.PlayMode.Loop, "0 1 2 0 1", true)]
    [InlineData(SpriteAnimation.PlayMode.PingPong, "0 1 2 1 0", true)]
    [InlineData(SpriteAnimation.PlayMode.Clamp, "0 1 2", true)]
    [InlineData(SpriteAnimation.PlayMode.Once, "0 1 2", false)]
    public void SpriteAnimation_PlaysItsSequenceByMode(SpriteAnimation.PlayMode mode, string frames, bool visibleAfter)
    {
        var seq = ScriptableObject.CreateInstance<SpriteSequence>();
        seq.name = "walk";
        seq.AddSprites(new List<Sprite> { Sprite("0"), Sprite("1"), Sprite("2") });
        var go = Lib.Node("SpriteAnimation");
        go.SetActive(false);
        var image = go.AddComponent<Image>();
        var anim = go.AddComponent<SpriteAnimation>();
        Lib.Set(anim, "_sequences", new List<SpriteSequence> { seq });
        Lib.Set(anim, "_frameCountPerSeconds", 10);
        bool completed = false;
        anim.onCompleted.AddListener(() => completed = true);
        go.SetActive(true);
        // play restarts the named sequence and records each change of sprite, stopping at count
        // names or after 40 frames. Clamp and Once stop changing at 2, so they end with three
        // names.
        Func<int, string> play = count =>
        {
            anim.Play("walk", mode);
            var seen = new List<string> { image.sprite.name };
            for (int i = 0; i < 40 && seen.Count < count; i++)
            {
                Player.RunFrames(1);
                if (image.sprite.name != seen.Last()) seen.Add(image.sprite.name);
            }
            return string.Join(" ", seen);
        };
        Assert.Equal(frames, play(5));
        Assert.Equal(visibleAfter, image.enabled);
        Assert.Equal(!visibleAfter, completed);
        // After waiting until the ping-pong run reaches 2 and comes back to 1, Play is called
        // again and must start from 0 rather than continue the reverse.
        if (mode == SpriteAnimation.PlayMode.PingPong)
        {
            Player.RunUntil(() => image.sprite.name == "2", 2);
            Player.RunUntil(() => image.sprite.name == "1", 2); // on the way back, played again
            Assert.Equal("0 1 2", play(3));
        }
        UnityEngine.Object.Destroy(go);
    }

    /// <summary>
    /// With two sprites and 0.4 seconds per loop, the image alternates a, b, a, b within 30 frames.
    /// </summary>
    [Fact]
    public void Loops_ImageAnimationCyclesItsSprites_LoadingViewSpinsWhileShown()
    {
        var go = Lib.Node("ImageAnimation");
        go.SetActive(false);
        var image = go.AddComponent<Image>();
        var anim = go.AddComponent<ImageAnimation>();
        anim.sprites = new List<Sprite> { Sprite("a"), Sprite("b") };
        anim.timePerLoop = 0.4f;
        go.SetActive(true);
        var seen = new List<string> { image.sprite.name };
        for (int i = 0; i < 30; i++) { Player.RunFrames(1); if (image.sprite.name != seen.Last()) seen.Add(image.sprite.name); }
        Assert.StartsWith("a b a b", string.Join(" ", seen));
        UnityEngine.Object.Destroy(go);

        var icon = Lib.Get<Transform>(LoadingView.Instance, "_icon");
        LoadingView.Show();
        // The loading icon's z rotation grows by 20 to 60 degrees over 0.2 seconds, that is 100 to
        // 300 degrees a second while shown.
        Player.RunFor(0.2f);
        var first = icon.localRotation.eulerAngles.z;
        Player.RunFor(0.2f);
        Assert.InRange(icon.localRotation.eulerAngles.z - first, 20f, 60f);
        LoadingView.Hide();
        Assert.False(LoadingView.Instance.gameObject.activeSelf);
    }

    /// <summary>
    /// The times add up. At 0.15 s the 0.3 s delay has not fired and the mask has turned
    /// raycastTarget on. At 0.45 s the delay has fired once and the twirl is mid-sweep. At 1.15 s
    /// the one-second mask has ended, restoring false, and the twirl has reached 360 and disabled
    /// itself. PlayBack then sweeps back to 0 within 1.2 s.
    /// </summary>
    [Fact]
    public void Timed_TouchMaskBlocksForItsDuration_DelayExecuteFiresAfterItsDelay_CameraTwirlSweeps()
    {
        var go = Lib.Node("TouchMask");
        var image = go.AddComponent<Image>();
        image.raycastTarget = false;
        go.AddComponent<TouchMask>().KeepUnTouchable(1);
        var delay = go.AddComponent<DelayExecute>();
        delay.delay = 0.3f;
        int fired = 0;
        delay.evt.AddListener(() => fired++);
        delay.Execute();
        var twirl = go.AddComponent<Twirl>();
        var cam = go.AddComponent<CameraAnim>();
        // One frame first shows that the twirl starts disabled; cam.Play is what enables it.
        Player.RunFrames(1);
        Assert.False(twirl.enabled);
        cam.Play();
        Assert.True(twirl.enabled);
        Player.RunFor(0.15f);
        Assert.Equal(0, fired);
        Assert.True(image.raycastTarget);
        Player.RunFor(0.3f);
        Assert.Equal(1, fired);
        Assert.InRange(twirl.angle, 60f, 300f);
        Player.RunFor(0.7f);
        Assert.False(image.raycastTarget);
        Assert.False(twirl.enabled);
        Assert.Equal(360f, twirl.angle);
        cam.PlayBack();
        Player.RunFor(1.2f);
        Assert.Equal(0f, twirl.angle);
        Assert.False(twirl.enabled);
        UnityEngine.Object.Destroy(go);
    }

    [Fact]
    public void ReplayBeginAnim_ShowsWhoseReplay_ThenFadesAndHides()
    {
        // Scales the description from 4x down to normal size over 0.3 s. The player's single key,
        // in, is also its default animation.
        var scale = ScriptableObject.CreateInstance<TweenScaleAnimation>();
        scale.from = new Vector3(4, 4, 1);
        scale.to = Vector3.one;
        scale.duration = 0.3f;
        var prefab = Lib.Prefab(go =>
        {
            go.AddComponent<Image>();
            var des = Lib.Node("Des", go.transform);
            des.AddComponent<Text>();
            var player = des.AddComponent<TweenAnimationPlayer>();
            var bunch = new TweenAnimationBunch();
            Lib.Set(bunch, "_animations", new List<TweenAnimationBase> { scale });
            Lib.Set(player, "_defaultAnimation", "in");
            Lib.Set(player, "_keys", new List<string> { "in" });
            Lib.Set(player, "_bunches", new List<TweenAnimationBunch> { bunch });
            Lib.Set(go.AddComponent<ReplayBeginAnim>(), "_des", des.GetComponent<Text>());
        });
        var clone = UnityEngine.Object.Instantiate(prefab);
        clone.SetActive(false);
        var text = clone.GetComponentInChildren<Text>(true);
        // replayUserName is static on GameController, and Play builds the text from it: the
        // localized replay_from value, a newline, then Bob.
        GameController.replayUserName = "Bob";
        clone.GetComponent<ReplayBeginAnim>().Play();
        Assert.Equal(Localize.GetValue("replay_from") + "\nBob", text.text);
        Assert.False(text.gameObject.activeSelf);
        // Right after Play the description is hidden and the background sits at alpha 0.7. The
        // description shows within 1.2 s, then both fade to alpha 0 and the clone deactivates
        // itself.
        Assert.Equal(0.7f, clone.GetComponent<Image>().color.a);
        Player.RunFor(1.2f);
        Assert.True(text.gameObject.activeSelf);
        Assert.True(Player.RunUntil(() => !clone.activeSelf, 3));
        Assert.Equal(0f, text.color.a);
        Assert.Equal(0f, clone.GetComponent<Image>().color.a);
        UnityEngine.Object.Destroy(clone);
    }

    [Fact]
    public void UIEffect_KeywordsFromItsGroupOrItself_CachedMaterial()
    {
        var group = Lib.Node("EffectGroup").AddComponent<UIEffectGroup>();
        var child = Lib.Node("Icon", group.transform);
        child.AddComponent<Image>();
        var fx = child.AddComponent<UIEffect>();
        fx.enableGlow = true;
        var material = new Material(Shader.Find("UI/Default"));
        // While the group is enabled but has no flags set, the child's own glow is not applied, so
        // the source material comes back unchanged.
        Assert.Same(material, fx.GetModifiedMaterial(material));
        // Turning grey on in the group gives a material using UI/Default-Advanced with the UI_GREY
        // keyword. It is cached, so FindMaterial and a second GetModifiedMaterial return the same
        // instance.
        group.enableGrey = true;
        var grey = fx.GetModifiedMaterial(material);
        Assert.Same(grey, fx.FindMaterial(new List<string> { "UI_GREY" }, material));
        Assert.Equal("UI/Default-Advanced", grey.shader.name);
        Assert.Same(grey, fx.GetModifiedMaterial(material));
        // With the group disabled, the effect falls back to its own enableGlow and returns the
        // UI_GLOW material.
        group.enabled = false;
        Assert.Same(fx.GetModifiedMaterial(material), fx.FindMaterial(new List<string> { "UI_GLOW" }, material));
        UnityEngine.Object.Destroy(group.gameObject);
    }

    /// <summary>
    /// Builds a 300-high viewport over 900-high content that scrolls only vertically. T is added
    /// first and the ScrollRect is then looked up on the root, which the test relies on T
    /// providing.
    /// </summary>
    ScrollRect Scroll<T>(string name) where T : Component
    {
        var root = Rect(name, null, 300, 300).gameObject;
        root.SetActive(false);
        var pull = root.AddComponent<T>();
        var scroll = root.GetComponent<ScrollRect>();
        scroll.viewport = Rect("Viewport", root.transform, 300, 300);
        scroll.content = Rect("Content", scroll.viewport, 0, 900);
        scroll.content.anchorMin = new Vector2(0, 1);
        scroll.content.anchorMax = new Vector2(1, 1);
        scroll.content.pivot = new Vector2(0.5f, 1);
        scroll.horizontal = false;
        root.SetActive(true);
        return scroll;
    }

    [Fact]
    public void PullRequests_DragPastAnEndAsksForMoreOnce_UntilTheRequestEnds()
    {
        // Dragging up by 900 passes the bottom end and asks for the next page once. The second
        // drag raises no second request while the scroll is held in Clamped. After EndRequest it
        // returns to Elastic, and a long drag the other way asks for the previous page.
        var pull = (PullRequest)Scroll<PullRequest>("PullRequest");
        var log = new List<string>();
        pull.onBeginRequestNext.AddListener(() => log.Add("next"));
        pull.onBeginRequestPre.AddListener(() => log.Add("pre"));
        Assert.True(Lib.Touch("PullRequest [drag]", 0, 900));
        Assert.True(Lib.Touch("PullRequest [drag]", 0, 900));
        Assert.Equal(ScrollRect.MovementType.Clamped, pull.movementType);
        pull.EndRequest();
        Assert.True(Player.RunUntil(() => pull.movementType == ScrollRect.MovementType.Elastic, 5));
        Lib.Touch("PullRequest [drag]", 0, -1500);
        Assert.Equal(new[] { "next", "pre" }, log);

        var list = Scroll<PullRequestList>("PullList").GetComponent<PullRequestList>();
        list.onRequestContent = new PullRequestEvent();
        list.onRequestContent.AddListener(d => log.Add(d.ToString()));
        Lib.Touch("PullList [drag]", 0, 700); // moves 560: the drag starts one step in
        Lib.Touch("PullList [drag]", 0, -1300);
        // After Deactive the list raises nothing, so the third drag adds no entry. Behind answers
        // the upward drag and Front the downward one.
        list.Deactive();
        Lib.Touch("PullList [drag]", 0, -1300);
        Assert.Equal(new[] { "next", "pre", "Behind", "Front" }, log);
        UnityEngine.Object.Destroy(pull.gameObject);
        UnityEngine.Object.Destroy(list.gameObject);
    }

    [Fact]
    public void Buttons_ClickableButton2SAndToggleButton_AnswerTaps()
    {
        // clicks adds 1 for the Clickable tap and 10 for the Button2S button. It reaches 11 only
        // if the tap on the disabled button did nothing.
        int clicks = 0;
        var clickable = Lib.Node("Clickable");
        clickable.AddComponent<Clickable>().onClick = () => clicks++;
        Assert.True(Lib.Touch("Clickable [tap]"));
        var b2 = Lib.Node("Button2S").AddComponent<Button2S>();
        var image = b2.gameObject.AddComponent<Image>();
        b2.gameObject.AddComponent<Button>().onClick.AddListener(() => clicks += 10);
        b2.sprite_normal = Sprite("normal");
        b2.sprite_disable = Sprite("disable");
        // disable swaps the image between the two sprites at once, without waiting a frame.
        b2.disable = true;
        Assert.Equal("disable", image.sprite.name);
        Lib.Touch("Button2S [button] [disabled]");
        b2.disable = false;
        Assert.Equal("normal", image.sprite.name);
        Lib.Touch("Button2S [button]");
        Assert.Equal(11, clicks);

        var root = Lib.Node("Toggle");
        // The toggle stays inactive until its knob, texts, positions and colours are set, then
        // starts on. After 0.4 s the knob sits at the on position (40, 0), the background is
        // green, and onAction has already logged on.
        root.SetActive(false);
        root.AddComponent<Image>();
        root.AddComponent<Button>();
        var toggle = root.AddComponent<ToggleButton>();
        var knob = Lib.Node("Knob", root.transform).AddComponent<Image>();
        var onText = Lib.Node("On", root.transform).AddComponent<Text>();
        var offText = Lib.Node("Off", root.transform).AddComponent<Text>();
        var onPos = Rect("OnPos", root.transform, 10, 10);
        onPos.anchoredPosition = new Vector2(40, 0);
        var offPos = Rect("OffPos", root.transform, 10, 10);
        offPos.anchoredPosition = new Vector2(-40, 0);
        Lib.Set(toggle, "_toggle", knob);
        Lib.Set(toggle, "_onText", onText);
        Lib.Set(toggle, "_offText", offText);
        Lib.Set(toggle, "onPosition", onPos);
        Lib.Set(toggle, "offPosition", offPos);
        Lib.Set(toggle, "_onColor", Color.green);
        Lib.Set(toggle, "_offColor", Color.red);
        var log = new List<string>();
        toggle.onAction.AddListener(() => log.Add("on"));
        toggle.offAction.AddListener(() => log.Add("off"));
        root.SetActive(true);
        Player.RunFor(0.4f);
        Assert.Equal(new Vector2(40, 0), knob.rectTransform.anchoredPosition);
        Assert.Equal(Color.green, root.GetComponent<Image>().color);
        // A tap turns it off: the knob moves to (-40, 0), the colour turns red and the texts swap,
        // with offAction logged after the starting on.
        Lib.Touch("Toggle [button]");
        Player.RunFor(0.4f);
        Assert.False(toggle.isOn);
        Assert.Equal(new Vector2(-40, 0), knob.rectTransform.anchoredPosition);
        Assert.Equal(Color.red, root.GetComponent<Image>().color);
        Assert.False(onText.gameObject.activeSelf);
        Assert.True(offText.gameObject.activeSelf);
        Assert.Equal(new[] { "on", "off" }, log);
        foreach (var go in new[] { clickable, b2.gameObject, root }) UnityEngine.Object.Destroy(go);
    }
}
