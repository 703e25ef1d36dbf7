/*
 * Standard last-hit microgame settings: two plain numbers, championExtraDamage and
 * playerExtraAttackSpeedPercentage, stored directly under their field names, plus training, idle
 * counter and minion wave definitions that write their own entries into the same dictionary.
 * Deserialize reads the two numbers through FSConverter, then replaces each definition with a new
 * instance filled from the dictionary.
 */
using System.Collections.Generic;


 public class LastHitMicrogameSO : TrainingParentSO
 {
     public int championExtraDamage;
     public float playerExtraAttackSpeedPercentage;
     public StandardDefinition trainingDefinition;
     public IdleCounterDefinition idleCounterDefinition;
     public MinionWaveDefinition minionWaveDefinition;

     public override void Serialize(Dictionary<string, object> fs)
     {
         base.Serialize(fs);
         fs.Add(nameof(championExtraDamage), championExtraDamage);
         fs.Add(nameof(playerExtraAttackSpeedPercentage), playerExtraAttackSpeedPercentage);
         trainingDefinition.Serialize(fs);
         idleCounterDefinition.Serialize(fs);
         minionWaveDefinition.Serialize(fs);
     }

     public override void Deserialize(Dictionary<string, object> fs)
     {
         base.Deserialize(fs);
         championExtraDamage = FSConverter.ToInt(nameof(championExtraDamage), fs, 0, true);
         // The percentage is kept as a float, so it goes through ToFloat rather than ToInt.
         playerExtraAttackSpeedPercentage = FSConverter.ToFloat(nameof(playerExtraAttackSpeedPercentage), fs, 0f, true);
         trainingDefinition = new StandardDefinition();
         trainingDefinition.Deserialize(fs);
         idleCounterDefinition = new IdleCounterDefinition();
         idleCounterDefinition.Deserialize(fs);
         minionWaveDefinition = new MinionWaveDefinition();
         minionWaveDefinition.Deserialize(fs);
     }
 }
