/*
 * Walks a character through a queue of waypoints at a fixed speed on the horizontal plane,
 * standing it on Scene-layer ground found by downward raycasts and switching between the Idle and
 * Run clips. The MoveTarget setter replaces the queue with one point and fixes the heading, and
 * AddMoveTargets appends more points. Each Update treats a waypoint as reached once the horizontal
 * direction to it no longer points along that heading. The character is then snapped to it,
 * OnTargetReached is raised and the next waypoint becomes the target. PauseMoving freezes Update
 * until ResumeMoving is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolriVio.Client.Olympus
{
    public class CharacterBehaviour : MonoBehaviour 
    {
        public delegate void TargetReachedHandler();

        /// <summary>
        /// 移动速度，1秒5.1个单位
        /// </summary>
        private const float MOVE_SPEED = 5.1f;
		
        /// <summary>
        /// 台阶高度
        /// </summary>
        private const float STRIDE_HEIGHT = 0.5f;
        /// <summary>
        /// 角色行走动画播放速度，1代表3秒完成一个循环
        /// </summary>
        private const float runAniSpeed = 1;

        /// <summary>
        /// 角色动画
        /// </summary>
        Animation myAnimation;

        /// <summary>
        /// 角色当前的寻路方向
        /// </summary>
        Vector3 moveDirection;

        /// <summary>
        /// 角色移动目标集合
        /// </summary>
        Queue<Vector3> moveTargets = new Queue<Vector3>();

        /// <summary>
        /// Incremented each time the MoveTarget setter replaces the queue
        /// </summary>
        int targetSetCount;

        /// <summary>
        /// 角色当前的移动状态
        /// </summary>
        CharacterMoveState currentMoveState;

        /// <summary>
        /// Collider found under the character by the last ground probe; null after a probe that hit
        /// nothing.
        /// </summary>
        [HideInInspector]
        public Collider CurrentCollider
        {
            get;
            private set;
        }

        public Vector3 MoveTarget
        {
            get
            {
                // With an empty queue this returns the current position, so the direction to it is
                // zero.
                return (moveTargets.Count > 0)? moveTargets.Peek(): this.transform.position;
            }
            set
            {
                if (OnTargetSet != null)
                    OnTargetSet();

                bool needUpdateMoveDirection;
                // Setting the current front target again (within 0.001 units) leaves moveDirection
                // as it was; any other value recomputes it from the present position.
                if (moveTargets.Count > 0 && Vector3.SqrMagnitude(moveTargets.Peek() - value) < 0.000001f)
                    needUpdateMoveDirection = false;
                else
                    needUpdateMoveDirection = true;

                // Any waypoints queued behind the front are dropped, and OnTargetSet has already
                // fired before this.
                moveTargets.Clear();
                moveTargets.Enqueue(value);
                // Counted even when the target is unchanged, so Update can tell that a handler
                // re-targeted.
                ++targetSetCount;

                if (!needUpdateMoveDirection)
                    return;
                
                updateMoveDirection();
            }
        }

        public CharacterMoveState CurrentMoveState { get { return currentMoveState; } }

        void OnEnable()
        {
            myAnimation = this.animation;
            currentMoveState = CharacterMoveState.Init;
        }

        void OnDisable()
        {
            if (myAnimation != null)
                myAnimation.Stop();
        }

        void Update()
        {
            if (currentMoveState == CharacterMoveState.Pausing)
                return;

            // Without both an Idle and a Run clip the character neither moves nor animates.
            if (myAnimation == null ||
                myAnimation.GetClip("Idle") == null ||
                myAnimation.GetClip("Run" ) == null)
                return;

            //如果没有移动目标，则进入休息状态
            Vector3 newDirection = Vector3.zero;
            while (moveTargets.Count > 0)
            {
                //判断目标的方向是否变化
                newDirection = MoveTarget - this.transform.position;
                // Only the horizontal direction counts. Example: with heading (1,0,0), a target at
                // x=5 and the character at x=5.02, the direction is (-1,0,0) and the dot is
                // negative, so the target counts as passed and the character is snapped back to
                // x=5.
                newDirection.y = 0;
                newDirection = newDirection.normalized;

                //方向如果相同则退出，方向不相同则说明已越过目标点而需要修正
                if (newDirection != Vector3.zero && Vector3.Dot(newDirection, moveDirection) > 0)
                    break;

                //重设当前角色位置（水平）
                this.transform.position = new Vector3(MoveTarget.x, this.transform.position.y, MoveTarget.z);

                int setCountBeforeHandler = targetSetCount;
                if (OnTargetReached != null)
                    OnTargetReached();

                //调整目标指向、方向
                if (moveTargets.Count > 0 && targetSetCount == setCountBeforeHandler)
                {
                    // The handler above may have replaced the queue through the MoveTarget setter;
                    // in that case the newly set target is kept rather than dequeued.
                    moveTargets.Dequeue();
                    if (moveTargets.Count <= 0)
                    {
                        clearMoveDirection();
                        break;
                    }
                }

                // Recomputed from the snapped position toward the new front before the loop tests
                // it again.
                updateMoveDirection();
            }

            Vector3 moveVector = Vector3.zero;
            if (newDirection != Vector3.zero && Vector3.Dot(newDirection, moveDirection) > 0)
            {
                //根据移动速度移动
                Vector3 candidateMove = newDirection * MOVE_SPEED * Time.deltaTime;
                Vector3 gap = MoveTarget - this.transform.position;

                //如果移动量大于到达目标的差值
                if (candidateMove.sqrMagnitude > gap.sqrMagnitude)
                {
                    // Example: at 0.02 s per frame the step is 0.102 units; with 0.05 left, the
                    // character lands exactly on the target instead of passing it.
                    moveVector = gap;
                }
                else
                {
                    moveVector = candidateMove;
                }

                this.transform.rotation = Quaternion.LookRotation(newDirection);

                //播放行走动画
                playRunAnimation();

                currentMoveState = CharacterMoveState.Running;
            }
            else
            {
                //播放休息动画
                playIdleAnimation();

                currentMoveState = CharacterMoveState.Init;
            }

            if (moveVector != Vector3.zero)
            {
                Vector3 oldPos = this.transform.position;
                this.transform.position += moveVector;

                //通过检测根节点与是否碰撞场景模型
                Vector3 newPos = this.transform.position;
                // Probing from 0.5 units above lets the character step up onto ground at most that
                // much higher than the spot it moved to.
                newPos.y += STRIDE_HEIGHT;
                const float distence = float.PositiveInfinity;

                RaycastHit hitInfo;
                int maskInt = 1 << LayerMask.NameToLayer("Scene");
                if (Physics.Raycast(newPos, Vector3.down, out hitInfo, distence, maskInt))
                {
                    this.transform.position = hitInfo.point;
                    CurrentCollider = hitInfo.collider;
                }
                else
                {
                    //如果探测点不在场景模型上，向上探测
                    newPos.y += 10000;
                    if (Physics.Raycast(newPos, Vector3.down, out hitInfo, distence, maskInt))
                    {
                        // Scene ground lies more than the step height above, so the move is undone
                        // and the target is reset to the current spot; next frame that target
                        // reads as reached and OnTargetReached fires.
                        this.transform.position = oldPos;
                        MoveTarget = this.transform.position;
                    }
                    // If neither probe hits, the moved position is kept with no ground under it.
                    CurrentCollider = null;
                }
            }
        }
        public void AddMoveTargets(Vector3[] targets)
        {
            // The first point goes through the MoveTarget setter, which clears the queue and sets
            // the heading; an empty array throws IndexOutOfRangeException here.
            MoveTarget = targets[0];
            for (int i = 1; i < targets.Length; ++i)
            {
                moveTargets.Enqueue(targets[i]);
            }
        }

        /// <summary>
        /// Teleports without raising OnTargetSet or OnTargetReached and leaves the character with
        /// no targets.
        /// </summary>
        public void SetPosition(Vector3 position)
        {
            this.transform.position = position;
            moveTargets.Clear();
            clearMoveDirection();
            currentMoveState = CharacterMoveState.Init;
        }

        public void TweenPosition(Vector3 startPos, Vector3 endPos, float duration, Action todo)
        {
            TweenPosition tp = this.gameObject.GetComponent<TweenPosition>();
            if (tp == null)
                tp = this.gameObject.AddComponent<TweenPosition>();

            tp.from = startPos;
            tp.to = endPos;
            tp.duration = duration;

            EventDelegate.Add(tp.onFinished, todo.Invoke, true);

            tp.ResetToBeginning();
            tp.PlayForward();
        }

        public void PauseMoving()
        {
            // Update returns at once while Pausing. The queue and heading are cleared, so
            // ResumeMoving alone does not restart movement; a new target is needed.
            currentMoveState = CharacterMoveState.Pausing;

            moveTargets.Clear();
            clearMoveDirection();

            playIdleAnimation();
        }

        public void ResumeMoving()
        {
            currentMoveState = CharacterMoveState.Init;
        }

        public void UpdateCurrentCollider()
        {
            Vector3 newPos = this.transform.position;
            newPos.y += STRIDE_HEIGHT;
            const float distence = float.PositiveInfinity;

            RaycastHit hitInfo;
            int maskInt = 1 << LayerMask.NameToLayer("Scene");
            if (Physics.Raycast(newPos, Vector3.down, out hitInfo, distence, maskInt))
            {
                CurrentCollider = hitInfo.collider;
            }
            else
            {
                CurrentCollider = null;
            }
        }

        private void playIdleAnimation()
        {
            if (myAnimation == null)
                return;

            if (!myAnimation.IsPlaying("Idle"))
            {
                myAnimation.Play("Idle");
            }
        }

        private void playRunAnimation()
        {
            if (myAnimation == null)
                return;

            if (!myAnimation.IsPlaying("Run"))
            {
                myAnimation.Play("Run");
                myAnimation["Run"].speed = runAniSpeed;
            }
        }

        public void ShowRenderers(bool show)
        {
            ShowRenderers(show, null);
        }

        public void ShowRenderers(bool show, GameObject ignoreObject)
        {
            // Includes inactive renderers; IsChildOf is also true for ignoreObject itself, so its
            // own renderer is skipped too.
            var renderers = this.GetComponentsInChildren<Renderer>(true);
            foreach (var renderer in renderers)
            {
                //filter out invalid reference
                if (renderer == null || renderer.gameObject == null)
                    continue;
                //filter out ignored objects
                if (ignoreObject != null && renderer.transform.IsChildOf(ignoreObject.transform))
                    continue;

                renderer.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// 移动目标发生变化时更新移动方向
        /// </summary>
        private void updateMoveDirection()
        {
            if (moveTargets.Count <= 0)
                return;

            // Horizontal unit vector; it stays fixed while walking and is the reference that the
            // reached test in Update compares against.
            moveDirection = MoveTarget - this.transform.position;
            moveDirection.y = 0;
            moveDirection = moveDirection.normalized;
        }

        /// <summary>
        /// 移动目标清空时清空移动方向
        /// </summary>
        private void clearMoveDirection()
        {
            moveDirection = Vector3.zero;
        }

        /// <summary>
        /// Raised from Update once per waypoint reached, after the character has been snapped onto
        /// it.
        /// </summary>
        public event TargetReachedHandler OnTargetReached;
        /// <summary>
        /// Raised at the start of every MoveTarget set, including those from AddMoveTargets and
        /// from the blocked-step retreat in Update.
        /// </summary>
        public event Action OnTargetSet;

    }
}
