/*
 * Runs one level in which the player drags tools onto a character's face. Start collects every
 * UIToolCompleteCheck under the bottom plates into tools, and each OnToolNHover handler assumes
 * tools[N-1] is that tool. ShowStory plays the intro and, once it ends, shows a tappable head;
 * tapping zooms in and runs the caller's callback. Each hover handler animates its effect and
 * removes the tool's current collider, usually returns the tool to its slot, and then calls
 * SetToolDone. SetToolDone counts finished tools, opens the next plate at each multiple of three,
 * optionally unlocks the next tool in order, and ends the level when every tool is complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Level1
{
    public class GameViewController : BaseView
    {
        /// <summary>
        /// When true, SetToolDone enables touch on tools[count], the next unfinished entry by list
        /// position, so tools must be finished in list order.
        /// </summary>
        [Header("是否按顺序使用工具")]
        public bool useToolInOrder = false;

        /// <summary>
        /// Scaled and moved by the zoom methods, and the parent searched in Awake for the HeadTouch
        /// child.
        /// </summary>
        [Space]
        public Transform container;
        /// <summary>
        /// Moves with container in ZoomInHead and ZoomOut but scales by a smaller factor (1.4
        /// against 1.5) and shifts a shorter distance.
        /// </summary>
        public Transform bg;

        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;

        /// <summary>
        /// Plays the thanks and then happy animations after the bandage tool finishes.
        /// </summary>
        [Space]
        public Armature mainArmature;

        [Space]
        public List<UIToolCompleteCheck> tools = new List<UIToolCompleteCheck>();

        private SpriteTouch headTouch;

        /// <summary>
        /// Set when the intro story ends and invoked by OnHeadTouch; it is null until ShowStory's
        /// story has finished.
        /// </summary>
        private Action _showStoryCallBack;

        /// <summary>
        /// Slots lit by tool 2; tool 3 turns them transparent and empties the list.
        /// </summary>
        private List<Slot> _laserLine = new List<Slot>();

        public void Awake()
        {
            // Kept hidden until ShowHeadTouch runs after the intro story.
            this.headTouch = this.container.Find("HeadTouch").GetComponent<SpriteTouch>();
            this.headTouch.gameObject.SetActive(false);
        }

        private void Start()
        {
            // Visits plates in child order, and GetComponentsInChildren returns each plate's tools
            // depth first, so tools ends up in hierarchy order.
            foreach (Transform plate in LevelPageManager.Instance.uiController.bottomPlatesParent)
            {
                var checks = plate.GetComponentsInChildren<UIToolCompleteCheck>();

                foreach (var c in checks)
                {
                    this.tools.Add(c);
                }
            }
        }

        public void ShowStory(Action callBack)
        {
            // The caller's callback does not run when the story ends; it is stored and only
            // invoked after the player taps the head, about 1.5 s later at the earliest.
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1f, 0f);
            startStory.StartStory();

            // The handler is attached after StartStory, so it only sees OnStoryEnd if the story
            // ends later than this call.
            startStory.OnStoryEnd += () =>
            {
                _showStoryCallBack = callBack;
                StartCoroutine(DelayCallBack(1.5f, ShowHeadTouch));
            };
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        public void ZoomInBody()
        {
            // Only container moves here; bg keeps its scale and position, and the move takes 0.4 s
            // against 1.2 s for the head zoom.
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0f), 0.4f).SetEase(Ease.OutSine);
        }

        public void ZoomInHead(Action callback)
        {
            float duration = 1.2f;
            var ease = Ease.OutQuad;

            container.DOScale(1.5f, duration).SetEase(ease);
            // The callback runs when the container move finishes, after 1.2 s, and must be
            // non-null.
            container.DOLocalMove(new Vector3(0.2f, -3.2f, 0), duration).SetEase(ease)
                .OnComplete(() => { callback.Invoke(); });

            bg.DOScale(1.4f, duration).SetEase(ease);
            bg.DOLocalMove(new Vector3(0.1f, -2.2f, 0), duration).SetEase(ease);
        }

        public void ZoomOut()
        {
            float duration = 1.2f;
            var ease = Ease.OutQuad;
            container.DOScale(1f, duration).SetEase(ease);
            // Returns both layers to scale 1 at the origin, undoing either zoom-in.
            container.DOLocalMove(Vector3.zero, duration).SetEase(ease);


            bg.DOScale(1f, duration).SetEase(ease);
            bg.DOLocalMove(Vector3.zero, duration).SetEase(ease);
        }

        private void ShowHeadTouch()
        {
            this.headTouch.gameObject.SetActive(true);

            // A listener is added each time this runs, so it should run once per head tap.
            this.headTouch.onClick.AddListener(this.OnHeadTouch);

            // The hand hint points at the head's world position until OnHeadTouch hides it.
            LevelPageManager.Instance.uiController.ShowHandClickTip(this.headTouch.transform.position);
        }

        private void OnHeadTouch()
        {
            this.headTouch.gameObject.SetActive(false);

            LevelPageManager.Instance.uiController.HideHandClickTip();


            // The zoom gets an empty callback, and the stored story callback runs immediately
            // below without waiting for the 1.2 s zoom.
            ZoomInHead(() =>
            {
            });

            _showStoryCallBack.Invoke();
        }

        private void ShowMainArmature()
        {
        }


        // ******************************** 1号工具 触碰右眼
        public void OnTool1Hover(CollisionTriggerTool tool)
        {
            // Each call fades the touched slot by 0.005 alpha; from full alpha it takes 140 calls
            // to fall from 1.0 to the 0.3 floor.
            var target = tool.currentCollider.transform;

            var slot = tool.currentCollider.transform.parent.GetComponent<Slot>();

            var c = slot.color;
            c.a -= 0.005f;

            // 进度
            var p = 1 - (c.a - 0.3f) / 0.7f;
            Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name, p);

            // Clamps at 0.3 and removes the collider; the tool is sent back, and when the return
            // tween ends its sounds stop and tools[0] is marked done.
            if (c.a <= 0.3f)
            {
                c.a = 0.3f;

                tool.RemoveCurrentCollider(() =>
                {
                    tool.drager.BackPosition();
                    tool.drager.OnTweenOverAction += (obj) =>
                    {
                        tool.StopSounds();
                        this.SetToolDone(tools[0].gameObject);
                    };
                }, true);


                LevelPageManager.Instance.quanpingsmallParticle.transform.position = target.position;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
            }

            // Written after the check so the clamped 0.3 is what the slot keeps.
            slot.color = c;
        }

        // ******************************** 2号工具 镭射激光笔
        public void OnTool2Hover(CollisionTriggerTool tool)
        {
            // Completes on the first hover: child 0 of the target's parent grows from zero to full
            // scale over 0.5 s while the slot turns white.
            var currentTarget = tool.currentCollider.transform;

            var mask = currentTarget.parent.GetChild(0);

            mask.localScale = Vector3.zero;

            currentTarget.GetComponentInParent<Slot>().color = Color.white;

            mask.DOScale(Vector3.one, .5f);

            // Remembered so tool 3 can turn this slot transparent again.
            _laserLine.Add(currentTarget.GetComponentInParent<Slot>());

            tool.RemoveCurrentCollider(() =>
            {
                tool.drager.BackPosition();
                // Marks tools[1] done only after the return tween; the particle and sound in this
                // callback play at the target immediately.
                tool.drager.OnTweenOverAction += (obj) => { this.SetToolDone(tools[1].gameObject); };
                LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTarget.position;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
            }, true);
        }

        // ******************************** 3号工具 镊子
        public void OnTool3Hover(CollisionTriggerTool tool)
        {
            // Dragging is disabled and BlockLayer2 blocks input for the whole sequence; both are
            // restored only at its end.
            var currentTarget = tool.currentCollider.transform;

            tool.SetDragEnable(false);

            var tweezer = tool.gameObject.GetComponent<TweezerLogic>();

            BlockLayer.Show("BlockLayer2");

            // 直接移动到光圈内
            tool.transform.DOMove(
                    tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position, 0.2f)
                .SetRelative().OnComplete(() =>
                {
                    // 撕开后部分
                    tool.transform.DORotate(new Vector3(0, 0, -20f), 0.2f).SetLoops(4, LoopType.Yoyo)
                        .SetEase(Ease.InOutSine).SetRelative()
                        .OnComplete(() =>
                        {
                            // 收缩
                            tool.transform
                                .DOScale(Vector3.one * 0.9f, 0.3f)
                                .OnComplete(() =>
                                {
                                    // Springs back from 0.9 to full size after the shrink.
                                    tool.transform.DOScale(Vector3.one, 0.2f);

                                    AudioManager.Instance.PlaySoundEffect("remove_skin");
                                    
                                    tool.transform.DORotate(new Vector3(0, 0, -45f), 0.5f).SetRelative();
                                    
                                    // 撕开时部分
                                    tool.transform.DOMoveX(7.6800f, 0.5f)
                                        .SetDelay(0.5f).SetEase(Ease.InBack).OnComplete(() =>
                                        {
                                            // 从此刻开始，视为撕开时
                                            tweezer.ClearItem();

                                            // 此时可以拖动了
                                            tool.SetDragEnable(true);

                                            // 示意点消失
                                            currentTarget.GetChild(0).gameObject.SetActive(false);


                                            // Drag is re-enabled first, so the player can move the
                                            // tool before BackPosition runs; input stays blocked
                                            // until the return tween ends.
                                            tool.RemoveCurrentCollider(() =>
                                                {
                                                    tool.drager.BackPosition();
                                                    tool.drager.OnTweenOverAction += (obj) =>
                                                    {
                                                        BlockLayer.Remove(0.2f);
                                                        this.SetToolDone(tools[2].gameObject);
                                                    };
                                                }, false);

                                            LevelPageManager.Instance.quanpingsmallParticle.transform.position =
                                                currentTarget.position;
                                            LevelPageManager.Instance.quanpingsmallParticle.Play();
                                            AudioManager.Instance.PlaySoundEffect("UI/shiny");
                                        }).SetDelay(0.8f);

                                    // Runs as soon as the shrink ends, before the sideways move,
                                    // so the sprite leaves with the tweezer.
                                    tweezer.AddItem(currentTarget.GetComponent<SpriteRenderer>());

                                    currentTarget.GetComponentInParent<Slot>().color = Color.white;

                                    // Slots lit by tool 2 are cleared here and the list emptied,
                                    // so a repeat of this branch finds nothing to clear.
                                    foreach (var item in _laserLine)
                                    {
                                        item.color = Color.clear;
                                    }

                                    _laserLine.Clear();
                                });
                        });
                    // Starts alongside the rotation loop once the tool has reached the target.
                    tool.GetComponent<Armature>().PlayAnimation("3close");
                });
        }

        // ******************************** 4号工具 挤润滑油
        public void OnTool4Hover(CollisionTriggerTool tool)
        {
            // Aligns the trigger point with the collider like tool 3, then plays armature
            // animation index 1 and finishes when it ends.
            var currentTarget = tool.currentCollider.transform;

            tool.SetDragEnable(false);

            BlockLayer.Show("BlockLayer2");

            // 直接移动到光圈内
            tool.transform.DOMove(
                    tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position, 0.2f)
                .SetRelative().OnComplete(() =>
                {
                    AudioManager.Instance.PlaySoundEffect("squeezecream");

                    var arm = tool.GetComponentInChildren<Armature>();
                    arm.PlayAnimationByIndex(1,
                        () =>
                        {
                            tool.RemoveCurrentCollider(() =>
                            {
                                tool.drager.BackPosition();
                                tool.drager.OnTweenOverAction += (obj) =>
                                {
                                    // Input blocking lasts until the tool has tweened back to its
                                    // slot.
                                    BlockLayer.Remove(0.2f);
                                    this.SetToolDone(tools[3].gameObject);
                                };
                            }, true);
                            LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTarget.position;
                            LevelPageManager.Instance.quanpingsmallParticle.Play();
                            AudioManager.Instance.PlaySoundEffect("UI/shiny");
                        }, 0f);
                });
        }

        // ******************************** 5号工具 浣碱消毒
        public void OnTool5Hover(CollisionTriggerTool tool)
        {
            // Unlike tools 3, 4 and 7, this moves the tool's own position onto the target rather
            // than its trigger point.
            var currentTarget = tool.currentCollider.transform;

            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");

            var toolT = tool.transform;

            toolT.DOMove(currentTarget.position, .2f)
                .OnComplete(() =>
                {
                    toolT.DOScale(Vector3.one * 0.6f, 0.5f);

                    toolT.DORotate(new Vector3(0, 0, -30f), 0.5f).SetRelative()
                        .OnComplete(() =>
                        {
                            // Hidden at zero scale, and no BackPosition is called in this handler,
                            // unlike the others.
                            toolT.localScale = Vector3.zero;

                            AudioManager.Instance.PlaySoundEffect("put_skin");
                            var slot = currentTarget.GetComponentInParent<Slot>();

                            // Tweens the slot colour to white over 0.5 s through a getter and
                            // setter, since Slot has no DOTween shortcut in this code.
                            DOTween.To(() => { return slot.color; }, (c) => { slot.color = c; }, Color.white, .5f)
                                .OnComplete(() =>
                                {
                                    tool.RemoveCurrentCollider(() =>
                                    {
                                        // Input is released with no delay and the tool is marked
                                        // done directly, without waiting for a return tween.
                                        BlockLayer.Remove(0f);
                                        this.SetToolDone(tools[4].gameObject);
                                    }, true);


                                    LevelPageManager.Instance.quanpingsmallParticle.transform.position =
                                        currentTarget.position;
                                    LevelPageManager.Instance.quanpingsmallParticle.Play();
                                    AudioManager.Instance.PlaySoundEffect("UI/shiny");
                                });
                        });
                });
        }

        // ******************************** 6号工具 封闭伤口
        public void OnTool6Hover(CollisionTriggerTool tool)
        {
            // Same one-shot reveal as tool 2, plus the tool's "2animation" clip and a needle
            // sound, with no input blocking.
            var currentTarget = tool.currentCollider.transform;

            var arm = tool.GetComponentInChildren<Armature>();
            arm.animator.Play("2animation");

            var mask = currentTarget.parent.GetChild(0);
            mask.localScale = Vector3.zero;

            currentTarget.GetComponentInParent<Slot>().color = Color.white;

            mask.DOScale(Vector3.one, .5f);

            AudioManager.Instance.PlaySoundEffect("needle");

            tool.RemoveCurrentCollider(() =>
            {
                tool.drager.BackPosition();
                tool.drager.OnTweenOverAction += (obj) => { this.SetToolDone(tools[5].gameObject); };
                LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTarget.position;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
            }, true);
        }


        // ******************************** 7号工具 蒸馏水
        public void OnTool7Hover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;

            // Hides the target's Arrow hint at the first hover.
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");

            var arm = tool.GetComponentInChildren<Armature>();

            // The rotation runs in parallel with the 0.2 s move onto the target.
            tool.transform.DORotate(new Vector3(0, 0, -30f), 0.5f).SetRelative();
            tool.transform.DOMove(
                    tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position, 0.2f)
                .SetRelative().OnComplete(() =>
                {
                    arm.animator.Play("3animation");
                    // Drifts the tool by (-0.5, 1) over 2 s while pouring.
                    tool.transform.DOMove(new Vector3(-0.5f, 1f, 0), 2f).SetRelative();

                    AudioManager.Instance.PlaySoundEffect("pour_liquid");

                    var sr = currentTarget.GetChild(0).GetComponent<SpriteRenderer>();
                    sr.transform.localScale = Vector3.one * 0.5f;
                    // The target's first child grows from 0.5 to 0.8 scale while fading in over
                    // 2.4 s after a 0.5 s delay; completion waits for the fade.
                    sr.DOFade(1f, 2.4f).SetDelay(.5f).OnComplete(() =>
                    {
                        // Drag is re-enabled before the collider is removed, and input stays
                        // blocked until the return tween ends.
                        tool.SetDragEnable(true);
                        tool.RemoveCurrentCollider(() =>
                        {
                            tool.drager.BackPosition();
                            tool.drager.OnTweenOverAction += (obj) =>
                            {
                                BlockLayer.Remove(0.2f);
                                this.SetToolDone(tools[6].gameObject);
                            };
                        }, false);
                        
                        LevelPageManager.Instance.quanpingsmallParticle.transform.position =
                            currentTarget.position;
                        LevelPageManager.Instance.quanpingsmallParticle.Play();
                        AudioManager.Instance.PlaySoundEffect("UI/shiny");
                    });
                    sr.transform.DOScale(0.8f, 2f).SetDelay(0.5f);
                });
        }

        // ******************************** 8号工具 消毒剂
        public void OnTool8Hover(CollisionTriggerTool tool)
        {
            // Each call lowers the spot's alpha by 0.01 and its scale by 0.01 on all axes, while
            // raising the tampon image alpha by 0.01; from full alpha about 90 calls reach the 0.1
            // threshold.
            var target = tool.currentCollider.transform;
            var sr = target.GetChild(0).GetComponent<SpriteRenderer>();

            var c = sr.color;
            c.a -= 0.01f;

            // 点逐渐变小，直到消失
            sr.transform.DOScale(-0.01f, 0.01f).SetRelative();

            // 消毒剂逐渐变多
            var img = tool.GetComponentInChildren<Armature>().transform
                .Find("slots/Tampons2/Tampons3").GetComponent<Image>();
            var c2 = img.color;
            c2.a += 0.01f;
            img.color = c2;

            if (c.a <= 0.1f)
            {
                // Below the threshold the spot is set fully transparent rather than clamped.
                c.a = 0f;
                tool.RemoveCurrentCollider(() =>
                {
                    tool.drager.BackPosition();
                    tool.drager.OnTweenOverAction += (obj) =>
                    {
                        tool.StopSounds();
                        this.SetToolDone(tools[7].gameObject);
                    };
                }, true);
                LevelPageManager.Instance.quanpingsmallParticle.transform.position = target.position;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
            }

            // Written after the check so the zeroed alpha is kept.
            sr.color = c;
        }

        // ******************************** 9号工具 纱布
        public void OnTool9Hover(CollisionTriggerTool tool)
        {
            // Input is blocked and the tool flies to the bandage; the bandage drag, not the tool,
            // finishes the step.
            var currentTarget = tool.currentCollider.transform;

            BlockLayer.Show("BlockLayer2");

            var bandageDrag = currentTarget.GetComponentInChildren<LineDrag>();

            // Hides the hand tip, shown below once the bandage has grown in, as soon as the player
            // starts dragging.
            bandageDrag.OnFirstDrag += () => { LevelPageManager.Instance.uiController.HideHandTip(); };

            tool.SetDragEnable(false);

            tool.transform.DORotate(new Vector3(0, 0, -30f), 0.5f).SetRelative();
            tool.transform.DOScale(Vector3.one * 0.7f, 0.5f);

            tool.transform.DOJump(currentTarget.position,
                1f, 1, .5f).OnComplete(() =>
            {
                // The tool is hidden while the bandage is dragged and shown again only when the
                // drag is finished.
                tool.gameObject.SetActive(false);

                AudioManager.Instance.PlaySoundEffect("bandage");
                
                // Subscribed before the bandage grows in and input is re-enabled, so the handler
                // is in place before any drag can finish.
                bandageDrag.OnFinished += () =>
                {
                    // Turns input off until the finish animation completes.
                    this.GetComponent<SpriteLayerInputManager>().enabled = false;
                    
                    AudioManager.Instance.PlaySoundEffect("bandage");
                    bandageDrag.transform.DOScale(Vector3.zero, 0.35f).OnComplete(() =>
                    {
                        tool.gameObject.SetActive(true);
                        // Changes the return effect to a scale tween because the tool reappears at
                        // the target.
                        tool.drager.backEffect = UGUIDrag.DragBackEffect.TweenScale;
                        tool.drager.BackPosition();

                        AudioManager.Instance.PlaySoundEffect("Vo/43_thanks");
                        
                        mainArmature.PlayAnimation("3thanks", () =>
                        {
                            // Marked done only after the thanks clip, so finishing the level waits
                            // for it.
                            this.SetToolDone(tools[8].gameObject);
                            mainArmature.PlayAnimation("2happy", () => { }, 0.1f);
                        }, 0.1f);

                        // Destroyed right after the thanks clip starts; the clip's callbacks do
                        // not use the bandage.
                        Destroy(bandageDrag.gameObject);
                    });
                };

                bandageDrag.transform.localScale = Vector3.zero;
                bandageDrag.transform.DOScale(Vector3.one * 0.5f, 0.5f).OnComplete(() =>
                {
                    // Input manager, hand tip from bandage to finish point, and unblocking all
                    // wait for the 0.5 s grow-in.
                    this.GetComponent<SpriteLayerInputManager>().enabled = true;
                    LevelPageManager.Instance.uiController.ShowHandTip(bandageDrag.transform.position,
                        bandageDrag.finishTransform.position, 3f);
                    BlockLayer.Remove(0f);
                });
            });
        }

        private void SetToolDone(GameObject t)
        {
            // Drag and raycasts are turned off so the finished tool cannot be picked up during the
            // 0.2 s delay.
            var ct = t.GetComponent<CollisionTriggerTool>();

            if (ct)
            {
                ct.SetDragEnable(false);
            }

            var img = t.GetComponent<Image>();

            if (img)
            {
                img.raycastTarget = false;
            }

            StartCoroutine(DelayCallBack(.2f, () =>
            {
                // SendMessage uses Unity's default of requiring a receiver, so the tool object
                // needs an OnComplete method.
                t.SendMessage("OnComplete");

                if (img)
                {
                    img.raycastTarget = true;
                }

                var count = 0;

                // Counts rather than tracks, so the tally includes tools finished earlier.
                foreach (var tool in this.tools)
                {
                    if (tool.Complete)
                    {
                        count++;
                    }
                }

                // With nine tools, counts 3, 6 and 9 open the next plate; at 9 this also runs just
                // before the finish story starts.
                if (count % 3 == 0)
                {
                    LevelPageManager.Instance.uiController.ShowNextPlate();
                }

                if (this.tools.Count == count)
                {
                    StartCoroutine(this.StartFinishStory());
                }

                else if (this.useToolInOrder)
                {
                    // Reached only when count is below tools.Count, so the index is in range.
                    var c = this.tools[count];
                    c.SetTouchEnable(true);
                }
            }));
        }

        private IEnumerator StartFinishStory()
        {
            // Hides the plates, then waits 0.5 s before reporting completion.
            LevelPageManager.Instance.uiController.HidePlate();
            
            yield return new WaitForSeconds(0.5f);
            
            this.OnGameDone();
        }

        public void OnGameDone()
        {
            // Reports the level as complete to LevelPageManager.
            LevelPageManager.Instance.SetLevelComplete();
        }
    }
}
