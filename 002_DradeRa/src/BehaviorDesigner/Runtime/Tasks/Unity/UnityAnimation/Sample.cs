#if !UNITY_FLASH
using UnityEngine;

namespace BehaviorDesigner.Runtime.Tasks.Unity.UnityAnimation
{
	[TaskDescription("Samples animations at the current state. Returns Success.")]
	[TaskCategory("Unity/Animation")]
	public class Sample : Action
	{
		[Tooltip("The GameObject that the task operates on. If null the task GameObject is used.")]
		public SharedGameObject targetGameObject;
		private Animation animation;
		private GameObject prevGameObject;

		public override void OnStart()
		{
			var currentGameObject = GetDefaultGameObject(targetGameObject.Value);
			if (currentGameObject != prevGameObject) {
				animation = currentGameObject.GetComponent<Animation>();
				prevGameObject = currentGameObject;
			}
		}

		public override TaskStatus OnUpdate()
		{
			if (animation == null) {
				Debug.LogWarning("Animation is null");
				return TaskStatus.Failure;
			}

			animation.Sample();

			return TaskStatus.Success;
		}

		public override void OnReset()
		{
			targetGameObject = null;
		}
	}
}
#endif
