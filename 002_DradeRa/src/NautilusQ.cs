/*
 * Skillshot ability whose Start only calls the AbilitySkillshot base.
 */
using UnityEngine;

public class NautilusQ : AbilitySkillshot
{
  protected override void Start()
  {
    base.Start();
  }
}
