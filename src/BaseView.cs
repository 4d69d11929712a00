using System;
using System.Collections;
using UnityEngine;

// The base of each level's view: delayed callbacks, and the level's start once the view is loaded.
public class BaseView : MonoBehaviour
{
    public IEnumerator DelayCallBack(float seconds, Action callBack)
    {
        yield return new WaitForSeconds(seconds);
        callBack();
    }

    // The view is loaded: the level opens with its story, whose callback shows the first plate of tools.
    protected virtual void PreLoadComplete()
    {
        Action showFirstPlate = () => LevelPageManager.Instance.uiController.ShowNextPlate();
        SendMessage("ShowStory", showFirstPlate);
    }
}
