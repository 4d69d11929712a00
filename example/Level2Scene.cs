/*
 * Builds level 2 the way Level1Scene does, with more parts the view holds directly: the black mask
 * and start armature are stored on the view and start hidden, and a choice bar sits on the UI.
 * Fourteen tools need five plates, since tool 14 lands on plate index (14 - 1) / 3 = 4. Some tools
 * also get TouchTool, for steps done by tapping, or armatures that play their animations.
 */
using Bone2D;
using UnityEngine;
using static SceneBuilder;

// Level 2's scene: the knee to tap, the start armature and black mask, the knee's layers, bones, implants and screws,
// and fourteen tools on five plates.
public static class Level2Scene
{
    public static Level2.GameViewController Build()
    {
        var view = View<Level2.GameViewController>();
        var c = view.container;
        // The mask sits under the view, not the container, and starts fully transparent.
        view.blackMask = Make("BlackMask", view.transform, 0f, 0f, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        view.blackMask.color = Color.clear;
        view.startArmature = Arm("StartArmature", c, 0f, -1f);
        view.startArmature.transform.localScale = Vector3.zero;
        var ui = Page(view, 5);
        // This is the first bar on this UI, so it is named SecondBar0 and its option icons load
        // from UI/SecondBar0; the Player picks Option2 and then Confirm.
        Bar(ui, view.OnChangeScalpel, view.OnScalpelConfirmed);
        Make("KneeTouch", c, 0f, 1f, typeof(SpriteTouch), typeof(BoxCollider2D));

        Tool(ui, 1, "Tool1", view.OnTool1Hover, WithArrow(Faded(Target("SkinLayer", c, -6f, 3f), 0f)));

        var cut = WithArrow(Target("CutTarget", Make("CutSlot", c, -3f, 3f, typeof(SpriteMaskTweener)).transform, 0f, 0f));
        Line(cut.transform);
        Tool(ui, 2, "Tool2", view.OnTool2Hover, cut);

        var spreader = Tool(ui, 3, "Tool3", view.OnTool3Hover, Target("SpreadTarget", c, 0f, 3f));
        spreader.AddComponent<TouchTool>();
        // SperateTool reads the Armature on its own object, which Arm has just created.
        Arm("Spreader", spreader.transform).gameObject.AddComponent<SperateTool>();

        Tool(ui, 4, "Tool4", view.OnTool4Hover, Target("ClampTarget", c, 3f, 3f)).AddComponent<TouchTool>();

        var pieceSlot = SlotOf("PieceSlot", c, 6f, 3f, Color.white);
        Make("Piece", pieceSlot, 0f, 0f, typeof(SpriteRenderer));
        var piece = Target("PieceTarget", pieceSlot, 0f, 0f);
        Make("Dot", piece.transform, 0f, 0f, typeof(SpriteRenderer));
        var tweezers = Tool(ui, 5, "Tool5", view.OnTool5Hover, piece);
        tweezers.AddComponent<TweezerLogic>();
        tweezers.AddComponent<Armature>();

        var boneUp = SlotOf("BoneUpSlot", c, -6f, 6f, Color.white);
        Make("BoneUp", boneUp, 0f, 0f, typeof(SpriteRenderer));
        var boneDown = SlotOf("BoneDownSlot", c, -3f, 6f, Color.white);
        Make("BoneDown", boneDown, 0f, 0f, typeof(SpriteRenderer));
        // Both bone targets go to one tool; while both are active the Player aims at the last one,
        // BoneDownTarget.
        Tool(ui, 6, "Tool6", view.OnTool6Hover, Target("BoneUpTarget", boneUp, 0f, 0f), Target("BoneDownTarget", boneDown, 0f, 0f));

        Tool(ui, 7, "MetalDownTool", view.OnTool7Hover, Target("MetalDownTarget", SlotOf("MetalDownSlot", c, 0f, 6f, Color.clear), 0f, 0f));
        Tool(ui, 8, "MetalUpTool", view.OnTool8Hover, Target("MetalUpTarget", SlotOf("MetalUpSlot", c, 3f, 6f, Color.clear), 0f, 0f));

        var screws = new Collider2D[2];

        for (int i = 0; i < screws.Length; i++)
        {
            // The two slots stack at x = 6, with y = 6 for the first and y = 9 for the second, and
            // each holds a Crampon armature shrunk to nothing.
            var screwSlot = Make("ScrewSlot" + (i + 1), c, 6f, 6f + 3f * i).transform;
            Arm("Crampon" + (i + 1), screwSlot).transform.localScale = Vector3.zero;
            screws[i] = Target("ScrewTarget" + (i + 1), screwSlot, 0f, 0f);
        }

        // The driver's tool gets both screw targets, in slot order.
        Arm("Driver", Tool(ui, 9, "Tool9", view.OnTool9Hover, screws).transform);

        var syringe = Tool(ui, 10, "Tool10", view.OnTool10Hover, Target("InjectTarget", c, -6f, 9f));
        syringe.AddComponent<TouchTool>();
        Arm("Syringe", syringe.transform);

        Tool(ui, 11, "Tool11", view.OnTool11Hover, Target("KneecapTarget", SlotOf("KneecapSlot", c, -3f, 9f, Color.clear), 0f, 0f));
        Tool(ui, 12, "Tool12", view.OnTool12Hover, Target("ClampBackTarget", c, 0f, 9f)).AddComponent<TouchTool>();

        var suture = SlotOf("SutureSlot", c, 3f, 9f, Color.clear);
        Make("SutureNeedle", suture, 0f, 0f, typeof(SpriteRenderer)).SetActive(false);
        Arm("Needle", Tool(ui, 13, "Tool13", view.OnTool13Hover, Target("SutureTarget", suture, 0f, 0f)).transform);

        var bandage = Target("BandageTarget", c, 3f, 12f);
        Line(bandage.transform);
        Tool(ui, 14, "Tool14", view.OnTool14Hover, bandage);
        return view;
    }
}
