/*
 * Counts lives for a run. It starts from the configured value and subscribes to the blackboard's
 * OnMistake event. Each mistake removes one life and republishes the count; when lives run out, it
 * ends the training through the brain runner. Optionally, the player's health is scaled to the
 * share of lives left. The subscription is removed at the end of the run.
 */
using UnityEngine;

namespace DradeRa.Modules
{
    [CreateAssetMenu(menuName = "Training/Modules/Logic/Lives Tracker", fileName = "LivesTModule")]
    [ModuleInfo("Logic", "Lives / Survival End Condition", "Tracks the player's lives. Listens for OnMistake events and reduces lives, ending the training when they reach 0.")]
    public class LivesTModule : LogicTModule
    {
        [UserEditable("Lives", Min = 1, Max = 10)]
        [BrainValue("Starting Lives")]
        public IntLogaritmic startingLives = new IntLogaritmic(3);

        [BlackboardPublish("Current Lives")]
        private int _currentLives;

        [BrainValue("Sync Player Health")]
        public bool syncPlayerHealth = false;

        private int _maxLives;

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
            _maxLives = startingLives.GetValue();
            _currentLives = _maxLives;
            Publish("_currentLives", _currentLives);

            if (Blackboard != null)
            {
                Blackboard.RegisterEvent("OnMistake", HandleMistake);
            }
        }

        public void HandleMistake()
        {
            // Mistakes after the last life are ignored, so lives never go negative and EndTraining
            // is not called again.
            if (_currentLives <= 0) return;
            
            _currentLives--;
            Publish("_currentLives", _currentLives);

            if (syncPlayerHealth)
            {
                SyncPlayerHealth();
            }

            if (_currentLives <= 0)
            {
                BrainRunner.EndTraining();
            }
        }

        private void SyncPlayerHealth()
        {
            ChampionController player = MobaTrainingParent.GetChampionPlayer();
            if (player == null) return;

            // With max health 600 and 2 of 3 lives left, health becomes 600 * 2 / 3 = 400.
            player.SetHealth(player.GetMaxHealth() * _currentLives / _maxLives);
        }

        public override void OnTrainingEnd()
        {
            if (Blackboard != null)
            {
                Blackboard.UnregisterEvent("OnMistake", HandleMistake);
            }
            base.OnTrainingEnd();
        }
    }
}
