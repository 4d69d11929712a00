/*
 * Checks a wrong drop, the block layer and the progress image on the first level.
 */
using Bone2D;
using UnityEngine;
using Xunit;

// Where a player goes wrong, and the UI rules the jobs rest on.
public class RulesTests : LevelTest
{
    private Level1.GameViewController view;

    public RulesTests()
    {
        view = Load(Level1Scene.Build);
        // Every test starts with the first plate raised and 1 s waited, so its tools rest at their
        // home positions.
        player.Play(() => ui.bottomPlatesParent.GetChild(0).localPosition.y == ui.plateShownY);
        player.Wait(1f);
    }

    [Fact]
    public void ToolLetGoAwayFromItsTargetsGoesHomeAndChangesNothing()
    {
        var tool = tools[0];
        var home = tool.transform.position;
        // Dropped four units off, the tool is away from home at first and back 1 s later. It is
        // not complete, it still counts one target collider, and the eye slot alpha stays at 1.
        player.Drag(home, home + new Vector3(4f, 4f, 0f));
        Assert.NotEqual(home, tool.transform.position);

        player.Wait(1f);
        Assert.Equal(home, tool.transform.position);
        Assert.False(tool.Complete);
        Assert.Equal(1, tool.GetComponent<CollisionTriggerTool>().targetColliderCount);
        Assert.Equal(1f, view.container.Find("EyeSlot").GetComponent<Slot>().color.a);
    }

    [Fact]
    public void BlockLayerKeepsThePointerFromTheTools()
    {
        var home = tools[0].transform.position;
        // With the block layer shown, dragging does not move the tool; once it is removed and 0.1
        // s has passed, the tool follows the held pointer.
        BlockLayer.Show("BlockLayer2");
        player.Drag(home, home + Vector3.up);
        Assert.Equal(home, tools[0].transform.position);

        BlockLayer.Remove();
        player.Wait(0.1f);
        player.Hold(home);
        player.Hold(home + Vector3.up);
        Assert.Equal(home + Vector3.up, tools[0].transform.position);
    }

    [Fact]
    public void ProgressImageIsShownFilledAndHiddenWhenFull()
    {
        var image = ui.progressImage;
        // Showing the indicator for a tool resets it to an empty fill. A progress of 0.5 fills it
        // halfway, and 1 hides it.
        Messenger.DispatchEvent("event_show_progress_indicator", "Tool1");
        Assert.True(image.gameObject.activeSelf);
        Assert.Equal(0f, image.fillAmount);

        Messenger.DispatchEvent("event_set_progress_indicator_progress", "Tool1", 0.5f);
        Assert.True(image.gameObject.activeSelf);
        Assert.Equal(0.5f, image.fillAmount);

        Messenger.DispatchEvent("event_set_progress_indicator_progress", "Tool1", 1f);
        Assert.False(image.gameObject.activeSelf);
    }
}
