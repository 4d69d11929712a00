/*
 * Runs one level's scene: an intro story and a knee tap lead into a reveal of the main armature,
 * and then a series of drag tools each play their own tweened interaction on the collider they
 * hover. Start appends every UIToolCompleteCheck found under the UI's bottom plates to tools.
 * Several handlers then reach into that list by fixed index, so its order matters. ShowStory
 * stores a callback that runs only after the knee is tapped and the intro armature has grown and
 * been destroyed. Each OnToolNHover handler moves or animates its tool, usually sends it back
 * through drager.BackPosition, and reports through SetToolDone. SetToolDone counts completions,
 * advances plates, optionally unlocks the next tool, and starts the finish story when every check
 * is complete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Bone2D;
using DG.Tweening;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;
using UnityEngine.Events;

namespace Level2
{
    public class GameViewController : BaseView
    {
        /// <summary>
        /// When true, SetToolDone enables touch on tools[completed] after each completion, so the
        /// order of tools decides the order in which the player may use them.
        /// </summary>
        [Header("是否按顺序使用工具")]
        public bool useToolInOrder = false;
        [Space]
        public Transform container;
        [Space]
        public LevelStartStory startStory;
        public LevelFinishStory finishStory;
        [Space]
        public Armature mainArmature;
        public SpriteRenderer blackMask;
        public Transform bg;
        
        [Space]
        public List<UIToolCompleteCheck> tools = new List<UIToolCompleteCheck>();
        
        public Armature startArmature;
        private SpriteTouch kneeTouch;

        /// <summary>
        /// Set by ShowStory and invoked once in OnKneeTouch, after the intro armature is destroyed
        /// and the main armature reveal has started.
        /// </summary>
        private Action _showStoryCallBack;
        
        private void Awake()
        {
            // Awake runs before Start, so the knee target is already hidden on the first frame. It
            // stays hidden until the intro story ends and ShowKneeTouch turns it on.
            kneeTouch = container.Find("KneeTouch").GetComponent<SpriteTouch>();
            kneeTouch.gameObject.SetActive(false);
        }

        // Start is called before the first frame update
        void Start()
        {
            // Walks the direct children of bottomPlatesParent. The parameterless
            // GetComponentsInChildren also finds checks nested deeper, but it skips inactive
            // objects.
            foreach (Transform plate in LevelPageManager.Instance.uiController.bottomPlatesParent)
            {
                foreach (var check in plate.GetComponentsInChildren<UIToolCompleteCheck>())
                {
                    tools.Add(check);
                }
            }
        }

        public void ShowStory(Action callBack)
        {
            // Kept so that OnKneeTouch can continue the caller's flow; the callback runs only
            // after the player taps the knee, not when the story ends.
            _showStoryCallBack = callBack;
            AudioManager.Instance.PlaySoundEffect("UI/RopeSwing", 1);
            startStory.StartStory();
            // When the intro story ends, the tappable knee and its hand hint appear, and the intro
            // armature is reset to unit scale and set to its looping animation.
            startStory.OnStoryEnd += () =>
            {
                // 显示Touch
                ShowKneeTouch();
                startArmature.transform.localScale = Vector3.one;
                startArmature.PlayAnimation("daiji2", () =>
                {
                }, 0.1f);
            };
        }

        protected override void PreLoadComplete()
        {
            base.PreLoadComplete();
        }
        
        /// <summary>
        /// Scale and move both run for 0.4 s with the same ease, so they finish together. No
        /// callback is offered here, unlike the other zoom methods.
        /// </summary>
        public void ZoomInBody(){
            container.DOScale(1.5f, 0.4f).SetEase (Ease.OutQuart);
            container.DOLocalMove(new Vector3(-0.31f, 2.64f, 0), 0.4f).SetEase (Ease.OutQuart);
        }
        
        public void ZoomInHead(Action callBack = null){
            container.DOScale(1.8f, 0.4f).SetEase (Ease.OutQuart);
            // The callback is tied only to the move tween; the scale tween has the same 0.4 s
            // duration, so both have ended when it runs.
            container.DOLocalMove(new Vector3(-0.5f, -2.6f, 0), 0.4f).SetEase (Ease.OutQuart).OnComplete(() =>
            {
                callBack?.Invoke();
            });
        }
        /// <summary>
        /// Returns the container to scale 1 at the local origin, undoing either zoom-in.
        /// </summary>
        public void ZoomOut(Action callBack = null){
            container.DOScale(1f, 0.4f).SetEase (Ease.OutQuart);
            container.DOLocalMove(Vector3.zero, 0.4f).SetEase (Ease.OutQuart).OnComplete(() =>
            {
                callBack?.Invoke();
            });
        }
        
        
        private void ShowKneeTouch()
        {
            kneeTouch.gameObject.SetActive(true);
            // Called from the story-end handler in ShowStory; the listener added here is what
            // leads on to OnKneeTouch.
            kneeTouch.onClick.AddListener(OnKneeTouch);
            LevelPageManager.Instance.uiController.ShowHandClickTip(kneeTouch.transform.position);
        }

        private void OnKneeTouch()
        {
            // The touch and the hint are hidden first, so the knee cannot be tapped again while
            // the intro armature grows over 1.5 s.
            kneeTouch.gameObject.SetActive(false);
            LevelPageManager.Instance.uiController.HideHandClickTip();
            startArmature.transform.DOScale(Vector3.one * 1.5f, 1.5f).OnComplete(() =>
            {
                // The intro armature is destroyed and its field cleared before the reveal starts.
                // The stored ShowStory callback runs last, once the main scene is already
                // animating in.
                Destroy(startArmature.gameObject);
                startArmature = null;
                ShowMainArmature();
                _showStoryCallBack.Invoke();
            });
        }

        
        
        /// <summary>
        /// Puts the scene into an exaggerated start pose, then tweens it back to normal. The
        /// background goes from 2 to 1 over 2 s after a 1 s delay. The armature shrinks from 1.5 to
        /// 1 and drops by the same 1.4 it was raised, so it ends where it began. The container
        /// turns from 90° to 0 over 3 s while its scale goes 1.8 to 2 and back to 1 in two 1.5 s
        /// steps. The black mask fades from opaque to clear over 2 s.
        /// </summary>
        private void ShowMainArmature()
        {
            bg.localScale = Vector3.one*2;
            mainArmature.transform.localScale = Vector3.one*1.5f;
            mainArmature.transform.localPosition += new Vector3(0f, 1.4f, 0f);
            container.localScale = Vector3.one*1.8f;
            container.eulerAngles = new Vector3(0f, 0f, 90f);
            blackMask.color = Color.black;
            mainArmature.transform.DOScale(Vector3.one, 2).SetDelay(1);
            mainArmature.transform.DOLocalMoveY(-1.4f, 3).SetRelative();
            bg.DOScale(Vector3.one, 2).SetDelay(1);
            container.DORotate(Vector3.zero, 3).SetEase(Ease.InOutQuad);
            // The chained scale (1.5 s up to 2, then 1.5 s down to 1) spans the same 3 s as the
            // rotation, so the zoom and the turn end together.
            container.DOScale(Vector3.one*2, 1.5f).OnComplete(() =>
            {
                container.DOScale(Vector3.one, 1.5f).SetEase(Ease.InOutQuad);
            });
            blackMask.DOFade(0, 2);
            
            AudioManager.Instance.PlaySoundEffect("Vo/46", 1f, 1);
        }
        
       
        /// <summary>
        /// Each call raises the hovered sprite's alpha by 0.01 and reports the new alpha to the
        /// progress indicator. Starting from 0, about 98 calls reach the 0.98 threshold. At that
        /// point alpha snaps to 1, the collider is removed, the tool returns, and tools[0] is
        /// marked done once its return tween ends. The colour is written back only at the end, so
        /// the snapped value of 1 is applied.
        /// </summary>
        public void OnTool1Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            var spriteRenderer = target.GetComponent<SpriteRenderer>();
            Color color = spriteRenderer.color;
            color.a += 0.01f;
            target.Find("Arrow").gameObject.SetActive(false);
            // Remembered so that OnTool3Hover can fade this sprite out later.
            _swapTarget = spriteRenderer;
            Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name, color.a);
            if (color.a >= 0.98f)
            {
                color.a = 1;
                tool.RemoveCurrentCollider(() =>
                {
                    tool.drager.BackPosition();
                    // Subscribed right after BackPosition starts, so completion of tools[0] waits
                    // for the return tween to finish.
                    tool.drager.OnTweenOverAction  += (obj) =>
                    {
                        tool.StopSounds();
                        SetToolDone(tools[0].gameObject);
                    };
                });
                LevelPageManager.Instance.quanpingsmallParticle.transform.position = target.position;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);
            }
            spriteRenderer.color = color;
        }
        
        /// <summary>
        /// The last sprite worked on by tool 1. It is null until OnTool1Hover has run, which is why
        /// OnTool3Hover checks it before fading.
        /// </summary>
        private SpriteRenderer _swapTarget;


        /// <summary>
        /// Hides the arrow, shows BlockLayer2, and slides the tool onto the LineDrag under the
        /// target while matching its rotation. It then swaps the tool for that scalpel, which grows
        /// in from zero. Cutting only starts after OnScalpelConfirmed routes input to the scalpel.
        /// When the line drag finishes, the mask tweener plays, the scalpel shrinks away and is
        /// destroyed, the tool returns, and tools[1] is completed.
        /// </summary>
        public void OnTool2Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            target.Find("Arrow").gameObject.SetActive(false);
            BlockLayer.Show("BlockLayer2");
            var scalpel = target.GetComponentInChildren<LineDrag>();
            // The first drag on the scalpel removes the hand tip that OnScalpelConfirmed shows.
            scalpel.OnFirstDrag += () =>
            {
                LevelPageManager.Instance.uiController.HideHandTip();
                AudioManager.Instance.PlaySoundEffect("knife_cut", 1f);
            };
            
            tool.SetDragEnable(false);
            tool.transform.DORotateQuaternion(scalpel.transform.rotation, 0.5f);
            tool.transform.DOMove(scalpel.transform.position, 0.5f).OnComplete(() =>
            {
                tool.gameObject.SetActive(false);
                AudioManager.Instance.PlaySoundEffect("knife_cut", 1f);
                
                
                scalpel.OnFinished += () =>
                {
                    // Undoes the input routing set in OnScalpelConfirmed before the scalpel is
                    // shrunk and destroyed.
                    GetComponent<SpriteLayerInputManager>().messageReceiver = null;
                    scalpel.GetComponentInParent<SpriteMaskTweener>().play();
                    scalpel.transform.DOScale(Vector3.zero, 0.35f).OnComplete(() =>
                    {
                        tool.gameObject.SetActive(true);
                        tool.SetDragEnable(true);
                        // 手术刀放回原处
                        tool.drager.backEffect = UGUIDrag.DragBackEffect.TweenScale;
                        tool.drager.BackPosition();
                        SetToolDone(tools[1].gameObject);
                        Destroy(scalpel.gameObject);
                    });
                };
                // Stored so that OnChangeScalpel and OnScalpelConfirmed can act on the scalpel
                // after this method returns.
                _scalpelDrag = scalpel;
                AudioManager.Instance.PlaySoundEffect("knife_cut", 1f);
                scalpel.transform.localScale = Vector3.zero;
                scalpel.transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
                {
                    // 手术刀放大到位, 切开该层皮肤
                    LevelPageManager.Instance.uiController.ShowSecondBar(0);
                    // The block is lifted only once the scalpel is fully grown and the second bar
                    // is shown, so the player picks a blade before anything else can be touched.
                    BlockLayer.Remove(0f);
                });
            });
        }

        private LineDrag _scalpelDrag;
        /// <summary>
        /// Copies the sprite from the Image on the first child of the chosen UI object onto the
        /// scalpel. It needs _scalpelDrag, which is set only after OnTool2Hover's move has
        /// completed.
        /// </summary>
        public void OnChangeScalpel(GameObject go)
        {
            _scalpelDrag.GetComponent<SpriteRenderer>().sprite = go.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().sprite;
        }
        
        public void OnScalpelConfirmed()
        {
            // Routes sprite-layer input to the scalpel and shows a hand tip from its position to
            // its finishTransform, with 3f as the third argument.
            GetComponent<SpriteLayerInputManager>().messageReceiver = _scalpelDrag.gameObject;
            LevelPageManager.Instance.uiController.ShowHandTip(_scalpelDrag.transform.position, _scalpelDrag.finishTransform.position, 3f);
            
            AudioManager.Instance.PlaySoundEffect("Vo/49", 1f, 0);
        }

        /// <summary>
        /// The spreader: the hovered collider is removed at once and the tool glides onto the
        /// target over 0.5 s. SperateTool.OnMoveToTarget then enables touch and shows a tap hint.
        /// The tap runs OnUse and, alongside it, fades tool 1's sprite, plays the main armature's
        /// "2open" clip, and sets progress to 1. When OnUse calls back, the tool resets, returns,
        /// and completes tools[2].
        /// </summary>
        public void OnTool3Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            tool.SetDragEnable(false);
            Messenger.DispatchEvent<string>("event_show_progress_indicator", tool.name);
            
            var seprateTool = tool.GetComponentInChildren<SperateTool>();
            TouchTool touchTool = tool.GetComponent<TouchTool>();
            touchTool.OnTouchDown.AddListener(() =>
            {
                // Touch is disabled at the start of the tap, so the listener's work runs once per
                // use.
                touchTool.SetTouchEnable(false);
                LevelPageManager.Instance.uiController.HideHandClickTip();
                seprateTool.OnUse(() =>
                {
                    seprateTool.OnReset();
                    tool.drager.BackPosition();
                    tool.drager.OnTweenOverAction += (obj) =>
                    {
                        SetToolDone(tools[2].gameObject);
                    };
                });
                // Null when tool 1 has not worked a sprite yet, so the fade is skipped in that
                // case.
                if (_swapTarget != null)
                {
                    _swapTarget.DOFade(0, 0.5f);
                }
                mainArmature.PlayAnimation("2open");
                Messenger.DispatchEvent<string, float>("event_set_progress_indicator_progress", tool.name, 1);
                AudioManager.Instance.PlaySoundEffect("spreader");
            });
            // Called with an empty callback; here the tweens and the touch listener drive the rest
            // of the flow, not this call.
            tool.RemoveCurrentCollider(() =>
            {
            }, true);

            tool.transform.DOMove(target.position, 0.5f).OnComplete(() =>
            {
                seprateTool.OnMoveToTarget(() =>
                {
                    touchTool.SetTouchEnable(true);
                    LevelPageManager.Instance.uiController.ShowHandClickTip(touchTool.transform.position);
                });
            });
        }

        /// <summary>
        /// The clamp that opens the muscle. The offset is measured in 2D from the tool's triggerPos
        /// to the collider, so the relative move lands the trigger on the target and leaves z
        /// unchanged. For example, a collider at (2,1,0) with triggerPos at (1.5,0.2,-1) gives an
        /// offset of (0.5,0.8,0). The tap plays "3muscle_move_out" and slides the tool 0.7 left
        /// over 1 s, then the tool returns and tools[3] is done.
        /// </summary>
        public void OnTool4Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            tool.SetDragEnable(false);
            Vector3 offset = (Vector2)tool.currentCollider.transform.position- (Vector2)tool.drager.triggerPos.transform.position;

            TouchTool touchTool = tool.GetComponent<TouchTool>();
            touchTool.OnTouchDown.AddListener(() =>
            {
                touchTool.SetTouchEnable(false);
                LevelPageManager.Instance.uiController.HideHandClickTip();
                AudioManager.Instance.PlaySoundEffect("clasp");
                mainArmature.PlayAnimation("3muscle_move_out");
                tool.transform.DOMoveX(-0.7f, 1f).SetRelative().OnComplete(() =>
                {
                    tool.drager.BackPosition();
                    tool.drager.OnTweenOverAction += (obj) =>
                    {
                        SetToolDone(tools[3].gameObject);
                    };
                });
            });
            
            tool.transform.DOMove(offset, 0.3f).SetRelative().OnComplete(() =>
            {
                // Touch is only enabled once the tool is in place, so an early tap cannot start
                // the slide mid-move.
                touchTool.SetTouchEnable(true);
                LevelPageManager.Instance.uiController.ShowHandClickTip(touchTool.transform.position);
            });
            tool.RemoveCurrentCollider(() =>
            {
            }, true);
        }
        
        /// <summary>
        /// The tweezers: the trigger snaps onto the collider in 0.2 s and the "3close" clip plays.
        /// The tool rocks by −20° four times, pinches, and the target's sprite is handed to
        /// TweezerLogic while its slot turns clear. The tool then swings −45° and flies to world x
        /// 7.68. On arrival the item is cleared, the target's first child is hidden, the collider
        /// is removed, the tool returns, the block is lifted, and tools[4] is done.
        /// </summary>
        public void OnTool5Hover(CollisionTriggerTool tool)
        {
            var currentTarget = tool.currentCollider.transform;
            tool.SetDragEnable(false);
            var tweezer = tool.GetComponent<TweezerLogic>();
            BlockLayer.Show("BlockLayer2");
            
            tool.transform.DOMove(tool.currentCollider.transform.position-tool.drager.triggerPos.transform.position, 0.2f).SetRelative().OnComplete(() =>
            {
                // With SetLoops(4, Yoyo), the relative −20° rotation plays out and back twice,
                // ending at the starting angle; OnComplete fires only after all four loops.
                tool.transform.DORotate(new Vector3(0, 0, -20), 0.2f).SetRelative().OnComplete(() =>
                {
                    tool.transform.DOScale(Vector3.one * 0.9f, 0.3f).OnComplete(() =>
                    {
                        tool.transform.DOScale(Vector3.one, 0.2f);
                        tool.transform.DORotate(new Vector3(0, 0, -45), 0.5f).SetRelative();
                        // DOMoveX without SetRelative targets the absolute world x 7.68.
                        tool.transform.DOMoveX(7.68f, 0.5f).SetDelay(0.5f).OnComplete(() =>
                        {
                            tweezer.ClearItem();
                            tool.SetDragEnable(true);
                            currentTarget.GetChild(0).gameObject.SetActive(false);
                            tool.RemoveCurrentCollider(() =>
                            {
                                tool.drager.backEffect = UGUIDrag.DragBackEffect.TweenScale;
                                tool.drager.BackPosition();
                                BlockLayer.Remove(0.2f);
                                SetToolDone(tools[4].gameObject);
                            });
                            LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTarget.position;
                            LevelPageManager.Instance.quanpingsmallParticle.Play();
                            AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);
                        }).SetEase(Ease.InBack).SetDelay(0.8f);

                        // The carried sprite is taken from the target's parent, and the slot is
                        // cleared at the same moment, so the part appears to move with the
                        // tweezers.
                        tweezer.AddItem(currentTarget.parent.GetComponentInChildren<SpriteRenderer>());
                        currentTarget.GetComponentInParent<Bone2D.Slot>().color = Color.clear;
                        AudioManager.Instance.PlaySoundEffect("tweezer", 1f);
                    });
                }).SetEase(Ease.InOutSine).SetLoops(4,LoopType.Yoyo);
                tool.GetComponent<Armature>().PlayAnimation("3close");
            });
        }
        
        /// <summary>
        /// Picks a path by target name. "BoneUpTarget" turns the tool −90°, lands it at the
        /// collider plus (0.2,0.3), moves down and back up 1.2, and turns back. Any other target
        /// uses an offset of (0.5,0.4) with no turning. Both paths then move to world x −1 over 3 s
        /// and slide the bone away to the right, after which its slot is cleared. The tool returns
        /// at once, while the bone is still moving.
        /// </summary>
        public void OnTool6Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");

            // Measured in 3D but cast to Vector2 before use, so z is not moved. The correction
            // values are added on top of that 2D offset.
            var originOffset =
                tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
            Vector2 correctOffset = Vector2.zero;
            var currentBone = target.parent.GetComponentInChildren<SpriteRenderer>();
            var parentSlot = target.GetComponentInParent<Bone2D.Slot>();
            if ("BoneUpTarget" == target.name)
            {
                correctOffset = new Vector2(0.2f, 0.3f);
                tool.transform.DORotate(new Vector3(0, 0, -90), 0.5f).SetRelative();
                tool.transform.DOMove((Vector2)originOffset + correctOffset, 0.5f).SetRelative().OnComplete(() =>
                {
                    tool.transform.DOMoveY(-1.2f, 1.5f).SetRelative().SetEase(Ease.InOutSine).OnComplete(() =>
                    {
                        tool.transform.DORotate(new Vector3(0, 0, 90), 0.5f).SetRelative();
                        tool.transform.DOMoveY(1.2f, 0.5f).SetRelative().OnComplete(() =>
                        {
                            tool.transform.DOMoveX(-1f, 3f).SetEase(Ease.InOutSine).OnComplete(() =>
                            {
                                // Local x is set to −0.3 absolutely, while y moves −0.3 relative;
                                // the other branch only moves y, by +0.3.
                                currentBone.transform.DOLocalMoveX(-0.3f, 0.7f);
                                currentBone.transform.DOLocalMoveY(-0.3f, 0.7f).SetRelative().OnComplete(() =>
                                {
                                    currentBone.transform.DOMoveX(7.68f, 1).SetRelative().OnComplete(() =>
                                    {
                                        parentSlot.color = Color.clear;
                                    });
                                });
                                // Removing before adding keeps exactly one subscription, even when
                                // the same tool serves several colliders and runs this path more
                                // than once.
                                tool.drager.OnTweenOverAction -= OnTool6BackPosition;
                                tool.drager.OnTweenOverAction += OnTool6BackPosition;
                                tool.SetDragEnable(true);
                                tool.drager.BackPosition();
                                BlockLayer.Remove();
                            });
                        });
                    });
                });
            }
            else
            {
                correctOffset = new Vector2(0.5f, 0.4f);
                tool.transform.DOMove((Vector2)originOffset + correctOffset, 0.5f).SetRelative().OnComplete(() =>
                {
                    tool.transform.DOMoveX(-1f, 3f).SetEase(Ease.InOutSine).OnComplete(() =>
                    {
                        currentBone.transform.DOLocalMoveY(0.3f, 0.7f).SetRelative().OnComplete(() =>
                        {
                            currentBone.transform.DOMoveX(7.68f, 1).SetRelative().OnComplete(() =>
                            {
                                parentSlot.color = Color.clear;
                            });
                        });
                        tool.drager.OnTweenOverAction -= OnTool6BackPosition;
                        tool.drager.OnTweenOverAction += OnTool6BackPosition;
                        tool.SetDragEnable(true);
                        tool.drager.BackPosition();
                        BlockLayer.Remove();
                    });
                });
            }

            tool.RemoveCurrentCollider(() =>
            {
            }, true);
        }

        /// <summary>
        /// Runs on every return of tool 6, but completes the tool only when targetColliderCount is
        /// 0. With two targets, the first return leaves a count of 1 and does nothing; the second
        /// return leaves 0 and marks the tool done.
        /// </summary>
        private void OnTool6BackPosition(UGUIDrag tool)
        {
            var check = tool.GetComponent<CollisionTriggerTool>();
            if (check.targetColliderCount == 0)
            {
                SetToolDone(tool.gameObject);
            }
        }

        /// <summary>
        /// Grows the tool to 1.5 and lands its trigger on the collider in 0.7 s. The tool then
        /// vanishes (scale 0) while the target slot's colour tweens to white over 0.5 s. The tool
        /// is completed at once, with no return trip.
        /// </summary>
        public void OnTool7Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            var parentSlot = target.GetComponentInParent<Bone2D.Slot>();
            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");
            var targetOffset = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
            var currentTargetPos = target.position;
            tool.transform.DOScale(Vector3.one * 1.5f, 0.5f);
            tool.transform.DOMove((Vector2)targetOffset, 0.7f).SetRelative().OnComplete(() =>
            {
                tool.transform.localScale = Vector3.zero;
                // DOTween.To with a getter and setter tweens the slot's color property directly.
                DOTween.To(() => parentSlot.color, (c) =>
                {
                    parentSlot.color = c;
                }, Color.white, 0.5f);
                
                LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTargetPos;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);
                
                BlockLayer.Remove();
                SetToolDone(tool.gameObject);
                if (tool.name == "MetalUpTool")
                {
                    // Only for MetalUpTool: each collider of tools[8] has a crampon armature
                    // beside it, and each one grows in, in turn.
                    var colliders = tools[8].GetComponent<CollisionTriggerTool>().colliders;
                    int i = 0;
                    foreach (var col in colliders)
                    {
                        var crampon = col.transform.parent.GetComponentInChildren<Armature>();
                        // The post-increment staggers the delays. The first crampon starts after
                        // 0.5 s, the second after 0.7 s, the third after 0.9 s.
                        crampon.transform.DOScale(Vector3.one, 0.2f).SetDelay(0.5f + 0.2f * i++);
                    }
                }
            });

            tool.RemoveCurrentCollider(() =>
            {
            }, true);
        }

        public void OnTool8Hover(CollisionTriggerTool tool)
        {
            // Tool 8 shares tool 7's whole behaviour, including the MetalUpTool name check.
            OnTool7Hover(tool);
        }
        
        /// <summary>
        /// The screwdriver: the trigger moves onto the collider, and the armature beside the target
        /// plays "2animation". The tool creeps 0.2 up over 1 s while its own armature plays clip
        /// index 1. When that clip ends, the tool goes back to clip 0, returns, and the block is
        /// lifted. Completion is left to OnTool9BackPosition, so it waits for the last collider.
        /// </summary>
        public void OnTool9Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            var targetParent = target.parent;
            var armature = tool.GetComponentInChildren<Armature>();
            tool.SetDragEnable(false);
            BlockLayer.Show("BlockLayer2");
            var offset =  tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
            var currentTargetPos = target.position;
            tool.transform.DOMove((Vector2)offset, 0.7f).SetRelative().OnComplete(() =>
            {
                targetParent.GetComponentInChildren<Armature>().PlayAnimation("2animation"); 
                tool.transform.DOMoveY(0.2f, 1).SetRelative().SetEase(Ease.Linear);
                AudioManager.Instance.PlaySoundEffect("screws", 1f);
                armature.PlayAnimationByIndex(1, () =>
                {
                    armature.PlayAnimationByIndex(0);
                    // Removing before adding keeps a single subscription across repeated uses on
                    // several colliders.
                    tool.drager.OnTweenOverAction -= OnTool9BackPosition;
                    tool.drager.OnTweenOverAction += OnTool9BackPosition;
                    tool.SetDragEnable(true);
                    tool.drager.BackPosition();
                    BlockLayer.Remove();
                    
                    LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTargetPos;
                    LevelPageManager.Instance.quanpingsmallParticle.Play();
                    AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);
                });
            });

            tool.RemoveCurrentCollider(() =>
            {
            }, true);
        }
        
        /// <summary>
        /// Same rule as OnTool6BackPosition: the tool is marked done only on the return that leaves
        /// no target colliders.
        /// </summary>
        private void OnTool9BackPosition(UGUIDrag tool)
        {
            var check = tool.GetComponent<CollisionTriggerTool>();
            if (check.targetColliderCount == 0)
            {
                SetToolDone(tool.gameObject);
            }
        }

        /// <summary>
        /// The injector: each call has its own animIndex, captured by the listener. Each tap plays
        /// the next clip, 1 through 5, and re-enables touch after clips 1 to 4. After clip 5, the
        /// listeners are cleared and the tool returns. It completes on that return only if no
        /// colliders remain; otherwise dragging is enabled for the next target.
        /// </summary>
        public void OnTool10Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            var currentTargetPos = target.position;
            tool.SetDragEnable(false);
            var arm = tool.GetComponentInChildren<Armature>();
            int animIndex = 0;
            var originOffset = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;

            TouchTool touchTool = tool.GetComponent<TouchTool>();
            touchTool.OnTouchDown.AddListener(() =>
            {
                touchTool.SetTouchEnable(false);
                LevelPageManager.Instance.uiController.HideHandClickTip();
                animIndex++;
                AudioManager.Instance.PlaySoundEffect("inject");
                arm.PlayAnimationByIndex(animIndex, () =>
                {
                    if (animIndex == 5)
                    {
                        // Clearing the listeners lets the next hover add a fresh listener, whose
                        // animIndex starts again at 0.
                        touchTool.OnTouchDown.RemoveAllListeners();
                        if (tool.targetColliderCount != 0)
                        {
                            tool.SetDragEnable(true);
                        }
                        else
                        {
                            // With no colliders left, completion is tied to the end of the return
                            // tween that starts just after.
                            tool.drager.OnTweenOverAction += (obj) =>
                            {
                                SetToolDone(tool.gameObject);
                            };
                        }
                        tool.drager.BackPosition();
                        LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTargetPos;
                        LevelPageManager.Instance.quanpingsmallParticle.Play();
                        AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);
                    }
                    else
                    {
                        touchTool.SetTouchEnable(true);
                    }
                });
            });
            
            tool.transform.DOMove((Vector2)originOffset, 0.3f).SetRelative().OnComplete(() =>
            {
                // Touch is enabled only after the 0.3 s move, which matches the first tap to a
                // tool that is in place.
                touchTool.SetTouchEnable(true);
                LevelPageManager.Instance.uiController.ShowHandClickTip(touchTool.transform.position);
            });
            
            tool.RemoveCurrentCollider(() =>
            {
            }, true);
        }

        /// <summary>
        /// Levels the tool, lands its trigger on the collider, then hides it and makes the knee
        /// slot fully white. The tool is completed at once, with no return trip.
        /// </summary>
        public void OnTool11Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            var currentTargetPos = target.position;
            var kneeSlot = target.GetComponentInParent<Bone2D.Slot>();
            tool.SetDragEnable(false);
            var originOffset = tool.currentCollider.transform.position - tool.drager.triggerPos.transform.position;
            tool.transform.DORotate(Vector3.zero, 0.3f);
            tool.transform.DOMove((Vector2)originOffset, 0.3f).SetRelative().OnComplete(() =>
            {
                tool.transform.localScale = Vector3.zero;
                kneeSlot.color = Color.white;
                SetToolDone(tool.gameObject);
                LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTargetPos;
                LevelPageManager.Instance.quanpingsmallParticle.Play();
                AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);
            });
            tool.RemoveCurrentCollider(() =>
            {
            }, true);
        }
        
        /// <summary>
        /// Mirrors OnTool4Hover: the tap slides the tool 0.7 right and plays "4muscle_move_in".
        /// After the return it plays "5close" and completes the tool itself, not a tools[] entry.
        /// </summary>
        public void OnTool12Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            tool.SetDragEnable(false);
            Vector3 offset = (Vector2)tool.currentCollider.transform.position- (Vector2)tool.drager.triggerPos.transform.position;
            TouchTool touchTool = tool.GetComponent<TouchTool>();
            touchTool.OnTouchDown.AddListener(() =>
            {
                touchTool.SetTouchEnable(false);
                LevelPageManager.Instance.uiController.HideHandClickTip();
                AudioManager.Instance.PlaySoundEffect("clasp");
                mainArmature.PlayAnimation("4muscle_move_in");
                tool.transform.DOMoveX(0.7f, 1f).SetRelative().OnComplete(() =>
                {
                    tool.drager.BackPosition();
                    tool.drager.OnTweenOverAction += (obj) =>
                    {
                        mainArmature.PlayAnimation("5close");
                        SetToolDone(tool.gameObject);
                    };
                });
            });
            tool.transform.DOMove(offset, 0.3f).SetRelative().OnComplete(() =>
            {
                touchTool.SetTouchEnable(true);
                
                LevelPageManager.Instance.uiController.ShowHandClickTip(touchTool.transform.position);
            });
            tool.RemoveCurrentCollider(() =>
            {
            }, true);
        }
        
        /// <summary>
        /// The needle: nothing is moved. The tool's animator plays "2animation", the target slot
        /// turns white, and the needle (the first child of the target's parent) grows in from zero.
        /// Dragging is disabled inside the collider-removal callback. The tool waits 0.5 s, then
        /// re-enables dragging and returns, and it is completed when that return ends.
        /// </summary>
        public void OnTool13Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            var currentTargetPos = target.position;
            var arm = tool.GetComponentInChildren<Armature>();
            arm.animator.Play("2animation");
            var needle = target.parent.GetChild(0);
            needle.localScale = Vector3.zero;
            target.GetComponentInParent<Slot>().color = Color.white;
            needle.gameObject.SetActive(true);
            needle.DOScale(Vector3.one, 0.5f);
            AudioManager.Instance.PlaySoundEffect("needle");
            tool.RemoveCurrentCollider(()=>
            {
                 tool.SetDragEnable(false);
                 // The 0.5 s wait lets the needle's 0.5 s grow-in finish before the tool starts
                 // back.
                 StartCoroutine(DelayCallBack(0.5f, () =>
                 {
                     tool.SetDragEnable(true);
                     tool.drager.BackPosition();
                 }));

                 tool.drager.OnTweenOverAction += (obj) =>
                 {
                     SetToolDone(tool.gameObject);
                 };
                 
                 LevelPageManager.Instance.quanpingsmallParticle.transform.position = currentTargetPos;
                 LevelPageManager.Instance.quanpingsmallParticle.Play();
                 AudioManager.Instance.PlaySoundEffect("UI/shiny", 1f);
             }, true);
        }
        
        /// <summary>
        /// The bandage, shaped like the scalpel flow but with no choice step. The tool tilts −30°,
        /// shrinks to 0.7, and jumps onto the target (height 1, one hop, 0.5 s), then hides. The
        /// bandage line drag grows in, takes the input routing, and shows its hand tip. Finishing
        /// the drag clears the routing, shrinks the bandage away, destroys it, returns the tool,
        /// and completes it.
        /// </summary>
        public void OnTool14Hover(CollisionTriggerTool tool)
        {
            var target = tool.currentCollider.transform;
            BlockLayer.Show("BlockLayer2");
            var bandageDrag = target.GetComponentInChildren<LineDrag>();
            tool.SetDragEnable(false);
            tool.transform.DORotate(new Vector3(0f, 0f, -30f), 0.5f).SetRelative();
            tool.transform.DOScale(Vector3.one * 0.7f, 0.5f);
            tool.transform.DOJump(target.position, 1f, 1, 0.5f).OnComplete(() =>
            {
                tool.gameObject.SetActive(false);
                AudioManager.Instance.PlaySoundEffect("bandage", 1f);
                bandageDrag.OnFirstDrag += () =>
                {
                    LevelPageManager.Instance.uiController.HideHandTip();
                };
                
                bandageDrag.OnFinished += () =>
                {
                    AudioManager.Instance.PlaySoundEffect("bandage");
                    GetComponent<SpriteLayerInputManager>().messageReceiver = null;
                    bandageDrag.transform.DOScale(Vector3.zero, 0.35f).OnComplete(() =>
                    {
                        tool.gameObject.SetActive(true);
                        tool.drager.backEffect = UGUIDrag.DragBackEffect.TweenScale;
                        tool.drager.BackPosition();
                        SetToolDone(tool.gameObject);
                        Destroy(bandageDrag.gameObject);
                    });
                };
                
                bandageDrag.transform.localScale = Vector3.zero;
                bandageDrag.transform.DOScale(Vector3.one, 0.5f).OnComplete(() =>
                {
                    // Input is routed and the block lifted only after the bandage is fully grown,
                    // so the drag cannot start on a half-scaled object.
                    GetComponent<SpriteLayerInputManager>().messageReceiver = bandageDrag.gameObject;
                    LevelPageManager.Instance.uiController.ShowHandTip(bandageDrag.transform.position, bandageDrag.finishTransform.position, 3f);
                    BlockLayer.Remove();
                });
            });
        }

        
        
        /// <summary>
        /// Locks the tool for 0.2 s by disabling dragging and image raycasts, then sends it
        /// "OnComplete" and counts the Complete flags across tools. Every third completion shows
        /// the next plate. When all are complete, the finish story starts; otherwise, in ordered
        /// mode, the next tool is unlocked.
        /// </summary>
        private void SetToolDone(GameObject t)
        {
            
            var toolCollision = t.GetComponent<CollisionTriggerTool>();
            if (toolCollision)
            {
                toolCollision.SetDragEnable(false);
            }
            var image = t.GetComponent<UnityEngine.UI.Image>();
            if (image)
                image.raycastTarget = false;
            
            StartCoroutine(DelayCallBack(0.2f, () =>
            {
                // The count is taken after the message is sent, so a receiver that sets Complete
                // while handling OnComplete is already counted.
                t.SendMessage("OnComplete");
                if (image)
                    image.raycastTarget = true;
                int completed = 0;
                foreach (var check in tools)
                {
                    if (check.Complete) completed++;
                }
                // With completions at 3, 6, 9 and so on, the UI moves to the next plate.
                if (completed % 3 == 0)
                {
                    LevelPageManager.Instance.uiController.ShowNextPlate();
                }
                
                if (tools.Count == completed)
                {
                    StartCoroutine(StartFinishStory());
                }
                else if (useToolInOrder)
                {
                    // The else branch guarantees completed < tools.Count. For example, with 4 of
                    // 10 complete, tools[4] is the next to get touch.
                    var check = tools[completed];
                    check.SetTouchEnable(true);
                }
            }));
        }

        /// <summary>
        /// Hides the plate, waits 1 s, then activates the finish story at full scale and starts it.
        /// OnGameDone is attached to its OnStoryEnd.
        /// </summary>
        private IEnumerator StartFinishStory()
        {
            LevelPageManager.Instance.uiController.HidePlate();
            yield return new WaitForSeconds(1);
            finishStory.enabled = true;
            finishStory.transform.localScale=Vector3.one;
            finishStory.StartStory();
            finishStory.OnStoryEnd += OnGameDone;
        }
        /// <summary>
        /// Reports the level as complete to LevelPageManager; it is reached after the finish story
        /// ends.
        /// </summary>
        public void OnGameDone()
        {
            LevelPageManager.Instance.SetLevelComplete();
        }
    }
}
