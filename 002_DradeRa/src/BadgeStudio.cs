/*
 * Spawns a grid of badge instances in edit and play mode, one per rank in the rank asset, each
 * applied with that rank's visual config and labelled below with its index, id, start level and
 * config name. Every spawned object is flagged DontSave, which is also how Clear finds leftovers
 * from earlier builds that the lists no longer reference. Rebuild runs on enable and Clear on
 * disable, and RefreshLabels rewrites the texts without respawning.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UI = UnityEngine.UI;

/// <summary>Scene tool: lays one Badge per rank of the chain out in a grid with its id/level/config name underneath, all children flagged never-save. Rebuild after editing the chain or the configs.</summary>
[ExecuteAlways]
public class BadgeStudio : MonoBehaviour
{
    private const HideFlags DONT_SAVE = HideFlags.DontSave;
    [Tooltip("Where Create missing configs puts new BadgeVisual assets")]
    [SerializeField] private string _configFolder = "Assets/ScriptableObjects/Progression/Badges";
    [SerializeField] private TrainingProgressionRankSO _ranks;
    [SerializeField] private BadgeVisual _badgePrefab;
    [Header("Layout")]
    [SerializeField] private int _columns = 5;
    [SerializeField] private Vector2 _spacing = new Vector2(340f, 460f);
    [SerializeField] private float _badgeScale = 0.8f;
    [SerializeField] private float _labelOffset = 220f;
    [SerializeField] private float _labelSize = 26f;
    [SerializeField] private Color _labelColor = new Color(0.85f, 0.85f, 0.9f);
    private readonly List<BadgeVisual> _badges = new List<BadgeVisual>();
    private readonly List<TMP_Text> _labels = new List<TMP_Text>();

    public TrainingProgressionRankSO Ranks => _ranks;
    public string ConfigFolder => _configFolder;
    public IReadOnlyList<BadgeVisual> Badges => _badges;

    void OnEnable() { Rebuild(); }
    void OnDisable() { Clear(); }

    /// <summary>Destroy the spawned badges/labels and lay them out again from the chain.</summary>
    public void Rebuild()
    {
        Clear();
        if (_ranks == null || _badgePrefab == null) { return; }
        var ranks = _ranks.Ranks;
        // At least one column, so the row count never divides by zero.
        int columns = Mathf.Max(1, _columns);
        int rows = Mathf.CeilToInt(ranks.Count / (float)columns);
        for (int i = 0; i < ranks.Count; i++)
        {
            // Columns and rows are centred on this object and rows run downward. Example: 7 ranks
            // in 5 columns give 2 rows; rank 7 sits at column 1, row 1, so x = (1 − 2)·340 = −340
            // and y = −(1 − 0.5)·460 = −230.
            var position = new Vector3((i % columns - (columns - 1) * .5f) * _spacing.x, -(i / columns - (rows - 1) * .5f) * _spacing.y, 0f);
            var badge = Instantiate(_badgePrefab, transform);
            badge.name = $"{i + 1} {ranks[i].id}";
            badge.transform.localPosition = position;
            // Scales relative to the prefab's own scale, so 0.8 shrinks each badge to 80% of it.
            badge.transform.localScale = _badgePrefab.transform.localScale * _badgeScale;
            NeverSave(badge.gameObject);
            badge.Apply(ranks[i].visual);
            _badges.Add(badge);
            _labels.Add(CreateLabel(position + new Vector3(0f, -_labelOffset, 0f)));
        }
        RefreshLabels();
    }

    /// <summary>Refresh the "n. id · Lv x / config" texts after changing the chain or a config's name.</summary>
    public void RefreshLabels()
    {
        if (_ranks == null) { return; }
        var ranks = _ranks.Ranks;
        // Stops at the shorter list, so a chain changed since the last Rebuild only updates labels
        // that still exist.
        for (int i = 0; i < _labels.Count && i < ranks.Count; i++)
        {
            var visualName = ranks[i].visual != null ? ranks[i].visual.name : "no config";
            _labels[i].text = $"{i + 1}. {ranks[i].id}  ·  Lv {ranks[i].startLevel}\n<size=75%>{visualName}</size>";
        }
    }

    TMP_Text CreateLabel(Vector3 position)
    {
        var go = new GameObject("Label", typeof(RectTransform), typeof(TextMeshProUGUI));
        var rect = go.GetComponent<RectTransform>();
        // Passing false keeps the local layout set below instead of preserving a world position.
        rect.SetParent(transform, false);
        rect.sizeDelta = new Vector2(_spacing.x, 80f);
        rect.localPosition = position;
        var text = go.GetComponent<TextMeshProUGUI>();
        text.alignment = TextAlignmentOptions.Top;
        text.fontSize = _labelSize;
        text.color = _labelColor;
        text.raycastTarget = false;
        NeverSave(go);
        return text;
    }

    void Clear()
    {
        foreach (var badge in _badges) { DestroySpawned(badge != null ? badge.gameObject : null); }
        foreach (var label in _labels) { DestroySpawned(label != null ? label.gameObject : null); }
        _badges.Clear();
        _labels.Clear();
        // leftovers of earlier builds: every child flagged never-save
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            var child = transform.GetChild(i).gameObject;
            if ((child.hideFlags & DONT_SAVE) == DONT_SAVE) { DestroySpawned(child); }
        }
    }

    static void NeverSave(GameObject root)
    {
        // Includes inactive children, so every object in the instance is flagged.
        foreach (var transform in root.GetComponentsInChildren<Transform>(true))
        {
            transform.gameObject.hideFlags = DONT_SAVE;
        }
    }

    static void DestroySpawned(GameObject go)
    {
        if (go == null) { return; }
        // Destroy isn't allowed in edit mode, so outside play mode objects are removed
        // immediately.
        if (Application.isPlaying) { Destroy(go); } else { DestroyImmediate(go); }
    }

}
