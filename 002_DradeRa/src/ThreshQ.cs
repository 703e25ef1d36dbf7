/*
 * Skillshot ability with no behaviour beyond AbilitySkillshot.
 */
using UnityEngine;

public class ThreshQ : AbilitySkillshot
{
}
