/// <summary>
/// Bundles the scroll view, prefab, row, start anchor, overlay, title, previous and current entries
/// and icon for one ranking climb.
/// </summary>
public class RankingClimbRequest
{
    public UnityEngine.UI.ScrollRect scrollRect;
    public UnityEngine.RectTransform content;
    public UnityEngine.GameObject itemPrefab;
    public RankingItem row;
    public UnityEngine.RectTransform start;
    public UnityEngine.Transform overlay;
    public TrainingTitle trainingTitle;
    public LeaderBoardEntry previous;
    public LeaderBoardEntry me;
    public UnityEngine.Sprite championIcon;
}
