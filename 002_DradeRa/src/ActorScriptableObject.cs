/*
 * Wraps one serialized ActorSO in an editor-created asset and returns that same instance on
 * request.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ActorDefinition", menuName = "ScriptableObjects/ActorDefinition", order = 0)]
public class ActorScriptableObject : ScriptableObject
{
	[SerializeField]
	private ActorSO _actorSO;

	public ActorSO GetActorSO() {
		return _actorSO;
	}
}
