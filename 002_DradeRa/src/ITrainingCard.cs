/// <summary>
/// Button handlers on a training card: start, info, settings and champion selection.
/// </summary>
public interface ITrainingCard
{
    void OnStartTaskButton();
    void OnInfoButton();
    void OnSettingsButton();
    void OnChampionSelectionButton();
}
