/*
 * Holds the localization keys, sprite and training task for a popup's content, set only through
 * its constructors. Values that are not passed stay null, and TrainingTaskV2 stays at _MAX.
 */
using UnityEngine;

public class PopUpContentData
{
    public string BodyKey { get; private set; }

    public string HeaderKey { get; private set; }

    public Sprite Sprite { get; private set; }

    public TrainingTaskV2 TrainingTaskV2 { get; private set; } = TrainingTaskV2._MAX;

    public PopUpContentData(string bodyKey)
    {
        BodyKey = bodyKey;
    }

    public PopUpContentData(string bodyKey, string headerKey)
    {
        BodyKey = bodyKey;
        HeaderKey = headerKey;
    }

    public PopUpContentData(string bodyKey, string headerKey, Sprite sprite, TrainingTaskV2 trainingTaskV2 = TrainingTaskV2._MAX)
    {
        BodyKey = bodyKey;
        HeaderKey = headerKey;
        Sprite = sprite;
        TrainingTaskV2 = trainingTaskV2;
    }
}
