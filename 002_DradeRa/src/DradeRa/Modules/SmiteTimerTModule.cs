/*
 * Times how quickly the player casts after the measured entity's health falls to or below the
 * current smite threshold, over three rounds with one threshold each. Blackboard watches resolve
 * the entity, the player and the enemy, and the player's and enemy's summoner spell casts drive
 * OnSmite and EnemySmite. Tick opens a timing window; a player cast then closes it with a reaction
 * time, or with a failure if it came early, and an enemy cast inside the window counts as stolen.
 * The measure, toRestart and timer fields carry this state between calls, and OnRestart moves to
 * the next round and re-runs the start logic.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using DradeRa.Runtime;
using DradeRa.Modules;

namespace DradeRa.Modules
{
    [CreateAssetMenu(menuName = "Training/Modules/Logic/Smite Timer T Module", fileName = "SmiteTimerTModule")]
    [ModuleInfo("Logic", "Smite Timer T Module")]
    public class SmiteTimerTModule : LogicTModule
    {
        /// <summary>
        /// Watched key whose value OnEntityKeyUpdated expects to be a GameObject carrying an Actor.
        /// </summary>
        [SerializeField]
        [BrainValue("Entity To Measure", null)]
        [BlackboardKey]
        private string _entityToMeasureKey= "";

        [SerializeField]
        [BlackboardKey]
        [BrainValue("Player", null)]
        private string _playerKey= "";

        [SerializeField]
        [BlackboardKey]
        [BrainValue("Enemy", null)]
        private string _enemyKey= "";

        private Actor entityActor;
        private GameObject player;
        private GameObject enemy;


        [UserEditable("Smite Threshold 1", Min = 1, Max = 5000)]
        [BrainValue("Smite Threshold 1", "Smite damage done on the first round")]
        [SerializeField]
        public int SmiteThreshold1;


        [UserEditable("Smite Threshold 2", Min = 1, Max = 5000)]
        [BrainValue("Smite Threshold 2", "Smite damage done on the second round")]
        [SerializeField]
        public int SmiteThreshold2;

        [UserEditable("Smite Threshold 3", Min = 1, Max = 5000)]
        [BrainValue("Smite Threshold 3", "Smite damage done on the third round")]
        [SerializeField]
        public int SmiteThreshold3;

        /// <summary>
        /// Threshold for the current round: it opens the timing window in Tick and is applied as
        /// the player's smite damage.
        /// </summary>
        private int currSmite;


        [BlackboardEvent("OnFailedSmite", null)]
        protected System.Action OnFailedSmite;

        /// <summary>
        /// Zero-based round index, advanced only by OnRestart; it selects both the threshold and
        /// the ReactionTime slot that is written.
        /// </summary>
        private int currentRound;
        /// <summary>
        /// Seconds since the window opened.
        /// </summary>
        [BlackboardPublish("CurrentReactionTime", null)]
        private float timer;
        [BlackboardPublish("ReactionTime1", null)]
        private float reactionTime1;
        [BlackboardPublish("ReactionTime2", null)]
        private float reactionTime2;
        [BlackboardPublish("ReactionTime3", null)]
        private float reactionTime3;
        [BlackboardPublish("SuccessfulSmites", null)]
        private int success;
        [BlackboardPublish("SmitesStolen", null)]
        private int stolen;

        /// <summary>
        /// measure is true while the window is open; toRestart blocks reopening it after any cast
        /// of spell 4, until the next start.
        /// </summary>
        private bool measure;
        private bool toRestart;


        [BlackboardWatch("_entityToMeasureKey")]
        private void OnEntityKeyUpdated(object value)
        {
            entityActor = (value as GameObject).GetComponent<Actor>();
        }

        [BlackboardWatch("_playerKey")]
        private void OnPlayerKeyUpdated(object value)
        {
            // Only the first player value is used, so the cast handler is subscribed once even if
            // the key is published again.
            if(player == null)
            {
                player = value as GameObject;
                player.GetComponent<ChampionController>().OnSummonerSpellCast += OnSmite;
                
            }
        }

        [BlackboardWatch("_enemyKey")]
        private void OnEnemyKeyUpdated(object value)
        {
            // Each update subscribes EnemySmite on the controller of the new value.
            enemy = value as GameObject;
            enemy.GetComponent<ChampionController>().OnSummonerSpellCast += EnemySmite;
        }

        public override void OnTrainingStart()
        {
            base.OnTrainingStart();

            timer = 0f;

            measure = false;

            toRestart = false;
            this.Publish("CurrentReactionTime", 0);

            // Reaction times are set to -1 only in round 0, so results from earlier rounds survive
            // later restarts.
            if (currentRound == 0)
            {
                reactionTime1 = -1f;
                reactionTime2 = -1f;
                reactionTime3 = -1f;
            }

            // A zero currSmite means no round threshold is set yet, so the first threshold
            // applies; player must already be set by its watch.
            if(currSmite == 0 ) currSmite = SmiteThreshold1;
            player.GetComponent<ChampionController>().SetSmiteDamage(currSmite);            
        }


        public override void Tick(float dt)
        {
            base.Tick(dt);
            // The tick that opens the window adds no dt, so timing starts on the following tick.
            if (measure)
            {
                timer += dt;
            }
            else if (entityActor.GetHealth()<= currSmite && !toRestart)
            {
                // For example, with currSmite 900, health 850 and no earlier cast this round, the
                // window opens here.
                measure = true;
                return;
            }
        }

        public override void OnTrainingEnd()
        {
            base.OnTrainingEnd();
        }


        public void OnSmite(int spell)
        {
            
            // Only spell value 4 is handled; other values are ignored.
            if (spell == 4)
            {
                // A cast before the window opens is a failure: -1 is recorded for the round,
                // OnFailedSmite fires and the entity is made immune.
                if (!measure)
                {
                    float smiteTimer = -1f;
                    this.Publish("CurrentReactionTime", smiteTimer);
                    // Rounds past index 2 match no case, so only CurrentReactionTime is published
                    // for them.
                    switch (currentRound)
                    {
                        case 0:
                            reactionTime1 = smiteTimer;
                            this.Publish("ReactionTime1", reactionTime1);
                            break;
                        case 1:
                            reactionTime2 = smiteTimer;
                            this.Publish("ReactionTime2", reactionTime2);
                            break;
                        case 2:
                            reactionTime3 = smiteTimer;
                            this.Publish("ReactionTime3", reactionTime3);
                            break;
                    }
                    OnFailedSmite?.Invoke();
                    entityActor.SetImmune(true);
                }
                else
                {
                    float smiteTimer = timer;
                    // CurrentReactionTime is published in whole milliseconds while the round slot
                    // keeps seconds: a timer of 0.2374 publishes 237 and stores 0.2374.
                    this.Publish("CurrentReactionTime", Mathf.Round(timer*1000));
                    switch (currentRound)
                    {
                        case 0:
                            reactionTime1 = smiteTimer;
                            this.Publish("ReactionTime1", reactionTime1);
                            break;
                        case 1:
                            reactionTime2 = smiteTimer;
                            this.Publish("ReactionTime2", reactionTime2);
                            break;
                        case 2:
                            reactionTime3 = smiteTimer;
                            this.Publish("ReactionTime3", reactionTime3);
                            break;
                    }
                    success++;
                    this.Publish("SuccessfulSmites", success);
                }
                // In both branches the window closes, and toRestart stops Tick from reopening it
                // until the next OnTrainingStart.
                measure = false;
                toRestart = true;
                timer = 0f;

            }
        }

        public void EnemySmite(int spell)
        {
            if (spell == 4)
            {
                // An enemy cast counts as stolen only while the window is open; outside the window
                // no steal is recorded.
                if (measure)
                {
                    float smiteTimer = -1f;
                    this.Publish("CurrentReactionTime", smiteTimer);
                    switch (currentRound)
                    {
                        case 0:
                            reactionTime1 = smiteTimer;
                            this.Publish("ReactionTime1", reactionTime1);
                            break;
                        case 1:
                            reactionTime2 = smiteTimer;
                            this.Publish("ReactionTime2", reactionTime2);
                            break;
                        case 2:
                            reactionTime3 = smiteTimer;
                            this.Publish("ReactionTime3", reactionTime3);
                            break;
                    }
                    stolen++;
                    this.Publish("SmitesStolen", stolen);
                    measure = false;
                    OnFailedSmite?.Invoke();
                }
                // Any enemy cast of spell 4 also blocks the window for the rest of the round.
                toRestart = true;
                timer = 0f;
            }
        }


        public override void OnRestart()
        {
            base.OnRestart();
            // The round advances before the switch, so the first restart selects threshold 2 and
            // the second selects threshold 3; later rounds match no case and keep the last
            // threshold.
            currentRound += 1;
            switch (currentRound)
            {
                case 0:
                    currSmite = SmiteThreshold1;
                    break;
                case 1:
                    currSmite = SmiteThreshold2;
                    break;
                case 2:
                    currSmite = SmiteThreshold3;
                    break;
            }
            // Re-runs the start logic, including the base start, which resets the timer and
            // applies the new smite damage.
            OnTrainingStart();

        }

        public override IEnumerable<(string, string)> GetDebugInfo()
        {
            // Reports the raw timer in seconds.
            yield return ("Timer", timer.ToString());
        }
    }


}
