/*
 * Builds level 1 in the order the engine needs: the view first, then the level page that points at
 * it, then each target beside the tool aimed at it, with each tool given the view's hover handler
 * for its number.
 */
using Bone2D;
using UnityEngine;
using static SceneBuilder;

// Level 1's scene: the head to tap, the eye, laser line, skin, wound and bandage targets, and nine tools on three plates.
public static class Level1Scene
{
    public static Level1.GameViewController Build()
    {
        var view = View<Level1.GameViewController>();
        var c = view.container;
        // Three plates, because Tool puts tool n on plate (n - 1) / 3, and tool 9 gives index 2,
        // the third plate.
        var ui = Page(view, 3);
        // The collider lets the view's SpriteLayerInputManager find this object under the pointer,
        // so SpriteTouch gets OnTouchDown.
        Make("HeadTouch", c, 0f, 5f, typeof(SpriteTouch), typeof(BoxCollider2D));

        Tool(ui, 1, "Tool1", view.OnTool1Hover, Target("EyeTarget", SlotOf("EyeSlot", c, -6f, 3f, Color.white), 0f, 0f));

        var laser = SlotOf("LaserSlot", c, -3f, 3f, Color.clear);
        Make("LaserMask", laser, 0f, 0f, typeof(SpriteRenderer));
        Tool(ui, 2, "Tool2", view.OnTool2Hover, Target("LaserTarget", laser, 0f, 0f));

        var skin = Target("SkinTarget", SlotOf("SkinSlot", c, 0f, 3f, Color.clear), 0f, 0f);
        Make("Dot", skin.transform, 0f, 0f, typeof(SpriteRenderer));
        var tweezers = Tool(ui, 3, "Tool3", view.OnTool3Hover, skin);
        tweezers.AddComponent<TweezerLogic>();
        tweezers.AddComponent<Armature>();

        Arm("Tube", Tool(ui, 4, "Tool4", view.OnTool4Hover, Target("LubeTarget", c, 3f, 3f)).transform);

        var wound = SlotOf("WoundSlot", c, 6f, 3f, new Color(0.5f, 0.5f, 0.5f));
        Tool(ui, 5, "Tool5", view.OnTool5Hover, Target("WoundTarget", wound, 0f, 0f));

        var stitch = SlotOf("StitchSlot", c, -6f, 5f, Color.clear);
        Make("StitchMask", stitch, 0f, 0f, typeof(SpriteRenderer));
        Arm("Needle", Tool(ui, 6, "Tool6", view.OnTool6Hover, Target("StitchTarget", stitch, 0f, 0f)).transform);

        var water = Target("WaterTarget", c, -3f, 5f);
        // Faded works on the SpriteRenderer of the object it is given, and alpha 0 leaves the
        // water invisible.
        Faded(Make("Water", water.transform, 0f, 0f, typeof(SpriteRenderer)).transform, 0f);
        WithArrow(water);
        Arm("Bottle", Tool(ui, 7, "Tool7", view.OnTool7Hover, water).transform);

        var dot = Target("DotTarget", c, 3f, 5f);
        Make("Dot", dot.transform, 0f, 0f, typeof(SpriteRenderer));
        Swab(Tool(ui, 8, "Tool8", view.OnTool8Hover, dot));

        var bandage = Target("BandageTarget", c, 6f, 5f);
        // Adds a BandageLine at scale zero; the Player drags a line only once its scale has grown
        // above zero.
        Line(bandage.transform);
        Tool(ui, 9, "Tool9", view.OnTool9Hover, bandage);
        return view;
    }
}
