/*
 * Forward-climb style: it sets the IsForwardClimb Animator flag and applies the Animator's root
 * motion only during the startDuration and endDuration windows, then snaps the character to the
 * position the current stage recalculates.
 */
using System.Collections;
using UnityEngine;

public class ClimbForwardAnim : AnimationBase
{
    bool applyRootMotion;

    public override void StartAnim()
    {
        isReady = false;

        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());
        anim.SetBool("IsForwardClimb", true);
        applyRootMotion = true;
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(startDuration);
        isReady = true;
        applyRootMotion = false;

        transform.position = LevelManager.Instance.CurrentStage.ReCalculateCurrentPosition(transform.position);
    }

    public override void EndAnim()
    {
        isReady = false;
        anim.SetBool("IsForwardClimb", false);
        Stop();

        StartCoroutine(WaitFinish());
    }

    IEnumerator WaitFinish()
    {
        applyRootMotion = true;
        yield return new WaitForSeconds(endDuration);
        applyRootMotion = false;

        transform.position = LevelManager.Instance.CurrentStage.ReCalculateCurrentPosition(transform.position);
    }

    /// <summary>
    /// Implementing this callback takes root motion away from the Animator; it is applied here only
    /// while the flag is set and this layer's current state is tagged Motion.
    /// </summary>
    void OnAnimatorMove()
    {
        if (!applyRootMotion)
        {
            return;
        }

        if (anim.GetCurrentAnimatorStateInfo(layerIndex).IsTag("Motion"))
        {
            anim.ApplyBuiltinRootMotion();
        }
    }
}
