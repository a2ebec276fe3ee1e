/*
 * Drives one tween of a transform's position, rotation or scale between startValue and destValue,
 * owned by an AnimationScript that supplies the curve and loop type. Init must run first: it
 * stores the owner, optionally sets up a kinematic Rigidbody and turns relative values into
 * absolute ones. Each frame the owner calls UpdateAnimTime, which steps a small state machine of
 * start delay, running and finish delay. It evaluates the owner's curve at the normalized time and
 * writes the lerped value through the Position, Rotation or Scale property. Those properties pick
 * local or world space and route writes through the Rigidbody when one is set.
 */
using System;
using UnityEngine;

namespace ToolScripts
{
    [System.Serializable]
    public class AnimationData
    {
        private AnimationScript _baseScript;
        public Transform transform;
        public AnimState _animState;

        public enum AnimState
        {
            Started, Running, Finished
        }

        public AnimationType animationType;
        public bool localSpace = true;
        
        public Vector3 startValue;
        public Vector3 destValue;
        public Vector3 currentValue;
        /// <summary>
        /// Span from start to destination captured in Init, used to advance incremental loops.
        /// </summary>
        private Vector3 _animDistance;

        public Action onAnimationStarted;
        public Action onAnimationFinished;

        public float _animTime;
        public int destAnimTime;
        public float timeOffset;

        public bool incremental;
        public bool useDestValueAsDelta;

        public float delayOnStart;
        public float delayOnFinish;
        private float _currentDelayTime;

        private Rigidbody _rigidbody;


        /// <summary>
        /// Reads in local or world space; with a Rigidbody, writes go through MovePosition, which
        /// takes a world position.
        /// </summary>
        public Vector3 Position
        {
            get { return localSpace ? transform.localPosition : transform.position; }
            set
            {
                if(_rigidbody && localSpace)
                {
                    // The local delta is turned into world space. lossyScale over localScale gives
                    // the parent's scale per axis, and rotation times the inverse of localRotation
                    // gives the parent's rotation. With a parent scale of 2, a local step of 1 on
                    // x becomes 2 world units.
                    var delta = value - transform.localPosition;
                    
                    var deltaX = (delta.x * (transform.lossyScale.x / transform.localScale.x));
                    var deltaY = (delta.y * (transform.lossyScale.y / transform.localScale.y));
                    var deltaZ = (delta.z * (transform.lossyScale.z / transform.localScale.z));
                    var relativeDelta = new Vector3(deltaX, deltaY, deltaZ);
                    
                    var rot = transform.rotation * Quaternion.Inverse(transform.localRotation);
                    relativeDelta = rot * relativeDelta;

                    var wPos = transform.position + relativeDelta;
                    
                    _rigidbody.MovePosition(wPos);
                    return;
                }
                
                if(_rigidbody)
                {
                    _rigidbody.MovePosition(value);
                    return; 
                }
                
                if (localSpace)
                    transform.localPosition = value;
                else
                    transform.position = value;
            }
        }
        
        public Vector3 Rotation
        {
            get
            {
                return localSpace ? transform.localEulerAngles : transform.eulerAngles;
            }
            set
            {
                if (_rigidbody)
                {
                    // Applies the change measured in the chosen space as an Euler offset on the
                    // world rotation, since MoveRotation takes a world rotation.
                    var delta = value - Rotation;
                    var relativeRot = transform.eulerAngles + delta;
                    
                    _rigidbody.MoveRotation(Quaternion.Euler(relativeRot));
                    return;
                }
                
                if (localSpace)
                    transform.localEulerAngles = value;
                else
                    transform.eulerAngles = value;
            }
        }

        public Vector3 Scale
        {
            get { return localSpace ? transform.localScale : transform.lossyScale; }
            set
            {
                if(localSpace)
                    transform.localScale = value;
                else
                {
                    // World scale can't be set directly, so local scale is multiplied per axis by
                    // target over current world scale: local 1, world 2 and target 4 give local 2.
                    var scale = transform.lossyScale;
                    var lscale = transform.localScale;
                    
                    lscale = new Vector3(lscale.x * value.x / scale.x, lscale.y * value.y / scale.y,
                        lscale.z * value.z / scale.z);
                    
                    transform.localScale = lscale;
                }
                
                
                // Scale has no Rigidbody move call, so the body is only woken after the change.
                if (_rigidbody)
                    _rigidbody.WakeUp();
            }
        }
        
        public void Init(AnimationScript baseScript, bool animatePhysics)
        {
            _baseScript = baseScript;
            // Distance is taken before the relative offset below, which shifts both ends equally
            // and so leaves it unchanged.
            _animDistance = destValue - startValue;

            if (animatePhysics)
            {
                // Uses the transform's Rigidbody, or adds one, as kinematic without gravity, so
                // Position and Rotation writes go through MovePosition and MoveRotation.
                _rigidbody = transform.GetComponent<Rigidbody>();
                if (!_rigidbody)
                    _rigidbody = transform.gameObject.AddComponent<Rigidbody>();
                _rigidbody.useGravity = false;
                _rigidbody.isKinematic = true;
            }
            
            // This local copy of the current value shadows the currentValue field.
            Vector3 currentValue = animationType == AnimationType.Move ? Position : (animationType == AnimationType.Rotate ? Rotation : Scale);
            
            // Relative mode makes start and destination offsets from the value at Init: start
            // (0,0,0) and dest (0,1,0) on an object at y 3 animate from 3 to 4.
            if (useDestValueAsDelta)
            {
                startValue += currentValue;
                destValue += currentValue;
            }

            destAnimTime = 1;
            // timeOffset lets an animation begin part-way through its first pass.
            _animTime = timeOffset;
        }

        private Vector3 Evaluate(float animStep)
        {
            // Unclamped, so curves that leave the 0 to 1 range move past the start or destination.
            return Vector3.LerpUnclamped(startValue, destValue, animStep);
        }

        private void UpdateAnimation(float currentStep)
        {
            currentValue = Evaluate(currentStep);
            
            switch (animationType)
            {
                case AnimationType.Move:
                    Position = currentValue;
                    break;
                case AnimationType.Rotate:
                    Rotation = currentValue;
                    break;
                case AnimationType.Scale:
                default:
                    Scale = currentValue;
                    break;
            }
        }

        /// <summary>
        /// Started waits delayOnStart holding curve(0), Running moves time toward destAnimTime (0
        /// or 1), and Finished waits delayOnFinish holding curve(1), with Once for good. Returns
        /// normalized time, or 0 while a delay is counting.
        /// </summary>
        public float UpdateAnimTime(float timeDelta)
        {
            if (_animState == AnimState.Started)
            {
                if (_currentDelayTime < delayOnStart)
                {
                    _currentDelayTime += timeDelta;
                    UpdateAnimation(_baseScript.animationCurve.Evaluate(0));
                    return 0;
                }
                
                onAnimationStarted?.Invoke();

                _currentDelayTime = 0;
                _animState = AnimState.Running;
            }
            else if(_animState == AnimState.Finished)
            {
                if (_currentDelayTime < delayOnFinish || _baseScript.loopType == LoopType.Once)
                {
                    _currentDelayTime += timeDelta;
                    UpdateAnimation(_baseScript.animationCurve.Evaluate(1));
                    return 0;
                }
                
                _currentDelayTime = 0;
                _animState = AnimState.Running;
            }else
            {
                // Runs backward toward 0 when destAnimTime is 0, as in the return leg of PingPong.
                _animTime += timeDelta * (destAnimTime == 0 ? -1 : 1);
                _animTime = Mathf.Clamp(_animTime, 0, 1);

                // Clamping lands the time exactly on 0 or 1, so this check fires on the frame the
                // end is reached.
                if (Mathf.Abs(_animTime - destAnimTime) < Mathf.Epsilon)
                {
                    FinishAnimation();
                }
            }
            
            UpdateAnimation(_baseScript.animationCurve.Evaluate(_animTime));
            return _animTime;
        }

        public void ResetAnimation()
        {
            // Returns to the start state and writes the curve's value at 0 right away.
            _animTime = 0;
            destAnimTime = 1;
            _currentDelayTime = 0;
            _animState = AnimState.Started;
            
            UpdateAnimation(_baseScript.animationCurve.Evaluate(_animTime));
        }
        
        /// <summary>
        /// With Once the animation stays Finished, holding its end until ResetAnimation.
        /// </summary>
        private void FinishAnimation()
        {
            onAnimationFinished?.Invoke();
            
            if (_baseScript.loopType == LoopType.Once)
            {
                _animState = AnimState.Finished;
                return;
            }
            
            if (_baseScript.loopType == LoopType.PingPong)
            {
                // PingPong flips direction. Reaching 1 enters Finished, so delayOnFinish runs
                // before going back. Reaching 0 enters Started, so delayOnStart and
                // onAnimationStarted come again.
                destAnimTime = destAnimTime == 0 ? 1 : 0;
                _animState = destAnimTime == 1 ? AnimState.Started : AnimState.Finished;
            }
            else
            {
                // ReturnToStart jumps back to time 0 and passes through the start delay again.
                _animTime = 0;
                _animState = AnimState.Started;
                
                if (incremental)
                {
                    // Incremental loops begin where the last ended, wrapped by 360 per axis, and
                    // keep the same span: y from 0 to 90 becomes 90 to 180, then 180 to 270.
                    startValue = new Vector3(destValue.x % 360, destValue.y % 360, destValue.z % 360);
                    destValue = startValue + _animDistance;
                }
            }
        }
    }
}
