/*
 * Checks a priority, outputs the chosen target and reports an attacker Type. The language requires
 * the out parameter to be assigned even when the check returns false.
 */
using System;

public interface IMinionPriority
{
    bool CheckPriority(out Actor target);
    Type GetAttackerType();
}
