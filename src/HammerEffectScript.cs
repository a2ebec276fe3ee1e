/*
 * Plays a hammer impact effect. When the attached AnimationScript invokes the two registered step
 * callbacks, the wave or crack sprite at the given index starts animating, and the camera shakes
 * if this hammer's stage is the current one. Each sprite has a progress value, -1 while idle,
 * which Update advances from 0 to 1 and then leaves at 1 until the next callback restarts it.
 */
using System.Collections.Generic;
using UnityEngine;
using ToolScripts;

public class HammerEffectScript : MonoBehaviour
{
    public List<SpriteRenderer> waveSprites;
    public List<SpriteRenderer> crackSprites;

    private readonly List<float> _waveSpritesAnimSteps = new List<float>();
    private readonly List<float> _crackSpritesAnimSteps = new List<float>();

    private float _defaultScale;
    private float _destScale;
    private AnimationScript _animationScript;
    private StageScript _stageScript;

    void Awake()
    {
        _waveSpritesAnimSteps.Clear();
        for (var i = 0; i < waveSprites.Count; i++)
        {
            // The crack list is filled in the same loop, one entry per wave sprite.
            _waveSpritesAnimSteps.Add(-1); //negative means doesn't animating
            _crackSpritesAnimSteps.Add(-1); //negative means doesn't animating
        }

        // Needs at least one wave sprite; waves grow from this scale to double it.
        _defaultScale = waveSprites[0].transform.localScale.x;
        _destScale = _defaultScale * 2;
        _animationScript = GetComponent<AnimationScript>();
        _stageScript = GetComponentInParent<StageScript>();
        //animation register
        _animationScript.OnAnimationStep(.09f,
            (index) =>
            {
                _waveSpritesAnimSteps[index] = 0;
                if (_stageScript == LevelManager.Instance.CurrentStage)
                {
                    GamePlayManager.Instance.ShakeCamera(0.2f, .1f);
                }
            });
        _animationScript.OnAnimationStep(.2f,
            (index) =>
            {
                _crackSpritesAnimSteps[index] = 0;
            });
    }

    void Update()
    {
        UpdateWaveSprites();
        UpdateCrackSprites();
    }

    void UpdateWaveSprites()
    {
        for (var i = 0; i < waveSprites.Count; i++)
        {
            var step = _waveSpritesAnimSteps[i];
            if (step < 0) continue;
            if (step >= 1) continue;
            // Advancing 2 per second, a wave finishes in 0.5 s as it grows and fades from opaque
            // to clear.
            step = Mathf.Clamp(step + Time.deltaTime * 2, 0, 1);
            var sprite = waveSprites[i];
            sprite.transform.localScale = Vector3.one * Mathf.Lerp(_defaultScale, _destScale, step);
            var color = Color.white;
            color.a = Mathf.Lerp(1, 0, step);
            sprite.color = color;
            _waveSpritesAnimSteps[i] = step;
        }
    }

    void UpdateCrackSprites()
    {
        for (var i = 0; i < waveSprites.Count; i++)
        {
            var step = _crackSpritesAnimSteps[i];
            if (step < 0) continue;
            if (step >= 1) continue;
            // At 0.75 per second a crack takes about 1.33 s. Its alpha runs from 2 down to 0 and
            // is 1 at step 0.5.
            step = Mathf.Clamp(step + Time.deltaTime * .75f, 0, 1);
            var sprite = crackSprites[i];
            var color = Color.white;
            color.a = 1 + Mathf.Lerp(1, -1, step);
            sprite.color = color;
            _crackSpritesAnimSteps[i] = step;
        }
    }
}
