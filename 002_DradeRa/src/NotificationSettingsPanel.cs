/*
 * Builds the companion notification settings list each time the object is enabled and destroys it
 * again on disable. Rebuild loads the catalog and the saved preferences, then clones templates
 * into _layout: an optional autostart row, one foldable section per catalog group holding a group
 * switch and its entries, and then the ungrouped entries. Each row saves its change straight
 * through the preferences object and is put back, without notifying, when the save reports
 * failure. Every clone is recorded in _spawned so that Clear can remove it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NotificationSettingsPanel : MonoBehaviour
{
    [Header("Templates")]
    [SerializeField] private NotificationSectionRow _sectionTemplate;
    [SerializeField] private RectTransform _sectionBodyTemplate;
    [SerializeField] private NotificationOptionRow _optionTemplate;

    [Header("Layout")]
    [SerializeField] private RectTransform _layout;
    [SerializeField] private bool _startExpanded;
    [SerializeField] private bool _expandMutedGroups = true;

    [Header("Empty state")]
    [SerializeField] private GameObject _emptyState;

    [Header("Autostart")]
    [SerializeField] private bool _showAutostartRow = true;

    [Header("Testing")]
    [SerializeField] private bool _simulateNoCompanion;

    private const string GROUP_SWITCH_KEY = "POPUP.SETTINGS_NOTIFICATIONS_ALL";

    private const string AUTOSTART_KEY = "POPUP.SETTINGS_NOTIFICATIONS_AUTOSTART";

    private const float AUTOSTART_CONFIRM_SECONDS = 3f;
    private const float AUTOSTART_POLL_SECONDS = 0.25f;

    private readonly List<GameObject> _spawned = new List<GameObject>();
    /// <summary>
    /// Maps a group id to the entry rows of that section, not counting the group switch row; it is
    /// used to dim those rows when the group switch changes.
    /// </summary>
    private readonly Dictionary<string, List<GroupChild>> _rowsByGroup = new Dictionary<string, List<GroupChild>>();
    private Companion.CompanionNotificationPreferences _preferences;
    private Coroutine _autostartConfirmation;

    private struct GroupChild
    {
        public string Id;
        public NotificationOptionRow Row;
    }

    private void OnEnable()
    {
        Rebuild();
    }

    private void OnDisable()
    {
        Clear();
    }

    public void Rebuild()
    {
        // Rebuild can be called while the list is showing, so old rows and any pending autostart
        // check are removed first.
        Clear();

        if (!HasTemplates())
        {
            return;
        }

        HideTemplates();

        // Testing aid: editor-only.
        bool simulateMissing = _simulateNoCompanion && Application.isEditor;
        // The simulation takes effect only in the editor; the preferences still load either way.
        Companion.CompanionNotificationCatalog catalog = simulateMissing ? null : Companion.CompanionNotificationCatalog.Load();
        _preferences = Companion.CompanionNotificationPreferences.Load();
        if (simulateMissing)
        {
            Debug.Log(">>>NotificationSettingsPanel: Simulating a missing companion - untick Simulate No Companion to see the real list.");
        }

        // A missing or empty catalog shows only the empty state; otherwise the empty state is
        // hidden and the rows follow.
        bool hasCatalog = catalog != null && !catalog.IsEmpty;
        ShowEmptyState(!hasCatalog);
        if (!hasCatalog)
        {
            return;
        }

        // The order of creation sets the order under _layout: the autostart row, then the group
        // sections, then the ungrouped rows.
        AddAutostartRow();

        foreach (KeyValuePair<Companion.CompanionNotificationCatalog.CatalogGroup, List<Companion.CompanionNotificationCatalog.CatalogEntry>> group in catalog.GroupsInOrder())
        {
            AddSection(group.Key, group.Value);
        }

        AddUngrouped(catalog.Ungrouped());

        RebuildLayout();
    }

    private bool HasTemplates()
    {
        if (_sectionTemplate != null && _sectionBodyTemplate != null && _optionTemplate != null && _layout != null)
        {
            return true;
        }

        Debug.LogWarning(">>>NotificationSettingsPanel: Templates or layout not assigned in the prefab.");
        return false;
    }

    private void HideTemplates()
    {
        _sectionTemplate.gameObject.SetActive(false);
        _sectionBodyTemplate.gameObject.SetActive(false);
        _optionTemplate.gameObject.SetActive(false);
    }

    private void AddSection(Companion.CompanionNotificationCatalog.CatalogGroup group, List<Companion.CompanionNotificationCatalog.CatalogEntry> entries)
    {
        // This value is read once for the section; it sets the group switch and the starting
        // dimmed state of each entry row.
        bool groupOn = _preferences.IsGroupEnabled(group.Id);

        NotificationSectionRow section = Clone(_sectionTemplate);
        RectTransform body = Clone(_sectionBodyTemplate);

        List<GroupChild> children = new List<GroupChild>();
        // A repeated group id replaces the earlier list, so group changes then dim only the last
        // section with that id.
        _rowsByGroup[group.Id] = children;

        section.Initialize(group.TitleKey, body.gameObject, ShouldExpand(group.Id, entries));

        // The group switch is the first row inside the body, before the entries.
        NotificationOptionRow groupRow = Clone(_optionTemplate, body);
        groupRow.Initialize(GROUP_SWITCH_KEY, groupOn, isOn => OnGroupChanged(group.Id, isOn, groupRow));

        foreach (Companion.CompanionNotificationCatalog.CatalogEntry entry in entries)
        {
            Companion.CompanionNotificationCatalog.CatalogEntry captured = entry;

            NotificationOptionRow row = Clone(_optionTemplate, body);
            // Each entry shows its own stored setting rather than the group's; a muted group only
            // dims it.
            bool isOn = _preferences.IsEnabledByItself(captured.Id);
            row.Initialize(captured.TitleKey, isOn, value => OnNotificationChanged(captured.Id, value, row));
            row.SetDimmed(!groupOn);

            children.Add(new GroupChild { Id = captured.Id, Row = row });
        }
    }

    private void AddAutostartRow()
    {
        if (!_showAutostartRow)
        {
            return;
        }

        if (!Companion.CompanionAutostart.TryGetState(out bool isOn, out string _))
        {
            return; // The companion cannot say, so there is nothing to show or promise.
        }

        NotificationOptionRow row = Clone(_optionTemplate);
        row.Initialize(AUTOSTART_KEY, isOn, requested => OnAutostartChanged(requested, row));
    }

    private void OnAutostartChanged(bool isOn, NotificationOptionRow row)
    {
        // A new request supersedes the one still confirming, or the live row would lie about the companion.
        if (_autostartConfirmation != null)
        {
            StopCoroutine(_autostartConfirmation);
        }

        // A refused request is reverted at once without notifying, so the row goes back to its
        // previous state.
        if (!Companion.CompanionAutostart.RequestEnabled(isOn))
        {
            row.RevertTo(!isOn);
            return;
        }

        _autostartConfirmation = StartCoroutine(ConfirmAutostart(isOn, row));
    }

    private IEnumerator ConfirmAutostart(bool requested, NotificationOptionRow row)
    {
        // Polling uses real time, so it keeps running when Time.timeScale is 0. Steps of 0.25 s
        // while less than 3 s has passed give 12 polls before the check gives up.
        for (float waited = 0f; waited < AUTOSTART_CONFIRM_SECONDS; waited += AUTOSTART_POLL_SECONDS)
        {
            yield return new WaitForSecondsRealtime(AUTOSTART_POLL_SECONDS);

            // A destroyed row compares equal to null in Unity.
            if (row == null)
            {
                yield break; // The popup closed - nothing left to revert.
            }

            // The change counts as confirmed only when the reported state equals the request.
            if (Companion.CompanionAutostart.IsEnabled(!requested) == requested)
            {
                _autostartConfirmation = null;
                yield break;
            }
        }

        Debug.LogWarning(">>>NotificationSettingsPanel: The companion did not confirm autostart " + (requested ? "on" : "off") + " - putting the toggle back.");
        // After the last poll without confirmation, the toggle goes back to the state it had
        // before the request.
        row.RevertTo(!requested);
        _autostartConfirmation = null;
    }

    private void AddUngrouped(List<Companion.CompanionNotificationCatalog.CatalogEntry> entries)
    {
        foreach (Companion.CompanionNotificationCatalog.CatalogEntry entry in entries)
        {
            Companion.CompanionNotificationCatalog.CatalogEntry captured = entry;
            // Ungrouped rows sit directly under _layout, are never dimmed and are not tracked in
            // _rowsByGroup.
            NotificationOptionRow row = Clone(_optionTemplate);
            row.Initialize(captured.TitleKey, _preferences.IsEnabledByItself(captured.Id), value => OnNotificationChanged(captured.Id, value, row));
        }
    }

    private bool ShouldExpand(string groupId, List<Companion.CompanionNotificationCatalog.CatalogEntry> entries)
    {
        // Checked in order: _startExpanded opens every section; otherwise a false
        // _expandMutedGroups keeps all sections closed; otherwise a section opens if its group is
        // off or any of its entries is off. For example, a group that is on, with one of three
        // entries off, opens.
        if (_startExpanded)
        {
            return true;
        }

        if (!_expandMutedGroups)
        {
            return false;
        }

        if (!_preferences.IsGroupEnabled(groupId))
        {
            return true;
        }

        foreach (Companion.CompanionNotificationCatalog.CatalogEntry entry in entries)
        {
            if (!_preferences.IsEnabledByItself(entry.Id))
            {
                return true;
            }
        }

        return false;
    }

    private void OnGroupChanged(string groupId, bool isOn, NotificationOptionRow groupRow)
    {
        // On a failed save, only the group row is reverted and the children's dimmed state stays
        // as it was.
        if (!_preferences.SetGroup(groupId, isOn))
        {
            groupRow.RevertTo(!isOn);
            return;
        }

        if (!_rowsByGroup.TryGetValue(groupId, out List<GroupChild> children))
        {
            return;
        }

        // The children keep their own on/off values; only their label alpha follows the group.
        foreach (GroupChild child in children)
        {
            child.Row.SetDimmed(!isOn);
        }
    }

    private void OnNotificationChanged(string notificationId, bool isOn, NotificationOptionRow row)
    {
        if (!_preferences.SetNotification(notificationId, isOn))
        {
            row.RevertTo(!isOn);
        }
    }

    private T Clone<T>(T template, Transform parent = null) where T : Component
    {
        T instance = Instantiate(template, parent != null ? parent : _layout);
        instance.gameObject.SetActive(true);
        _spawned.Add(instance.gameObject);
        return instance;
    }

    private void ShowEmptyState(bool visible)
    {
        if (_emptyState != null)
        {
            _emptyState.SetActive(visible);
        }
    }

    private void RebuildLayout()
    {
        if (_layout != null)
        {
            // One forced pass runs after all rows exist, so sizes are computed without waiting for
            // the next layout update.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_layout);
        }
    }

    private void Clear()
    {
        // The confirmation is stopped before its row is destroyed.
        if (_autostartConfirmation != null)
        {
            StopCoroutine(_autostartConfirmation);
            _autostartConfirmation = null;
        }

        foreach (GameObject instance in _spawned)
        {
            if (instance != null)
            {
                Destroy(instance);
            }
        }

        _spawned.Clear();
        _rowsByGroup.Clear();
    }
}
