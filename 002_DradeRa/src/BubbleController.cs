/*
 * Places a labelled bubble and forwards hover changes, tagged with its id, to its BubblesGroup,
 * which shows one bubble's background at a time.
 */
using TMPro;
using UnityEngine;

public class BubbleController : MonoBehaviour
{
    public GameObject background;
    public TextMeshProUGUI valueTMP;

    private int _id;
    private BubblesGroup _bubblesGroup;

    private void Awake()
    {
        background.SetActive(false);
    }

    public void Initialize(BubblesGroup bubblesParent, int id, Vector2 position, string txt)
    {
        _bubblesGroup = bubblesParent;
        _id = id;
        valueTMP.text = txt;
        transform.localPosition = position;
    }

    public void OnHover(bool value)
    {
        // Initialize must run first, and id must index the group's bubble array.
        if (value) _bubblesGroup.EnterOnBubble(_id);
        else _bubblesGroup.ExitOnBubble(_id);
    }
}
