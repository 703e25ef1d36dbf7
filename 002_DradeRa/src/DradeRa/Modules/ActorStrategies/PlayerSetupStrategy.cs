using DradeRa;
using UnityEngine;

namespace DradeRa.Modules.ActorStrategies
{
    /// <summary>
    /// Base for strategies that are tied to the player.
    /// </summary>
    public abstract class PlayerSetupStrategy : ActorSetupStrategy
    {
    }
}
