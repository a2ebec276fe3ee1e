/*
 * Run style that reports ready after startDuration and keeps the base Move and Stop, so Forward
 * jumps straight between 0 and 1.
 */
using System.Collections;
using UnityEngine;

public class UnbalancedRunAnim : AnimationBase
{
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
        Stop();
    }
}
