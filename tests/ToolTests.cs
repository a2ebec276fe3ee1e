/*
 * Tests the helper scripts on hand-built game objects: the explosion pool, AnimationScript's
 * moves, rotations, scales, loops, delays and physics mode, Shake, ColliderListener, GameManager's
 * frame events and waits, and the extension methods. Most facts call Scene.Build first and then
 * advance time with Engine.Frame or Engine.Frames. The expected numbers are worked out at 60
 * frames a second. Add sets up a component on an inactive object and only then activates it, so
 * the component starts with the given settings.
 */
using System.Collections.Generic;
using System.Linq;
using ToolScripts;
using ToolScripts.ColliderBridge;
using ToolScripts.Explosion3D;
using ToolScripts.Extentions;
using UnityEngine;
using Xunit;
using static ToolScripts.AnimationType;
using static ToolScripts.LoopType;

public class ToolTests
{
    /// <summary>
    /// Passes when the vectors are less than tol apart, 0.02 by default, and names both in the
    /// failure message.
    /// </summary>
    static void Near(Vector3 e, Vector3 a, float tol = .02f) => Assert.True((e - a).magnitude < tol, $"{e} != {a}");

    static T Add<T>(GameObject go, System.Action<T> set) where T : Component
    {
        go.SetActive(false);
        var c = go.AddComponent<T>();
        set(c);
        // The object ends up active whatever its state was before.
        go.SetActive(true);
        return c;
    }

    // As FallingRoadScript.Awake configures one, with a linear curve.
    static AnimationScript Anim(LoopType loop, params AnimationData[] data) => Add<AnimationScript>(new GameObject("anim"), a =>
    {
        a.animationCurve = AnimationCurve.Linear(0, 0, 1, 1);
        a.loopType = loop;
        a.speedFactors = new float[] { 1 };
        a.animations = data.ToList();
    });

    static AnimationData Data(AnimationType type, Vector3 dest, Transform parent = null)
    {
        var t = new GameObject("t").transform;
        // Attached without keeping the world position, so the new object's local position starts
        // at zero under any parent.
        t.SetParent(parent, false);
        return new AnimationData { transform = t, animationType = type, destValue = dest };
    }

    static ExplosionManager Explosions()
    {
        var p = new GameObject("p");
        p.SetActive(false);
        p.AddComponent<Rigidbody>();
        p.AddComponent<Renderer>();
        // The prefab is inactive and carries the Rigidbody and Renderer that the tests read from
        // each particle.
        return Add<ExplosionManager>(new GameObject("ex"), m => m.explosionPrefab = p);
    }

    [Fact]
    public void ExplosionThrowsTwentyParticles()
    {
        Scene.Build();
        var m = Explosions();
        m.CreateExplosion(new Vector3(1, 2, 3), 2, 10, Color.red);
        var parts = m.GetComponentsInChildren<Rigidbody>().ToList();
        Assert.Equal(20, parts.Count);
        // Every particle flies upward, has a scale between 0.2 and 1 and takes the given colour.
        Assert.True(parts.All(p => p.velocity.y > 0 && p.transform.localScale.x is >= .2f and <= 1f && p.GetComponent<Renderer>().material.color == Color.red));
    }

    [Fact]
    public void ExplosionFadesAndReusesPooledParticles()
    {
        Scene.Build();
        var m = Explosions();
        m.CreateExplosion(Vector3.zero, 1, 1, Color.blue);
        var parts = m.GetComponentsInChildren<Renderer>().ToList();
        Engine.Frames(15);
        // After 15 frames the alpha is 127 of 255, about half, and after 30 it is 0.
        Assert.All(parts, p => Assert.Equal(127, ((Color32)p.material.color).a));
        Engine.Frames(15);
        Assert.All(parts, p => Assert.Equal(0, ((Color32)p.material.color).a));
        Engine.Frames(15);
        m.CreateExplosion(Vector3.zero, 1, 1, Color.blue);
        // The second explosion reuses the same renderers in the same order instead of adding new
        // ones.
        Assert.Equal(parts, m.GetComponentsInChildren<Renderer>());
    }

    [Fact]
    public void AnimationMovesRotatesScales()
    {
        Scene.Build();
        var a = Anim(Once, Data(Move, new Vector3(1, 2, 3)), Data(Rotate, Vector3.up * 90), Data(Scale, Vector3.one * 2)).animations;
        // The scale runs from 1 to 2.
        a[2].startValue = Vector3.one;
        Engine.Frames(31);
        // 31 frames are just over half a second, so the move is near halfway, (0.5, 1, 1.5).
        Near(new Vector3(.5f, 1, 1.5f), a[0].transform.localPosition, .05f);
        Engine.Frames(31);
        Near(new Vector3(1, 2, 3), a[0].transform.localPosition);
        Near(Vector3.up * 90, a[1].transform.localEulerAngles);
        Near(Vector3.one * 2, a[2].transform.localScale);
    }

    [Fact]
    public void AnimationLoopTypes()
    {
        Scene.Build();
        var r = Vector3.right;
        var ping = Anim(PingPong, Data(Move, r)).animations[0];
        var back = Anim(ReturnToStart, Data(Move, r)).animations[0].transform;
        var turn = Anim(ReturnToStart, Data(Rotate, Vector3.up * 90)).animations[0];
        ping.delayOnFinish = .5f;
        turn.incremental = true;
        // After about a second each animation has finished one run: ping holds at r during its 0.5
        // s pause, and the ReturnToStart move is back at its start.
        Engine.Frames(62);
        Near(r, ping.transform.localPosition);
        Near(Vector3.zero, back.localPosition);
        // Half a second later ping is still paused at r, the ReturnToStart move is halfway through
        // its second run, and the incremental turn, now running 90 to 180, stands at 135.
        Engine.Frames(31);
        Near(r, ping.transform.localPosition);
        Near(r / 2, back.localPosition);
        Assert.Equal(135, turn.transform.localEulerAngles.y, 1);
        Engine.Frames(30);
        // Ping then returns over a second: r/2 after 30 frames and zero after 60.
        Near(r / 2, ping.transform.localPosition);
        Engine.Frames(30);
        Near(Vector3.zero, ping.transform.localPosition);
        Engine.Frames(126);
        Assert.Equal(45, turn.currentValue.y, 1); // 0..90 has become 360..450, modulo 360
        var finished = 0;
        ping.onAnimationFinished += () => finished++;
        // Resetting on the return leg restarts the run, and 30 frames are too few to finish it, so
        // the callback has not fired.
        ping.ResetAnimation(); // on the way back
        Engine.Frames(30);
        Assert.Equal(0, finished);
    }

    [Fact]
    public void AnimationDelaysDeltasAndSpaces()
    {
        Scene.Build();
        var parent = new GameObject("p").transform;
        parent.position = Vector3.right * 10;
        parent.localScale = Vector3.one * 2;
        var local = Data(Move, Vector3.up * 3, parent);
        local.transform.localPosition = Vector3.right;
        local.startValue = Vector3.up;
        local.useDestValueAsDelta = true;
        local.delayOnStart = .5f;
        var world = Data(Move, Vector3.up * 2, parent);
        var scale = Data(Scale, Vector3.one * 4, parent);
        scale.startValue = Vector3.one * 2;
        world.localSpace = scale.localSpace = false;
        world.useDestValueAsDelta = true;
        Anim(Once, local, world, scale);
        Engine.Frames(28);
        // Until the 0.5 s delay ends, at 28 frames, the object sits at the original (1, 0, 0) plus
        // the start value.
        Near(new Vector3(1, 1, 0), local.transform.localPosition, 1e-4f);
        Engine.Frames(100);
        // At the end it sits at (1, 0, 0) plus the destination taken as a delta, (0, 3, 0).
        Near(new Vector3(1, 3, 0), local.transform.localPosition);
        // In world space the second object rises from the parent's (10, 0, 0) by the delta to (10,
        // 2, 0), and a world scale of 4 under the parent's scale of 2 leaves a local scale of 2.
        Near(new Vector3(10, 2, 0), world.transform.position);
        Near(Vector3.one * 2, scale.transform.localScale);
    }

    [Fact]
    public void AnimationPhysicsModeUsesKinematicBody()
    {
        Scene.Build();
        var parent = new GameObject("p").transform;
        parent.rotation = Quaternion.Euler(0, 90, 0);
        parent.localScale = Vector3.one * 2;
        var move = Data(Move, Vector3.right, parent);
        var turn = Data(Rotate, Vector3.up * 40, parent);
        turn.transform = move.transform; // one body for both
        Anim(Once, move, turn).animatePhysics = true;
        var x = 0f;
        Engine.Frames(25);
        // The callback reads the local x during the next frame's fixed step, which Engine.Frame
        // then runs.
        GameManager.Instance.WaitForFixedUpdate(() => x = move.transform.localPosition.x);
        Engine.Frame();
        Assert.Equal(.5f, x, 2);
        Engine.Frames(30);
        Near(Vector3.right, move.transform.localPosition);
        // The world rotation adds the parent's 90 degrees to the animated 40, giving 130 about y.
        Near(Vector3.up * 130, turn.transform.eulerAngles);
        var body = move.transform.GetComponent<Rigidbody>();
        // Physics mode has given the animated object a Rigidbody that is kinematic and ignores
        // gravity.
        Assert.True(body.isKinematic && !body.useGravity);
    }

    [Fact]
    public void AnimationStepCallbacksFireOnceWithIndex()
    {
        Scene.Build();
        var second = Data(Move, Vector3.right);
        second.delayOnStart = .25f;
        var anim = Anim(Once, Data(Move, Vector3.right), second);
        var log = new List<int>();
        anim.OnAnimationStep(.5f, i => log.Add(i));
        anim.OnAnimationStep(.5f, i => log.Add(10 + i));
        anim.OnAnimationStep(1, i => log.Add(20 + i));
        Engine.Frames(32);
        // At 32 frames the first entry has passed halfway, so both 0.5 callbacks fire with its
        // index 0; the second entry, delayed 0.25 s, has not.
        Assert.Equal(new[] { 0, 10 }, log);
        Engine.Frames(100);
        // The second entry reaches halfway at about 45 frames, before either entry ends at about
        // 60 or later, so 1 and 11 come before 20 and 21, and each callback fires once per entry.
        Assert.Equal(new[] { 0, 10, 1, 11, 20, 21 }, log);
    }

    [Fact]
    public void ShakeTimedWithCallback()
    {
        var scene = Scene.Build();
        var cam = scene.player.GetComponentInChildren<Shake>();
        var rest = cam.transform.localPosition;
        var done = 0;
        cam.ShakeTrigger(.5f, .1f, () => done++);
        Engine.Frame();
        Assert.True(cam.IsActive);
        // In each shaking frame the offset from rest has exactly the intensity as its length, 0.1
        // here.
        Assert.Equal(.1f, (cam.transform.localPosition - rest).magnitude, 4);
        Engine.Frames(25);
        Assert.Equal(0, done);
        Engine.Frames(10);
        // The half-second shake ends between 26 and 36 frames, calls back once and puts the camera
        // back at rest.
        Assert.True(done == 1 && !cam.IsActive);
        Near(rest, cam.transform.localPosition, 1e-5f);
    }

    [Fact]
    public void ShakeKeepsRestPosition()
    {
        Scene.Build();
        var shake = Add<Shake>(new GameObject("s"), s => s.transform.localPosition = new Vector3(1, 2, 3));
        var rest = shake.transform.localPosition;
        float Off() => (shake.transform.localPosition - rest).magnitude;
        // With one argument, 0.2 is the intensity and the shake has no end: it is still active 120
        // frames after the later retrigger, until StopShaking.
        shake.ShakeTrigger(.2f);
        Engine.Frames(3);
        shake.ShakeTrigger(.1f, .3f);
        Engine.Frame();
        // Retriggering mid-shake with intensity 0.3 still measures from the original rest, not
        // from the shaken position.
        Assert.Equal(.3f, Off(), 4);
        shake.UpdateIntensity(.05f);
        Engine.Frames(2);
        Assert.Equal(.05f, Off(), 4);
        shake.ShakeTrigger(.2f);
        Engine.Frames(120);
        Assert.True(shake.IsActive);
        shake.StopShaking();
        Assert.True(!shake.IsActive && Off() < 1e-5f);
        shake.transform.localPosition = rest = Vector3.zero;
        shake.ShakeTrigger(.2f);
        Engine.Frame();
        // After the rest is moved to zero, a new shake measures from the new rest.
        Assert.Equal(.2f, Off(), 4);
    }

    [Fact]
    public void ColliderListenerHearsChildren()
    {
        Scene.Build();
        var body = new GameObject("body");
        var hand = new GameObject("hand");
        hand.transform.SetParent(body.transform);
        hand.AddComponent<Collider>();
        var wall = new GameObject("wall").AddComponent<Collider>();
        var listener = body.AddComponent<ColliderListener>();
        Collision hit = null;
        Collider entered = null;
        listener.onCollisionEnter += c => hit = c;
        listener.onTriggerEnter += c => entered = c;
        var col = new Collision(wall, Vector3.back, Vector3.zero);
        // The collider is on a child, yet the listener on the parent receives the child's
        // collision and trigger messages with the same objects.
        hand.SendMessage("OnCollisionEnter", col);
        hand.SendMessage("OnTriggerEnter", wall);
        Assert.Same(col, hit);
        Assert.Same(wall, entered);
    }

    [Fact]
    public void GameManagerEventsAndWaits()
    {
        Scene.Build();
        var gm = GameManager.Instance;
        int fixedUpdates = 0, updates = 0, lateUpdates = 0;
        gm.onFixedUpdate += () => fixedUpdates++;
        gm.onUpdate += () => updates++;
        gm.onLateUpdate += () => lateUpdates++;
        string afterFixed = null, atEnd = null, afterSeconds = null;
        // Each callback records the counters at the moment it runs, which shows where in the frame
        // it ran.
        gm.WaitForFixedUpdate(() => afterFixed = $"{fixedUpdates} {updates}");
        gm.WaitForEndOfFrame(() => atEnd = $"{updates} {lateUpdates}");
        gm.WaitForSeconds(.1f, () => afterSeconds = $"{updates}");
        Engine.Frame();
        Assert.Equal("1 0", afterFixed); // in the fixed step, before the update
        Assert.Equal("1 1", atEnd); // after the late update
        Engine.Frames(5);
        Assert.Equal("6", afterSeconds); // 0.1 s at 60 frames a second
    }

    [Fact]
    public void GameManagerUpdateLoopsAndFixedStep()
    {
        Scene.Build();
        var gm = GameManager.Instance;
        var times = new List<float>();
        var calls = 0;
        // The callback gets the elapsed time each frame: 1/60 in the first, then 2/60 capped to
        // 0.025 in the second, after which it stops.
        gm.UpdateForSeconds(.025f, t => times.Add(t));
        // ++calls < 0 is false at once, so UpdateWhile calls its function exactly once and stops.
        gm.StartCoroutine(gm.UpdateWhile(t => ++calls < 0));
        Assert.Equal(0, calls + times.Count);
        Engine.Frames(5);
        Assert.Equal(new[] { 1 / 60f, .025f }, times);
        Assert.Equal(1, calls);
        Time.timeScale = .5f;
        Engine.Frame();
        // The fixed step scales with time: 0.01 at a time scale of 0.5 and 0.02 at 1.
        Assert.Equal(.01f, Time.fixedDeltaTime, 6);
        Time.timeScale = 1;
        Engine.Frame();
        Assert.Equal(.02f, Time.fixedDeltaTime, 6);
    }

    [Fact]
    public void ExtensionsAsCalled()
    {
        Near(Vector3.right, Vector3.forward.Rotate(90, Vector3.up), 1e-5f);
        // EqualTo tells 1 from 1.001, and GreaterThan is strict.
        Assert.True(1f.EqualTo(1f) && !1f.EqualTo(1.001f) && 2f.GreaterThan(1f) && !1f.GreaterThan(1f));
        Random.InitState(5);
        var items = new List<string> { "a", "b", "c" };
        // With seed 5, 100 picks from three items return each of them at least once.
        Assert.Equal(items, Enumerable.Range(0, 100).Select(_ => items.RandomItem()).Distinct().OrderBy(x => x));
    }

    [Fact]
    public void ExtensionEdgeCases()
    {
        var canvas = new GameObject("c").AddComponent<Canvas>();
        canvas.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 400);
        // Before the render mode is changed, this conversion gives zero.
        Assert.Equal(Vector2.zero, new Vector2(750, 125).ScreenToCanvasPosition(canvas));
        canvas.renderMode = RenderMode.ScreenSpaceCamera;
        Screen.width = 1000;
        Screen.height = 500;
        try
        {
            // On a 1000 × 500 screen the point is 250 right of and 125 below the centre; scaled to
            // the 800 × 400 canvas by 0.8 this gives (200, −100).
            Assert.Equal(new Vector2(200, -100), new Vector2(750, 125).ScreenToCanvasPosition(canvas));
        }
        finally
        {
            // Restored in the finally, so later tests see the usual 1080 × 1920 screen.
            Screen.width = 1080;
            Screen.height = 1920;
        }
        Near(Vector3.up, new Vector2(1, 0).Rotate(90), 1e-5f);
        // Projecting (3, 4, 0) onto the x axis keeps (3, 0, 0), whatever the axis length.
        Near(Vector3.right * 3, ConversionExtentions.ProjectedVector(new Vector3(3, 4, 0), Vector3.right * 2), 1e-5f);
        // LessThan counts equal values as less, unlike GreaterThan.
        Assert.True(1f.LessThan(1f) && !2f.LessThan(1f));
        Random.InitState(7);
        var list = Enumerable.Range(10, 6).ToList();
        // Shuffle reorders the list in place and returns, for each new position, the original
        // index of the element now there, so list[k] equals 10 + map[k].
        var map = list.Shuffle();
        Assert.NotEqual(Enumerable.Range(10, 6), list);
        Assert.Equal(list, map.Select(i => 10 + i));
        // LastItem returns the map's last entry, the original index of the element now at position
        // 5.
        Assert.Equal(10 + map.LastItem(), list[5]);
    }
}
