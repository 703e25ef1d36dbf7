/*
 * Drives one Animator float parameter across a single state's playback. OnStateEnter reads the
 * current value and picks a start and an end value, OnStateUpdate lerps between them by normalized
 * time, and OnStateExit writes the end value. When neither flag applies, the start and end are
 * both the value read on entry, so the parameter is held steady.
 */
using UnityEngine;

// Scrubs a float Animator parameter over time alongside its own clip
public class AnimatorFloatParameterInterpolation : StateMachineBehaviour
{
    public string parameterName;
    public bool decreaseWhenUp;
    public bool increaseWhenDown;
    private bool toDecrease = false;
    private bool toIncrease = false;

    float val0 = 0;
    float val1 = 0;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        val0 = animator.GetFloat(parameterName);

        val1 = val0;

        if ((decreaseWhenUp) && (val0 > 0))
            toDecrease = true;
        else
            toDecrease = false;

        if (increaseWhenDown && val0 < 1)
            toIncrease = true;
        else
            toIncrease = false;

        // Decrease wins when both flags apply. For example, a value of 0.5 with both flags set
        // sweeps from 1 to 0.
        if (toDecrease)
        {
            val0 = 1;
            val1 = 0;
        }
        else
        {
            if (toIncrease)
            {
                val0 = 0;
                val1 = 1;
            }
        }
    }

    override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Mathf.Lerp clamps its t to 0..1, so once a looping state passes normalized time 1, the
        // value stays at val1.
        animator.SetFloat(parameterName, Mathf.Lerp(val0, val1, stateInfo.normalizedTime));
    }

    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.SetFloat(parameterName, val1);
    }
}
