/*
 * Holds an inspector-filled table that pairs TrainingTaskV2 values with background sprites and
 * looks up the sprite for a given task.
 */
using System;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObjects/Sprites/BackgroundsByTask", fileName = "BackgroundsByTask")]
public class BackgroundsByTaskSO : ScriptableObject
{
    [SerializeField] private BackgroundByTask[] _backgroundsByTask; 
    
    /// <summary>
    /// With no matching entry the result is null, and with duplicate tasks the earliest entry wins.
    /// </summary>
    public Sprite GetBackground(TrainingTaskV2 task) => _backgroundsByTask.FirstOrDefault(x => x.Task == task)?.Background;

    [Serializable]
    public class BackgroundByTask
    {
        [SerializeField] private TrainingTaskV2 _task;
        [SerializeField] private Sprite _background;

        public TrainingTaskV2 Task => _task; 
        public Sprite Background => _background;
    }
}
