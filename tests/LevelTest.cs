using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Loads a level with the example's builder and plays it with the example's player; the console is kept to read sounds.
public abstract class LevelTest
{
    protected readonly StringWriter log = new StringWriter();
    protected Player player;
    protected List<UIToolCompleteCheck> tools;

    protected static UIController ui
    {
        get { return LevelPageManager.Instance.uiController; }
    }

    protected T Load<T>(Func<T> build) where T : BaseView
    {
        EngineLoop.Clear();
        Console.SetOut(log);
        var view = build();
        tools = (List<UIToolCompleteCheck>)typeof(T).GetField("tools").GetValue(view);
        player = new Player(tools);
        return view;
    }

    // Plays the level on until tool `number` is done, then checks it is complete and back on its plate, at home
    // unless it vanished on its target.
    protected UIToolCompleteCheck PlayTool(int number, bool vanished = false)
    {
        var tool = tools[number - 1];
        Assert.True(player.Play(() => tool.Complete), tool.name + " was not completed");
        player.Wait(1f);
        Assert.Equal(ui.bottomPlatesParent.GetChild((number - 1) / 3), tool.transform.parent);

        if (!vanished)
        {
            Assert.Equal(new Vector3(3f * ((number - 1) % 3) - 3f, 0f, 0f), tool.transform.localPosition);
            Assert.Equal(Vector3.one, tool.transform.localScale);
        }

        return tool;
    }

    protected bool Played(string sound)
    {
        return log.ToString().Contains("[sound] " + sound + Environment.NewLine);
    }

    // A part of the loaded view's container.
    protected static Transform Part(string path)
    {
        return LevelPageManager.Instance.view.transform.Find("Container/" + path);
    }

    protected static string State(Transform armature)
    {
        return armature.GetComponent<Animator>()?.currentStateName;
    }

    // The progress values sent while `play` runs.
    protected static List<float> Progress(Action play)
    {
        var values = new List<float>();
        Action<string, float> listener = (tool, value) => values.Add(value);
        Messenger.AddListener("event_set_progress_indicator_progress", listener);
        play();
        Messenger.RemoveListener("event_set_progress_indicator_progress", listener);
        return values;
    }

    protected static void AssertNear(float expected, float actual)
    {
        Assert.InRange(actual, expected - 0.011f, expected + 0.011f);
    }
}
