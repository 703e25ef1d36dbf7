/*
 * Shows the shared header and footer through MainManager each time this body is enabled, then
 * raises OnMainBodyOpened; disabling raises OnMainBodyClosed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class MainBodyManager : MonoBehaviour
{
    public static event BodyStateChangedEventClass.BodyStateChanged OnMainBodyOpened;
    public static event BodyStateChangedEventClass.BodyStateChanged OnMainBodyClosed;

    private void OnEnable()
    {
        MainManager.instance.header.SetActive(true);
        MainManager.instance.footer.gameObject.SetActive(true);

        OnMainBodyOpened?.Invoke();
    }

    private void OnDisable()
    {
        OnMainBodyClosed?.Invoke();
    }
}
