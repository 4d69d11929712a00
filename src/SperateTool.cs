using System;
using Bone2D;
using UnityEngine;

// The spreader under Level2's tool 3: its animations play on the Armature beside it.
public class SperateTool : MonoBehaviour
{
    public void OnMoveToTarget(Action callBack)
    {
        GetComponent<Armature>().PlayAnimation("1move", callBack);
    }

    public void OnUse(Action callBack)
    {
        GetComponent<Armature>().PlayAnimation("2use", callBack);
    }

    // Back to its first pose.
    public void OnReset()
    {
        GetComponent<Armature>().PlayAnimationByIndex(0);
    }
}
