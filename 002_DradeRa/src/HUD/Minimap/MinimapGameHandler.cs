/*
 * Connects the IMinimapGame component on the same object to the static training start and end
 * events, so training start calls StartGame and training end calls FinishGame, and removes both
 * handlers in OnDestroy. Without such a component it logs an error and subscribes nothing.
 */
using UnityEngine;
using UnityEngine.Events;

namespace HUD.Minimap
{
    public class MinimapGameHandler : MonoBehaviour
    {
        private TrainingParent _training;
        private IMinimapGame _game;

        private void Awake()
        {
            _game = GetComponent<IMinimapGame>();

            if (_game == null)
            {
                Debug.LogError(">>>Minimap Game Not found. Aborting Minimap Game");
                return;
            }

            _training = FindObjectOfType<TrainingParent>();

            if (_training == null)
            {
                Debug.LogError("Training Parent not found.");
            }
            
            // The events are static, so these subscriptions outlive this object unless OnDestroy
            // removes them.
            TrainingParent.StaticOnTrainingStart += _game.StartGame;
            TrainingParent.StaticOnTrainingEnd += _game.FinishGame;
        }

        private void OnDestroy()
        {
            TrainingParent.StaticOnTrainingStart -= _game.StartGame;
            TrainingParent.StaticOnTrainingEnd -= _game.FinishGame;
        }
    }
}
