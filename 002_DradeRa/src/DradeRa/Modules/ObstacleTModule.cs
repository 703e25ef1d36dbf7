/*
 * Spawns one named obstacle through the map obstacle manager at the chosen lane and side, ignoring
 * the position and rotation it is handed. After spawning, it can switch the environment to a
 * chosen playable-area navmesh and remove bushes. Restart is overridden with an empty body.
 */
using DradeRa.Modules;
using UnityEngine;

namespace DradeRa.Modules
{
    [CreateAssetMenu(menuName = "Training/Modules/Obstacle Module", fileName = "ObstacleTModule")]
    [ModuleInfo("Environment")]
    public class ObstacleTModule : EntityTModule
    {
        [SerializeField]
        [BrainValue("Playable Area")]
        [Tooltip("The Playable Area NavMesh to use (e.g., MID_SQUARE prevents phasing through the mid square).")]
        private MicrogameEnvironmentSetter.PlayableArea _playableArea;

        [SerializeField]
        [Tooltip("If true, removes bushes from the active environment.")]
        [BrainValue("Disable Bushes")]
        private bool _disableBushes = false;

        [SerializeField]
        [BrainValue("Lane", "which lane the obstacles spawn at")]
        private Lane _lane = Lane.Mid;
        [SerializeField]
        [BrainValue]
        private MapSide _side = MapSide.None;
        [SerializeField]
        [BrainValue]
        [ObstacleDropdown]
        private string _obstacleName = "Circle";

        /// <summary>
        /// Unity calls Reset when the asset is created or reset in the editor, so new assets start
        /// with spawnOnStart turned on.
        /// </summary>
        private void Reset()
        {
            spawnOnStart = true;
        }

        protected override GameObject CreateEntityInstance(Vector3 position, Quaternion rotation)
        {
            GameObject entity = MobaMapObstaclesManager.InstantiateObstacle(_lane, _side, _obstacleName);
            if (entity == null)
            {
                Debug.LogWarning($"[ObstacleTModule] Failed to create obstacle '{_obstacleName}' on {_lane}/{_side}");
                return null;
            }
            return entity;
        }

        protected override void OnAfterSpawn(GameObject entity)
        {
            // Bush removal sits inside this check, so it only happens when the setter exists and a
            // playable area other than NONE is chosen.
            if (MicrogameEnvironmentSetter.Instance != null && _playableArea != MicrogameEnvironmentSetter.PlayableArea.NONE)
            {
                MicrogameEnvironmentSetter.Instance.SetNavMesh(_playableArea);

                if (_disableBushes)
                {
                    MicrogameEnvironmentSetter.Instance.DisableBushes();
                }
            }
        }

        public override void OnRestart()
        {
        }
    }
}
