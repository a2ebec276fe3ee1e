/*
 * Shared base for the character's movement styles: each subclass starts and ends its own style,
 * while the base cross-fades Animator layers and writes the Forward parameter. AnimController
 * reads isReady, forward and endDuration to time its switches.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public abstract class AnimationBase : MonoBehaviour
{
    [System.NonSerialized]
    public Animator anim;

    public MoveType moveType;

    public float startDuration;

    public float endDuration;

    public float moveSpeed;

    public float forward;

    public int layerIndex;

    public bool isReady;

    /// <summary>
    /// Number of Animator layers ChangeAnim scans; it is not serialized, so it stays 4.
    /// </summary>
    [System.NonSerialized]
    public int totalIndexCount = 4;

    public abstract void StartAnim();

    public abstract void EndAnim();

    public void Awake()
    {
        anim = GetComponent<Animator>();
        anim.applyRootMotion = true;
    }

    public IEnumerator ChangeAnim()
    {
        // Takes the first other layer at exactly full weight; if there is none, the new layer gets
        // full weight at once.
        int oldLayerIndex = -1;
        for (int i = 0; i < totalIndexCount; i++)
        {
            if (anim.GetLayerWeight(i) == 1 && i != layerIndex)
            {
                oldLayerIndex = i;
                break;
            }
        }
        if (oldLayerIndex == -1)
        {
            anim.SetLayerWeight(layerIndex, 1f);
            yield break;
        }

        // Cross-fades over half a second at 2 per second, so at 60 fps each frame adds about 0.033
        // and the fade takes roughly 30 frames before both weights are set exactly.
        float animTime = .5f, animWeight = 0f, perSecondWeight = 1f / animTime;

        while (animTime > 0)
        {
            anim.SetLayerWeight(layerIndex, animWeight);
            anim.SetLayerWeight(oldLayerIndex, 1 - animWeight);
            animWeight += perSecondWeight * Time.deltaTime;
            animTime -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        anim.SetLayerWeight(layerIndex, 1);
        anim.SetLayerWeight(oldLayerIndex, 0);
    }

    public virtual void Move()
    {
        forward = 1f;
        anim.SetFloat("Forward", forward);
    }

    public virtual void Stop()
    {
        forward = 0f;
        anim.SetFloat("Forward", forward);
    }
}
