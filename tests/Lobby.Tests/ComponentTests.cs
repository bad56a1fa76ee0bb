/*
 * Exercises the mobile scene's standalone components under "Components/…" through a Host that runs
 * the lobby and takes scripted commands such as wait, drag, click, call, gui, move and hit. Each
 * test starts a fresh lobby and drives it with commands or with direct calls on a component. It
 * then checks positions, rotations, sizes, colours and logged lines, and ends by asserting that no
 * error line was logged. The first group checks what each component does from the outside. The
 * second group pins down the rules behind those results: the slider follows its item links, the
 * rotation target comes from the axis, and texture scaling samples inside the edges. Small helpers
 * read card positions and arrow states, compare vectors with a tolerance and build grey-level
 * textures.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The components of the mobile scene ("Components/…"), and the rules they rest on.</summary>
public class ComponentTests : LobbyTest
{
    /// <summary>
    /// Scene path of the slider; the card and arrow helpers append child names to it.
    /// </summary>
    const string Slider = "Components/VerticalSlider";

    /// <summary>
    /// Starts a mobile lobby and waits one second, so the scene's start-up has run before a test
    /// reads any component.
    /// </summary>
    Host Mobile()
    {
        Host h = Start("mobile");
        h.Execute("wait 1");
        return h;
    }

    /// <summary>
    /// Local x of the three cards in order. Tests compare it with exact arrays, for example {0,
    /// 480, 1100} when the first card is centred, so a change in card spacing breaks every slider
    /// check.
    /// </summary>
    static float[] CardsX(Host h)
    {
        return new[] { "Item1", "Item2", "Item3" }.Select(n => h.Find(Slider + "/" + n).transform.localPosition.x).ToArray();
    }

    /// <summary>
    /// Active state of the left and right arrows, in that order.
    /// </summary>
    static bool[] Arrows(Host h)
    {
        return new[] { h.Find(Slider + "/arrow_left").activeSelf, h.Find(Slider + "/arrow_right").activeSelf };
    }

    /// <summary>
    /// Compares by distance under 0.01, so float drift from tweens or transform maths does not fail
    /// a test; the message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
    }

    /// <summary>
    /// Builds a w×h texture whose pixel at (x, y) is the grey value(x, y) with alpha 1. The flat
    /// index i maps to x = i % w and y = i / w, which matches SetPixels' row-by-row order: for w =
    /// 5, i = 7 gives (2, 1).
    /// </summary>
    static Texture2D Pixels(int w, int h, System.Func<int, int, float> value)
    {
        Texture2D t = new Texture2D(w, h);
        t.SetPixels(Enumerable.Range(0, w * h).Select(i => { float v = value(i % w, i / w); return new Color(v, v, v, 1f); }).ToArray());
        return t;
    }

    // ---- what each component does ----

    [Fact]
    public void SliderDragArrowsImmediateAndToStart()
    {
        Host h = Mobile();
        VerticalSlider slider = h.Find(Slider).GetComponent<VerticalSlider>();
        // At rest the first card is centred, the second sits 480 to its right and the third at
        // 1100. Only the right arrow shows, and GetNextLeftItem returns an empty string because
        // nothing lies to the left.
        Assert.Equal(new[] { 0f, 480f, 1100f }, CardsX(h));
        Assert.Equal(new[] { false, true }, Arrows(h));
        Assert.Equal(("Item2", ""), (slider.GetNextRightItem(), slider.GetNextLeftItem()));
        h.Execute("drag " + Slider + " -3 0");            // jitter under 5 units
        h.Execute("drag " + Slider + " 20 0");            // past the first card
        // Neither the small drag nor the rightward drag past the first card moves any card.
        Assert.Equal(new[] { 0f, 480f, 1100f }, CardsX(h));

        // A leftward drag of 20 starts the second card's animation. Half a second later every card
        // sits one step left and both arrows show.
        h.Execute("drag " + Slider + " -20 0");
        Assert.True(h.Find(Slider + "/Item2").GetComponent<VerticalSliderItem>().IsAnimating);
        h.Execute("wait 0.5");
        Assert.Equal(new[] { -480f, 0f, 480f }, CardsX(h));
        Assert.Equal(new[] { true, true }, Arrows(h));
        Assert.Equal(("Item3", "Item1"), (slider.GetNextRightItem(), slider.GetNextLeftItem()));
        // Two more leftward drags reach the third card. The last drag tries to go past the end,
        // leaves the third card centred and hides the right arrow.
        h.Execute("drag " + Slider + " -20 0");
        h.Execute("wait 0.5");
        h.Execute("drag " + Slider + " -20 0");           // past the last card
        h.Execute("wait 0.5");
        Assert.Equal(new[] { -1100f, -480f, 0f }, CardsX(h));
        Assert.Equal(new[] { true, false }, Arrows(h));

        // The left arrow animates one step back over half a second. SlideToRightImmediately,
        // SlideToLeftImmediately and ToStart place the cards with no wait; two
        // SlideToLeftImmediately calls cover both steps to the last card.
        h.Execute("click " + Slider + "/arrow_left");
        h.Execute("wait 0.5");
        Assert.Equal(new[] { -480f, 0f, 480f }, CardsX(h));
        h.Execute("call " + Slider + " SlideToRightImmediately");
        Assert.Equal(new[] { 0f, 480f, 1100f }, CardsX(h));
        Assert.Equal(new[] { false, true }, Arrows(h));
        h.Execute("call " + Slider + " SlideToLeftImmediately");
        h.Execute("call " + Slider + " SlideToLeftImmediately");
        Assert.Equal(new[] { -1100f, -480f, 0f }, CardsX(h));
        h.Execute("call " + Slider + " ToStart");
        Assert.Equal(new[] { 0f, 480f, 1100f }, CardsX(h));
        Assert.Equal(new[] { false, true }, Arrows(h));
        Assert.Empty(Errors());
    }

    [Fact]
    public void RecordMotionAndPlayItBack()
    {
        Host h = Mobile();
        Transform obj = h.Find("Components/AnimObj").transform;
        RecordAnimation rec = h.Find("Components/RecordAnimation").GetComponent<RecordAnimation>();
        h.Execute("gui Recording");                        // writing is off: nothing starts
        h.Execute("move Components/AnimObj 5 5");
        h.Execute("wait 0.2");
        // With writing off, pressing Recording starts nothing, so the clip stays empty despite the
        // move.
        Assert.Equal(0f, rec.clip.length);

        // Pressing the button labelled "No write" turns writing on; only after that does Recording
        // start.
        h.Execute("gui No write");
        h.Execute("gui Recording");
        h.Execute("move Components/AnimObj 0 0");
        h.Execute("wait 0.2");
        h.Execute("move Components/AnimObj 10 0");
        h.Execute("wait 0.2");
        h.Execute("move Components/AnimObj 10 20");
        h.Execute("wait 0.2");
        h.Execute("gui Stop");
        // Three 0.2 s waits after recording starts give a clip of about 0.6 s; the range allows
        // for frame timing.
        Assert.InRange(rec.clip.length, 0.6f, 0.7f);

        // Moving the object far away first shows that Play puts the recorded keys back instead of
        // keeping the current position.
        h.Execute("move Components/AnimObj 99 99");
        h.Execute("gui Play");
        h.Execute("wait 0.1");
        // Samples at 0.1, 0.3 and 0.5 s each land just after a recorded move, and the last pose
        // holds once the clip has ended.
        Near(new Vector3(0f, 0f, 0f), obj.localPosition);
        h.Execute("wait 0.2");
        Near(new Vector3(10f, 0f, 0f), obj.localPosition);
        h.Execute("wait 0.2");
        Near(new Vector3(10f, 20f, 0f), obj.localPosition);
        h.Execute("wait 1");
        Near(new Vector3(10f, 20f, 0f), obj.localPosition);
        Assert.Empty(Errors());
    }

    [Fact]
    public void SpinnerTurnsOnItsAxisReversedAndAtOnce()
    {
        Host h = Mobile();
        GameObject sp = h.Find("Components/Spinner");
        TweenRotation360 spin = sp.GetComponent<TweenRotation360>();
        // PlayForward runs the scene's tween. After 0.25 s the factor is about a quarter, and the
        // rotation is −360·factor about Z, so a positive factor turns clockwise.
        h.Execute("call Components/Spinner PlayForward");
        h.Execute("wait 0.25");
        Assert.InRange(spin.tweenFactor, 0.25f, 0.3f);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, -360f * spin.tweenFactor), sp.transform.localRotation), 1);
        // Once finished, the tween disables itself, and a full turn leaves the identity rotation.
        h.Execute("wait 1");
        Assert.False(spin.enabled);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, sp.transform.localRotation), 1);

        spin.isReversed = true;                            // the other way round, on Y
        // Begin restarts the tween with duration 1 on Y. Reversed, the angle is +360·factor, about
        // +86° at a factor of 0.24.
        TweenRotation360.Begin(sp, 1f, TweenRotation360.Axis.Y);
        h.Execute("wait 0.24");
        Assert.InRange(spin.tweenFactor, 0.2f, 0.3f);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 360f * spin.tweenFactor, 0f), sp.transform.localRotation), 1);

        TweenRotation360.Begin(sp, 0f, TweenRotation360.Axis.X); // duration 0: the end pose at once
        Assert.Equal(1f, spin.tweenFactor);
        Assert.False(spin.enabled);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, sp.transform.localRotation), 1);
        Assert.Empty(Errors());
    }

    [Fact]
    public void LabelBackgroundFollowsLabel()
    {
        Host h = Mobile();
        UISprite bg = h.Find("Components/LabelBackground/Background").GetComponent<UISprite>();
        UILabel label = h.Find("Components/LabelBackground/Label").GetComponent<UILabel>();
        // Before any change the background measures 140×34 and sits at the origin.
        Assert.Equal(new[] { 140, 34 }, new[] { bg.width, bg.height });
        Assert.Equal(Vector3.zero, bg.transform.localPosition);   // the left-pivoted label's centre

        label.width = 20;                                   // smaller than the minimum with padding
        label.transform.localPosition = new Vector3(10f, 5f, 0f);
        h.Execute("wait 0.1");
        // The width is clamped to the minimum of 60 and the height stays 34. The position follows
        // the label: a left-pivoted label at x = 10 with width 20 has its centre at 20, which
        // gives (20, 5).
        Assert.Equal(new[] { 60, 34 }, new[] { bg.width, bg.height });
        Near(new Vector3(20f, 5f, 0f), bg.transform.localPosition);
        Assert.Empty(Errors());
    }

    [Fact]
    public void ScaleDownloadedAvatar()
    {
        Host h = Mobile();
        // The avatar download takes time, so the test waits 3 s before it reads the main screen's
        // avatar texture.
        h.Execute("wait 3");
        Texture2D ava = (Texture2D)UIScreenMain.runtime._ava.mainTexture;
        Assert.Equal(new[] { 4, 4 }, new[] { ava.width, ava.height });  // the stand-in's PNG, decoded
        // Scaling a uniform white 4×4 texture to 10×6 gives the requested size and white
        // everywhere, because blends of equal colours stay equal.
        Texture2D big = Image.scaleTexture(ava, 10, 6);
        Assert.Equal(new[] { 10, 6 }, new[] { big.width, big.height });
        Assert.All(big.GetPixels(), c => Assert.Equal(Color.white, c));

        // Column j samples x = j·(5−1)/3, that is 0, 1.333 and 2.667. With grey 0.25·x this gives
        // 0, 0.333 and 0.667, short of the edge value 1.
        Texture2D ramp = Image.scaleTexture(Pixels(5, 3, (x, y) => x * 0.25f), 3, 2);
        Assert.Equal(new[] { 0f, 0.333f, 0.667f }, ramp.GetPixels().Take(3).Select(c => (float)System.Math.Round(c.r, 3)).ToArray());
        Assert.Empty(Errors());
    }

    [Fact]
    public void TransformAndVectorHelpers()
    {
        Host h = Mobile();
        // Raising the Components parent to y = 100 makes world and local positions differ. World y
        // 50 becomes local −50, and MoveLocalPosXY then adds (1, 2), which gives local (8, −48,
        // 3).
        h.Execute("move Components 0 100 0");
        Transform t = h.Find("Components/AnimObj").transform;
        t.ChangePosX(7f);
        t.ChangePosY(50f);
        t.ChangeLocalPosZ(3f);
        t.MoveLocalPosXY(1f, 2f);
        Near(new Vector3(8f, -48f, 3f), t.localPosition);
        // ChangePosXY takes world x and y from the vector and ignores its z. World (1, 101) is
        // local (1, 1), and z stays 3.
        t.ChangePosXY(new Vector3(1f, 101f, 99f));
        Near(new Vector3(1f, 1f, 3f), t.localPosition);

        // Each rotation setter changes one Euler component, so setting Y then X gives (30, 90, 0).
        t.ChangeRotY(90f);
        t.ChangeRotX(30f);
        Near(new Vector3(30f, 90f, 0f), t.eulerAngles);
        t.ChangeScaleY(2f);
        t.ChangeLocalScaleZ(3f);
        Near(new Vector3(1f, 2f, 3f), t.localScale);
        // Reset returns the local transform to zero position, unit scale and identity rotation.
        t.Reset();
        Assert.Equal(new[] { Vector3.zero, Vector3.one }, new[] { t.localPosition, t.localScale });
        Assert.Equal(Quaternion.identity, t.localRotation);
        // GetPath gives the hierarchy path from the root with a leading slash.
        Assert.Equal("/Components/AnimObj", t.GetPath());
        Near(new Vector3(1f, 5f, 3f), new Vector3(1f, 2f, 3f).changeY(5f));

        Transform bg = h.Find("Components/LabelBackground").transform;
        // Clear destroys the children, but destruction takes effect at the end of the frame, so
        // the count reads 2 until a frame has passed.
        bg.Clear();
        Assert.Equal(2, bg.childCount);                     // gone at the end of the frame
        h.Execute("wait 0.1");
        Assert.Equal(0, bg.childCount);
        Assert.Empty(Errors());
    }

    [Fact]
    public void PrizeSlotsOfTheRestoredGame()
    {
        Host h = Start("mobile", "test3");                 // Vera's unfinished chess game comes back
        // Five seconds let the saved chess game rebuild its GameGUI before any slot lookup.
        h.Execute("wait 5");
        GameGui gui = h.Find("Game_Chess(Clone)/GameGUI").GetComponent<GameGui>();
        const string End = "Game_Chess(Clone)/GameGUI/panelEnd";
        // The end panel is inactive, so the game status reads off.
        Assert.False(gui.IsGameStatusOn());

        // The arguments are position 3, player count 4 and the text. The text lands in slot "4_3",
        // named player count first, and the slot itself stays inactive.
        h.Execute("call Game_Chess(Clone)/GameGUI PrizesSet 3 4 +250");
        h.Execute("call Game_Chess(Clone)/GameGUI PrizesSet 3 2 +5");   // no slot 2_3
        Assert.Equal("+250", h.Find(End + "/prizes/4_3/txt").GetComponent<UILabel>().text);
        Assert.False(h.Find(End + "/prizes/4_3").activeSelf);
        // The bad call is logged with its position and player count rather than thrown, so Errors
        // stays empty.
        Assert.Contains("PrizesSet is error: posPl3 numPls=2", EngineHost.Log);

        // GetAvaPrize with the end panel, player count 2 and position 2 switches slot 2_2 on.
        h.Execute("call Game_Chess(Clone)/GameGUI GetAvaPrize " + End + " 2 2");
        Assert.True(h.Find(End + "/prizes/2_2").activeSelf);
        // IsGameStatusOn follows the end panel's active state.
        gui._panelEnd.gameObject.SetActive(true);
        Assert.True(gui.IsGameStatusOn());
        Assert.Empty(Errors());
    }

    [Fact]
    public void CubeHitsAndScreenSize()
    {
        Host h = Mobile();
        UniWebDemo web = h.Find("Components/WebViewDemo").GetComponent<UniWebDemo>();
        Object.Instantiate(h.Find("Components/UniWebViewCube"));   // a later cube counts from its own Start
        // Only collisions between the cube and the object named Target raise an alert, whichever
        // is named first; the hit on WebViewDemo adds none.
        h.Execute("hit Components/UniWebViewCube Components/Target");
        h.Execute("wait 1.5");
        h.Execute("hit Components/Target Components/UniWebViewCube");
        h.Execute("hit Components/UniWebViewCube Components/WebViewDemo");
        Assert.Equal(2, web.Alerts.Count);
        // Times count from the cube's own Start. The first hit comes about 1.04 s in, after the
        // one-second start-up wait. The next comes 1.5 s later at 2.56 s, and only the first is
        // marked "(first hit)".
        Assert.Equal("Hit after 1.04 s (first hit)", web.Alerts[0]);
        Assert.Equal("Hit after 2.56 s", web.Alerts[1]);
        h.Execute("hit Components/Target UniWebViewCube(Clone)");
        // The clone started at about 1.0 s, so the same moment reads 1.56 s for it, and it is the
        // clone's first hit.
        Assert.Equal("Hit after 1.56 s (first hit)", web.Alerts[2]);
        // The helper reports the engine's screen size, portrait in the mobile scene, and follows
        // SetScreen at once.
        Assert.Equal(new[] { 720, 1280 }, new[] { UniWebViewHelper.screenWidth, UniWebViewHelper.screenHeight });
        EngineHost.SetScreen(1280, 720);
        Assert.Equal(new[] { 1280, 720 }, new[] { UniWebViewHelper.screenWidth, UniWebViewHelper.screenHeight });
        Assert.Empty(Errors());
    }

    // ---- the rules these rest on ----

    [Fact]
    public void SliderFollowsLinksShowsArrowsAndLightsTheCentre()
    {
        Host h = Mobile();
        VerticalSlider slider = h.Find(Slider).GetComponent<VerticalSlider>();
        VerticalSliderItem[] cards = slider.items.ToArray();
        // Reads the first tinted widget of card i: the centred card is white and the others gray.
        Color Tint(int i) => cards[i].tintedWidgets[0].color;
        Assert.Equal(new[] { Color.white, Color.gray, Color.gray }, new[] { Tint(0), Tint(1), Tint(2) });

        slider.SlideToLeft();                              // the card coming in is lit at once, the old one dimmed
        Assert.Equal(new[] { Color.gray, Color.white }, new[] { Tint(0), Tint(1) });
        slider.SlideToLeft();                              // ignored while the new card moves
        Assert.Same(cards[1], slider.currentItem);
        h.Execute("wait 0.5");
        Assert.Equal(new[] { -480f, 0f, 480f }, CardsX(h));
        // The third card stays gray although it has become the right neighbour.
        Assert.Equal(Color.gray, Tint(2));

        slider.SlideToLeftImmediately();
        slider.SlideToRight();                             // back to the middle card, then ToStart mid-move
        // ToStart issued during the move wins. Half a second later the first card is centred,
        // current and the only one lit.
        slider.ToStart();
        h.Execute("wait 0.5");
        Assert.Equal(new[] { 0f, 480f, 1100f }, CardsX(h));
        Assert.Same(cards[0], slider.currentItem);
        Assert.Equal(new[] { Color.white, Color.gray, Color.gray }, new[] { Tint(0), Tint(1), Tint(2) });

        cards[1].rightItem = null;                         // the links, not the list, end the carousel
        // The first immediate slide reaches the second card. With its right link cleared, the
        // right arrow hides, and a further slide keeps the second card although the list holds a
        // third.
        slider.SlideToLeftImmediately();
        Assert.Equal(new[] { true, false }, Arrows(h));
        slider.SlideToLeftImmediately();
        Assert.Same(cards[1], slider.currentItem);
        Assert.Empty(Errors());
    }

    [Fact]
    public void Rotation360TargetComesFromTheAxisAndReverseTurnsBack()
    {
        Host h = Mobile();
        GameObject sp = h.Find("Components/Spinner");
        TweenRotation360 spin = sp.GetComponent<TweenRotation360>();
        spin.Sample(0.25f, false);                         // zero target: a full turn on Z, clockwise
        // Sampling 0.25 on a full turn gives −90° about Z.
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, -90f), sp.transform.localRotation), 1);
        spin.isReversed = true;
        spin.Sample(0.25f, false);
        // Reversing flips the sign, which gives +90°.
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, 90f), sp.transform.localRotation), 1);
        spin.axis = TweenRotation360.Axis.X;               // the target is set: the field alone changes nothing
        spin.Sample(0.5f, false);
        // At 0.5 the half turn on Z is 180° whichever way it runs, and it is still Z despite the
        // axis field.
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, 180f), sp.transform.localRotation), 1);
        // A finished sample at 1 is a full turn, equal to the identity rotation.
        spin.Sample(1f, true);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, sp.transform.localRotation), 1);

        spin.PlayReverse();                                // reverse play runs the factor back to 0
        h.Execute("wait 0.5");
        // Half a second into reverse play the factor has fallen to about 0.5. The angle is
        // +360·factor on Z because isReversed is still set.
        Assert.InRange(spin.tweenFactor, 0.45f, 0.55f);
        Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, 360f * spin.tweenFactor), sp.transform.localRotation), 1);
        Assert.Empty(Errors());
    }

    [Fact]
    public void ScaleTextureSamplesInsideTheEdges()
    {
        // Two columns black | white: the new columns step (2-1)/4 and never reach the last texel.
        Texture2D wide = Image.scaleTexture(Pixels(2, 2, (x, y) => x), 4, 1);
        Assert.Equal(new[] { 0f, 0.25f, 0.5f, 0.75f }, wide.GetPixels().Select(c => c.r).ToArray());
        // The same stepping holds vertically: the new rows step (2−1)/4 in y.
        Texture2D tall = Image.scaleTexture(Pixels(2, 2, (x, y) => y), 1, 4);
        Assert.Equal(new[] { 0f, 0.25f, 0.5f, 0.75f }, tall.GetPixels().Select(c => c.r).ToArray());

        // 100 -> 50: step 1.98, the last column blends 97 and 98; column 99 is never read.
        Texture2D narrow = Image.scaleTexture(Pixels(100, 2, (x, y) => x == 99 ? 5f : x / 100f), 50, 2);
        // Column 49 samples x = 49·1.98 = 97.02, which blends 0.97 and 0.98 into 0.9702.
        Assert.Equal(0.9702f, narrow.GetPixels()[49].r, 4);
        // No output pixel picks up column 99's value of 5, or even reaches 1.
        Assert.All(narrow.GetPixels(), c => Assert.True(c.r < 1f));
    }

    [Fact]
    public void StopWithWritingOffKeepsRecordingAndTheOldClip()
    {
        Host h = Mobile();
        Transform obj = h.Find("Components/AnimObj").transform;
        RecordAnimation rec = h.Find("Components/RecordAnimation").GetComponent<RecordAnimation>();
        Animation anim = obj.GetComponent<Animation>();
        h.Execute("gui No write");
        h.Execute("gui Recording");
        h.Execute("move Components/AnimObj 1 0");
        h.Execute("wait 0.2");
        h.Execute("gui Can write");                        // writing off
        h.Execute("gui Stop");                             // does not stop, writes nothing
        // Stop with writing off wrote nothing, and recording carries on.
        Assert.Equal(0f, rec.clip.length);
        h.Execute("move Components/AnimObj 2 0");
        h.Execute("wait 0.2");
        h.Execute("gui No write");
        h.Execute("gui Stop");                             // now the whole recording lands in the clip
        // The clip of about 0.5 s covers both moves since the first Recording press, so recording
        // went on through the first Stop.
        Assert.InRange(rec.clip.length, 0.45f, 0.55f);

        h.Execute("gui Can write");
        // Play works with writing off. At 0.3 s the object already holds the last recorded
        // position (2, 0).
        h.Execute("gui Play");
        h.Execute("wait 0.3");
        Assert.True(anim.isPlaying);
        Near(new Vector3(2f, 0f, 0f), obj.localPosition);
        h.Execute("gui No write");                         // writing on stops the playback
        Assert.False(anim.isPlaying);
        Assert.Empty(Errors());
    }

    [Fact]
    public void ResizeUsesPrintedSizeScaleAndTheSpritePivot()
    {
        Host h = Mobile();
        UISprite bg = h.Find("Components/LabelBackground/Background").GetComponent<UISprite>();
        UILabel label = h.Find("Components/LabelBackground/Label").GetComponent<UILabel>();
        UIResizeSpriteRelativeToLabel resize = bg.GetComponent<UIResizeSpriteRelativeToLabel>();
        resize.useCalculatedSize = true;                   // "Label text": 10 letters of 16 -> 80x16
        // A label scale of 2 makes the printed 80×16 size 160×32, and the padding brings it to
        // 180×42, that is 20 wider and 10 taller.
        label.transform.localScale = new Vector3(2f, 2f, 1f);
        bg.pivot = UIWidget.Pivot.TopLeft;
        h.Execute("wait 0.1");
        Assert.Equal(new[] { 180, 42 }, new[] { bg.width, bg.height });
        // With a top-left pivot the position moves by half the size from the centre case: −90 in x
        // and +21 in y, 21 being half of 42.
        Near(new Vector3(-60f + 80f - 90f, 21f, 0f), bg.transform.localPosition);

        label.text = "";                                   // nothing printed: the minimum
        resize.changePos = false;
        h.Execute("wait 0.1");
        // An empty label prints nothing, so the sprite falls to its minimum of 60×30.
        Assert.Equal(new[] { 60, 30 }, new[] { bg.width, bg.height });
        Assert.Empty(Errors());
    }

    [Fact]
    public void PrizeSlotLookupsOfGameGuiBase()
    {
        Host h = Start("mobile", "test3");
        h.Execute("wait 5");
        GameGui gui = h.Find("Game_Chess(Clone)/GameGUI").GetComponent<GameGui>();
        // GetAvaPrize is a non-public instance method of the base class, so the test reaches it
        // through reflection.
        MethodInfo getAvaPrize = typeof(GameGuiBase).GetMethod("GetAvaPrize", BindingFlags.Instance | BindingFlags.NonPublic);
        // Position 4 with 3 players has no slot, so the call returns null and logs the pair.
        Assert.Null(getAvaPrize.Invoke(gui, new object[] { gui._panelEnd, 4, 3 }));
        Assert.Contains("GetAvaResult is error: posPl4 numPls=3", EngineHost.Log);

        gui._panelEnd = null;                              // no end panel: PrizesSet does nothing
        gui.PrizesSet(1, 3, "x");
        // Slot 3_1's label keeps its empty text.
        Assert.Equal("", h.Find("Game_Chess(Clone)/GameGUI/panelEnd/prizes/3_1/txt").GetComponent<UILabel>().text);
        Assert.Empty(Errors());
    }
}
