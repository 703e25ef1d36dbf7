/*
 * Fulfils the IMinimapGame contract with empty StartGame, UpdateGame and FinishGame bodies.
 */
using UnityEngine;

namespace HUD.Minimap
{
    public class MinimapGameFKeys : MonoBehaviour, IMinimapGame
    {
        public void StartGame()
        {
        }

        public void UpdateGame()
        {
        }

        public void FinishGame()
        {
        }
    }
}
