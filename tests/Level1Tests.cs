/*
 * Tests the first level end to end: its opening story and head tap, each of the nine tools, the
 * plate changes, the camera zooms and in-order tool use. Each test loads a fresh scene through
 * LevelTest, then uses its player to tap, hold or wait, or to play until a tool reports Complete.
 * It then checks transforms, animator states, slot colours and the sounds written to the captured
 * console.
 */
using Bone2D;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Level1Tests : LevelTest
{
    /// <summary>
    /// Kept from Load so tests can call the view's zoom methods and read its container, background
    /// and main armature.
    /// </summary>
    private Level1.GameViewController view;

    public Level1Tests()
    {
        // xUnit builds a new instance for every fact, and Load clears the engine loop first, so no
        // test sees another's scene.
        view = Load(Level1Scene.Build);
    }

    [Fact]
    public void OpeningStoryThenHeadTapZoomsInAndShowsFirstPlate()
    {
        // The head touch area starts hidden while the opening story plays; at 0.5 s the story's
        // animator is still in state "0".
        var head = Part("HeadTouch");
        player.Wait(0.5f);
        Assert.Equal("0", State(view.startStory.transform));
        Assert.False(head.gameObject.activeSelf);

        // By 3 s in total the head is active and the hand hint sits on it.
        player.Wait(2.5f);
        Assert.True(head.gameObject.activeSelf);
        Assert.Equal(head.position, ui.handClickTip.transform.position);
        Assert.True(ui.handClickTip.activeSelf);

        // Tapping the head zooms the container to 1.5 at (0.2, -3.2) and raises the first plate to
        // plateShownY within 1.5 s.
        player.Tap(head.position);
        player.Wait(1.5f);
        Assert.False(head.gameObject.activeSelf);
        Assert.False(ui.handClickTip.activeSelf);
        Assert.Equal(Vector3.one * 1.5f, view.container.localScale);
        Assert.Equal(new Vector3(0.2f, -3.2f, 0f), view.container.localPosition);
        Assert.Equal(ui.plateShownY, ui.bottomPlatesParent.GetChild(0).localPosition.y);
    }

    [Fact]
    public void Tool1RubbingTheEyeLowersItsSlotTo03WithProgress()
    {
        // Collects every progress value dispatched while tool 1 is played to completion.
        var progress = Progress(() => PlayTool(1));
        // AssertNear allows ±0.011, so any eye alpha from 0.289 to 0.311 passes.
        AssertNear(0.3f, Part("EyeSlot").GetComponent<Slot>().color.a);
        Assert.False(Part("EyeSlot/EyeTarget").gameObject.activeSelf);
        // Rubbing must report between 100 and 200 progress steps and end at 0.99 or more; the
        // progress image is hidden once it is full.
        Assert.InRange(progress.Count, 100, 200);
        Assert.True(progress[progress.Count - 1] >= 0.99f);
        Assert.False(ui.progressImage.gameObject.activeSelf);
    }

    [Fact]
    public void Tool2LaserGrowsTheLineMask()
    {
        PlayTool(2);
        Assert.Equal(Vector3.one, Part("LaserSlot/LaserMask").localScale);
        Assert.Equal(Color.white, Part("LaserSlot").GetComponent<Slot>().color);
    }

    [Fact]
    public void Tool3TweezersCarryTheSkinOffAndClearTheLaserLines()
    {
        // Tool 2 is played first so there are laser lines for the tweezers to clear.
        PlayTool(2);
        // Taken before tool 3 so that afterwards its moved position can be compared with the
        // slot's.
        var skin = Part("SkinSlot/SkinTarget");
        PlayTool(3);
        Assert.False(skin.gameObject.activeSelf);
        Assert.False(skin.Find("Dot").gameObject.activeSelf);
        Assert.NotEqual(Part("SkinSlot").position, skin.position);
        Assert.Equal(Color.clear, Part("LaserSlot").GetComponent<Slot>().color);
        Assert.True(Played("remove_skin"));
    }

    [Fact]
    public void Tool4LubricantPlaysTheSqueeze()
    {
        var tool = PlayTool(4);
        Assert.Equal("1", State(tool.transform.Find("Tube")));
        Assert.True(Played("squeezecream"));
    }

    [Fact]
    public void Tool5DisinfectingMakesTheToolVanishAndTheSlotWhite()
    {
        // vanished is true, so PlayTool skips the home position and scale checks, because this
        // tool ends at scale zero.
        var tool = PlayTool(5, true);
        Assert.Equal(Vector3.zero, tool.transform.localScale);
        Assert.Equal(Color.white, Part("WoundSlot").GetComponent<Slot>().color);
    }

    [Fact]
    public void Tool6ClosingTheWoundGrowsTheMaskWithTheNeedle()
    {
        var tool = PlayTool(6);
        Assert.Equal(Vector3.one, Part("StitchSlot/StitchMask").localScale);
        Assert.Equal("2animation", State(tool.transform.Find("Needle")));
        Assert.True(Played("needle"));
    }

    [Fact]
    public void Tool7DistilledWaterFadesIn()
    {
        PlayTool(7);
        var water = Part("WaterTarget/Water");
        Assert.Equal(1f, water.GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(Vector3.one * 0.8f, water.localScale);
        Assert.False(Part("WaterTarget/Arrow").gameObject.activeSelf);
    }

    [Fact]
    public void Tool8SwabFillsAsTheDotFades()
    {
        var tool = PlayTool(8);
        Assert.Equal(0f, Part("DotTarget/Dot").GetComponent<SpriteRenderer>().color.a);
        Assert.True(tool.transform.Find("Swab/slots/Tampons2/Tampons3").GetComponent<Image>().color.a >= 0.9f);
    }

    [Fact]
    public void Tool9GauzeIsDraggedToItsEndAndThePatientThanks()
    {
        PlayTool(9);
        // Finishing the gauze removes the LineDrag component from the bandage target.
        Assert.Null(Part("BandageTarget").GetComponentInChildren<LineDrag>());
        Assert.True(Played("Vo/43_thanks"));
        Assert.Equal("2happy", State(view.mainArmature.transform));
    }

    [Fact]
    public void NextPlateAfterEveryThirdToolAndTheLevelEndsAfterTheNinth()
    {
        // Tools sit three to a plate, on plate (n-1)/3: tool 2 is on plate 0, so plate 1 is still
        // hidden after it.
        PlayTool(2);
        Assert.Equal(ui.plateHiddenY, ui.bottomPlatesParent.GetChild(1).localPosition.y);
        // Tool 3 ends plate 0, which drops to plateHiddenY while plate 1 rises to plateShownY.
        PlayTool(3);
        Assert.Equal(ui.plateHiddenY, ui.bottomPlatesParent.GetChild(0).localPosition.y);
        Assert.Equal(ui.plateShownY, ui.bottomPlatesParent.GetChild(1).localPosition.y);

        // The player then plays on until the level reports complete, after which every tool is
        // complete and every plate is down.
        Assert.True(player.Play(() => LevelPageManager.Instance.levelComplete));
        Assert.True(tools.TrueForAll(t => t.Complete));

        foreach (Transform plate in ui.bottomPlatesParent)
        {
            Assert.Equal(ui.plateHiddenY, plate.localPosition.y);
        }
    }

    [Fact]
    public void ZoomInBodyHeadAndOutReturnBackgroundAndContainerHome()
    {
        // ZoomInBody scales the container to 1.5 at (-0.31, 2.64) within 0.5 s.
        view.ZoomInBody();
        player.Wait(0.5f);
        Assert.Equal(Vector3.one * 1.5f, view.container.localScale);
        Assert.Equal(new Vector3(-0.31f, 2.64f, 0f), view.container.localPosition);

        var called = false;
        // The callback must run within 1.3 s, and the background moves and scales for the head
        // view.
        view.ZoomInHead(() => called = true);
        player.Wait(1.3f);
        Assert.True(called);
        Assert.Equal(new Vector3(0.1f, -2.2f, 0f), view.bg.localPosition);
        Assert.Equal(Vector3.one * 1.4f, view.bg.localScale);

        // ZoomOut returns the container and the background to zero position and unit scale.
        view.ZoomOut();
        player.Wait(1.3f);
        Assert.Equal(Vector3.zero, view.container.localPosition);
        Assert.Equal(Vector3.one, view.container.localScale);
        Assert.Equal(Vector3.zero, view.bg.localPosition);
        Assert.Equal(Vector3.one, view.bg.localScale);
    }

    [Fact]
    public void InOrderPlayLetsTheNextToolBePickedUpOnlyAfterTheLastIsDone()
    {
        // In-order mode with touch turned off on tool 2; the test waits for the first plate to be
        // shown, then 1 s more.
        view.useToolInOrder = true;
        tools[1].SetTouchEnable(false);
        player.Play(() => ui.bottomPlatesParent.GetChild(0).localPosition.y == ui.plateShownY);
        player.Wait(1f);

        var home = tools[1].transform.position;
        // Holding tool 2 and moving the pointer up one unit leaves the tool at home.
        player.Hold(home);
        player.Hold(home + Vector3.up);
        Assert.Equal(home, tools[1].transform.position);
        player.Release();

        // Once tool 1 is done, tool 2 can be played to completion.
        PlayTool(1);
        PlayTool(2);
    }
}
