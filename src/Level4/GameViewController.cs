/*
 * Runs a treatment level: Awake sets an enlarged opening framing, ShowStory plays the opening
 * story, and StartGame tweens the background, character and container back to their normal scale
 * and position. Each OnToolNHover method reacts to a dragged tool touching its target collider. It
 * runs that tool's scripted move, tap sequence or gradual fade, and sends progress through
 * Messenger events keyed by the tool's name. Finished tools go to SetToolDone, which counts the
 * completed checks collected in Start, reveals the next plate on every third completion, and
 * starts the finish story once all are complete. BlockLayer covers input while a tool is moved by
 * script and is removed once the player may act again.
 */
using System;
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Level4
{
    public class GameViewController : BaseView
    {
        /// <summary>
        /// When true, SetToolDone enables touch only on the entry of tools whose index equals the
        /// number of finished tools.
        /// </summary>
        [Header("是否按顺序使用工具")]
        public bool useToolInOrder;
        [Space]
        public Transform container;
        public Transform bg;

        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        [Space]
        public Armature mainArmature;

        private SpriteRenderer _swapTarget;
        /// <summary>
        /// Slid in and out by ShowYaoPing and HideYaoPing; it is set to null when tool 3's first
        /// routine ends, after which both methods return at once.
        /// </summary>
        public RectTransform yaoping;
        /// <summary>
        /// Its name is compared with tool 3's target to choose the second injection routine, and it
        /// is activated when the first routine finishes.
        /// </summary>
        public GameObject injectTarget;

        /// <summary>
        /// Set by OnTool6Hover; until then OnChangeWoundPlast does nothing.
        /// </summary>
        private SpriteRenderer _woundplast;
        [Space]
        public List<UIToolCompleteCheck>tools = new List<UIToolCompleteCheck>();
        private void Awake()
        {
            // These enlarged values (1.1, 1.3, 1.1 and an offset of -0.5, 0.8) are the starting
            // point that StartGame tweens back to one and zero, which produces the zoom-out
            // opening.
            bg.localScale = Vector3.one*1.1f;
            mainArmature.transform.localScale = Vector3.one*1.3f;
            container.localScale = Vector3.one*1.1f;
            container.localPosition = new Vector3(-0.5f, 0.8f,0);
        }

        public void ShowStory(Action callBack)
        {
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1);

            startStory.StartStory();
            // When the story ends, the caller's callback runs first and then StartGame begins the
            // tweens; callBack must not be null, because it is invoked without a check.
            startStory.OnStoryEnd += () =>
            {
                callBack.Invoke();
                StartGame();
            };

        }

        void Start()
        {
            // Only direct children of bottomPlatesParent are walked, but every UIToolCompleteCheck
            // in each child's subtree is collected, so the list order follows plate order and then
            // hierarchy order.
            foreach (Transform child in LevelPageManager.Instance.uiController.bottomPlatesParent)
            {
                foreach (UIToolCompleteCheck check in child.GetComponentsInChildren<UIToolCompleteCheck>())
                {
                    tools.Add(check);
                } 
            }
        }

        /// <summary>
        /// 开始游戏
        /// </summary>
        public void StartGame()
        {
            // All four tweens share a 1.2 s duration and a 0.2 s delay, so they finish together.
            bg.DOScale(Vector3.one, 1.2f).SetEase(Ease.InOutQuad).SetDelay(0.2f);
            mainArmature.transform.DOScale(Vector3.one, 1.2f).SetEase(Ease.InOutQuad).SetDelay(0.2f);
            container.DOScale(Vector3.one, 1.2f).SetEase(Ease.InOutQuad).SetDelay(0.2f);
            container.DOLocalMove(Vector3.zero, 1.2f).SetEase(Ease.InOutQuad).SetDelay(0.2f);

        }

        IEnumerator _StartGame()
        {
            mainArmature.transform.localScale = Vector3.one;
            mainArmature.animator.CrossFade("1ashore",0.1f);
            AudioManager.Instance.PlaySoundEffect("Vo/57", 1, 1f);
            yield return new WaitForSeconds(7f);
            mainArmature.animator.CrossFade("2standbyfish", 0.1f);
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }

        /// <summary>
        /// 身体上放大到放大后的倍数.
        /// </summary>
        public void ZoomInBody()
        {
            // The body view uses scale 1.5 with offset (-0.31, 2.64); ZoomInHead uses 1.8 with
            // (-0.5, -2.6), and both run for 0.4 s.
            container.DOScale(1.5f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0f), 0.4f).SetEase(Ease.OutQuart);
        }

        /// <summary>
        /// 头上放大到放大后的倍数.
        /// </summary>
        public void ZoomInHead(Action callBack=null)
        {
            container.DOScale(1.8f, 0.4f).SetEase(Ease.OutQuart);
            // The optional callback fires from the move tween's OnComplete, which is 0.4 s after
            // the call.
            container.DOLocalMove(new Vector3(-0.5f, -2.6f, 0f), 0.4f).SetEase(Ease.OutQuart).OnComplete(() =>
            {
                if (callBack!=null)
                {
                    callBack.Invoke();
                }
            });
        }

        /// <summary>
        /// 缩小到正常倍数
        /// </summary>
        public void ZoomOut(Action callBack = null)
        {
            container.DOScale(1f, 0.4f).SetEase(Ease.OutQuart);
            container.DOLocalMove(Vector3.zero, 0.4f).SetEase(Ease.OutQuart).OnComplete(() =>
            {
                if (callBack != null)
                {
                    callBack.Invoke();
                }
            });
        }

        /// <summary>
        /// 显示游戏角色
        /// </summary>
        void ShowMainArmature()
        {
        }


        /// <summary>
        /// 工具1拖到身体指定位置时触发
        /// </summary>
        public void OnTool1Hover(CollisionTriggerTool tool)
        {
           
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);

            // Dragging is disabled and the block layer shown so that no input interrupts the
            // scripted move; BlockLayer.Remove runs once the tool arrives.
            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");
            // The offset is the target position minus the tool's trigger point and is applied as a
            // relative move, so the trigger point lands on the target: with target (2, 1) and
            // trigger (0.5, 0.5) the tool moves by (1.5, 0.5), and the Vector2 cast leaves z
            // unchanged.
            Vector3 moveOffset = tool.currentCollider.transform.position-tool.drager.triggerPos.transform.position;

            Vector3 currentTargetPos = currentTarget.position;
            //移动到对应体位
            tool.transform.DOScale(Vector3.one * 1.5f, 0.5f);
            tool.transform.DOMove((Vector2)moveOffset, 0.7f).SetRelative().OnComplete(() =>
            {
                // The tool is hidden by scaling it to zero, and the Armature under the target is
                // shown at scale one in its place.
                tool.transform.localScale=Vector3.zero;
                Armature arm = currentTarget.GetComponentInChildren<Armature>();
                arm.transform.localScale = Vector3.one;
                SpriteTouch touch = arm.GetComponent<SpriteTouch>();
               BlockLayer.Remove();
                // The listener closure captures touchCount, so it persists across taps; each
                // accepted tap reports touchCount/4 as progress (0.25, 0.5, 0.75, 1).
                int touchCount = 0;
                touch.onClick.AddListener(() =>
                {
                    
                    LevelPageManager.Instance.uiController.HideHandClickTip();
                    // Each tap sets touch.enabled to false and restores it 0.1 s later, so a tap
                    // in that gap only hides the hand tip.
                    if (!touch.enabled)
                    {
                        return;
                    }
                      touchCount++;
                      touch.enabled = false;
                     AudioManager.Instance.PlaySoundEffect("pulse");

                     Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name, touchCount/4f);
                    // On the fourth tap touch stays disabled; animation index 1 plays, and its end
                    // callback shows the particles and marks the tool done.
                    if (touchCount==4)
                    {
                        arm.PlayAnimationByIndex(1, () =>
                        {
                           
                            LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTargetPos;
                            LevelPageManager.Instance.quanpingsmallParticle.Play();
                            AudioManager.Instance.PlaySoundEffect("UI/shiny");
                            SetToolDone(tool.gameObject);
                        });
                    }
                    else
                    {
                        StartCoroutine(DelayCallBack(0.1f, () =>
                        {
                            touch.enabled = true;
                        }));
                    }                  
                });
                // The hand tip points at the tap area, and the progress indicator is opened under
                // the same tool-name key that the progress events use.
                LevelPageManager.Instance.uiController.ShowHandClickTip(touch.transform.position);
                Messenger.DispatchEvent("event_show_progress_indicator", tool.name);
            });
        }

        /// <summary>
        /// 工具2拖到身体指定位置时触发.
        /// </summary>
        public void OnTool2Hover(CollisionTriggerTool tool)
        {
          
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);

            SpriteRenderer targetRenderer = currentTarget.GetComponent<SpriteRenderer>();

            // Each call adds 0.01 to the target's alpha and reports that alpha as progress, so a
            // target starting at alpha 0 needs about 98 calls to reach the 0.98 threshold.
            Color targetColor = targetRenderer.color;
            targetColor.a += 0.01f;
            Messenger.DispatchEvent("event_set_progress_indicator_progress", tool.name, targetColor.a);
            _swapTarget = targetRenderer;
            // At the threshold the alpha is snapped to 1, the collider is removed and the tool is
            // tweened back; sounds stop and the tool is marked done only after that return tween
            // ends.
            if (targetColor.a >= 0.98f)
            {
                targetColor.a = 1;
                tool.RemoveCurrentCollider(() =>
                {

                    tool.drager.BackPosition();
                    tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
                    {
                        //停止消音特效
                        tool.StopSounds();

                        SetToolDone(tool.gameObject);
                    };
                });
                //指定位置显示对勾
                LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTarget.position;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
            }

            // The color is written after the check so that the snapped value of 1 is applied.
            targetRenderer.color = targetColor;
        }

        /// <summary>
        /// 工具3拖到身体指定位置时触发.
        /// </summary>
        public void OnTool3Hover(CollisionTriggerTool tool)
        {
           
            Transform currentTarget = tool.currentCollider.transform;
            Vector3 currentTargetPos = currentTarget.position;
            currentTarget.Find("Arrow").gameObject.SetActive(false);

            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");
            Vector3 moveOffset = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
            //移动到对应体位
            Armature arm = tool.GetComponentInChildren<Armature>();
            TouchTool touchTool = tool.GetComponent<TouchTool>();
            // Tool 3 takes two passes. A target other than injectTarget runs taps 1 to 5 and then
            // activates injectTarget, and a later hover on injectTarget runs taps 6 to 10.
            if (currentTarget.name == injectTarget.name)
            {
                // animIndex is incremented before each play, so successive taps play animations 6,
                // 7, 8, 9 and 10.
                int animIndex = 5; //1至4是前面戳针水母用的动画
                touchTool.OnTouchDown.AddListener(() =>
                {
                    LevelPageManager.Instance.uiController.HideHandClickTip();
                    // Touch is disabled while an animation plays and re-enabled in its callback
                    // unless it was the last one, so taps never overlap animations.
                    touchTool.SetTouchEnable(false);
                    animIndex++;
                    AudioManager.Instance.PlaySoundEffect("inject");
                    arm.PlayAnimationByIndex(animIndex, () =>
                    {
                        // After the fifth tap (index 10) dragging is re-enabled and the tool
                        // returns to its start; SetToolDone runs when that return tween ends.
                        if (animIndex == 10) //可能是动画最后一帧
                        {
                            tool.SetDragEnable(true);
                            tool.drager.BackPosition();
                            tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
                            {
                                SetToolDone(tool.gameObject);
                            };
                            LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTargetPos;
                            LevelPageManager.Instance.quanpingsmallParticle.Play();
                            AudioManager.Instance.PlaySoundEffect("UI/shiny");
                        }
                        else
                        {
                            touchTool.SetTouchEnable(true);
                        }
                    });
                });

                // The tool reaches the target, rises another 0.2 units, and only then are the
                // block layer removed and touch enabled.
                tool.transform.DOMove((Vector2)moveOffset, 0.7f).SetRelative().OnComplete(() =>
                {
                    tool.transform.DOMoveY(0.2f, 0.3f).SetRelative().OnComplete(() =>
                    {
                        BlockLayer.Remove();
                        touchTool.SetTouchEnable(true);
                        LevelPageManager.Instance.uiController.ShowHandClickTip(touchTool.transform.position);
                    });
                });
            }
            else
            {
                int animIndex = 0;
                touchTool.OnTouchDown.AddListener(() =>
                {
                    touchTool.SetTouchEnable(false);
                    LevelPageManager.Instance.uiController.HideHandClickTip();

                    animIndex++;
                    AudioManager.Instance.PlaySoundEffect("inject");
                    arm.PlayAnimationByIndex(animIndex, () =>
                    {
                        if (animIndex == 5) //可能是动画最后一帧
                        {
                            // After animation 5 the tap listeners are cleared so this routine
                            // cannot run again, and the tool's drag rotation and scale are changed
                            // for the next drag toward injectTarget.
                            touchTool.OnTouchDown.RemoveAllListeners();
                            tool.SetDragEnable(true);
                            tool.drager.BackPosition();
                             injectTarget.SetActive(true);
                            yaoping = null; //完成之后再注射
                            tool.drager.dragChangeRotate = -20;
                            tool.drager.dragChangeScale = 1.2f;
                        }
                        else
                        {
                            touchTool.SetTouchEnable(true);
                        }
                    });
                });

                tool.transform.DOMove((Vector2)moveOffset, 0.7f).SetRelative().OnComplete(() =>
                {
                    // Reparenting to the target puts the following local tweens in the target's
                    // space: a rotation to 160 degrees, a relative move of (-1, 0.5), then a drop
                    // of 0.8.
                    tool.transform.SetParent(currentTarget);
                    tool.transform.DOLocalRotate(new Vector3(0, 0, 160f), 0.5f, RotateMode.Fast);
                    tool.transform.DOLocalMove(new Vector3(-1, 0.5f, 0), 0.5f).SetRelative().OnComplete(() =>
                    {
                        tool.transform.DOLocalMoveY(-0.8f, 0.5f).SetRelative().OnComplete(() =>
                        {
                          
                            BlockLayer.Remove();
                            touchTool.SetTouchEnable(true);
                            LevelPageManager.Instance.uiController.ShowHandClickTip(touchTool.transform.position);
                        });

                    });
                });

            }
        }

        /// <summary>
        /// 显示瑶瓶
        /// </summary>
        public void ShowYaoPing()
        {
            // yaoping is null after tool 3's first routine, so from then on this call and
            // HideYaoPing do nothing.
            if (yaoping==null)
            {
                return;
            }
            // DOKill stops any slide already running so that show and hide do not fight; the shown
            // position is x 180 and the hidden one is x 480.
            yaoping.DOKill();
            yaoping.DOAnchorPosX(180f, 0.5f);
        }

        /// <summary>
        /// 隐藏药瓶
        /// </summary>
        public void HideYaoPing()
        {
            if (yaoping == null)
            {
                return;
            }
            yaoping.DOKill();
            yaoping.DOAnchorPosX(480f, 0.5f);
        } 

        /// <summary>
        /// 工具4拖到身体触发.
        /// </summary>
        public void OnTool4Hover(CollisionTriggerTool tool)
        {
          
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);

            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");
            //移动到对应体位
            Armature arm = tool.GetComponentInChildren<Armature>();
            AudioManager.Instance.PlaySoundEffect("pour_liquid");
            // The tool tilts -30 degrees relative to its rotation and moves its trigger point onto
            // the target in 0.2 s before the pour animation starts.
            tool.transform.DORotate(new Vector3(0, 0, -30f),0.5f, RotateMode.Fast).SetRelative();
            tool.transform.DOMove(tool.currentCollider.transform.position-tool.drager.triggerPos.transform.position, 0.2f).SetRelative().OnComplete(() =>
            {
                arm.animator.Play("3animation");
                //移动到海参上
                tool.transform.DOMove(new Vector3(-0.5f, 1f, 0), 2).SetRelative();
                SpriteRenderer targetRenderer = currentTarget.GetComponent<SpriteRenderer>();
                // The target starts at half scale; after a 0.5 s delay it grows to 0.8 over 2 s
                // and fades to full alpha over 2.4 s, so the fade's completion, at about 2.9 s,
                // drives the finish.
                targetRenderer.transform.localScale = Vector3.one * 0.5f;
                targetRenderer.DOFade(1, 2.4f).SetDelay(0.5f).OnComplete(() =>
                {
                    tool.SetDragEnable(true);
                    tool.RemoveCurrentCollider(() =>
                    {

                        tool.drager.BackPosition();
                        tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
                        {
                            // The block layer stays up through the return tween and is removed
                            // with a 0.2 s argument just before the tool is marked done.
                            BlockLayer.Remove(0.2f);
                            SetToolDone(tool.gameObject);
                        };
                    });
                    //指定位置显示对勾
                    LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTarget.position;
                    LevelPageManager.Instance.quanpingsmallParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny");

                  
                });
                targetRenderer.transform.DOScale(0.8f, 2f).SetDelay(0.5f);
            });

        }

        /// <summary>
        /// 工具5拖到身体触发.
        /// </summary>
        public void OnTool5Hover(CollisionTriggerTool tool)
        {
            
            Transform currentTarget = tool.currentCollider.transform;

            SpriteRenderer targetRenderer = currentTarget.GetComponent<SpriteRenderer>();
            Color targetColor = targetRenderer.color;
            // Each call lowers the target's alpha by 0.01, grows its scale by 0.01 and raises the
            // tool's inner image alpha by 0.01; from alpha 1 the 0.1 threshold takes about 90
            // calls.
            targetColor.a -= 0.01f;
            targetRenderer.transform.DOScale(0.01f,0.01f).SetRelative();
            // The tool's Armature needs this child path and an Image on it, because Transform.Find
            // returns null when the path is absent.
            Image whiteImage = tool.GetComponentInChildren<Armature>().transform.Find("slots/Tampons2/Tampons3").GetComponent<Image>();
            Color whiteC = whiteImage.color;
            whiteC.a += 0.01f;
            whiteImage.color = whiteC;
            // At or below 0.1 the target alpha is set to 0, and completion follows the same
            // return-then-done order as tool 2.
            if (targetColor.a <= 0.1f)
            {
                targetColor.a = 0;
                tool.RemoveCurrentCollider(() =>
                {

                    tool.drager.BackPosition();
                    tool.drager.OnTweenOverAction += (UGUIDrag obj) =>
                    {
                        tool.StopSounds();

                        SetToolDone(tool.gameObject);
                    };
                },true);
                //指定位置显示对勾
                LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTarget.position;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny");
            }

            targetRenderer.color = targetColor;
        }

        /// <summary>
        /// 工具6拖到身体触发.
        /// </summary>
        public void OnTool6Hover(CollisionTriggerTool tool)
        {
            Transform currentTarget = tool.currentCollider.transform;
            currentTarget.Find("Arrow").gameObject.SetActive(false);
            // The bandage renderer is kept so that OnChangeWoundPlast can later swap its sprite.
            _woundplast = currentTarget.GetComponent<SpriteRenderer>();
            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");

            tool.transform.DOScale(new Vector3(0.6f, 0.6f, 1), 0.5f).OnComplete(() =>
            {
                // The tool ends at zero scale both when the 0.2 s move completes and when the 0.5
                // s scale tween completes.
                tool.transform.localScale = Vector3.zero;

            });
            tool.transform.DORotate(new Vector3(0, 0, -30f), 0.5f, RotateMode.Fast).SetRelative();
            tool.transform.DOMove(tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position, 0.2f).SetRelative().OnComplete(() =>
            {
                AudioManager.Instance.PlaySoundEffect("bandage");
                // Setting white makes the bandage fully opaque; the tool is not marked done here
                // but in OnWoundPlastConfirmed.
                currentTarget.GetComponent<SpriteRenderer>().color = Color.white;

                tool.transform.localScale = Vector3.zero;

                BlockLayer.Remove();
                LevelPageManager.Instance.uiController.ShowSecondBar(0);
            });
        }

        /// <summary>
        /// 创口贴更换
        /// </summary>
        public void OnChangeWoundPlast(GameObject go)
        {
            if (_woundplast!=null)
            {
                // The new sprite comes from the Image on the clicked object's first child.
                Image im = go.transform.GetChild(0).GetComponent<Image>();
                _woundplast.sprite = im.sprite;
            }
           
        }

        public void OnWoundPlastConfirmed()
        {
            // Index 5 is the sixth collected check, so the bandage tool must sit in that position
            // in tools.
            SetToolDone(tools[5].gameObject);
        }

        /// <summary>
        /// 完成当前目标
        /// </summary>
        private void SetToolDone(GameObject t)
        {
            // Dragging and raycasts are turned off so the tool cannot be grabbed during the 0.2 s
            // before it receives OnComplete.
            CollisionTriggerTool com = t.GetComponent<CollisionTriggerTool>();
            if (com)
            {
                com.SetDragEnable(false);
            }
            Image img = t.GetComponent<Image>();
            if (img)
            {
                img.raycastTarget = false;
            }
                StartCoroutine(DelayCallBack(0.2f, () =>
                {
                    t.SendMessage("OnComplete");
                    if (img)
                    {
                        img.raycastTarget = true;
                    }

                    // Completion is recounted across all checks on each call rather than kept in a
                    // running counter.
                    int finishCount = 0;
                    foreach (UIToolCompleteCheck check in tools)
                    {
                        if (check.Complete)
                        {
                            finishCount++;
                        }
                    }

                    // The next plate is shown after the 3rd, 6th and later multiples of three;
                    // with six tools, the sixth completion both shows a plate and starts the
                    // finish story.
                    if (finishCount % 3 == 0)
                    {
                        LevelPageManager.Instance.uiController.ShowNextPlate();
                    }
                    if (tools.Count == finishCount)
                    {
                        StartCoroutine(StartFinishStory());
                    }
                    else
                    {
                        if (useToolInOrder)
                        {
                            // The index equals the count of finished tools, so when tools finish
                            // in list order this is the first unfinished one: with 2 done,
                            // tools[2] is enabled.
                            UIToolCompleteCheck tool = tools[finishCount];
                            tool.SetTouchEnable(true);
                        }
                    }
                }));
        }

        IEnumerator StartFinishStory()
        {
            // The plate is hidden and one second passes before the finish story is enabled, shown
            // at scale one and started.
            LevelPageManager.Instance.uiController.HidePlate();
            yield return new WaitForSeconds(1f);
            finishStory.enabled = true;
            finishStory.transform.localScale = Vector3.one;
            finishStory.StartStory();
            // OnGameDone is attached to the story's end event so that the level is reported
            // complete when the story ends.
            finishStory.OnStoryEnd += OnGameDone;
        }

        public void OnGameDone()
        {
            LevelPageManager.Instance.SetLevelComplete();
        }
    }
}
