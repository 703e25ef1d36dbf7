using UnityEngine;

// shows the model of one champion at a time
public class ChampionCameraPortrait : MonoBehaviour
{
    [SerializeField]
    Champion[] champions;
    
    // the mascot model currently being displayed
    GameObject displayedChampion;
    
    // for a speciffic champion start camera portrait animation with the fitting champion of that type
    public void DisplayChampion(string championName)
    {
        // find the index of the champion in the array
        for (int i = 0; i < champions.Length; i++)
        {
            // Only the first champion with a matching name is shown; an unknown name leaves the
            // current one visible.
            if (champions[i].keyName == championName)
            {
                // deactivate the displayed champion
                
                if(displayedChampion != null)
                {
                    displayedChampion.SetActive(false);
                }

                // store chamopion to display
                displayedChampion = champions[i].champion;
                
                // display new champion
                displayedChampion.SetActive(true);
                
                return;
            }
        }

        // nothing found
        return;
    }
    
    // related data for each champion in the array
    [System.Serializable]
    public struct Champion
    {
        // to search for
        public string keyName;
        
        // their game object model
        public GameObject champion;
    }
}
