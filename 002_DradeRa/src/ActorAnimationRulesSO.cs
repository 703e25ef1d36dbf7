using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The animator commands a champion runs for each gameplay event, and the ones it runs every
/// frame; ActorAnimatorRules plays them.
/// </summary>
[CreateAssetMenu(fileName = "ActorAnimationRules", menuName = "ScriptableObjects/Actors/ActorAnimationRules")]
public class ActorAnimationRulesSO : ScriptableObject
{
    [Serializable]
    public class EventRule
    {
        public AnimationEventType eventType;
        [SerializeReference, SubclassSelector] public List<IAnimatorCommand> commands = new();
    }

    [SerializeField] private List<EventRule> _eventRules = new();
    [SerializeReference, SubclassSelector] private List<IAnimatorCommand> _perFrameCommands = new();

    public IReadOnlyList<IAnimatorCommand> PerFrameCommands => _perFrameCommands;

    /// <summary>
    /// The commands of the first rule for the event, or null when no rule lists it.
    /// </summary>
    public IReadOnlyList<IAnimatorCommand> GetCommands(AnimationEventType animationEvent)
    {
        for (int i = 0; i < _eventRules.Count; i++)
        {
            if (_eventRules[i] != null && _eventRules[i].eventType == animationEvent)
            {
                return _eventRules[i].commands;
            }
        }
        return null;
    }
}
