/*
 * Makes a road segment collapse piece by piece once the player enters its trigger. Awake adds a
 * shaking component to each child from index 3 on and builds one delayed downward move per piece
 * in an added AnimationScript. StartFalling runs that animation, and as each piece starts dropping
 * its shake stops and onStageFalled reports it. Level initialization resets the road so it can
 * fall again.
 */
using System;
using System.Collections.Generic;
using ToolScripts;
using UnityEngine;

public class FallingRoadScript : MonoBehaviour
{
    public Action<GameObject> onStageFalled;

    AnimationScript _animationScript;
    

    /// <summary>
    /// Guards against restarting the collapse when the player re-enters the trigger before a reset.
    /// </summary>
    private bool _startedToFall;

    void Awake()
    {
        _animationScript = gameObject.AddComponent<AnimationScript>();
        _animationScript.animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 0.2f),
            new Keyframe(1f, 1f, 2f, 0f));
        _animationScript.loopType = LoopType.Once;
        _animationScript.speedFactors = new float[] {1};
        _animationScript.difficultyLevel = 0;
        _animationScript.autoStart = false;

        var animations = new List<AnimationData>();

        // The first three children are left out of the collapse; pieces start at 0.35 s and then
        // every 0.18 s, so children 3, 4 and 5 drop at 0.35, 0.53 and 0.71 s.
        for (var i = 3; i < transform.childCount; i++)
        {
            var roadPart = transform.GetChild(i).gameObject;
            var shake = roadPart.AddComponent<Shake>();
            shake.ShakeTrigger(0.005f);
            
            var animationData = new AnimationData()
            {
                transform = roadPart.transform,
                localSpace = true,
                startValue = new Vector3(0, 0, 0),
                destValue = new Vector3(0, -5, 0),
                useDestValueAsDelta = true,
                animationType = AnimationType.Move,
                delayOnStart = ((i - 3) * 0.18f) + 0.35f,
                onAnimationStarted = () =>
                {
                    var currShake = roadPart.GetComponent<Shake>();
                    currShake.StopShaking();
                    onStageFalled?.Invoke(roadPart);
                }
            };
            animations.Add(animationData);
        }

        _animationScript.animations = animations;
    }
    

    void Start()
    {
        GamePlayManager.Instance.onLevelInitialized += OnLevelInitialized;
    }

    void OnDestroy()
    {
        // Unsubscribes so the manager does not call back into a destroyed road.
        GamePlayManager.Instance.onLevelInitialized -= OnLevelInitialized;
    }

    void OnLevelInitialized(int stageIndex)
    {
        ResetRoad();
    }
    
    public void StartFalling()
    {
        _animationScript.StartAnimation();
        _startedToFall = true;
    }

    public void ResetRoad()
    {
        _animationScript.ResetAnimation();
        for (var i = 3; i < transform.childCount; i++)
        {
            // Restarts the shake that each piece's fall callback stopped.
            transform.GetChild(i).gameObject.GetComponent<Shake>().ShakeTrigger(0.005f);
        }

        _startedToFall = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_startedToFall)
            return;
        
        if (other.CompareTag("Player"))
        {
            StartFalling();
        }
        
    }

    
}
