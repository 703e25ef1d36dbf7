using UnityEngine;

public class BubblesGroup : MonoBehaviour
{
    private BubbleController[] _bubbles = new BubbleController[0];
    private int _currentId = -1;

    private void OnDestroy()
    {
        DestroyBubbles();
    }

    private void DestroyBubbles()
    {
        for (int i = 0, max = _bubbles.Length; i < max; i++)
        {
            if (_bubbles[i]) Destroy(_bubbles[i].gameObject);
        }
        _bubbles = new BubbleController[0];
    }
    
    public void SetBubbles(BubbleController[] bubbles)
    {
        // The old bubbles are destroyed before the new array is stored. Passing the same array
        // again would destroy the bubbles it holds. A null array is stored as an empty one.
        DestroyBubbles();
        int bubbleslength = bubbles != null ? bubbles.Length : 0;
        _bubbles = bubbles ?? new BubbleController[0];
        _currentId = -1;
        for (int i = 0; i < bubbleslength; i++)
        {
            bubbles[i].background.SetActive(false);
        }
    }

    /// <summary>
    /// Only one bubble is active at a time. Entering another while one is active does nothing until
    /// the active one exits.
    /// </summary>
    public void EnterOnBubble(int id)
    {
        if (_currentId == -1)
        {
            _currentId = id;
            // The bubble is placed just before the group in the sibling order. With the group at
            // index 0 this is -1.
            _bubbles[id].transform.SetSiblingIndex(this.transform.GetSiblingIndex() - 1);
            _bubbles[id].background.SetActive(true);
        }
    }
    
    public void ExitOnBubble(int id)
    {
        if (_currentId == id)
        {
            _currentId = -1;
            // Exit moves the group itself to index 0, not the bubble.
            this.transform.SetSiblingIndex(0);
            _bubbles[id].background.SetActive(false);
        }
    }
}
