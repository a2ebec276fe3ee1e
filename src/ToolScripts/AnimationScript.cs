/*
 * Owns a set of AnimationData tweens that share one curve, loop type and speed, and ticks them
 * from GameManager's update or fixed-update event, chosen by animatePhysics. Start initializes
 * every entry before subscribing, and StartAnimation and StopAnimation only gate the ticking.
 * After each tick, callbacks registered by normalized time fire for any key that step crossed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace ToolScripts
{
    public class AnimationScript : MonoBehaviour
    {
        public List<AnimationData> animations;

        public AnimationCurve animationCurve;
        public LoopType loopType;
        /// <summary>
        /// Speed multipliers indexed by difficultyLevel, so the array needs an entry for each level
        /// from 0 to 3.
        /// </summary>
        [Range(0.1f, 2)]public float[] speedFactors = {0.5f, 0.75f, 1f, 1.25f};

        [Range(0, 3)]public int difficultyLevel;
        public bool autoStart = true;

        public bool animatePhysics;

        /// <summary>
        /// Callbacks keyed by normalized time; registering the same key again chains onto the
        /// existing delegate.
        /// </summary>
        private readonly Dictionary<float, Action<int>> _animationCallback = new Dictionary<float, Action<int>>();
        private bool _animationStarted;

        private void Start()
        {
            _animationStarted = false;
            
            foreach (var data in animations)
            {
                data.Init(this, animatePhysics);
            }

            if(autoStart)
                StartAnimation();

            if (animatePhysics)
                GameManager.Instance.onFixedUpdate += UpdateFunc;
            else
                GameManager.Instance.onUpdate += UpdateFunc;
        }

        private void OnDestroy()
        {
            if (animatePhysics)
                GameManager.Instance.onFixedUpdate -= UpdateFunc;
            else
                GameManager.Instance.onUpdate -= UpdateFunc;
        }


        private void UpdateFunc()
        {
            if (!_animationStarted)
                return;
            
            // At difficulty 2 with the default factors, a 0.02 s frame advances normalized time by
            // 0.02, so one pass takes a second.
            var timeDelta = (animatePhysics ? Time.fixedDeltaTime : Time.deltaTime) * speedFactors[difficultyLevel];
            
            for (var i = 0; i < animations.Count; i++)
            {
                var currentTime = animations[i].UpdateAnimTime(timeDelta);
                CheckForAnimCallback(currentTime, timeDelta, i);
            }
        }
        
        public void StartAnimation()
        {
            _animationStarted = true;
        }
        
        public void StopAnimation()
        {
            _animationStarted = false;
        }

        public void ResetAnimation()
        {
            StopAnimation();
            
            foreach (var t in animations)
            {
                t.ResetAnimation();
            }
        }
        
        public void OnAnimationStep(float time, Action<int> callback)
        {
            if (_animationCallback.ContainsKey(time))
                _animationCallback[time] += callback;
            else
                _animationCallback.Add(time, callback);
        }

        private void CheckForAnimCallback(float currentTime, float timeDelta, int animIndex)
        {
            // A key fires when it lies in (currentTime − timeDelta, currentTime]. A key of 0 never
            // fires, and nothing fires during delays, when UpdateAnimTime returns 0.
            var lastTime = Mathf.Clamp(currentTime - timeDelta, 0f, 1f);
            
            foreach (var key in _animationCallback.Keys)
            {
                if(key > lastTime && key <= currentTime)
                    _animationCallback[key].Invoke(animIndex);
            }
        }
    }

    public enum AnimationType
    {
        Move, Rotate, Scale
    }
    
    public enum LoopType
    {
        Once, PingPong, ReturnToStart
    }
}
