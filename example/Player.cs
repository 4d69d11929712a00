using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Plays a level as a person would: follows the game's hints (a hand click tip: tap there; a hand tip: drag its line;
// a choice bar: pick, then confirm), drags the next unfinished tool onto its targets and holds it there, and taps
// again where the game waits for more taps.
public class Player
{
    public const float FrameTime = 1f / 30f;

    private readonly List<UIToolCompleteCheck> _tools;
    private readonly HashSet<UIToolCompleteCheck> _reported = new HashSet<UIToolCompleteCheck>();
    private Vector3 _pointer;
    private Vector3? _tapAgain;
    private Vector3 _toolPosition;

    // The scene is loaded and its first frame runs.
    public Player(List<UIToolCompleteCheck> tools)
    {
        _tools = tools;
        EngineLoop.Frame(FrameTime);
    }

    public void Wait(float seconds)
    {
        EngineLoop.Run(seconds, FrameTime);
    }

    public void Hold(Vector3 at)
    {
        _pointer = at;
        Input.SetMouse(at, true);
        EngineLoop.Frame(FrameTime);
    }

    public void Release()
    {
        Input.SetMouse(_pointer, false);
        EngineLoop.Frame(FrameTime);
    }

    public void Tap(Vector3 at)
    {
        Hold(at);
        Release();
    }

    public void Drag(Vector3 from, Vector3 to)
    {
        Hold(from);

        for (int i = 1; i <= 10; i++)
        {
            Hold(Vector3.Lerp(from, to, i / 10f));
        }

        Release();
    }

    // Picks the tool up, moves its trigger point onto its last open target and holds it there while it follows.
    public void UseTool(UIToolCompleteCheck tool)
    {
        var trigger = tool.GetComponent<CollisionTriggerTool>();
        var target = trigger.colliders.FindLast(c => c.gameObject.activeInHierarchy);
        Hold(tool.transform.position);
        Hold(_pointer + new Vector3(0.1f, 0.1f, 0f));

        for (int i = 0; i < 600 && trigger.drager.isDragging; i++)
        {
            Hold(_pointer + (target.transform.position - trigger.drager.triggerPos.position));
        }

        Release();
    }

    // Plays until done or until the level's clock reaches the limit; says whether it is done.
    public bool Play(Func<bool> done, float seconds = 600f)
    {
        while (!done() && Time.time < seconds)
        {
            Step();
        }

        return done();
    }

    private void Step()
    {
        var ui = LevelPageManager.Instance.uiController;
        var bar = ui.secondBars.Find(b => b.activeSelf);
        var tool = _tools.Find(t => !t.Complete);

        if (ui.handClickTip.activeSelf)
        {
            _tapAgain = ui.handClickTip.transform.position;
            Tap(_tapAgain.Value);
        }
        else if (ui.handTip.activeSelf)
        {
            var lines = LevelPageManager.Instance.view.GetComponentsInChildren<LineDrag>();
            var line = Array.Find(lines, l => l.transform.lossyScale.x > 0f);
            Drag(line.transform.position, line.finishTransform.position);
        }
        else if (bar)
        {
            Tap(bar.transform.Find("Option2").position);
            Tap(bar.transform.Find("Confirm").position);
        }
        else if (tool && Ready(tool))
        {
            _tapAgain = null;
            UseTool(tool);
        }
        else if (_tapAgain.HasValue)
        {
            Tap(_tapAgain.Value);
        }

        Wait(0.2f);

        foreach (var t in _tools)
        {
            if (t.Complete && _reported.Add(t))
            {
                Debug.Log(t.name + " done");
            }
        }
    }

    // Whether the tool can be picked up and has come to rest, with a target left.
    private bool Ready(UIToolCompleteCheck tool)
    {
        var trigger = tool.GetComponent<CollisionTriggerTool>();
        var still = tool.transform.position == _toolPosition;
        _toolPosition = tool.transform.position;
        return still && trigger.drager.enabled && tool.GetComponent<Image>().raycastTarget
            && trigger.colliders.Exists(c => c.gameObject.activeInHierarchy);
    }
}
