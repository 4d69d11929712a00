// Stand-in for the Bone2D skeletal animation runtime (Armature, Slot): only what the game calls.
// An animation plays through the Animator and lasts animationLength seconds, then calls back.
using System;
using UnityEngine;

namespace Bone2D
{
    public class Armature : MonoBehaviour
    {
        public float animationLength = 1f;

        private Animator anim;
        private Action callBack;
        private float startTime;
        private bool playing;

        public Animator animator
        {
            get
            {
                if (anim == null)
                {
                    anim = GetComponent<Animator>();
                }
                if (anim == null)
                {
                    anim = gameObject.AddComponent<Animator>();
                }
                return anim;
            }
        }

        // A new animation replaces one still playing, callback and all
        public void PlayAnimation(string animationName, Action callBack = null, float fadeInTime = 0f)
        {
            animator.CrossFade(animationName, fadeInTime);
            this.callBack = callBack;
            startTime = Time.time;
            playing = true;
        }

        public void PlayAnimationByIndex(int index, Action callBack = null, float fadeInTime = 0f)
        {
            PlayAnimation(index.ToString(), callBack, fadeInTime);
        }

        private void Update()
        {
            if (!playing || Time.time - startTime < animationLength - 1e-4f)
            {
                return;
            }
            playing = false;
            Action done = callBack;
            callBack = null;
            done?.Invoke();
        }
    }

    public class Slot : MonoBehaviour
    {
        public Color color = Color.white;
    }
}
