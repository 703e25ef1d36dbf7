/*
 * Marks the survival variant of laning; the manager supplies all of its values in code.
 */
using UnityEngine;

public class LainingPhaseMicrogameSurvivalSO : TrainingParentSO
{
}
