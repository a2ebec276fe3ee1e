/*
 * Run style whose Forward value ramps by runAnimSmoothness on each Move or Stop call, clamped to
 * 0..1.
 */
using System.Collections;
using UnityEngine;

public class RunAnim : AnimationBase
{
    public float runAnimSmoothness;

    public override void StartAnim()
    {
        isReady = false;
        
        StartCoroutine(ChangeAnim());
        StartCoroutine(WaitStart());
    }

    IEnumerator WaitStart()
    {
        yield return new WaitForSeconds(startDuration);
        isReady = true;
    }

    public override void EndAnim()
    {
        isReady = false;
        // Ending uses the base Stop, which drops Forward to 0 at once instead of ramping.
        base.Stop();
    }

    public override void Move()
    {
        // With a smoothness of 0.05, twenty calls take Forward from 0 to 1; AnimController calls
        // Stop every frame while stopping, so the ramp down runs per frame.
        forward += runAnimSmoothness;
        forward = Mathf.Clamp01(forward);
        anim.SetFloat("Forward", forward);
    }

    public override void Stop()
    {
        forward -= runAnimSmoothness;
        forward = Mathf.Clamp01(forward);
        anim.SetFloat("Forward", forward);
    }

}
