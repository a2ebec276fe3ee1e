// The engine's part for this game: builds the scene in code, runs its frames and turns typed commands into input.
using System;
using System.Collections.Generic;
using System.Linq;
using DataScripts;
using Dreamteck.Splines;
using RootMotion.FinalIK;
using TMPro;
using ToolScripts;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Scene
{
    public GameObject player;
    public GamePlayUi gamePlayUi;
    public GameOverUi gameOverUi;
    public LevelCompletedUi levelCompletedUi;

    /// <summary>Unloads whatever ran before, builds the scene with level data for the given number of levels
    /// (0 leaves it empty: the game's test level) and runs the first frame.</summary>
    public static Scene Build(int levels = 10)
    {
        Engine.Unload();
        var scene = new Scene();
        var prefabs = Root("Prefabs");

        var gameManager = Root("GameManager");
        gameManager.AddComponent<GameManager>();
        gameManager.AddComponent<FacebookInitializer>();
        var touchManager = Root("TouchManager");
        touchManager.AddComponent<TouchManager>();

        var canvas = Root("Canvas");
        var gamePlayPanel = Child(canvas, "GamePlayPanel");
        scene.gamePlayUi = new GamePlayUi
        {
            panel = gamePlayPanel,
            tapToStartTrigger = Child(gamePlayPanel, "TapToStart").AddComponent<EventTrigger>(),
            scoreText = Text(gamePlayPanel, "Score"),
            currentLevelText = Text(gamePlayPanel, "CurrentLevel"),
            nextLevelText = Text(gamePlayPanel, "NextLevel"),
            levelBarImage = Child(gamePlayPanel, "LevelBar").AddComponent<Image>()
        };
        var gameOverPanel = Child(canvas, "GameOverPanel");
        scene.gameOverUi = new GameOverUi
        {
            panel = gameOverPanel,
            continueButton = Child(gameOverPanel, "Continue").AddComponent<Button>(),
            giveUpButton = Child(gameOverPanel, "GiveUp").AddComponent<Button>(),
            title = Text(gameOverPanel, "Title"),
            scoreText = Text(gameOverPanel, "Score"),
            increaseStageIndexButton = Child(gameOverPanel, "Up").AddComponent<Button>(),
            decreaseStageIndexButton = Child(gameOverPanel, "Down").AddComponent<Button>(),
            stageIndexText = Text(gameOverPanel, "StageIndex")
        };
        var levelCompletedPanel = Child(canvas, "LevelCompletedPanel");
        scene.levelCompletedUi = new LevelCompletedUi
        {
            panel = levelCompletedPanel,
            nextLevelButton = Child(levelCompletedPanel, "Next").AddComponent<Button>(),
            title = Text(levelCompletedPanel, "Title")
        };

        scene.player = Root("Player");
        scene.player.tag = "Player";
        var cameraRig = Child(scene.player, "CameraRig");
        var camera = Child(cameraRig, "Camera").AddComponent<Camera>();
        camera.gameObject.AddComponent<Shake>();

        var gamePlayManager = Root("GamePlayManager").AddComponent<GamePlayManager>();
        gamePlayManager.speed = 5;
        gamePlayManager.lengthOfLevel = 15;
        gamePlayManager.scorePerUnit = 5;
        gamePlayManager.gameCamera = camera;
        gamePlayManager.gamePlayUi = scene.gamePlayUi;
        gamePlayManager.gameOverUi = scene.gameOverUi;
        gamePlayManager.levelCompletedUi = scene.levelCompletedUi;
        gamePlayManager.initialStage = Stage(prefabs, "InitialStage", StageScript.StageDirection.Straight, 0, 0, 0, 2, 0, 4);
        gamePlayManager.stages = new List<StageScript>
        {
            ObstacleStage(prefabs),
            Stage(prefabs, "TurnRight", StageScript.StageDirection.Right, 0, 0, 0, 2, 1.5f, 3.5f, 3.5f, 3.5f),
            Stage(prefabs, "TurnLeft", StageScript.StageDirection.Left, 0, 0, 0, 2, -1.5f, 3.5f, -3.5f, 3.5f),
            ClimbStage(prefabs),
            Section(Stage(prefabs, "Balance", StageScript.StageDirection.Straight, 0, 0, 0, 2, 0, 5, 0, 7), 1, 2, MoveType.unbalancedRun, .6f),
            FallingRoadStage(prefabs),
            HammerStage(prefabs)
        };
        gamePlayManager.finalStage = Stage(prefabs, "FinalStage", StageScript.StageDirection.Straight, 0, 0, 0, 3);

        var levelManager = Root("LevelManager").AddComponent<LevelManager>();
        levelManager.levelEndPrefab = Child(prefabs, "LevelEnd");
        for (var i = 0; i < 4; i++)
        {
            var piece = Child(levelManager.levelEndPrefab, $"Piece{i}", new Vector3(i - 1.5f, 0, 0)).AddComponent<Rigidbody>();
            piece.isKinematic = true;
            piece.useGravity = false;
        }

        scene.player.AddComponent<CharacterController>();
        scene.player.AddComponent<Animator>().rootMotion = new Vector3(0, 1, 1);
        scene.player.AddComponent<RagdollUtility>();
        var anims = new List<AnimationBase>
        {
            Anim<RunAnim>(scene.player, MoveType.run, 0, .1f, .1f),
            Anim<ClimbUpAnim>(scene.player, MoveType.climbUp, 1, .3f, .3f),
            Anim<ClimbForwardAnim>(scene.player, MoveType.climbForward, 2, .3f, .3f),
            Anim<UnbalancedRunAnim>(scene.player, MoveType.unbalancedRun, 3, .2f, .2f)
        };
        ((RunAnim)anims[0]).runAnimSmoothness = .05f;
        var actor = Child(scene.player, "Actor", Vector3.up * .1f);
        var pelvis = Child(actor, "Pelvis", Vector3.up).AddComponent<Rigidbody>();
        pelvis.isKinematic = true;
        var animController = scene.player.AddComponent<AnimController>();
        typeof(AnimController).GetField("anims", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .SetValue(animController, anims);
        animController.pelvis = pelvis;
        scene.player.AddComponent<PlayerController>().actor = actor;

        foreach (var root in new[] { gameManager, touchManager, canvas, gamePlayManager.gameObject, levelManager.gameObject, scene.player })
            root.SetActive(true);
        if (levels > 0)
        {
            gamePlayManager.levelData = ScriptableObject.CreateInstance<LevelData>();
            gamePlayManager.levelData.CreateLevelData(levels);
        }

        Engine.Frame();
        return scene;
    }

    private static GameObject Root(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    private static TextMeshProUGUI Text(GameObject parent, string name) => Child(parent, name).AddComponent<TextMeshProUGUI>();

    private static T Anim<T>(GameObject player, MoveType moveType, int layerIndex, float startDuration, float endDuration) where T : AnimationBase
    {
        var anim = player.AddComponent<T>();
        anim.moveType = moveType;
        anim.layerIndex = layerIndex;
        anim.startDuration = startDuration;
        anim.endDuration = endDuration;
        return anim;
    }

    /// <summary>A stage prefab: its spline through the given x, z pairs (local, from the origin forward) and a mesh parent.</summary>
    private static StageScript Stage(GameObject prefabs, string name, StageScript.StageDirection direction, params float[] xz)
    {
        var go = Child(prefabs, name);
        var spline = go.AddComponent<SplineComputer>();
        spline.SetPoints(Enumerable.Range(0, xz.Length / 2).Select(i => new SplinePoint(new Vector3(xz[2 * i], 0, xz[2 * i + 1]))).ToArray());
        var stage = go.AddComponent<StageScript>();
        stage.splineComputer = spline;
        stage.stageDirection = direction;
        stage.meshParent = Child(go, "Mesh");
        stage.animationTypeData = new List<StageScript.MovementAnimationData>();
        return stage;
    }

    private static StageScript Section(StageScript stage, int fromPoint, int toPoint, MoveType moveType, float speedFactor)
    {
        stage.animationTypeData.Add(new StageScript.MovementAnimationData
        {
            animationRange = new Vector2Int(fromPoint, toPoint), moveType = moveType, speedFactor = speedFactor
        });
        return stage;
    }

    private static GameObject Obstacle(StageScript stage, string name, Vector3 localPosition)
    {
        var obstacle = Child(stage.gameObject, name, localPosition);
        obstacle.tag = "Obstacle";
        obstacle.AddComponent<Collider>();
        stage.obstacle = obstacle;
        return obstacle;
    }

    private static StageScript ObstacleStage(GameObject prefabs)
    {
        var stage = Stage(prefabs, "Obstacle", StageScript.StageDirection.Straight, 0, 0, 0, 3, 0, 6);
        Obstacle(stage, "Wall", new Vector3(0, 0, 4));
        return stage;
    }

    private static StageScript ClimbStage(GameObject prefabs)
    {
        var stage = Stage(prefabs, "Climb", StageScript.StageDirection.Straight, 0, 0, 0, 2, 0, 2, 0, 4, 0, 6);
        var points = stage.splineComputer.GetPoints();
        for (var i = 2; i < points.Length; i++) points[i].position.y = 2;
        stage.splineComputer.SetPoints(points);
        stage.splineComputer.type = Spline.Type.Linear;
        Section(stage, 1, 2, MoveType.climbUp, .5f);
        return Section(stage, 2, 3, MoveType.climbForward, .5f);
    }

    private static StageScript FallingRoadStage(GameObject prefabs)
    {
        var stage = Stage(prefabs, "FallingRoad", StageScript.StageDirection.Straight, 0, 0, 0, 3, 0, 6);
        for (var i = 0; i < 3; i++) Child(stage.meshParent, $"Side{i}");
        for (var i = 0; i < 6; i++) Child(stage.meshParent, $"RoadPart{i}", new Vector3(0, 0, i + .5f));
        stage.meshParent.AddComponent<FallingRoadScript>();
        return stage;
    }

    private static StageScript HammerStage(GameObject prefabs)
    {
        var stage = Stage(prefabs, "Hammer", StageScript.StageDirection.Straight, 0, 0, 0, 3, 0, 6);
        var hammer = Obstacle(stage, "Hammer", new Vector3(0, 0, 3));
        var animation = hammer.AddComponent<AnimationScript>();
        animation.animationCurve = AnimationCurve.Linear(0, 0, 1, 1);
        animation.loopType = LoopType.PingPong;
        animation.difficultyLevel = 2;
        animation.animations = new List<AnimationData>
        {
            new AnimationData { transform = Child(hammer, "Head").transform, animationType = AnimationType.Rotate, destValue = new Vector3(90, 0, 0) }
        };
        var effect = hammer.AddComponent<HammerEffectScript>();
        effect.waveSprites = new List<SpriteRenderer> { Child(hammer, "Wave").AddComponent<SpriteRenderer>() };
        effect.crackSprites = new List<SpriteRenderer> { Child(hammer, "Crack").AddComponent<SpriteRenderer>() };
        return stage;
    }

    /// <summary>Runs one typed command and returns what it printed besides the status line, if anything.</summary>
    public string Command(string line)
    {
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var count = words.Length > 1 && int.TryParse(words[1], out var n) ? n : 1;
        var stage = LevelManager.Instance.CurrentStage;
        switch (words.FirstOrDefault())
        {
            case "tap":
                var trigger = gamePlayUi.tapToStartTrigger;
                if (!trigger.gameObject.activeInHierarchy) return Frame("nothing to tap");
                trigger.OnPointerDown(new PointerEventData());
                return Frame(null);
            case "hold":
                Input.SetMouseButton(true);
                Engine.Frames(count);
                return null;
            case "release":
                Input.SetMouseButton(false);
                return Frame(null);
            case "wait":
                Engine.Frames(count);
                return null;
            case "key" when words.Length > 1 && Enum.TryParse<KeyCode>(words[1], out var key):
                Input.PressKey(key);
                return Frame(null);
            case "hit":
                if (!stage.obstacle) return Frame("no obstacle on this stage");
                // The obstacle's velocity relative to the runner, which runs into it.
                var velocity = -player.transform.forward * GamePlayManager.Instance.speed;
                player.SendMessage("OnCollisionEnter",
                    new Collision(stage.obstacle.GetComponent<Collider>(), velocity, stage.obstacle.transform.position));
                return Frame(null);
            case "enter":
                stage.meshParent.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
                return Frame(null);
            case "click" when words.Length > 1 && Buttons().TryGetValue(words[1], out var button):
                if (!button.gameObject.activeInHierarchy) return Frame($"{words[1]} is not shown");
                button.onClick.Invoke();
                return Frame(null);
            default:
                return $"unknown command: {line}";
        }
    }

    private static string Frame(string message)
    {
        Engine.Frame();
        return message;
    }

    private Dictionary<string, Button> Buttons() => new Dictionary<string, Button>
    {
        { "continue", gameOverUi.continueButton }, { "giveup", gameOverUi.giveUpButton },
        { "up", gameOverUi.increaseStageIndexButton }, { "down", gameOverUi.decreaseStageIndexButton },
        { "next", levelCompletedUi.nextLevelButton }
    };

    public string Status()
    {
        var levelManager = LevelManager.Instance;
        var stage = levelManager.CurrentStage;
        var anim = AnimController.Instance.currentAnim;
        var panels = new List<string>();
        if (gamePlayUi.panel.activeSelf)
            panels.Add($"gameplay[level {gamePlayUi.currentLevelText.text} next {gamePlayUi.nextLevelText.text}" +
                       (gamePlayUi.tapToStartTrigger.gameObject.activeSelf ? ", tap to start]" : "]"));
        if (gameOverUi.panel.activeSelf)
            panels.Add($"gameover[score {gameOverUi.scoreText.text}, stage {gameOverUi.stageIndexText.text}]");
        if (levelCompletedUi.panel.activeSelf) panels.Add($"completed[{levelCompletedUi.title.text}]");
        return $"level {GamePlayManager.CurrentLevel} | stage {levelManager.CurrentStageIndex}/{levelManager.GetComponentsInChildren<StageScript>().Length} " +
               $"{stage.name} ({stage.stageDirection}{(stage.obstacle ? ", obstacle" : "")}) | distance {stage.CurrentDistance:F2}/{stage.StageLength:F2} | score {gamePlayUi.scoreText.text} | " +
               $"bar {gamePlayUi.levelBarImage.fillAmount:F2} | runner {player.transform.position} | {anim.moveType} {anim.forward:F2} | " +
               $"{(GamePlayManager.Instance.isGameStarted ? "started" : "not started")} | panels: {string.Join(" ", panels)}";
    }
}
