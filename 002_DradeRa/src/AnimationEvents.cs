/*
 * Receives animation-event calls and forwards attack spawning and destruction to the Actor on this
 * object or a parent, doing nothing when none was found.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
	private Actor _actor;
	private void Awake()
	{
		_actor = GetComponentInParent<Actor>();

		if(!_actor)
        {
			Debug.LogWarning(">>>AnimationEvents: Didnt find an actor on Parents");
        }
			
	}

	public void Attack()
    {
		if (_actor)
			_actor.SpawnAttack();
	}

	public void DestroyGameObject()
    {
		if (_actor)
			_actor.DestroyGameObject();
	}
}
