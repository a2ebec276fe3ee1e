/*
 * Runs a level's play loop. Touch drags from TouchManager become movement data from the current
 * stage, are counted into a score and are broadcast through onPositionChanged, while LevelManager
 * builds levels and reports stage completions. Start subscribes to input, initialises the UI and
 * builds the level stored in PlayerPrefs. Completing a flagged final stage, or a call to GameOver,
 * stops play and after a delay raises onLevelCompleted or onGameOver. While a level is
 * initialised, LateUpdate eases the camera toward the current stage's camera data, and StartGame
 * must be called before drags are scored or forwarded.
 */
using System;
using System.Collections.Generic;
using MoreMountains.NiceVibrations;
using Dreamteck.Splines;
using ToolScripts.Extentions;
using DataScripts;
using ToolScripts;
using UnityEngine;

public class GamePlayManager : MonoBehaviour
{
    //level infos
    public float lengthOfLevel = 15f;
    public float scorePerUnit = 5f;

    private int _score = 0;
    /// <summary>
    /// Distance dragged since the last point was awarded; it is set back to zero on each award.
    /// </summary>
    private float _distanceCounterForScore = 0;

    public Camera gameCamera;
    public const float TangentLength = 2f;
    public const float TurnWayLenght = 2f;
    public const float StraightWayLength = 3f;
    public const float CircleRadius = 1.5f;

    //level
    public StageScript initialStage;
    public StageScript finalStage;
    public List<StageScript> stages;
    public List<StageScript> transitionStages;

    public LevelData levelData;

    //movement
    [Range(1, 10)] public float speed;

    //actions
    public Action<MovementData> onPositionChanged;
    public Action onTouchEnded;
    public Action<int> onScoreChanged;
    public Action<int, int> onGameOver;
    public Action<int> onLevelInitialized;
    public Action<int> onLevelCompleted;

    //score and others
    public int Score
    {
        get { return _score; }
        set
        {
            _score = value;
            onScoreChanged?.Invoke(_score);
        }
    }

    /// <summary>
    /// Stored in PlayerPrefs so it persists between sessions, and it reads as 1 when nothing has
    /// been saved; InitializeLevel subtracts one to get the zero-based index LevelManager expects.
    /// </summary>
    public static int CurrentLevel
    {
        get { return PlayerPrefs.GetInt("CurrentLevel", 1); }
        set { PlayerPrefs.SetInt("CurrentLevel", value); }
    }

    public static GamePlayManager Instance { get; private set; }

    //ui
    public GamePlayUi gamePlayUi;
    public GameOverUi gameOverUi;
    public LevelCompletedUi levelCompletedUi;

    //control
    public bool isGameStarted = false;
    private bool _isLevelInitialized;

    private void TouchBegan(TouchInput touchInput)
    {
    }
    private void TouchMoved(TouchInput touchInput)
    {
        if (!isGameStarted) return;
        var data = LevelManager.Instance.CurrentStage.EvaluateMovementVector();
        _distanceCounterForScore += data.MoveDistance.magnitude;
        // With scorePerUnit 5 the threshold is 0.2: drags of 0.15 and then 0.1 reach 0.25, award
        // one point and reset the counter to 0, so the 0.05 past the threshold is not carried
        // forward.
        if (_distanceCounterForScore > 1 / scorePerUnit)
        {
            Score++;
            _distanceCounterForScore = 0;
            MMVibrationManager.Haptic(HapticTypes.LightImpact);
        }

        onPositionChanged?.Invoke(data);
    }
    private void TouchEnded(TouchInput touchInput)
    {
        if (!isGameStarted) return;
        onTouchEnded.Invoke();
    }

    private void Awake()
    {
        // Keeps a single instance: a later copy destroys its own GameObject, and Instance keeps
        // pointing at the first.
        if (Instance)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    void Start()
    {
        TouchManager.Instance.onTouchBegan += TouchBegan;
        TouchManager.Instance.onTouchMoved += TouchMoved;
        TouchManager.Instance.onTouchEnded += TouchEnded;
        gamePlayUi.Init();
        gameOverUi.Init();
        levelCompletedUi.Init();
        //initializeLevel first time
        InitializeLevel(0, true);
        // Only a stage flagged finalStage ends the level; other stage completions are handled by
        // LevelManager alone.
        LevelManager.Instance.onStageCompleted += (stage) =>
         {
             if (stage.finalStage)
             {
                 LevelCompleted();
             }
         };
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            // Space advances the stored level number and rebuilds the level from stage 0.
            CurrentLevel++;
            //initialize level from begginning and create new level
            InitializeLevel(0, true);
        }
    }

    public void InitializeLevel(int stageIndex, bool newLevel)
    {
        if (newLevel)
            LevelManager.Instance.CreateLevel(CurrentLevel - 1);
        // Stages before stageIndex are marked fully travelled, so the completed path length starts
        // from that stage.
        LevelManager.Instance.SetCurrentStage(stageIndex);
        PlayerController.Instance.transform.position = LevelManager.Instance.CurrentStage.transform.position;
        PlayerController.Instance.transform.forward =
            LevelManager.Instance.CurrentStage.splineComputer.Evaluate(0).direction;

        // Listeners get the one-based level number, and the camera starts following in LateUpdate
        // only once the flag below is set.
        onLevelInitialized?.Invoke(CurrentLevel);
        PlayerController.Instance.ResetPlayer();
        _isLevelInitialized = true;
    }

    public void StartGame()
    {
        isGameStarted = true;
    }


    void LevelCompleted()
    {
        isGameStarted = false;
        _isLevelInitialized = false;
        // Scaling fixedDeltaTime by the same factor keeps the number of physics steps per scaled
        // second unchanged during the slow motion; the shake callback multiplies it back by 10.
        Time.timeScale = .1f;
        Time.fixedDeltaTime *= .1f;
        LevelManager.Instance.ExplodeLevelEndObject();

        gameCamera.GetComponent<Shake>().ShakeTrigger(.1f, .15f,
            () =>
            {
                Time.timeScale = 1;
                Time.fixedDeltaTime *= 10;
                gameCamera.GetComponent<Shake>().ShakeTrigger(.1f, .2f);
                MMVibrationManager.Haptic(HapticTypes.HeavyImpact);
                GameManager.Instance.WaitForSeconds(.8f, () =>
                {
                    // Listeners receive the level just finished, before the stored number moves on
                    // to the next.
                    onLevelCompleted?.Invoke(CurrentLevel);
                    CurrentLevel++;
                });
            });
    }

    void LateUpdate()
    {
        if (_isLevelInitialized)
            UpdateCameraData();
    }

    void UpdateCameraData()
    {
        var stage = LevelManager.Instance.CurrentStage;
        var cameraData = stage.cameraData;
        var playerTransform = PlayerController.Instance.transform;

        var cameraParent = gameCamera.transform.parent;
        // Either eases in local space toward a fixed offset, or eases in world space toward the
        // player plus an offset turned by the stage's yaw.
        if (stage.cameraFollowRotation)
        {
            // Lerp with a per-frame factor eases exponentially; at 60 fps it covers 0.05 of the
            // remaining gap each frame.
            var lerpSpeed = Time.deltaTime * 3f;
            // The offset is divided by the player's x scale, so an offset of (0, 4, -6) with scale
            // 2 becomes (0, 2, -3).
            var destPos = cameraData.positionOffset / playerTransform.localScale.x;
            var destRot = cameraData.rotationOffset;
            cameraParent.localPosition =
                Vector3.Lerp(cameraParent.localPosition, destPos, lerpSpeed);
            cameraParent.localRotation =
                Quaternion.Lerp(cameraParent.localRotation, destRot, lerpSpeed);
        }
        else
        {
            var lerpSpeed = Time.deltaTime * 5f;
            var destPos = playerTransform.position +
                          cameraData.positionOffset.Rotate(stage.Rotation.eulerAngles.y, Vector3.up);
            var destRot = stage.Rotation * cameraData.rotationOffset;
            cameraParent.position = Vector3.Lerp(cameraParent.position, destPos, lerpSpeed);
            cameraParent.rotation = Quaternion.Lerp(cameraParent.rotation, destRot, lerpSpeed);
        }

        gameCamera.fieldOfView = Mathf.Lerp(gameCamera.fieldOfView, cameraData.fov, Time.deltaTime * 3);
    }

    public void ShakeCamera(float intensity, float time)
    {
        gameCamera.GetComponent<Shake>().ShakeTrigger(time, intensity);
    }
    public void GameOver(Vector3 ragdollForce, bool fall = false)
    {
        // The guard lets only the first hit of a run count; later calls return until play is
        // started again.
        if (!isGameStarted) return;
        isGameStarted = false;
        _isLevelInitialized = false;
        PlayerController.Instance.AddRagdollForce(ragdollForce);
        MMVibrationManager.Haptic(HapticTypes.Failure);
        GameManager.Instance.WaitForSeconds(2f, () =>
        {
            // Reported 2 seconds after the hit, with the stage index where play ended. Score is
            // then reset through the property, which raises onScoreChanged with 0.
            onGameOver?.Invoke(Score,LevelManager.Instance.CurrentStageIndex);
            Score = 0;
        });
    }

    private void OnDestroy()
    {
        // TouchManager's instance can be missing during teardown, in which case unsubscribing is
        // skipped.
        if (TouchManager.Instance)
        {
            TouchManager.Instance.onTouchBegan -= TouchBegan;
            TouchManager.Instance.onTouchMoved -= TouchMoved;
            TouchManager.Instance.onTouchEnded -= TouchEnded;
        }
    }
}
