using System;
using System.Collections.Generic;
using Bone2D;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// Builds what every level's scene holds, as the engine would load it: the event system, the level page with its UI,
// the view's parts, the tools and their targets. Art is blank placeholders.
public static class SceneBuilder
{
    public static GameObject Make(string name, Transform parent, float x, float y, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    // A sprite with a collider, that a tool's trigger point reaches.
    public static BoxCollider2D Target(string name, Transform parent, float x, float y, params Type[] components)
    {
        var types = new List<Type>(components) { typeof(SpriteRenderer), typeof(BoxCollider2D) };
        return Make(name, parent, x, y, types.ToArray()).GetComponent<BoxCollider2D>();
    }

    public static BoxCollider2D WithArrow(BoxCollider2D target)
    {
        Make("Arrow", target.transform, 0f, 0.8f, typeof(SpriteRenderer));
        return target;
    }

    public static T Faded<T>(T target, float alpha) where T : Component
    {
        var sr = target.GetComponent<SpriteRenderer>();
        sr.color = new Color(1f, 1f, 1f, alpha);
        return target;
    }

    public static Transform SlotOf(string name, Transform parent, float x, float y, Color color)
    {
        var slot = Make(name, parent, x, y, typeof(Slot));
        slot.GetComponent<Slot>().color = color;
        return slot.transform;
    }

    public static Armature Arm(string name, Transform parent, float x = 0f, float y = 0f)
    {
        return Make(name, parent, x, y, typeof(Armature)).GetComponent<Armature>();
    }

    // A line to drag from its start to its Finish child, hidden until its tool opens it.
    public static void Line(Transform parent)
    {
        var line = Make(parent.name.Replace("Target", "Line"), parent, 0f, 0f, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(LineDrag));
        line.GetComponent<LineDrag>().finishTransform = Make("Finish", line.transform, 4f, 0f).transform;
        line.transform.localScale = Vector3.zero;
    }

    // The view: its container, background, main armature, and stories (the closing one off until it plays).
    public static T View<T>() where T : BaseView
    {
        dynamic view = new GameObject(typeof(T).FullName, typeof(T), typeof(SpriteLayerInputManager)).GetComponent<T>();
        Transform parent = view.transform;
        view.bg = Make("Bg", parent, 0f, 0f, typeof(SpriteRenderer)).transform;
        view.container = Make("Container", parent, 0f, 0f).transform;
        view.mainArmature = Arm("MainArmature", view.container);
        view.startStory = Make("StartStory", parent, 0f, 0f, typeof(Armature), typeof(LevelStartStory)).GetComponent<LevelStartStory>();
        LevelFinishStory finish = Make("FinishStory", parent, 0f, 0f, typeof(Armature), typeof(LevelFinishStory)).GetComponent<LevelFinishStory>();
        finish.enabled = false;
        finish.transform.localScale = Vector3.zero;
        view.finishStory = finish;
        return view;
    }

    // The event system and the level page: manager, sound, UI with its plates, hand tips and progress image.
    public static UIController Page(BaseView view, int plates)
    {
        new GameObject("EventSystem", typeof(EventSystem));
        var page = new GameObject("LevelPage", typeof(LevelPageManager), typeof(UIController), typeof(AudioManager), typeof(AudioSource));
        var manager = page.GetComponent<LevelPageManager>();
        var ui = page.GetComponent<UIController>();
        manager.uiController = ui;
        manager.view = view;
        manager.quanpingsmallParticle = Make("QuanpingSmallParticle", page.transform, 0f, 0f, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        ui.bottomPlatesParent = Make("BottomPlates", page.transform, 0f, 0f).transform;

        for (int i = 0; i < plates; i++)
        {
            Make("Plate" + (i + 1), ui.bottomPlatesParent, 0f, ui.plateHiddenY, typeof(RectTransform));
        }

        ui.handClickTip = Make("HandClickTip", page.transform, 0f, 0f, typeof(SpriteRenderer));
        ui.handTip = Make("HandTip", page.transform, 0f, 0f, typeof(SpriteRenderer));
        ui.progressImage = Make("ProgressImage", page.transform, 0f, 4.5f, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        ui.progressImage.raycastTarget = false;
        ui.handClickTip.SetActive(false);
        ui.handTip.SetActive(false);
        ui.progressImage.gameObject.SetActive(false);
        return ui;
    }

    // A choice bar: two options, each with an icon whose sprite is the choice, and a confirm button.
    public static void Bar(UIController ui, UnityAction<GameObject> onChange, UnityAction onConfirm)
    {
        var bar = Make("SecondBar" + ui.secondBars.Count, ui.transform, 0f, 3f, typeof(RectTransform));

        for (int i = 1; i <= 2; i++)
        {
            var option = Make("Option" + i, bar.transform, 2f * i - 4f, 0f, typeof(RectTransform), typeof(Image), typeof(Button));
            var icon = Make("Icon", option.transform, 0f, 0f, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            icon.sprite = Resources.Load<Sprite>("UI/" + bar.name + "/Option" + i);
            icon.raycastTarget = false;
            option.GetComponent<Button>().onClick.AddListener(() => onChange(option));
        }

        Make("Confirm", bar.transform, 2f, 0f, typeof(RectTransform), typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(onConfirm);
        bar.SetActive(false);
        ui.secondBars.Add(bar);
    }

    // Tool `number` on its plate (three a plate): image, drag with its trigger point, hover event wired to the
    // view's handler, completion check and looping sound.
    public static GameObject Tool(UIController ui, int number, string name, UnityAction<CollisionTriggerTool> onHover, params Collider2D[] targets)
    {
        var plate = ui.bottomPlatesParent.GetChild((number - 1) / 3);
        var tool = Make(name, plate, 3f * ((number - 1) % 3) - 3f, 0f, typeof(RectTransform), typeof(Image), typeof(UGUIDrag), typeof(CollisionTriggerTool), typeof(UIToolCompleteCheck), typeof(AudioSource));
        ((RectTransform)tool.transform).sizeDelta = new Vector2(1.5f, 1.5f);
        tool.GetComponent<Image>().sprite = Resources.Load<Sprite>("Tools/" + name);
        tool.GetComponent<UGUIDrag>().triggerPos = Make("TriggerPos", tool.transform, 0f, 0.5f).transform;
        var sound = tool.GetComponent<AudioSource>();
        sound.clip = Resources.Load<AudioClip>("Tools/" + name);
        sound.loop = true;
        var trigger = tool.GetComponent<CollisionTriggerTool>();
        trigger.colliders.AddRange(targets);
        trigger.onHover.AddListener(onHover);
        return tool;
    }

    // The swab's armature, whose white tampon image fills as it is used.
    public static void Swab(GameObject tool)
    {
        var slots = Make("slots", Arm("Swab", tool.transform).transform, 0f, 0f);
        var tampon = Make("Tampons3", Make("Tampons2", slots.transform, 0f, 0f).transform, 0f, 0f, typeof(RectTransform), typeof(Image));
        tampon.GetComponent<Image>().color = Color.clear;
        tampon.GetComponent<Image>().raycastTarget = false;
    }
}
