/*
 * Serializable screen entry for a training tutorial, holding one sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class TrainingTutorialInfo 
{
    public Sprite Image;
}
