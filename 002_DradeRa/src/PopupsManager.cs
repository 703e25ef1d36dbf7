/*
 * Keeps the scene's popups in one list sorted so that index zero is the popup on screen, with all
 * others inactive. Each OpenPopUp overload builds a creation record and ends in the first
 * overload, which instantiates the prefab disabled, applies content and priority, and pushes it.
 * Pushing hides the current head, stamps the opening order, re-sorts and shows the new head; Close
 * destroys the head and reveals the next one. The background and cursor switch on with the first
 * popup and off when Close removes the last, and static events report opening and emptying.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PopupsManager : MonoBehaviour
{
    public static PopupsManager instance;

    [SerializeField] private PopUpsListSO _popUpsListSo;

    private Button _backgroundButton;
    private readonly List<PopupParent> _popUpsQueue = new List<PopupParent>();



    public static event Delegates.VoidVoidDelegate OnOpenPopUpEvent;
    public static event Delegates.VoidVoidDelegate OnClearedPopUpEvent;

    public PopupParent currentPopup => _popUpsQueue.FirstOrDefault();
    public Image background { get; private set; }

    private void Awake()
    {
        // Other classes reach the manager through this static field, and the factory-based
        // OpenPopUp overloads rely on PopUpFactory being initialized here.
        instance = this;
        background = GetComponentInChildren<Image>();
        background.enabled = false;
        _backgroundButton = background.GetComponent<Button>();
        PopUpFactory.Initialize(_popUpsListSo);
    }

    private void OnDestroy()
    {
        Clear();
    }

    public PopupParent OpenPopUp(PopUpCreationData popUpCreationData)
    {
        var newPopUp = InstantiationUtilities
            .InstantiateDisabled(popUpCreationData.PopUpPrefab, transform, false)
            .GetComponent<PopupParent>();

        if (newPopUp is BuildablePopUp buildablePopUp && popUpCreationData.PopUpContentData != null)
        {
            buildablePopUp.Initialize(popUpCreationData.PopUpContentData);
        }

        // A missing priority falls back to a fresh default instance (priority 500, skippable), so
        // the sort never sees a null priority.
        newPopUp.PopUpPriority = popUpCreationData.PopUpPriority ?? new PopUpPriority();

        PushPopUp(newPopUp, popUpCreationData.PopUpPrefab.name);
        return newPopUp;
    }

    public PopupParent OpenPopUp(GameObject popUpPrefab, PopUpContentData contentData, PopUpPriority popUpPriority = null)
        => OpenPopUp(PopUpFactory.CreatePopUp(popUpPrefab, contentData, popUpPriority));

    public PopupParent OpenPopUp(GameObject popUpPrefab, PopUpPriority popUpPriority = null)
        => OpenPopUp(PopUpFactory.CreatePopUp(popUpPrefab, popUpPriority));

    public PopupParent OpenPopUp(PopUpsListSO.PopUpType popUpType, PopUpContentData contentData, PopUpPriority popUpPriority = null)
        => OpenPopUp(PopUpFactory.CreatePopUp(popUpType, contentData, popUpPriority));

    public PopupParent OpenPopUp(PopUpsListSO.PopUpType popUpType, PopUpPriority popUpPriority = null)
        => OpenPopUp(PopUpFactory.CreatePopUp(popUpType, popUpPriority));

    private void PushPopUp(PopupParent newPopUp, string popUpName)
    {
        if (_popUpsQueue.Count == 0)
        {
            background.enabled = true;
            CursorController.instance.SetCursor(CursorSprite.Windows);
        }
        else
        {
            currentPopup.gameObject.SetActive(false);
        }

        // The popup stays hidden until sorting decides the head. A lower-priority popup pushed
        // under a visible one is shown only once it reaches the front.
        if (newPopUp.gameObject.activeSelf){newPopUp.gameObject.SetActive(false);}
        
        newPopUp.name = popUpName;
        newPopUp.PopUpPriority.SetOpenedOrder();
        _popUpsQueue.Add(newPopUp);

        SortPopUps();
        _popUpsQueue.FirstOrDefault()?.gameObject.SetActive(true);

        OnOpenPopUpEvent?.Invoke();
    }

    private void SortPopUps()
    {
        // Example: a popup at priority 750 opened first, then two at 500 with opened orders 2 and
        // 3, sort as the 750 popup, then order 3, then order 2.
        _popUpsQueue.Sort((x, y) =>
        {
            // Highest priority pops first. At equal priority, the most recently opened pops first.
            var byPriority = y.PopUpPriority.Priority.CompareTo(x.PopUpPriority.Priority);
            return byPriority != 0
                ? byPriority
                : y.PopUpPriority.OpenedOrder.CompareTo(x.PopUpPriority.OpenedOrder);
        });
    }

    public void Close()
    {
        if (_popUpsQueue.Count == 0)
        {
            Debug.LogWarning("Tried to pop a popup from the stack, but there weren't any.");
            return;
        }
        
        // A non-skippable head blocks Close entirely, so the popups behind it stay queued until
        // its flag changes or Clear runs.
        if(currentPopup != null && !currentPopup.PopUpPriority.Skippable){return;}

        Destroy(currentPopup.gameObject);
        // Destroy is deferred to the end of the frame, so currentPopup still reads the same head
        // here and the right entry is removed.
        _popUpsQueue.Remove(currentPopup);

        if (_popUpsQueue.Count == 0)
        {
            background.enabled = false;
            CursorController.instance.SetDefaultCursor();
            OnClearedPopUpEvent?.Invoke();
        }
        else
        {
            currentPopup.gameObject.SetActive(true);
        }
    }

    private void PrintList()
    {
        Debug.Log(">>>Popup List:");
        foreach (var popup in _popUpsQueue)
        {
            Debug.Log($"Name: {popup.gameObject.name} - Priority: {popup.PopUpPriority.Priority}");
        }
    }

    /// <summary>
    /// Clear destroys every popup and hides the background, but it leaves the cursor as it is and
    /// raises no OnClearedPopUpEvent.
    /// </summary>
    public void Clear()
    {
        foreach (var popup in _popUpsQueue)
        {
            Destroy(popup.gameObject);
        }

        _popUpsQueue.Clear();
        background.enabled = false;
    }

    public void SetClickingBackgroundClosesPopUp(bool closes)
    {
        _backgroundButton.enabled = closes;
    }

    public BuildablePopUp OpenToastPopUp(string key, PopUpPriority popUpPriority = null)
        => OpenPopUp(PopUpFactory.CreatePopUp(PopUpsListSO.PopUpType.ToastPopUp, new PopUpContentData(key), popUpPriority)) as BuildablePopUp;

    public BuildablePopUp OpenModalPopUp(string key, params UnityEngine.Events.UnityAction[] unityActions)
    {
        var popUp = OpenPopUp(PopUpFactory.CreatePopUp(PopUpsListSO.PopUpType.Modal, new PopUpContentData(key)));
        popUp.SetOnClickDefaultButtons(unityActions);
        return popUp as BuildablePopUp;
    }
}
