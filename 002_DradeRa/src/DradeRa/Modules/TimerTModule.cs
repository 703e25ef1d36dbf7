using System;
using UnityEngine;

namespace DradeRa.Modules
{
    [CreateAssetMenu(menuName = "Training/Modules/Logic/Timer T Module", fileName = "TimerTModule")]
    [ModuleInfo("Logic", "Timer / Time Limit", "Counts the training time down, shows it on the HUD timer and ends the training when it runs out.")]
    public class TimerTModule : LogicTModule
    {
        [UserEditable("Duration (s)", Min = 5, Max = 600)]
        [BrainValue("Training Duration", "Training duration in seconds")]
        public float trainingDuration = 60f;

        [BlackboardPublish("TimeLeft")]
        private int _secondsLeft;

        private float _timeLeft;
        private bool _finished;
        private HUDController _hud;

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
            _hud = FindObjectOfType<HUDController>();
            ResetTimer();
        }

        public override void OnRestart()
        {
            base.OnRestart();
            ResetTimer();
        }

        public override void Tick(float dt)
        {
            base.Tick(dt);
            if (_finished) return;

            _timeLeft = Mathf.Max(0f, _timeLeft - dt);
            // The HUD and the blackboard only hear whole seconds, rounded up so 0 shows at the end.
            int seconds = Mathf.CeilToInt(_timeLeft);
            if (seconds != _secondsLeft) SetSecondsLeft(seconds);

            if (_timeLeft <= 0f)
            {
                _finished = true;
                BrainRunner.EndTraining();
            }
        }

        private void ResetTimer()
        {
            _timeLeft = Mathf.Max(0f, trainingDuration);
            _finished = false;
            SetSecondsLeft(Mathf.CeilToInt(_timeLeft));
        }

        private void SetSecondsLeft(int seconds)
        {
            _secondsLeft = seconds;
            Publish("_secondsLeft", _secondsLeft);
            if (_hud != null)
                _hud.UpdateParameter(ScoreType.Timer, TimeSpan.FromSeconds(seconds).ToString(@"mm\:ss"));
        }
    }
}
