/*
 * Builds level 4 like the other scenes, on two plates since tool 6 lands on plate index (6 - 1) /
 * 3 = 1, with a choice bar and a UI image for the bottle.
 */
using Bone2D;
using UnityEngine;
using static SceneBuilder;

// Level 4's scene: the pulse, skin layer, bottle and inject targets, the pour and swab spots, the plaster, the bottle
// `yaoping` in the UI, and six tools on two plates.
public static class Level4Scene
{
    public static Level4.GameViewController Build()
    {
        var view = View<Level4.GameViewController>();
        var c = view.container;
        var ui = Page(view, 2);
        Bar(ui, view.OnChangeWoundPlast, view.OnWoundPlastConfirmed);
        // A UI image under the UIController's object, placed 480 to the right of its anchor.
        view.yaoping = (RectTransform)Make("Yaoping", ui.transform, 0f, 0f, typeof(RectTransform), typeof(UnityEngine.UI.Image)).transform;
        view.yaoping.anchoredPosition = new Vector2(480f, 0f);

        var pulse = WithArrow(Target("PulseTarget", c, -6f, 3f));
        var pulseArm = Arm("Pulse", pulse.transform);
        // Tapping the pulse armature goes through SpriteTouch, which its collider lets the sprite
        // layer find; it starts at scale zero.
        pulseArm.gameObject.AddComponent<SpriteTouch>();
        pulseArm.gameObject.AddComponent<BoxCollider2D>();
        pulseArm.transform.localScale = Vector3.zero;
        Tool(ui, 1, "Tool1", view.OnTool1Hover, pulse);

        Tool(ui, 2, "Tool2", view.OnTool2Hover, WithArrow(Faded(Target("SkinLayer", c, -3f, 3f), 0f)));

        var inject = WithArrow(Target("InjectTarget", c, 3f, 6f));
        view.injectTarget = inject.gameObject;
        view.injectTarget.SetActive(false);
        // The syringe has two targets. While InjectTarget is inactive, both its hover check and
        // the Player's aim skip it, so BottleTarget comes first.
        var syringe = Tool(ui, 3, "Tool3", view.OnTool3Hover, WithArrow(Target("BottleTarget", c, 0f, 3f)), inject);
        syringe.AddComponent<TouchTool>();
        Arm("Syringe", syringe.transform);

        Arm("Bottle", Tool(ui, 4, "Tool4", view.OnTool4Hover, WithArrow(Faded(Target("PourTarget", c, 3f, 3f), 0f))).transform);
        Swab(Tool(ui, 5, "Tool5", view.OnTool5Hover, Target("DotTarget", c, 6f, 3f)));

        var plaster = WithArrow(Target("PlasterTarget", c, -6f, 6f));
        plaster.GetComponent<SpriteRenderer>().color = Color.clear;
        Tool(ui, 6, "Tool6", view.OnTool6Hover, plaster);
        return view;
    }
}
