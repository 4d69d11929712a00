using System;
using Bone2D;
using UnityEngine;

// A level's opening story: plays the Armature on its object, then raises OnStoryEnd.
public class LevelStartStory : MonoBehaviour
{
    public event Action OnStoryEnd;

    public void StartStory()
    {
        GetComponent<Armature>().PlayAnimationByIndex(0, () => OnStoryEnd?.Invoke());
    }
}
