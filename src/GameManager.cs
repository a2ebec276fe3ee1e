/*
 * A single persistent instance that sets frame rate, screen sleep and analytics at startup. It
 * relays Unity's Update, FixedUpdate and LateUpdate to delegate lists that other objects can
 * subscribe to. It also runs callbacks on its own coroutines after a delay, or every frame for a
 * span.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    
    public UnityEvents onUpdate;
    public UnityEvents onLateUpdate;
    public UnityEvents onFixedUpdate;

    private float _defaultFixedDeltaTime;


    void Awake()
    {
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        Application.targetFrameRate = 60;

        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        GameAnalyticsSDK.GameAnalytics.Initialize();
        _defaultFixedDeltaTime = Time.fixedDeltaTime;
    }

    void Update()
    {
        onUpdate?.Invoke();
    }

    void FixedUpdate()
    {
        // Scales the physics step with time scale: at timeScale 0.5 and a default step of 0.02 the
        // step becomes 0.01, so physics keeps the same steps per real second in slow motion.
        Time.fixedDeltaTime = Time.timeScale * _defaultFixedDeltaTime;
        onFixedUpdate?.Invoke();
    }
    void LateUpdate()
    {
        onLateUpdate?.Invoke();
    }
    
    public void WaitForFixedUpdate(Action callback)
    {
        StartCoroutine(WaitingCoroutines(new WaitForFixedUpdate(), callback));
    }

    public void WaitForSeconds(float time, Action callback)
    {
        StartCoroutine(WaitingCoroutines(new WaitForSeconds(time), callback));
    }

    public void WaitForEndOfFrame(Action callback)
    {
        StartCoroutine(WaitingCoroutines(new WaitForEndOfFrame(), callback));
    }

    IEnumerator WaitingCoroutines<T>(T yieldType, Action callback) where T : YieldInstruction
    {
        yield return yieldType;
        callback?.Invoke();
    }

    /// <summary>
    /// Yields before the first check, so the callback first sees one frame of elapsed time, and the
    /// loop stops on the first false; the caller must start this coroutine itself.
    /// </summary>
    public IEnumerator UpdateWhile(CustomUpdateDelegate callback)
    {
        float timeElapsed = 0f;
        do
        {
            yield return null;
            timeElapsed += Time.deltaTime;
        }
        while (callback.Invoke(timeElapsed));
    }

    public void UpdateForSeconds(float sec, Action<float> callback)
    {
        StartCoroutine(UpdateWhile((timeElapsed) =>
        {
            // Clamping makes the last call receive exactly sec: with sec 1 and frames at 0.98 and
            // then 1.01, the callback gets 0.98 and then 1, and the second call ends the loop.
            callback.Invoke(Mathf.Clamp(timeElapsed, 0, sec));
            return timeElapsed < sec;
        }));
    }
}

public delegate void UnityEvents();

public delegate bool CustomUpdateDelegate(float timeElapsed);
