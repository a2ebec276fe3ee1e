/*
 * Plays the game through facts that each build a scene with Scene.Build and drive it with text
 * commands: "tap", "hold n", "release", "wait n", "hit", "click …", "key …" and "enter". The
 * results are read back through the LevelManager, GamePlayManager and AnimController singletons.
 * Start sets the saved level and seeds UnityEngine.Random with it, so a level number always yields
 * the same generated stages. Log captures console output, which is how SDK start-up and haptics
 * are checked. Kind, LevelKinds and DataKinds turn stages into strings, so a built level can be
 * compared with the level data it came from.
 */
using System;
using System.IO;
using System.Linq;
using ToolScripts;
using UnityEngine;
using Xunit;

// The game's jobs (start, tap, hold, release, climbs, hit, game over, falling road, hammer, level end, keys,
// saved level, level generation, test level, level queries), played through the example's scene and commands.
public class GameJobTests
{
    /// <summary>
    /// Swaps Console.Out for a StringWriter while the action runs and returns everything written;
    /// the finally puts the old writer back even when an assertion inside the action throws.
    /// </summary>
    private static string Log(Action action)
    {
        var old = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(old); }
        return log.ToString();
    }

    // level 0 keeps the saved level, as a restart does.
    private static Scene Start(int level, int levels = 10)
    {
        if (level > 0) GamePlayManager.CurrentLevel = level;
        // Seeding with the level number makes any UnityEngine.Random use during the build repeat
        // from run to run; a restart with level 0 seeds with 0.
        UnityEngine.Random.InitState(level);
        Scene scene = null;
        // levels is the number of generated levels passed to the build: 20 gives the 20 levels of
        // Job13, and 0 gives the thirty-stage test level of Job14.
        Log(() => scene = Scene.Build(levels));
        return scene;
    }

    private static LevelManager Lm => LevelManager.Instance;
    private static GamePlayManager Gpm => GamePlayManager.Instance;
    private static AnimationBase Anim => AnimController.Instance.currentAnim;
    /// <summary>
    /// Counts every StageScript under the level manager, including the initial stage at index 0 and
    /// the final stage at the last index.
    /// </summary>
    private static int StageCount => Lm.GetComponentsInChildren<StageScript>().Length;

    // Continues at the first stage of the level that matches, as the game-over panel's continue does.
    private static int GoTo(Func<StageScript, bool> match)
    {
        // First throws when no stage matches, so a level without the wanted stage fails the test
        // instead of starting somewhere else.
        var k = Enumerable.Range(0, StageCount).First(i => match(Lm.GetStage(i)));
        // Restarting at k leaves the stages before k counted as fully travelled and the later ones
        // at distance 0, as Job21 checks.
        Gpm.InitializeLevel(k, false);
        return k;
    }

    private static void Do(Scene scene, params string[] commands)
    {
        // Commands run in the given order, so the list reads as a timeline of input and frames.
        foreach (var command in commands) scene.Command(command);
    }

    private static void HoldUntil(Scene scene, Func<bool> done, string command = "hold 1")
    {
        // done is checked before each step. The cap of 600 steps, ten seconds at 60 frames a
        // second, turns a condition that never comes true into a failed assertion instead of a
        // hang.
        for (var i = 0; i < 600 && !done(); i++) scene.Command(command);
        Assert.True(done());
    }

    /// <summary>
    /// Direction, length to two decimals, obstacle name or "-", number of animation entries and
    /// number of mesh parts; two stages built from the same source give the same string.
    /// </summary>
    private static string Kind(StageScript s) =>
        $"{s.stageDirection} {s.StageLength:F2} {(s.obstacle ? s.obstacle.name : "-")} {s.animationTypeData.Count} {s.meshParent.transform.childCount}";

    /// <summary>
    /// Skips index 0, the initial stage, and the last index, the final stage; with 7 stages it
    /// summarises indices 1 to 5, the ones the level data chose.
    /// </summary>
    private static string[] LevelKinds() => Enumerable.Range(1, StageCount - 2).Select(i => Kind(Lm.GetStage(i))).ToArray();

    /// <summary>
    /// levelIndex is zero-based, so saved level 2 is compared with DataKinds(1).
    /// </summary>
    private static string[] DataKinds(int levelIndex) =>
        Gpm.levelData.GetLevelData(levelIndex).obstacleIds.Select(id => Kind(Gpm.stages[id])).ToArray();

    [Fact]
    public void Job1_StartBuildsTheSavedLevelAndShowsTapToStart()
    {
        // Clearing IsInitialized by reflection makes the build run the Facebook start-up again, so
        // its message reaches the log checked below.
        typeof(Facebook.Unity.FB).GetProperty("IsInitialized").SetValue(null, false); // a fresh process
        GamePlayManager.CurrentLevel = 2;
        Scene scene = null;
        var log = Log(() => scene = Scene.Build());
        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        Assert.Contains("GameAnalytics initialized", log);
        Assert.Contains("Facebook SDK Initialized", log);
        Assert.Equal("Initial Stage", Lm.GetStage(0).name);
        Assert.Equal(DataKinds(1), LevelKinds());
        Assert.True(Lm.GetStage(StageCount - 1).finalStage);
        Assert.Equal(4, Lm.GetComponentsInChildren<Rigidbody>().Length); // the level end's pieces
        Assert.Equal(("2", "3"), (scene.gamePlayUi.currentLevelText.text, scene.gamePlayUi.nextLevelText.text));
        Assert.True(scene.gamePlayUi.panel.activeSelf && scene.gamePlayUi.tapToStartTrigger.gameObject.activeSelf);
        Assert.False(scene.gameOverUi.panel.activeSelf || scene.levelCompletedUi.panel.activeSelf || Gpm.isGameStarted);
        UnityEngine.Object.Instantiate(scene.player); // a second runner awakes and is destroyed
        // The copy must not take over the singleton; it still points at the first runner's
        // AnimController.
        Assert.Same(scene.player.GetComponent<AnimController>(), AnimController.Instance);
    }

    [Fact]
    public void Job2_TapStartsTheGame()
    {
        var scene = Start(1);
        // A hold before the first tap is ignored and the runner stays at distance 0.
        scene.Command("hold 30");
        Assert.Equal(0, Lm.CurrentStage.CurrentDistance);
        Do(scene, "release", "tap");
        Assert.True(Gpm.isGameStarted);
        Assert.False(scene.gamePlayUi.tapToStartTrigger.gameObject.activeSelf);
        // After the tap, the same 30-frame hold does move the runner.
        scene.Command("hold 30");
        Assert.True(Lm.CurrentStage.CurrentDistance > 0);
    }

    [Fact]
    public void Job3_HoldRunsAlongTheStagesScoringAndTheCameraFollows()
    {
        var scene = Start(1);
        var rig = Gpm.gameCamera.transform.parent;
        var offset = Lm.CurrentStage.cameraData.positionOffset;
        // Before the run the rig is more than a unit from the stage's offset, so the closeness
        // checked at the end shows that it followed.
        Assert.True(Vector3.Distance(rig.localPosition, offset) > 1);
        scene.Command("tap");
        var log = Log(() =>
        {
            scene.Command("hold 20");
            Assert.InRange(Anim.forward, .01f, .99f); // ramping up
            HoldUntil(scene, () => Anim.forward == 1);
            var distance = Lm.CurrentStage.CurrentDistance;
            scene.Command("hold 6");
            // At full speed, n held frames move speed × n / 60 along the stage; with a speed of 6,
            // six frames add 0.6.
            Assert.Equal(distance + 6 * Gpm.speed / 60, Lm.CurrentStage.CurrentDistance, 3);
            // Runs on into the third stage, so the camera, score and bar checks span stage
            // changes.
            HoldUntil(scene, () => Lm.CurrentStageIndex == 2);
            scene.Command("hold 10");
        });
        var stage = Lm.CurrentStage;
        // The runner stands on the spline point at the current stage's distance, within 0.01.
        Assert.True(Vector3.Distance(stage.GetSplineResultForDistance(stage.CurrentDistance).position, scene.player.transform.position) < .01f);
        Assert.True(Gpm.Score > 10);
        // Each point scored writes exactly one LightImpact haptic line, so the count of those
        // lines equals the score.
        Assert.Equal(Gpm.Score, log.Split('\n').Count(l => l.StartsWith("Haptic: LightImpact")));
        Assert.Equal(Gpm.Score.ToString(), scene.gamePlayUi.scoreText.text);
        // The bar may trail the completed share by up to 0.02 but never lead it: with 30 of 60
        // units done it reads between 0.48 and 0.5.
        Assert.InRange(scene.gamePlayUi.levelBarImage.fillAmount, Lm.CompletedPathLength / Lm.TotalLevelLength - .02f, Lm.CompletedPathLength / Lm.TotalLevelLength);
        Assert.True(Vector3.Distance(rig.localPosition, offset) < .05f);
        Assert.Equal(stage.cameraData.fov, Gpm.gameCamera.fieldOfView, 0);
    }

    [Fact]
    public void Job4_ReleaseSlowsTheRunToAStop()
    {
        var scene = Start(1);
        scene.Command("tap");
        HoldUntil(scene, () => Anim.forward == 1);
        var distance = Lm.CurrentStage.CurrentDistance;
        // Five frames after release the animation is slowing but not yet stopped; thirty more
        // bring forward to 0.
        Do(scene, "release", "wait 5");
        Assert.InRange(Anim.forward, .01f, .99f);
        scene.Command("wait 30");
        Assert.Equal(0, Anim.forward);
        // The stage distance has not moved since release, so only the animation blend runs down.
        Assert.Equal(distance, Lm.CurrentStage.CurrentDistance);
        Assert.True(Gpm.isGameStarted);
    }

    [Fact]
    public void Job5_ClimbSectionsChangeTheAnimationAndTheSpeed()
    {
        var scene = Start(4);
        // Continues at the first stage with a climbUp section, wherever it lies in level 4.
        GoTo(s => s.animationTypeData.Any(a => a.moveType == MoveType.climbUp));
        var control = scene.player.GetComponent<CharacterController>();
        var run = scene.player.GetComponent<RunAnim>();
        scene.Command("tap");
        HoldUntil(scene, () => Anim.moveType == MoveType.climbUp);
        // While entering the climb, the run animation is at forward 0 and neither the animation
        // nor the CharacterController is ready.
        Assert.False(run.isReady || Anim.isReady || control.enabled);
        Assert.Equal(0, run.forward);
        HoldUntil(scene, () => Anim.isReady && control.enabled);
        var (distance, height) = (Lm.CurrentStage.CurrentDistance, scene.player.transform.position.y);
        scene.Command("hold 6");
        // Climbing moves at half speed: 6 frames cover 6 × speed × 0.5 / 60, and the runner also
        // gains more than 0.2 in height.
        Assert.Equal(distance + 6 * Gpm.speed * .5f / 60, Lm.CurrentStage.CurrentDistance, 3);
        Assert.True(scene.player.transform.position.y > height + .2f);
        HoldUntil(scene, () => Anim.moveType == MoveType.climbForward);
        // The climb ends through climbForward and then back to a ready, moving run with the
        // controller on.
        HoldUntil(scene, () => Anim.moveType == MoveType.run && Anim.isReady && Anim.forward > 0);
        Assert.True(control.enabled);
    }

    [Fact]
    public void Job6_HitThrowsTheRagdollAndShowsGameOverAfterTwoSeconds()
    {
        var scene = Start(1);
        // k is the first obstacle stage, and the game-over panel later shows it as the stage
        // index.
        var k = GoTo(s => s.obstacle);
        Do(scene, "tap", "hold 40");
        var score = Gpm.Score;
        var pelvis = AnimController.Instance.pelvis;
        var log = Log(() => scene.Command("hit"));
        Assert.Contains("Haptic: Failure", log);
        Assert.False(Gpm.isGameStarted || pelvis.isKinematic);
        Assert.InRange(pelvis.velocity.magnitude, 14.5f, 15.5f); // the hit's force, clamped to 15
        Assert.True(Vector3.Dot(pelvis.velocity, scene.player.transform.forward) < 0); // away from the obstacle ahead
        var distance = Lm.CurrentStage.CurrentDistance;
        // Once hit, the game is no longer started, so holding moves nothing.
        Do(scene, "hold 10", "release");
        Assert.Equal(distance, Lm.CurrentStage.CurrentDistance);
        // The panel is still hidden 100 frames after the hit and shown by frame 120; at 60 frames
        // a second this brackets the two seconds.
        scene.Command("wait 100");
        Assert.False(scene.gameOverUi.panel.activeSelf);
        scene.Command("wait 20");
        Assert.True(scene.gameOverUi.panel.activeSelf);
        Assert.Equal(score.ToString(), scene.gameOverUi.scoreText.text);
        Assert.Equal(k.ToString(), scene.gameOverUi.stageIndexText.text);
        // The panel keeps the score from before the hit, while the game's own score and the HUD
        // are back to 0.
        Assert.Equal((0, "0"), (Gpm.Score, scene.gamePlayUi.scoreText.text));
    }

    [Fact]
    public void Job7_GameOverPanelSelectsAStageToContinueOrGivesUp()
    {
        var scene = Start(1);
        var k = GoTo(s => s.obstacle);
        // Taps, runs 20 frames, gets hit and waits 130 frames, past the two-second delay, so the
        // game-over panel is open.
        void Die() => Do(scene, "tap", "hold 20", "hit", "release", "wait 130");
        string Click(string button, int times)
        {
            for (var i = 0; i < times; i++) Assert.Null(scene.Command("click " + button));
            return scene.gameOverUi.stageIndexText.text;
        }
        Die();
        // Pressing down k + 2 times from k would pass below 1 if nothing stopped it; the selection
        // stops at 1.
        Assert.Equal("1", Click("down", k + 2)); // bounds: 1 ..
        Assert.Equal(Lm.stageCount.ToString(), Click("up", Gpm.stages.Count + 2)); // .. the level's last obstacle stage
        // Lm.stageCount − k presses down from the top bring the selection back to k, which shows
        // that the top bound is exactly stageCount.
        Assert.Equal(k.ToString(), Click("down", Lm.stageCount - k));
        scene.Command("click continue");
        Assert.False(scene.gameOverUi.panel.activeSelf);
        // Continue restarts at the chosen stage at distance 0, makes the pelvis kinematic again
        // and puts the actor 0.1 above the player's origin.
        Assert.Equal((k, 0f), (Lm.CurrentStageIndex, Lm.CurrentStage.CurrentDistance));
        Assert.True(AnimController.Instance.pelvis.isKinematic);
        Assert.Equal(Vector3.up * .1f, scene.player.GetComponent<PlayerController>().actor.transform.localPosition);
        Assert.True(scene.gamePlayUi.tapToStartTrigger.gameObject.activeSelf);
        Die();
        // After a second death, give up returns to stage 0 with the panel closed.
        scene.Command("click giveup");
        Assert.Equal((0, false), (Lm.CurrentStageIndex, scene.gameOverUi.panel.activeSelf));
        Assert.True(scene.gamePlayUi.tapToStartTrigger.gameObject.activeSelf && AnimController.Instance.pelvis.isKinematic);
    }

    [Fact]
    public void Job8_FallingRoadDropsPartByPartAndIsWholeAgainOnInitialise()
    {
        var scene = Start(6);
        // Continues at the first stage whose road mesh carries a FallingRoadScript; the road's
        // children are its parts.
        GoTo(s => s.meshParent.GetComponent<FallingRoadScript>());
        var road = Lm.CurrentStage.meshParent.transform;
        var parts = Enumerable.Range(0, road.childCount).Select(i => road.GetChild(i)).ToArray();
        Do(scene, "tap", "hold 20", "release", "enter");
        Assert.Single(road.GetComponent<FallingRoadScript>().onStageFalled.GetInvocationList()); // held at distance 0 for frames
        Assert.True(Gpm.isGameStarted);
        // The fourth part is shaking once the game has started.
        Assert.True(parts[3].GetComponent<Shake>().IsActive);
        HoldUntil(scene, () => parts[3].localPosition.y < -.1f, "wait 1");
        Assert.False(parts[3].GetComponent<Shake>().IsActive);
        // When a part drops it stops shaking and the next part starts, still in place.
        Assert.True(parts[4].GetComponent<Shake>().IsActive && parts[4].localPosition.y > -.1f);
        Assert.False(Gpm.isGameStarted); // the part at the runner fell
        scene.Command("wait 130");
        // 130 frames later every part from the fourth on has sunk to about −5, while the first
        // three never moved.
        Assert.All(parts.Skip(3), p => Assert.Equal(-5, p.localPosition.y, 1));
        Assert.All(parts.Take(3), p => Assert.Equal(Vector3.zero, p.localPosition));
        scene.Command("click giveup");
        // Giving up makes the road whole again: each fallen part is back near 0 and shaking.
        Assert.All(parts.Skip(3), p => Assert.True(Mathf.Abs(p.localPosition.y) < .01f && p.GetComponent<Shake>().IsActive));
    }

    [Fact]
    public void Job9_HammerStepsStartWaveAndCrackAndShakeTheCameraOnItsStage()
    {
        var scene = Start(7);
        // Select(Lm.GetStage) passes each index to GetStage; the first stage whose obstacle has a
        // HammerEffectScript is taken.
        var hammer = Enumerable.Range(0, StageCount).Select(Lm.GetStage).First(s => s.obstacle && s.obstacle.GetComponent<HammerEffectScript>());
        var effect = hammer.obstacle.GetComponent<HammerEffectScript>();
        var (wave, crack, camera) = (effect.waveSprites[0], effect.crackSprites[0], Gpm.gameCamera.transform);
        float Shaking(int frames)
        {
            var most = 0f;
            // The for's update runs after each frame, so the largest camera offset seen is
            // measured after every step.
            for (var i = 0; i < frames; i++, most = Mathf.Max(most, camera.localPosition.magnitude)) scene.Command("wait 1");
            return most;
        }
        Assert.Equal(0, Shaking(20)); // the runner is on another stage
        Assert.True(wave.transform.localScale.x > 1 && wave.color.a < 1); // grows and fades
        var waveAlpha = wave.color.a;
        scene.Command("wait 10");
        // Ten frames later the wave has faded further while the crack is fully opaque.
        Assert.True(wave.color.a < waveAlpha && crack.color.a >= 1);
        scene.Command("wait 77");
        Assert.Equal(0, crack.color.a); // faded
        GoTo(s => s == hammer);
        // With the runner on the hammer's stage, 130 frames of hammer blows move the camera more
        // than 0.1.
        Assert.True(Shaking(130) > .1f);
    }

    [Fact]
    public void Job10_LevelCompletedInSlowMotionThenShowsThePanelAndNextBuildsTheNextLevel()
    {
        var scene = Start(1);
        GoTo(s => s.finalStage);
        var pieces = Lm.GetComponentsInChildren<Rigidbody>();
        var camera = Gpm.gameCamera.transform;
        scene.Command("tap");
        // Reaching the final stage drops the time scale below 1.
        HoldUntil(scene, () => Time.timeScale < 1);
        scene.Command("release");
        // Slow motion runs at 0.1 and the run is over.
        Assert.Equal(.1f, Time.timeScale);
        Assert.False(Gpm.isGameStarted);
        // Every end piece is handed to physics with some velocity.
        Assert.All(pieces, p => Assert.False(p.isKinematic || p.velocity == Vector3.zero));
        var shake = 0f;
        var log = Log(() =>
        {
            // Waits up to 300 frames for normal time, checking before each frame and recording the
            // largest camera offset.
            for (var i = 0; i < 300 && Time.timeScale < 1; i++, shake = Mathf.Max(shake, camera.localPosition.magnitude)) scene.Command("wait 1");
        });
        Assert.Equal(1, Time.timeScale);
        Assert.True(shake > .05f);
        Assert.Contains("Haptic: HeavyImpact", log);
        scene.Command("wait 45");
        // The panel is still hidden 45 frames after time returns to normal and shown by 50.
        Assert.False(scene.levelCompletedUi.panel.activeSelf);
        scene.Command("wait 5");
        Assert.True(scene.levelCompletedUi.panel.activeSelf);
        Assert.Equal("Lvl 1 Completed", scene.levelCompletedUi.title.text);
        // The saved level has already moved on to 2 while the panel still names level 1.
        Assert.Equal(2, GamePlayManager.CurrentLevel);
        scene.Command("click next");
        Assert.False(scene.levelCompletedUi.panel.activeSelf);
        Assert.Equal(("2", 0), (scene.gamePlayUi.currentLevelText.text, Lm.CurrentStageIndex));
        // Next builds level 2, again from data index 1.
        Assert.Equal(DataKinds(1), LevelKinds());
        Assert.True(scene.gamePlayUi.tapToStartTrigger.gameObject.activeSelf);
    }

    [Fact]
    public void Job11_KeysSkipTheLevelAndThrowAndEndTheRagdoll()
    {
        var scene = Start(3);
        // Space skips from level 3 to level 4 in mid-run and restarts at stage 0, distance 0.
        Do(scene, "tap", "hold 30", "release", "key Space");
        Assert.Equal(4, GamePlayManager.CurrentLevel);
        Assert.Equal(("4", 0, 0f), (scene.gamePlayUi.currentLevelText.text, Lm.CurrentStageIndex, Lm.CurrentStage.CurrentDistance));
        Assert.Equal(DataKinds(3), LevelKinds());
        var pelvis = AnimController.Instance.pelvis;
        var (rest, position) = (pelvis.transform.localPosition, scene.player.transform.position);
        // R hands the pelvis to physics, and after 5 frames it has left its rest pose.
        scene.Command("key R");
        Assert.False(pelvis.isKinematic);
        scene.Command("wait 5");
        Assert.NotEqual(rest, pelvis.transform.localPosition);
        scene.Command("key A");
        Assert.True(pelvis.isKinematic);
        // A makes the pelvis kinematic again and puts the pelvis and the player back exactly where
        // they were.
        Assert.Equal((rest, position), (pelvis.transform.localPosition, scene.player.transform.position));
    }

    [Fact]
    public void Job12_SavedLevelSurvivesARestartAndWrapsPastTheData()
    {
        var scene = Start(10);
        // Level 10 uses data index 9, the last of the 10 generated levels.
        Assert.Equal(DataKinds(9), LevelKinds());
        scene.Command("key Space");
        scene = Start(0); // restart: the level comes from PlayerPrefs
        Assert.Equal(("11", "12"), (scene.gamePlayUi.currentLevelText.text, scene.gamePlayUi.nextLevelText.text));
        // Level 11 lies past the 10 levels of data and wraps to index 0.
        Assert.Equal(DataKinds(0), LevelKinds());
    }

    [Fact]
    public void Job13_LevelGenerationFollowsItsRules()
    {
        Start(1, 20);
        var levels = Gpm.levelData.levels;
        Assert.Equal(20, levels.Count);
        // With 20 levels, 23 wraps to 23 modulo 20 = 3.
        Assert.Same(levels[3], Gpm.levelData.GetLevelData(23)); // wraps
        // The gap between the longest and the shortest source stage is the slack allowed for the
        // forced swap below.
        var spread = Gpm.stages.Max(s => s.StageLength) - Gpm.stages.Min(s => s.StageLength);
        for (var i = 0; i < levels.Count; i++)
        {
            var ids = levels[i].obstacleIds;
            var lengths = ids.Select(id => Gpm.stages[id].StageLength).ToList();
            // The target grows by 2 per level from lengthOfLevel and is capped at 50; with
            // lengthOfLevel 30, level 4 aims at 38 and level 12 at 50.
            var target = Mathf.Min(Gpm.lengthOfLevel + 2 * i, 50);
            Assert.InRange(ids.Count, 1, 5);
            // A level either reaches its target or stops at the maximum of 5 stages.
            Assert.True(lengths.Sum() >= target || ids.Count == 5, $"level {i} short");
            // stops once the target is reached; the forced swap may lengthen the level by a length spread
            Assert.True(lengths.Sum() - lengths.Last() < target + (i < Gpm.stages.Count ? spread : 0), $"level {i} long");
            if (i < Gpm.stages.Count)
            {
                // Each of the first stages.Count levels must contain the stage whose id equals its
                // index, so every stage appears early on.
                Assert.Contains(i, ids);
                continue;
            }
            var turns = ids.Select(id => Gpm.stages[id].stageDirection).Where(d => d != StageScript.StageDirection.Straight).ToList();
            // For later levels, Zip pairs each turning stage with the one before it, and no two
            // turns in a row go the same way.
            Assert.All(turns.Skip(1).Zip(turns), t => Assert.NotEqual(t.First, t.Second));
        }
    }

    [Fact]
    public void Job14_TestLevelChainsThirtyInitialStagesAndCountsEachLengthOnce()
    {
        var scene = Start(1, 0);
        // Thirty initial stages, none taken from level data.
        Assert.Equal(30, StageCount);
        var stages = Enumerable.Range(0, 30).Select(Lm.GetStage).ToList();
        Assert.All(stages, s => Assert.Equal("Initial Stage", s.name));
        // Each stage starts where the one before ends: the first spline point of stage 29 equals
        // the last point of stage 28.
        Assert.Equal(stages[29].splineComputer.GetPointPosition(0), stages[28].splineComputer.GetPointPosition(stages[28].splineComputer.GetPoints().Length - 1));
        Assert.Equal(stages.Sum(s => s.StageLength), Lm.TotalLevelLength, 3);
        scene.Command("key Space"); // CreateLevel again
        Assert.Equal(30, StageCount);
        // Building again keeps 30 stages and a total of 30 × the initial length, so each stage's
        // length is counted only once.
        Assert.Equal(30 * Gpm.initialStage.StageLength, Lm.TotalLevelLength, 3);
    }

    [Fact]
    public void Job21_LevelManagerQueries()
    {
        var scene = Start(1);
        var last = StageCount - 1;
        scene.Command("tap");
        // Runs past stage 2 before restarting there, so the reset of the later distances is
        // tested.
        HoldUntil(scene, () => Lm.CurrentStageIndex > 2);
        Gpm.InitializeLevel(2, false); // earlier stages count as travelled, the others start at 0 again
        Assert.All(Enumerable.Range(0, last + 1), i => Assert.Equal(i < 2 ? Lm.GetStage(i).StageLength : 0, Lm.GetStage(i).CurrentDistance));
        Do(scene, "tap", "hold 30");
        Assert.Same(Lm.GetStage(0), Lm.GetStage(-3)); // clamped
        Assert.Same(Lm.GetStage(last), Lm.GetStage(last + 5));
        Assert.Same(Lm.GetStage(2), Lm.CurrentStage);
        Assert.True(Lm.CurrentStage.CurrentDistance > 0);
        // Completed length is every earlier stage's full length plus the distance on the current
        // one: length(0) + length(1) + current at stage 2.
        Assert.Equal(Lm.GetStage(0).StageLength + Lm.GetStage(1).StageLength + Lm.CurrentStage.CurrentDistance, Lm.CompletedPathLength, 3);
        for (var i = 0; i <= last; i++)
        {
            Assert.Equal(Lm.GetStage(i).StageLength, Lm.LengthOfStage(i), 3);
            Assert.Same(Lm.GetStage(i).splineComputer, Lm.GetSplineComputerForStage(i));
        }
    }

    [Fact]
    public void Rules_ScoreThresholdAndStageCompletion()
    {
        var scene = Start(1, 0); // straight stages 4 long
        scene.Command("tap");
        HoldUntil(scene, () => Anim.forward == 1);
        var score = Gpm.Score;
        scene.Command("hold 30"); // 30 steps of 1/12: a point per more than 1/5
        // With steps of 1/12, two steps reach 1/6, not yet above 1/5, and the third reaches 1/4,
        // so a point comes every three frames: 30 frames give 10.
        Assert.Equal(score + 10, Gpm.Score);
        var index = Lm.CurrentStageIndex;
        for (var i = 0; i < 150; i++, index = Lm.CurrentStageIndex)
        {
            scene.Command("hold 1");
            // The stage index rises by at most one per frame, so no stage is skipped.
            Assert.InRange(Lm.CurrentStageIndex, index, index + 1);
        }
        Assert.True(index >= 2);
        // A stage left behind records exactly its full length as its distance.
        Assert.Equal(Lm.GetStage(index - 1).StageLength, Lm.GetStage(index - 1).CurrentDistance);
    }
}
