/*
 * Builds a level by cloning stage prefabs held by GamePlayManager and chaining them end to end.
 * Each stage moves a shared position and direction cursor forward, and a level-end object is
 * placed after the last one. The current stage index advances when a stage reports completion, and
 * completed and total path length are derived from stage lengths. Completion is forwarded through
 * onStageCompleted before the index moves on, and ExplodeLevelEndObject releases the end object's
 * rigidbodies into physics.
 */
using System;
using System.Collections.Generic;
using ToolScripts;
using Dreamteck.Splines;
using UnityEngine;
using Random = UnityEngine.Random;

public class LevelManager : MonoBehaviour
{
    private Material _materialInstance;
    public GameObject levelEndPrefab;

    private GameObject _levelEndObject;
    private List<StageScript> _stages;
    public Action<StageScript> onStageCompleted;
    /// <summary>
    /// The index is clamped, so with 5 stages GetStage(7) returns stage 4 and GetStage(-1) returns
    /// stage 0; CurrentStage therefore stays on the last stage after the index passes the end.
    /// </summary>
    public StageScript GetStage(int index) => _stages[Mathf.Clamp(index, 0, _stages.Count - 1)];
    public int CurrentStageIndex { get; private set; }

    public void SetCurrentStage(int stageIndex)
    {
        CurrentStageIndex = stageIndex;
        for (var i = 0; i < _stages.Count; i++)
        {
            // Earlier stages count as fully travelled and the rest as untravelled, which
            // CompletedPathLength relies on.
            GetStage(i).CurrentDistance = i < CurrentStageIndex ? GetStage(i).StageLength : 0;
        }
    }

    public StageScript CurrentStage => GetStage(CurrentStageIndex);
    public Action onLevelCreated;
    public SplineComputer pathGround;
    public float CompletedPathLength
    {
        get
        {
            var totalDistance = 0f;
            for (var i = 0; i < CurrentStageIndex; i++)
            {
                totalDistance += GetStage(i).StageLength;
            }

            // With stage lengths 10 and 12 before current index 2, and 3 travelled on the current
            // stage, this returns 25.
            return totalDistance + CurrentStage.CurrentDistance;
        }
    }

    public float TotalLevelLength { get; private set; }

    public int stageCount;

    public static LevelManager Instance { get; private set; }

    void Awake()
    {
        if (Instance)
        {
            GameObject.Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    public void CreateLevel(int levelIndex)
    {
        // Destroy removes the old stages only at the end of the frame, so they still exist while
        // the new ones are built.
        ClearLevel();
        TotalLevelLength = 0;
        _stages = new List<StageScript>();
        CurrentStageIndex = 0;
        if (!GamePlayManager.Instance.levelData)
        {
            CreateStagesForTestLevel();
        }
        else
        {
            CreateStagesForLevel(levelIndex);
        }

        for (var i = 0; i < _stages.Count; i++)
        {
            // Copied on each iteration so that each handler reports its own stage. The index is
            // raised after listeners run, so they still see the finishing stage as current.
            var stageIndex = i;
            _stages[i].onStageCompleted +=
                () =>
                {
                    onStageCompleted?.Invoke(_stages[stageIndex]);
                    CurrentStageIndex++;
                };
            TotalLevelLength += _stages[i].StageLength;
        }
        onLevelCreated?.Invoke();
    }

    void CreateStagesForTestLevel()
    {
        var currentPosition = Vector3.zero;
        var currentDirection = Vector3.forward;
        for (var i = 0; i < 30; i++)
        {
            var stage = Instantiate(GamePlayManager.Instance.initialStage.gameObject, transform).GetComponent<StageScript>();
            stage.SetPositionAndRotation(ref currentPosition, ref currentDirection);
            stage.name = "Initial Stage";
            _stages.Add(stage);
        }

        // The end object sits 0.55 below and 0.6 past the final cursor position, facing the last
        // direction.
        _levelEndObject = Instantiate(levelEndPrefab,
            currentPosition - Vector3.up * .55f + currentDirection * .6f, Quaternion.LookRotation(currentDirection),
            transform);
    }

    void CreateStagesForLevel(int levelIndex)
    {
        // Each id selects a prefab from GamePlayManager.stages. For example, ids [2, 0] give
        // Initial Stage, Obstacle1 from stages[2], Obstacle2 from stages[0], then Final Stage,
        // four stages in total.
        var ids = GamePlayManager.Instance.levelData.GetLevelData(levelIndex).obstacleIds;
        stageCount = ids.Count;

        Vector3 currentPosition = Vector3.zero;
        Vector3 currentDirection = Vector3.forward;
        var stage = Instantiate(GamePlayManager.Instance.initialStage.gameObject, transform).GetComponent<StageScript>();
        stage.SetPositionAndRotation(ref currentPosition, ref currentDirection);
        stage.name = "Initial Stage";
        _stages.Add(stage);

        for (int i = 0; i < stageCount; i++)
        {
            var stageScript =
                Instantiate(GamePlayManager.Instance.stages[ids[i]].gameObject, transform).GetComponent<StageScript>();
            stageScript.SetPositionAndRotation(ref currentPosition, ref currentDirection);
            stageScript.name = $"Obstacle{i + 1}";
            _stages.Add(stageScript);
        }

        var finalStageScript =
            Instantiate(GamePlayManager.Instance.finalStage.gameObject, transform).GetComponent<StageScript>();
        finalStageScript.SetPositionAndRotation(ref currentPosition, ref currentDirection);
        finalStageScript.finalStage = true;
        finalStageScript.name = "Final Stage";
        _stages.Add(finalStageScript);
        _levelEndObject = Instantiate(levelEndPrefab,
            currentPosition - Vector3.up * .55f + currentDirection * .6f, Quaternion.LookRotation(currentDirection),
            transform);
    }

    /// <summary>
    /// Unlike GetStage, this method and GetSplineComputerForStage index the list without clamping.
    /// </summary>
    public float LengthOfStage(int index) => _stages[index].GetComponent<SplineComputer>().CalculateLength();

    public SplineComputer GetSplineComputerForStage(int stageIndex)
    {
        return _stages[stageIndex].GetComponent<SplineComputer>();
    }

    void ClearLevel()
    {
        foreach (Transform child in transform)
        {
            Destroy(child.gameObject);
        }
    }

    public void ExplodeLevelEndObject()
    {
        if (_levelEndObject)
        {
            foreach (var rigidBody in _levelEndObject.GetComponentsInChildren<Rigidbody>())
            {
                rigidBody.isKinematic = false;
                rigidBody.useGravity = true;
                // VelocityChange ignores mass, so each piece gets a random kick of speed 4 plus
                // 1.5 along world forward.
                rigidBody.AddForce(Random.onUnitSphere * 4 + Vector3.forward * 1.5f, ForceMode.VelocityChange);
            }
        }
    }
}
