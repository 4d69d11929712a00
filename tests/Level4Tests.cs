/*
 * Tests for the Level4 scene, built the same way as the Level2 tests on the LevelTest base. They
 * cover the opening zoom, the pulse, rubbing, syringe, pouring, swab and plaster tools, the finish
 * story and the zoom helpers. Later tools are reached by calling PlayTool, while the rubbing test
 * first finishes tool 1 itself. Timings come from player.Wait, and sound checks read the shared
 * log.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level4Tests : LevelTest
{
    /// <summary>
    /// Each Fact gets a new instance and so a freshly loaded scene.
    /// </summary>
    private Level4.GameViewController view;

    public Level4Tests()
    {
        view = Load(Level4Scene.Build);
    }

    /// <summary>
    /// Alpha of the SpriteRenderer on the part at path, used to check how far a target has faded in
    /// or out.
    /// </summary>
    private float Alpha(string path)
    {
        return Part(path).GetComponent<SpriteRenderer>().color.a;
    }

    [Fact]
    public void OpeningStoryShowsTheFirstPlateThenZoomsOut()
    {
        // Half a second in, the opening story is on state 0, the rope sound has played and the
        // scene is zoomed: background 1.1, armature 1.3, and container 1.1 at (-0.5, 0.8). By
        // three seconds all of them are back to identity and the first plate is up.
        player.Wait(0.5f);
        Assert.Equal("0", State(view.startStory.transform));
        Assert.True(Played("UI/RopeSwing"));
        Assert.Equal(Vector3.one * 1.1f, view.bg.localScale);
        Assert.Equal(Vector3.one * 1.3f, view.mainArmature.transform.localScale);
        Assert.Equal(Vector3.one * 1.1f, view.container.localScale);
        Assert.Equal(new Vector3(-0.5f, 0.8f, 0f), view.container.localPosition);

        player.Wait(2.5f);
        Assert.Equal(ui.plateShownY, ui.bottomPlatesParent.GetChild(0).localPosition.y);
        Assert.Equal(Vector3.one, view.bg.localScale);
        Assert.Equal(Vector3.one, view.mainArmature.transform.localScale);
        Assert.Equal(Vector3.one, view.container.localScale);
        Assert.Equal(Vector3.zero, view.container.localPosition);
    }

    [Fact]
    public void Tool1PulseTakesFourTapsThenCloses()
    {
        var pulse = Part("PulseTarget/Pulse");
        // Runs until the tap hint shows, then taps at the hint's position instead of the pulse's
        // own.
        player.Play(() => ui.handClickTip.activeSelf);
        Assert.Equal(Vector3.one, pulse.localScale);
        var at = ui.handClickTip.transform.position;

        // Four counted taps report 0.25, 0.5, 0.75 and 1. A tap made straight after the first
        // reports nothing, so taps need a gap, and each of the next three follows a 0.2 s wait.
        // Finishing the tool adds no further value, and the pulse ends on state 1.
        var progress = Progress(() =>
        {
            player.Tap(at);
            Assert.Empty(Progress(() => player.Tap(at)));

            for (int i = 0; i < 3; i++)
            {
                player.Wait(0.2f);
                player.Tap(at);
            }

            PlayTool(1, true);
        });
        Assert.Equal(new[] { 0.25f, 0.5f, 0.75f, 1f }, progress);
        Assert.Equal("1", State(pulse));
        Assert.True(Played("pulse"));
    }

    [Fact]
    public void Tool2RubbingShowsTheLayerWithProgress()
    {
        // The pulse tool is finished first, because rubbing is tool 2 in this level.
        PlayTool(1, true);
        var progress = Progress(() => PlayTool(2));
        Assert.Equal(1f, Alpha("SkinLayer"));
        Assert.False(Part("SkinLayer/Arrow").gameObject.activeSelf);
        Assert.InRange(progress.Count, 90, 110);
        Assert.True(progress[progress.Count - 1] >= 0.98f);
    }

    [Fact]
    public void Tool3SyringeTakesFiveTapsOnTheBottleThenFiveOnTheInjectTarget()
    {
        var bottle = view.yaoping;
        // Before the syringe phase, ShowYaoPing slides the bottle to x 180 and HideYaoPing slides
        // it back to 480, each within 0.6 s.
        view.ShowYaoPing();
        player.Wait(0.6f);
        Assert.Equal(180f, bottle.anchoredPosition.x);
        view.HideYaoPing();
        player.Wait(0.6f);
        Assert.Equal(480f, bottle.anchoredPosition.x);

        var arm = tools[2].transform.Find("Syringe");
        // By the time the inject target shows, the syringe is on state 5. view.yaoping is then
        // null, and ShowYaoPing no longer moves the kept reference.
        Assert.True(player.Play(() => view.injectTarget.activeSelf));
        Assert.Equal("5", State(arm));
        Assert.Null(view.yaoping);
        view.ShowYaoPing();
        player.Wait(0.6f);
        Assert.Equal(480f, bottle.anchoredPosition.x);

        // The rest of the tool takes the syringe to state 10. Eleven log pieces means ten inject
        // sounds, five before the target shows and five after.
        PlayTool(3);
        Assert.Equal("10", State(arm));
        Assert.Equal(11, log.ToString().Split("[sound] inject").Length);
    }

    [Fact]
    public void Tool4PouringFadesTheTargetIn()
    {
        // Pouring brings the target to full alpha at scale 0.8 and leaves the bottle on state
        // 3animation.
        var tool = PlayTool(4);
        Assert.Equal(1f, Alpha("PourTarget"));
        Assert.Equal(Vector3.one * 0.8f, Part("PourTarget").localScale);
        Assert.Equal("3animation", State(tool.transform.Find("Bottle")));
        Assert.True(Played("pour_liquid"));
    }

    [Fact]
    public void Tool5SwabFillsAsTheTargetFades()
    {
        // The dot target fades to zero and is deactivated, while the swab's innermost Tampons3
        // image reaches at least 0.9 alpha.
        var tool = PlayTool(5);
        Assert.Equal(0f, Alpha("DotTarget"));
        Assert.False(Part("DotTarget").gameObject.activeSelf);
        Assert.True(tool.transform.Find("Swab/slots/Tampons2/Tampons3").GetComponent<Image>().color.a >= 0.9f);
    }

    [Fact]
    public void Tool6PlasterTakesTheChosenSpriteOnlyOnceItIsOn()
    {
        var plaster = Part("PlasterTarget").GetComponent<SpriteRenderer>();
        var sprite = plaster.sprite;
        // Choosing Option1 before the plaster is on leaves its sprite unchanged. After tool 6
        // runs, the plaster shows Option2's icon and is tinted white, and the tool is scaled to
        // zero.
        view.OnChangeWoundPlast(ui.secondBars[0].transform.Find("Option1").gameObject);
        Assert.Equal(sprite, plaster.sprite);

        var tool = PlayTool(6, true);
        Assert.Equal(ui.secondBars[0].transform.Find("Option2/Icon").GetComponent<Image>().sprite, plaster.sprite);
        Assert.Equal(Color.white, plaster.color);
        Assert.Equal(Vector3.zero, tool.transform.localScale);
        Assert.True(Played("bandage"));
    }

    [Fact]
    public void FinishStoryPlaysAndOnlyItsEndCompletesTheLevel()
    {
        var story = view.finishStory;
        // Runs until the finish story is enabled. At that point every tool is complete but the
        // level is not; 1.2 s later it is complete and all bottom plates are lowered.
        Assert.True(player.Play(() => story.enabled));
        Assert.True(tools.TrueForAll(t => t.Complete));
        Assert.Equal("0", State(story.transform));
        Assert.Equal(Vector3.one, story.transform.localScale);
        Assert.False(LevelPageManager.Instance.levelComplete);

        player.Wait(1.2f);
        Assert.True(LevelPageManager.Instance.levelComplete);

        foreach (Transform plate in ui.bottomPlatesParent)
        {
            Assert.Equal(ui.plateHiddenY, plate.localPosition.y);
        }
    }

    [Fact]
    public void ZoomInBodyHeadAndOutCallBackAndReturnTheContainerHome()
    {
        // Waits out the opening zoom, which the opening test shows is back at identity by three
        // seconds, before calling the zoom helpers.
        player.Wait(3f);
        view.ZoomInBody();
        player.Wait(0.5f);
        Assert.Equal(Vector3.one * 1.5f, view.container.localScale);
        Assert.Equal(new Vector3(-0.31f, 2.64f, 0f), view.container.localPosition);

        var head = false;
        // The flags show that ZoomInHead and ZoomOut each call back within their 0.5 s. The scales
        // and positions are the same as in Level2.
        view.ZoomInHead(() => head = true);
        player.Wait(0.5f);
        Assert.True(head);
        Assert.Equal(Vector3.one * 1.8f, view.container.localScale);
        Assert.Equal(new Vector3(-0.5f, -2.6f, 0f), view.container.localPosition);

        var back = false;
        view.ZoomOut(() => back = true);
        player.Wait(0.5f);
        Assert.True(back);
        Assert.Equal(Vector3.one, view.container.localScale);
        Assert.Equal(Vector3.zero, view.container.localPosition);
    }
}
