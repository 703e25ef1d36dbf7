using UnityEngine;

// creates a button for each enabled promotion
public class PromotionButtonsSpawner : MonoBehaviour
{
    // parent of the spawned buttons
    [SerializeField] private Transform _container;

    // type of button to spawn
    [SerializeField] private GameObject _buttonPrefab;

    private void Start()
    {
        SpawnButtons();
    }

    private void SpawnButtons()
    {
        // Buttons are added on Start only; promotions that change later are not shown until the
        // scene loads again.
        foreach (PromotionButtonData data in SoftwareURLs.GetPromotionButtons())
        {
            // skip the disabled promotions
            if (!data.Enabled)
            {
                continue;
            }

            // A prefab without PromotionButtonItem still gets spawned but is left unfilled.
            PromotionButtonItem item = Instantiate(_buttonPrefab, _container).GetComponent<PromotionButtonItem>();

            if (item != null)
            {
                item.Setup(data);
            }
        }
    }
}
