/*
 * Holds a popup's priority and skippable flag, plus an opening sequence number that orders popups
 * of equal priority.
 */
using UnityEngine;

[System.Serializable]
public class PopUpPriority
{
    [SerializeField] private bool _skippable = true;
    [SerializeField] private int _priority = DEFAULT_POPUP_PRIORITY;

    #region Consts

    public const int MIN_POPUP_PRIORITY = 0;
    public const int MAX_POPUP_PRIORITY = 999;
    public const int DEFAULT_POPUP_PRIORITY = 500;
    public const int TUTORIAL_POPUP_PRIORITY = 750;

    #endregion
    
    /// <summary>
    /// This counter is shared by all instances, and SetOpenedOrder pre-increments it. The first
    /// popup opened gets 1 and the next gets 2, so a larger value means the popup was opened later.
    /// </summary>
    private static long _lastOpenedOrder;
    private long _openedOrder;

    public void SetOpenedOrder()
    {
        _openedOrder = ++_lastOpenedOrder;
    }

    public int Priority
    {
        get { return _priority; }
        set { _priority = value; }
    }
    public bool Skippable
    {
        get { return _skippable; }
        set { _skippable = value; }
    }
    public long OpenedOrder => _openedOrder;
}
