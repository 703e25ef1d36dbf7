/*
 * Declares a start, update and finish game contract and a left/right side enum.
 */
namespace HUD.Minimap
{
    public interface IMinimapGame
    {
        void StartGame();
        void UpdateGame();
        void FinishGame();
    }

    public enum MinimapSide
    {
        Right,
        Left
    }
}
