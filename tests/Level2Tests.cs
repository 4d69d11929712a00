/*
 * Tests for the Level2 scene that drive a simulated player through the opening story, each of the
 * fourteen tools in turn, the finish story and the view's zoom helpers, checking scene objects,
 * states and logged sounds as they go. The constructor loads the scene through the LevelTest base,
 * which supplies Part, State, Played, Progress, PlayTool, player, ui, tools and log. Tests for a
 * later tool call PlayTool for it directly, and the assertions show the earlier steps are already
 * done by then. The finish test runs the whole level until every tool reports Complete.
 */
using Bone2D;
using UnityEngine;
using Xunit;

public class Level2Tests : LevelTest
{
    /// <summary>
    /// Typed controller of the loaded level. xUnit builds a new instance for every Fact, so each
    /// test starts from a freshly loaded scene at time zero.
    /// </summary>
    private Level2.GameViewController view;

    public Level2Tests()
    {
        view = Load(Level2Scene.Build);
    }

    /// <summary>
    /// Reads the Slot colour of the part at path. Tests compare it with Color.clear and Color.white
    /// to tell an emptied slot from a filled one.
    /// </summary>
    private Color SlotColor(string path)
    {
        return Part(path).GetComponent<Slot>().color;
    }

    /// <summary>
    /// Object the view's SpriteLayerInputManager currently sends input to. The scalpel and bandage
    /// tests expect the live drag line here, and null once that line is gone.
    /// </summary>
    private GameObject Receiver
    {
        get { return view.GetComponent<SpriteLayerInputManager>().messageReceiver; }
    }

    [Fact]
    public void OpeningStoryThenKneeTapTurnsThePatientIntoPlace()
    {
        var knee = Part("KneeTouch");
        // At 0.5 s the opening story is on state 0 and the knee hotspot is still hidden. One
        // second later the hotspot and the hand hint appear, with the hint placed on the knee.
        player.Wait(0.5f);
        Assert.Equal("0", State(view.startStory.transform));
        Assert.False(knee.gameObject.activeSelf);

        player.Wait(1f);
        Assert.True(knee.gameObject.activeSelf);
        Assert.True(ui.handClickTip.activeSelf);
        Assert.Equal(knee.position, ui.handClickTip.transform.position);

        // Tapping the knee hides the hint and removes StartArmature. At 1.7 s the transition is
        // midway: the black mask is over half opaque and the container is turned past 45 degrees.
        player.Tap(knee.position);
        player.Wait(1.7f);
        Assert.False(ui.handClickTip.activeSelf);
        Assert.Null(Part("StartArmature"));
        Assert.True(view.blackMask.color.a > 0.5f);
        Assert.True(view.container.eulerAngles.z > 45f);

        // Three seconds later the transition is fully undone: the mask is clear, container and
        // armature are back to identity, the first bottom plate is raised and voice line Vo/46 has
        // played.
        player.Wait(3f);
        Assert.Equal(0f, view.blackMask.color.a);
        Assert.Equal(Vector3.zero, view.container.eulerAngles);
        Assert.Equal(Vector3.one, view.container.localScale);
        Assert.Equal(Vector3.one, view.mainArmature.transform.localScale);
        Assert.Equal(Vector3.zero, view.mainArmature.transform.localPosition);
        Assert.Equal(ui.plateShownY, ui.bottomPlatesParent.GetChild(0).localPosition.y);
        Assert.True(Played("Vo/46"));
    }

    [Fact]
    public void Tool1RubbingShowsTheLayerWithProgress()
    {
        // Progress collects the values reported while the tool runs. Rubbing reports about a
        // hundred steps, and the last one must reach at least 0.98.
        var progress = Progress(() => PlayTool(1));
        Assert.Equal(1f, Part("SkinLayer").GetComponent<SpriteRenderer>().color.a);
        Assert.False(Part("SkinLayer/Arrow").gameObject.activeSelf);
        Assert.InRange(progress.Count, 90, 110);
        Assert.True(progress[progress.Count - 1] >= 0.98f);
    }

    [Fact]
    public void Tool2ScalpelTakesTheChosenSpriteAndTheCutOpensTheMask()
    {
        var line = Part("CutSlot/CutTarget/CutLine");
        // The scalpel phase is reached once the drag hint shows.
        Assert.True(player.Play(() => ui.handTip.activeSelf));
        var icon = ui.secondBars[0].transform.Find("Option2/Icon").GetComponent<UnityEngine.UI.Image>();
        // The cut line takes the sprite of Option2 in the first secondary bar, and input goes to
        // the line. tools is indexed from zero, so tools[1] is tool 2, which is hidden at this
        // point.
        Assert.Equal(icon.sprite, line.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal(line.gameObject, Receiver);
        Assert.False(tools[1].gameObject.activeSelf);
        Assert.True(Played("Vo/49"));

        var mask = Part("CutSlot");
        // Dragging the line to its finishTransform shrinks the mask below half width. After
        // PlayTool finishes the tool, the mask is back at full size, the line is destroyed and no
        // receiver is set.
        player.Drag(line.position, line.GetComponent<LineDrag>().finishTransform.position);
        Assert.False(ui.handTip.activeSelf);
        Assert.True(mask.localScale.x < 0.5f);
        PlayTool(2);
        Assert.Equal(Vector3.one, mask.localScale);
        Assert.Null(Part("CutSlot/CutTarget/CutLine"));
        Assert.Null(Receiver);
    }

    [Fact]
    public void Tool3SpreaderTapFadesTheLayerAndOpensThePatient()
    {
        PlayTool(3);
        Assert.Equal(0f, Part("SkinLayer").GetComponent<SpriteRenderer>().color.a);
        Assert.Equal("2open", State(view.mainArmature.transform));
        Assert.Equal("0", State(tools[2].transform.Find("Spreader")));
        Assert.True(Played("spreader"));
    }

    [Fact]
    public void Tool4ClampTapMovesTheMuscleOut()
    {
        PlayTool(4);
        Assert.Equal("3muscle_move_out", State(view.mainArmature.transform));
        Assert.True(Played("clasp"));
    }

    [Fact]
    public void Tool5TweezersCarryThePieceOff()
    {
        PlayTool(5);
        Assert.False(Part("PieceSlot/Piece").gameObject.activeSelf);
        Assert.False(Part("PieceSlot/PieceTarget/Dot").gameObject.activeSelf);
        Assert.Equal(Color.clear, SlotColor("PieceSlot"));
        Assert.True(Played("tweezer"));
    }

    [Fact]
    public void Tool6CarriesEachBoneOffAndIsDoneAfterTheLast()
    {
        // tools[5] is tool 6. After the first bone its trigger counts one collider, and six more
        // seconds without input leave the tool incomplete with only the lower bone slot cleared.
        var trigger = tools[5].GetComponent<CollisionTriggerTool>();
        Assert.True(player.Play(() => trigger.targetColliderCount == 1));
        player.Wait(6f);
        Assert.False(tools[5].Complete);
        Assert.Equal(1, trigger.targetColliderCount);
        Assert.Equal(Color.clear, SlotColor("BoneDownSlot"));
        Assert.Equal(Color.white, SlotColor("BoneUpSlot"));

        // Finishing the tool carries the upper bone off, and one more second lets the upper slot
        // clear.
        PlayTool(6);
        player.Wait(1f);
        Assert.Equal(Color.clear, SlotColor("BoneUpSlot"));
    }

    [Fact]
    public void Tools7And8FitTheImplantsAndBringUpTheScrewMarkers()
    {
        // The screw markers stay at zero scale after the first implant and grow to full size only
        // once tool 8 fits the second one.
        PlayTool(7, true);
        Assert.Equal(Color.white, SlotColor("MetalDownSlot"));
        Assert.Equal(Vector3.zero, Part("ScrewSlot1/Crampon1").localScale);

        PlayTool(8, true);
        Assert.Equal(Color.white, SlotColor("MetalUpSlot"));
        Assert.Equal(Vector3.one, Part("ScrewSlot1/Crampon1").localScale);
        Assert.Equal(Vector3.one, Part("ScrewSlot2/Crampon2").localScale);
    }

    [Fact]
    public void Tool9TurnsEachScrewInAndIsDoneAfterTheLast()
    {
        var first = Part("ScrewSlot2/Crampon2");
        // Crampon2 is screwed first. While it animates, the tool is not complete and Crampon1 has
        // not started.
        Assert.True(player.Play(() => State(first) == "2animation"));
        Assert.False(tools[8].Complete);
        Assert.NotEqual("2animation", State(Part("ScrewSlot1/Crampon1")));

        PlayTool(9);
        Assert.Equal("2animation", State(Part("ScrewSlot1/Crampon1")));
        Assert.True(Played("screws"));
    }

    [Fact]
    public void Tool10InjectionTakesFiveTaps()
    {
        var tool = PlayTool(10);
        Assert.Equal("5", State(tool.transform.Find("Syringe")));
        // Split returns one more piece than there are matches, so 6 pieces means the inject sound
        // was logged five times.
        Assert.Equal(6, log.ToString().Split("[sound] inject").Length);
    }

    [Fact]
    public void Tool10InjectionTakesFiveTapsOnEachTarget()
    {
        // Adds a second target under the same parent at (-2, 9) and registers it with tool 10's
        // trigger. Eleven pieces then means ten inject sounds, five per target, and the extra
        // target ends up hidden.
        var second = SceneBuilder.Target("InjectTarget2", Part("InjectTarget").parent, -2f, 9f);
        tools[9].GetComponent<CollisionTriggerTool>().colliders.Add(second);
        PlayTool(10);
        Assert.False(second.gameObject.activeSelf);
        Assert.Equal(11, log.ToString().Split("[sound] inject").Length);
    }

    [Fact]
    public void Tool11KneecapIsFitted()
    {
        var tool = PlayTool(11, true);
        // A fitted tool is left at zero scale, and the kneecap slot turns white.
        Assert.Equal(Vector3.zero, tool.transform.localScale);
        Assert.Equal(Color.white, SlotColor("KneecapSlot"));
    }

    [Fact]
    public void Tool12ClampBackMovesTheMuscleInAndClosesThePatient()
    {
        PlayTool(12);
        Assert.Equal("5close", State(view.mainArmature.transform));
    }

    [Fact]
    public void Tool13SutureShowsTheNeedle()
    {
        var tool = PlayTool(13);
        var needle = Part("SutureSlot/SutureNeedle");
        Assert.True(needle.gameObject.activeSelf);
        Assert.Equal(Vector3.one, needle.localScale);
        Assert.Equal(Color.white, SlotColor("SutureSlot"));
        Assert.Equal("2animation", State(tool.transform.Find("Needle")));
        Assert.True(Played("needle"));
    }

    [Fact]
    public void Tool14BandageIsDraggedToItsEnd()
    {
        PlayTool(14);
        // Once the bandage has been dragged through, no LineDrag remains under BandageTarget and
        // input has no receiver.
        Assert.Null(Part("BandageTarget").GetComponentInChildren<LineDrag>());
        Assert.Null(Receiver);
        Assert.True(Played("bandage"));
    }

    [Fact]
    public void FinishStoryPlaysAndOnlyAtItsEndIsTheLevelComplete()
    {
        // 1.5 s after every tool is complete, the finish story is enabled at full scale on state 0
        // and all plates are lowered, but the level is not yet complete. It becomes complete one
        // second later.
        Assert.True(player.Play(() => tools.TrueForAll(t => t.Complete)));
        player.Wait(1.5f);
        var story = view.finishStory;
        Assert.Equal("0", State(story.transform));
        Assert.True(story.enabled);
        Assert.Equal(Vector3.one, story.transform.localScale);
        Assert.False(LevelPageManager.Instance.levelComplete);

        foreach (Transform plate in ui.bottomPlatesParent)
        {
            Assert.Equal(ui.plateHiddenY, plate.localPosition.y);
        }

        player.Wait(1f);
        Assert.True(LevelPageManager.Instance.levelComplete);
    }

    [Fact]
    public void ZoomInBodyHeadAndOutMoveTheContainer()
    {
        // Each zoom gets 0.5 s to settle. ZoomInBody sets scale 1.5 at (-0.31, 2.64), ZoomInHead
        // sets 1.8 at (-0.5, -2.6), and ZoomOut returns the container to identity.
        view.ZoomInBody();
        player.Wait(0.5f);
        Assert.Equal(Vector3.one * 1.5f, view.container.localScale);
        Assert.Equal(new Vector3(-0.31f, 2.64f, 0f), view.container.localPosition);

        var called = 0;
        // The counter shows each callback runs once: it reads 1 after the head zoom and 2 after
        // zooming out.
        view.ZoomInHead(() => called++);
        player.Wait(0.5f);
        Assert.Equal(1, called);
        Assert.Equal(Vector3.one * 1.8f, view.container.localScale);
        Assert.Equal(new Vector3(-0.5f, -2.6f, 0f), view.container.localPosition);

        view.ZoomOut(() => called++);
        player.Wait(0.5f);
        Assert.Equal(2, called);
        Assert.Equal(Vector3.one, view.container.localScale);
        Assert.Equal(Vector3.zero, view.container.localPosition);
    }
}
