/*
 * Lays out configuration items inside this RectTransform as stacked rows. Tile first packs the
 * items into rows: a Full item takes a row alone, and Half items pair up. It then computes one
 * height per row from the container's size. Finally it creates a row object per row, stacked from
 * the top, each with a HorizontalLayoutGroup that stretches its items. Tile sizes come from the
 * ConfigItemsListSO by key; without that asset every item counts as Full.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class SmartConfigZoneTiler : MonoBehaviour
{
    [SerializeField]
    private ConfigItemsListSO _configItemsList;

    [SerializeField]
    private float _rowSpacing = 8f;

    [SerializeField]
    private float _columnSpacing = 8f;

    /// <summary>
    /// Cached in Awake, and fetched again in Tile if Tile runs before Awake.
    /// </summary>
    private RectTransform _container;

    private void Awake()
    {
        _container = GetComponent<RectTransform>();
    }

    /// <summary>
    /// Items keep the order given; null or empty input leaves the container untouched.
    /// </summary>
    public void Tile(List<(string key, BaseConfigurationItem item)> activeItems)
    {
        if (_container == null)
        {
            _container = GetComponent<RectTransform>();
        }

        if (activeItems == null || activeItems.Count == 0)
        {
            return;
        }

        var rows = PackIntoRows(activeItems);
        var rowHeights = RowHeights(rows);

        float yOffset = 0f;
        for (int r = 0; r < rows.Count; r++)
        {
            var rowGo = new GameObject($"Row_{r}", typeof(RectTransform));
            var rowRect = rowGo.GetComponent<RectTransform>();
            rowRect.SetParent(_container, false);
            rowRect.anchorMin = new Vector2(0f, 1f);
            rowRect.anchorMax = new Vector2(1f, 1f);
            rowRect.pivot     = new Vector2(0f, 1f);
            // Rows anchor to the top edge and stretch across the full width, each placed below the
            // previous one; with heights 100 and 142 and spacing 8, the second row sits at y =
            // -108.
            rowRect.anchoredPosition = new Vector2(0f, -yOffset);
            rowRect.sizeDelta        = new Vector2(0f, rowHeights[r]);
            yOffset += rowHeights[r] + _rowSpacing;

            var hlg = rowGo.AddComponent<HorizontalLayoutGroup>();
            hlg.spacing                = _columnSpacing;
            hlg.childControlWidth      = true;
            hlg.childControlHeight     = true;
            hlg.childForceExpandWidth  = true;
            hlg.childForceExpandHeight = true;

            foreach ((string key, BaseConfigurationItem item) in rows[r])
            {
                Component itemComponent = item;
                itemComponent.transform.SetParent(rowRect, false);

                if (itemComponent is IConfigTilePlacement placement)
                {
                    // Tells the item whether it is alone in its row, as a Full item or a trailing
                    // unpaired Half item is.
                    placement.OnTiled(rows[r].Count == 1);
                }
            }
        }
    }

    /// <summary>
    /// Rows with a wanted height keep it, and the other rows split what is left. Example: a
    /// container 400 high with spacing 8 and three rows wanting 100, 0 and 0 leaves 384 - 100 =
    /// 284, so the two open rows get 142 each.
    /// </summary>
    private float[] RowHeights(List<List<(string key, BaseConfigurationItem item)>> rows)
    {
        float available  = _container.rect.height - _rowSpacing * (rows.Count - 1);
        float[] heights  = new float[rows.Count];
        int nSqueezy     = 0;

        for (int r = 0; r < rows.Count; r++)
        {
            // Card width in this row: width 300, spacing 8 and two cards give (300 - 8) / 2 = 146,
            // which is passed to PreferredTileHeight.
            float widthPerCard = (_container.rect.width - _columnSpacing * (rows[r].Count - 1)) / rows[r].Count;
            float desired      = 0f;

            foreach ((string key, BaseConfigurationItem item) in rows[r])
            {
                Component itemComponent = item;

                // The row wants the largest of its items' preferred tile heights and positive
                // LayoutElement preferred heights; zero means no preference.
                if (itemComponent is IConfigTileHeight tileHeight)
                    desired = Mathf.Max(desired, tileHeight.PreferredTileHeight(widthPerCard));

                var le = itemComponent.GetComponent<LayoutElement>();
                if (le != null && le.preferredHeight > 0f)
                    desired = Mathf.Max(desired, le.preferredHeight);
            }

            heights[r] = desired;

            if (desired > 0f) available -= desired;
            else             nSqueezy++;
        }

        // Every row has a preferred height: all rows share available height equally
        if (nSqueezy == 0)
        {
            // When every row has a preference, the preferences are dropped and the space is split
            // equally: 400 high, spacing 8 and three rows give 384 / 3 = 128 each.
            float equalShare = (_container.rect.height - _rowSpacing * (rows.Count - 1)) / rows.Count;
            for (int r = 0; r < rows.Count; r++) heights[r] = equalShare;
            return heights;
        }

        // Clamped at zero, so if the preferred rows already overflow the container, the open rows
        // get height 0.
        float squoozed = Mathf.Max(0f, available) / nSqueezy;
        for (int r = 0; r < rows.Count; r++)
            if (heights[r] <= 0f) heights[r] = squoozed;

        return heights;
    }

    /// <summary>
    /// Example: keys Full, Half, Half, Half, Full give rows [Full], [Half, Half], [Half], [Full]. A
    /// Full item first closes an open half row, and a row is pushed as soon as it holds two Half
    /// items.
    /// </summary>
    private List<List<(string key, BaseConfigurationItem item)>> PackIntoRows(List<(string key, BaseConfigurationItem item)> items)
    {
        var rows       = new List<List<(string key, BaseConfigurationItem item)>>();
        var currentRow = new List<(string key, BaseConfigurationItem item)>();
        int slotsLeft  = 2;

        foreach ((string key, BaseConfigurationItem item) in items)
        {
            var size = _configItemsList != null ? _configItemsList.GetTileSize(key) : TileSize.Full;

            if (size == TileSize.Full)
            {
                if (currentRow.Count > 0)
                {
                    rows.Add(currentRow);
                    currentRow = new List<(string key, BaseConfigurationItem item)>();
                    slotsLeft  = 2;
                }
                rows.Add(new List<(string key, BaseConfigurationItem item)> { (key, item) });
            }
            else // Half
            {
                currentRow.Add((key, item));
                slotsLeft--;

                if (slotsLeft == 0)
                {
                    rows.Add(currentRow);
                    currentRow = new List<(string key, BaseConfigurationItem item)>();
                    slotsLeft  = 2;
                }
            }
        }

        // A trailing single Half item becomes its own row.
        if (currentRow.Count > 0) rows.Add(currentRow);
        return rows;
    }
}
