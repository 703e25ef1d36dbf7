/*
 * Counts training rounds and runs the pause between them. A reset request through the Call To
 * Reset event starts a countdown of resetWaitTime. Tick runs the countdown down, lets Space skip
 * it, then advances the round. Before the last round it republishes the round meter and asks the
 * runner to restart training. On reaching roundAmount it ends training when endGameOnLastRound is
 * set. Remaining time, round number and meter are published to the blackboard as they change.
 */
using DradeRa.Modules;
using UnityEngine;

namespace DradeRa
{
    [CreateAssetMenu(menuName = "Training/Training Module/Create RoundsTModule", fileName = "RoundsTModule")]
    [ModuleInfo("Logic", "Rounds", description: "Round management module.")]
    public sealed class RoundsTModule : LogicTModule
    {
       
        [UserEditable("Round Amount", Min = 1, Max = 10)]
        [BrainValue("Round Amount")][SerializeField] int roundAmount = 3;
        public bool endGameOnLastRound = true;
        [SerializeField][BrainValue("Reset Wait Time")] float resetWaitTime = 2f;
        
        bool resetting;
        
        [BlackboardPublish("RemainingTime")]
        private float _remainingTime = 0;
        [BlackboardPublish("Current Round")]
        int _currentRound = 0;
        [BlackboardPublish("Visual Round Meter")]
        string _roundMeter = "";
        
        public override void Initialize(DradeRa brain, DradeRaRunner runner, int moduleIndex, string contextPath = null, string fieldNamePrefix = null)
        {
            base.Initialize(brain, runner, moduleIndex, contextPath, fieldNamePrefix);
            // Wires the HUD so its countdown overlay stops when its own countdown ends; a
            // HUDController must exist in the scene for this lookup to return one.
            FindObjectOfType<HUDController>().OnCountdownEnd += FindObjectOfType<HUDController>().StopCountdown;
            // The meter is one-based: with roundAmount 3 it starts as 1/3.
            _roundMeter = (1).ToString() + "/" + roundAmount.ToString();
            Publish("Visual Round Meter", _roundMeter);
        }

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();
        }

        [BlackboardEvent("Call To Reset")]
        public void ResetRound()
        {
            // Initialize the reset round timer
            if (!resetting)
            {
                // The flag makes repeated reset requests do nothing until the current countdown
                // finishes.
                resetting = true;
                _remainingTime = resetWaitTime;

                // Show countdown overlay between rounds (not after the last round)
                if (_currentRound + 1 < roundAmount)
                {
                    // Shown only when another round follows: with roundAmount 3, rounds 0 and 1
                    // show it and round 2 does not. The cast truncates, so a wait of 2.5 seconds
                    // shows 2.
                    FindObjectOfType<HUDController>().ShowCountdown((int)resetWaitTime);
                }
            }
        }
        
        public override void Tick(float dt)
        {
            base.Tick(dt);
            
            // If resetting, allow player to skip the wait
            if (resetting)
            {
                _remainingTime -= dt;
                
                // Player can skip with Space key
                if (Input.GetKeyDown(KeyCode.Space)) 
                { 
                    _remainingTime = 0f; 
                }
                
                Publish("RemainingTime", _remainingTime);
                
                // If the last round finishes without endGameOnLastRound, neither branch below
                // restarts anything, and the module waits for another reset request.
                if (_remainingTime <= 0)
                {
                    // Handle resetting
                    resetting = false;
                    _currentRound++;
                    Publish("Current Round", _currentRound);
                    
                    // End if reaching round amount
                    if (_currentRound >= roundAmount)
                    {
                        if (BrainRunner != null && endGameOnLastRound)
                        {
                            BrainRunner.EndTraining();
                        }
                    }
                    else
                    {
                        if (BrainRunner != null)
                        {
                            // Example: finishing round 0 sets _currentRound to 1, so the meter
                            // reads 2/3.
                            _roundMeter = (_currentRound + 1).ToString() + "/" + roundAmount.ToString();
                            Publish("Visual Round Meter", _roundMeter);
                            BrainRunner.OnTrainingRestart();
                        }
                    }
                }
            }
        }

        public override void OnTrainingEnd()
        {
            base.OnTrainingEnd();
        }
    }
}
