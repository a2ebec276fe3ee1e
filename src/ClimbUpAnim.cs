/*
 * Up-climb style: it sets the IsUpClimb flag and waits startDuration before reporting ready. On
 * ending it plays root motion for endDuration, then glides to the stage's recalculated position.
 */
using System.Collections;
using UnityEngine;

public class ClimbUpAnim : AnimationBase
{
    bool applyRootMotion;

    /// <summary>
    /// Unlike the forward climb, this does not enable root motion while starting.
    /// </summary>
    public override void StartAnim()
    {
        isReady = false;
        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());

        anim.SetBool("IsUpClimb", true);
     
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(startDuration);
        isReady = true;
    }

    public override void EndAnim()
    {
        isReady = false;
        anim.SetBool("IsUpClimb", false);
        Stop();

        StartCoroutine(WaitFinish());
    }

    IEnumerator WaitFinish()
    {
        applyRootMotion = true;
        yield return new WaitForSeconds(endDuration);
        applyRootMotion = false;

        var nextPosition = LevelManager.Instance.CurrentStage.ReCalculateCurrentPosition(transform.position);

        StartCoroutine(NextPosition(nextPosition));
    }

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

    IEnumerator NextPosition(Vector3 nextPosition)
    {
        // Glides for 0.2 s with factor deltaTime * 5; at 60 fps each frame closes about 8% of the
        // gap, so roughly 35% of the gap remains when the timer runs out.
        var timer = 0.2f;
        while (timer > 0)
        {
            transform.position = Vector3.Lerp(transform.position, nextPosition, Time.deltaTime * 5);
            timer -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
    }
}
