/*
 * Turns a TMP_Dropdown's list template into a grid the first time Awake or SetOptions runs, then
 * keeps the button's width matched to the selected option. Initialize calls BuildGrid, which
 * resizes the template, restyles the item toggle with generated rounded-frame sprites, hides the
 * item's other graphics, and passes the layout settings to a DropdownGridLayout and a
 * ContentSizeFitter on the scroll content. The frame sprites are static and shared by all
 * instances. The selected sprite is rebuilt only when a different fill alpha is requested. On
 * every value change, RefreshButton shrinks the button to the compact width when the current
 * option is an icon past the header rows.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dresses a TMP_Dropdown as a purple icon grid: named rows at the top and a grid of icons below, laid out by a <see cref="DropdownGridLayout"/> on the list content.
/// </summary>
[RequireComponent(typeof(TMP_Dropdown))]
public class IconGridDropdown : MonoBehaviour
{
    /// <summary>
    /// Frame textures are 16 pixels square. The slice border is the radius plus one, so 6 pixels,
    /// which leaves a 4-pixel middle that stretches.
    /// </summary>
    const int FRAME_SIZE = 16;
    const float FRAME_RADIUS = 5;
    const int FRAME_THICKNESS = 2;
    /// <summary>
    /// Each is built on first use through ??= and then reused by every instance while the reference
    /// stays non-null.
    /// </summary>
    static Sprite _borderSprite;
    static Sprite _cellSprite;
    static Sprite _maskSprite;
    static Sprite _selectedSprite;
    /// <summary>
    /// -1 is outside the 0–1 alpha range, so it never matches a real fill.
    /// </summary>
    static float _selectedSpriteFill = -1;

    /// <summary>Options at the top shown as full-width rows with their text.</summary>
    [Header("List"), Tooltip("Options at the top shown as full-width rows with their text.")]
    [SerializeField] int _headerRows = 1;
    /// <summary>
    /// BuildGrid also adds one _spacing per header row when it sizes the viewport.
    /// </summary>
    [SerializeField] float _headerRowHeight = 34;
    /// <summary>
    /// Also fixes the list width. With 5 columns, 40 px cells, 4 px spacing and padding 8+16, that
    /// is 24+200+16 = 240 px plus the scrollbar width.
    /// </summary>
    [SerializeField] int _columns = 5;
    /// <summary>Rows of icons shown before the list scrolls.</summary>
    [Tooltip("Rows of icons shown before the list scrolls.")]
    [SerializeField] int _visibleRows = 6;
    [SerializeField] float _cellSize = 40;
    [SerializeField] float _spacing = 4;
    /// <summary>From a cell's edge to its icon: where the selected tint shows.</summary>
    [Tooltip("From a cell's edge to its icon: where the selected tint shows.")]
    [SerializeField] float _iconInset = 3;
    /// <summary>The right side leaves room for the scrollbar.</summary>
    [Tooltip("The right side leaves room for the scrollbar.")]
    [SerializeField] RectOffset _padding = new RectOffset();

    /// <summary>Ring around the selected row or cell; the item checkmark becomes it.</summary>
    [Tooltip("Ring around the selected row or cell; the item checkmark becomes it.")]
    [SerializeField] Color _selectedColor = new Color(0.62f, 0.4f, 1, 1);
    /// <summary>Alpha of the selected ring's inside.</summary>
    [Tooltip("Alpha of the selected ring's inside.")]
    [SerializeField][Range(0, 1)] float _selectedFillAlpha = 0.18f;
    /// <summary>Border around the whole list, scrollbar included.</summary>
    [Tooltip("Border around the whole list, scrollbar included.")]
    [SerializeField] Color _borderColor = new Color(0.62f, 0.4f, 1, 0.8f);
    /// <summary>Border of each row and cell.</summary>
    [Tooltip("Border of each row and cell.")]
    [SerializeField] Color _cellBorderColor = new Color(0.62f, 0.4f, 1, 0.3f);
    /// <summary>Border of the row or cell under the pointer.</summary>
    [Tooltip("Border of the row or cell under the pointer.")]
    [SerializeField] Color _cellHoverColor = new Color(0.62f, 0.4f, 1, 0.7f);

    /// <summary>With an icon selected the button shrinks to the icon and the arrow. Off: it keeps its width, and the caption icon stays where the prefab puts it.</summary>
    [Header("Button"), Tooltip("With an icon selected the button shrinks to the icon and the arrow. Off: it keeps its width, and the caption icon stays where the prefab puts it.")]
    [SerializeField] bool _compactWhenIcon = true;
    /// <summary>Compact only: width of the button while an icon is selected.</summary>
    [Tooltip("Compact only: width of the button while an icon is selected.")]
    [SerializeField] float _compactWidth = 64;
    /// <summary>Compact only.</summary>
    [Tooltip("Compact only.")]
    [SerializeField] float _captionIconSize = 24;
    /// <summary>Compact only: from the button's left edge to the icon.</summary>
    [Tooltip("Compact only: from the button's left edge to the icon.")]
    [SerializeField] float _captionIconLeft = 10;

    /// <summary>
    /// The next two width fields are read in Initialize, before any compacting, and are written
    /// back whenever a non-icon option is selected.
    /// </summary>
    TMP_Dropdown _dropdown;
    /// <summary>
    /// True only when BuildGrid found every piece it needs. SetOptions and RefreshButton check it
    /// before doing any grid work.
    /// </summary>
    bool _isGrid;
    /// <summary>
    /// Stays -1 when there is no LayoutElement, and SetButtonWidth only writes it to a
    /// LayoutElement.
    /// </summary>
    float _fullPreferredWidth = -1;
    float _fullWidth;

    void Reset()
    {
        // Editor defaults: the right side gets 16 px against 8 px elsewhere.
        _padding = new RectOffset { left = 8, top = 8, bottom = 8, right = 16 };
    }

    void Awake()
    {
        Initialize();
    }

    /// <summary>Use instead of the dropdown's own ClearOptions/AddOptions: grid options with an icon lose their text.</summary>
    public void SetOptions(IList<TMP_Dropdown.OptionData> options, int value = 0)
    {
        // Initialize returns at once after its first run, so this call is harmless after Awake and
        // still works when Awake has not run yet.
        Initialize();
        List<TMP_Dropdown.OptionData> itemOptions = new List<TMP_Dropdown.OptionData>(options.Count);
        for (int i = 0; i < options.Count; i++)
        {
            // With one header row, option 0 keeps its text. A later option with an image becomes
            // an image with empty text. A later option without an image, or any option when the
            // grid was not built, is passed on unchanged.
            itemOptions.Add(ShowsIcon(options[i], i) ? new TMP_Dropdown.OptionData("", options[i].image) : options[i]);
        }
        _dropdown.ClearOptions();
        _dropdown.AddOptions(itemOptions);
        // Setting the value without notify skips the onValueChanged listener, so the button is
        // refreshed explicitly on the next line.
        _dropdown.SetValueWithoutNotify(value);
        RefreshButton();
    }

    bool ShowsIcon(TMP_Dropdown.OptionData option, int index)
    {
        return _isGrid && index >= _headerRows && option.image;
    }

    /// <summary>Rebuilds the prefab's list template as the grid.</summary>
    void Initialize()
    {
        // _dropdown is assigned only here, so every step below runs at most once per component.
        if (_dropdown)
        {
            return;
        }
        _dropdown = GetComponent<TMP_Dropdown>();
        // The width at first initialization is the full width restored when leaving compact mode.
        _fullWidth = ((RectTransform)transform).rect.width;
        LayoutElement layout = GetComponent<LayoutElement>();
        if (layout)
        {
            _fullPreferredWidth = layout.preferredWidth;
        }
        _isGrid = BuildGrid();
        if (_isGrid && _compactWhenIcon)
        {
            PlaceCaptionIcon();
        }
        // Registered once because the guard above stops any later run.
        _dropdown.onValueChanged.AddListener(_ => RefreshButton());
    }

    bool BuildGrid()
    {
        Image item = _dropdown.itemImage;
        RectTransform template = _dropdown.template;
        ScrollRect scroll = template ? template.GetComponent<ScrollRect>() : null;
        Toggle toggle = item ? item.GetComponentInParent<Toggle>(true) : null;
        // If the caption image, the template's ScrollRect or its content, or a Toggle above the
        // item image is missing, the prefab is left as it is and the dropdown behaves normally.
        if (_dropdown.captionImage == null || scroll == null || scroll.content == null || toggle == null)
        {
            return false;
        }
        // The scrollbar width is taken as the template width minus the viewport width. Without a
        // viewport it counts as zero.
        float scrollbar = scroll.viewport ? template.rect.width - scroll.viewport.rect.width : 0;
        float width = _padding.horizontal + _columns * _cellSize + (_columns - 1) * _spacing + scrollbar;
        // With the defaults: 16 padding + 1×(34+4) + 6×40 + 5×4 = 16+38+240+20 = 314 px.
        float viewportHeight = _padding.vertical + _headerRows * (_headerRowHeight + _spacing) + _visibleRows * _cellSize + (_visibleRows - 1) * _spacing;
        // Height the template has outside its viewport, added so that the viewport itself gets
        // viewportHeight.
        float templateBorder = scroll.viewport ? template.rect.height - scroll.viewport.rect.height : 0;
        float height = viewportHeight + templateBorder;
        // Pins the list to the button's right edge with a right pivot, so the list grows leftward
        // and its width no longer depends on the button.
        template.anchorMin = new Vector2(1, template.anchorMin.y);
        template.anchorMax = new Vector2(1, template.anchorMax.y);
        template.pivot = new Vector2(1, template.pivot.y);
        template.anchoredPosition = new Vector2(0, template.anchoredPosition.y);
        // With both x anchors at 1, sizeDelta.x is the absolute width.
        template.sizeDelta = new Vector2(width, template.sizeDelta.y);
        template.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        RectTransform row = (RectTransform)toggle.transform;
        row.sizeDelta = new Vector2(row.sizeDelta.x, _cellSize);
        RoundIcon(item);
        item.preserveAspect = true;
        if (toggle.targetGraphic is Image cell)
        {
            Stretch(cell.rectTransform, 0);
            // A 1-pixel ring with a faint 0.04 inside. It is left white so that the toggle's color
            // tint below alone sets the border color.
            UseFrame(cell, _cellSprite ??= Frame(1, 0.04f), Color.white);
        }
        // Selected uses the normal border color, so a clicked cell does not keep its hover look.
        // The multiplier of 1 shows these colors as given.
        ColorBlock cellColors = toggle.colors;
        cellColors.normalColor = _cellBorderColor;
        cellColors.highlightedColor = _cellHoverColor;
        cellColors.pressedColor = _cellHoverColor;
        cellColors.selectedColor = _cellBorderColor;
        cellColors.disabledColor = _cellBorderColor;
        cellColors.colorMultiplier = 1;
        toggle.colors = cellColors;
        TMP_Text text = _dropdown.itemText;
        if (text)
        {
            Stretch(text.rectTransform, 0);
            text.margin = new Vector4(12, 0, 12, 0);
            text.enableAutoSizing = true;
            // Auto-sizing can only shrink text. The minimum is 10, or the original size if that is
            // smaller, so the minimum never exceeds the maximum.
            text.fontSizeMax = text.fontSize;
            text.fontSizeMin = Mathf.Min(10, text.fontSize);
        }
        if (toggle.graphic is Image checkmark)
        {
            Stretch(checkmark.rectTransform, 0);
            // The toggle's checkmark becomes a 2-pixel ring in the selected color with a tinted
            // inside.
            UseFrame(checkmark, SelectedSprite(_selectedFillAlpha), _selectedColor);
            if (toggle.targetGraphic && toggle.targetGraphic.transform.parent == checkmark.transform.parent)
            {
                // Placed right after the cell background, so the ring draws over the cell's
                // border.
                checkmark.transform.SetSiblingIndex(toggle.targetGraphic.transform.GetSiblingIndex() + 1);
            }
        }
        AddBorder(template);
        // The IsChildOf tests keep every ancestor of the icon and the label, including the
        // IconMask from RoundIcon and the row itself, because disabling those would also hide the
        // icon or label.
        foreach (Graphic child in toggle.GetComponentsInChildren<Graphic>(true))
        {
            //the prefab's other graphics must not dress rows or cells
            if (child == item || child == text || child == (Graphic)toggle.targetGraphic || child == toggle.graphic || item.transform.IsChildOf(child.transform) || (text && text.transform.IsChildOf(child.transform)))
            {
                continue;
            }
            child.gameObject.SetActive(false);
        }
        GameObject content = scroll.content.gameObject;
        // An existing layout or fitter is reused, so building again on the same content adds no
        // duplicates.
        DropdownGridLayout layoutGrid = content.GetComponent<DropdownGridLayout>();
        if (!layoutGrid)
        {
            layoutGrid = content.AddComponent<DropdownGridLayout>();
        }
        layoutGrid.fullWidthRows = _headerRows;
        layoutGrid.rowHeight = _headerRowHeight;
        layoutGrid.cellSize = new Vector2(_cellSize, _cellSize);
        layoutGrid.spacing = _spacing;
        // A fresh RectOffset, so later edits to the serialized padding do not reach the layout.
        layoutGrid.padding = new RectOffset(_padding.left, _padding.right, _padding.top, _padding.bottom);
        ContentSizeFitter fitter = content.GetComponent<ContentSizeFitter>();
        if (!fitter)
        {
            fitter = content.AddComponent<ContentSizeFitter>();
        }
        // The content grows to fit all options, and the viewport scrolls past _visibleRows.
        fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        return true;
    }

    /// <summary>
    /// Fills the parent, with inset pixels on every side.
    /// </summary>
    static void Stretch(RectTransform rect, float inset)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.offsetMin = new Vector2(inset, inset);
        rect.offsetMax = new Vector2(-inset, -inset);
    }

    /// <summary>Clips the icon in a rounded mask and insets it for the selected ring.</summary>
    void RoundIcon(Image icon)
    {
        Transform parent = icon.transform.parent;
        // Reuses the wrapper when the icon already sits in an IconMask. Otherwise it wraps the
        // icon in a new one at the icon's old sibling index, so draw order is kept.
        Image slot = parent.name == "IconMask" ? parent.GetComponent<Image>() : null;
        if (!slot)
        {
            GameObject holder = new GameObject("IconMask", typeof(RectTransform), typeof(Image), typeof(Mask));
            slot = holder.GetComponent<Image>();
            slot.transform.SetParent(parent, false);
            slot.transform.SetSiblingIndex(icon.transform.GetSiblingIndex());
            icon.transform.SetParent(slot.transform, false);
        }
        slot.raycastTarget = false;
        // The mask only clips. Its opaque rounded square, Frame(0, 1), is never drawn.
        slot.GetComponent<Mask>().showMaskGraphic = false;
        UseFrame(slot, _maskSprite ??= Frame(0, 1), Color.white);
        // The inset leaves a band between the cell edge and the icon where the selected ring's
        // tint shows.
        Stretch(slot.rectTransform, _iconInset);
        Stretch(icon.rectTransform, 0);
    }

    void AddBorder(RectTransform template)
    {
        // Reuses an existing ListBorder. Drawing it last puts it on top of the viewport and the
        // scrollbar.
        Transform existing = template.Find("ListBorder");
        Image border = existing ? existing.GetComponent<Image>() : new GameObject("ListBorder", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        border.transform.SetParent(template, false);
        border.transform.SetAsLastSibling();
        border.raycastTarget = false;
        Stretch(border.rectTransform, 0);
        UseFrame(border, _borderSprite ??= Frame(FRAME_THICKNESS, 0), _borderColor);
    }

    static Sprite SelectedSprite(float fillAlpha)
    {
        // The cache holds one sprite. An instance built earlier keeps the sprite it was given, and
        // only later calls get the rebuilt one.
        if (_selectedSprite == null || !Mathf.Approximately(_selectedSpriteFill, fillAlpha))
        {
            _selectedSprite = Frame(FRAME_THICKNESS, fillAlpha);
            _selectedSpriteFill = fillAlpha;
        }
        return _selectedSprite;
    }

    static void UseFrame(Image image, Sprite sprite, Color color)
    {
        image.sprite = sprite;
        // Sliced, so the rounded corners keep their size whatever size the image is stretched to.
        image.type = Image.Type.Sliced;
        image.pixelsPerUnitMultiplier = 1;
        image.color = color;
    }

    /// <summary>A rounded frame of white: opaque inside the rounded square and within the ring's thickness of its edge, <paramref name="fillAlpha"/> further in.</summary>
    static Sprite Frame(int thickness, float fillAlpha)
    {
        Texture2D texture = new Texture2D(FRAME_SIZE, FRAME_SIZE, TextureFormat.RGBA32, false) { filterMode = FilterMode.Bilinear, wrapMode = TextureWrapMode.Clamp, hideFlags = HideFlags.HideAndDontSave };
        float center = FRAME_SIZE / 2f;
        Color[] pixels = new Color[FRAME_SIZE * FRAME_SIZE];
        for (int y = 0; y < FRAME_SIZE; y++)
        {
            for (int x = 0; x < FRAME_SIZE; x++)
            {
                // Signed distance to a rounded square: negative inside. Center 8 minus radius 5
                // puts the corner centers 3 pixels from the middle.
                Vector2 corner = new Vector2(Mathf.Abs(x + 0.5f - center), Mathf.Abs(y + 0.5f - center)) - Vector2.one * (center - FRAME_RADIUS);
                float distance = Vector2.Max(corner, Vector2.zero).magnitude + Mathf.Min(Mathf.Max(corner.x, corner.y), 0) - FRAME_RADIUS;
                // At pixel (7.5, 7.5), corner is (-2.5, -2.5), so distance is -2.5-5 = -7.5.
                // outside is 1. With thickness 2, inside is clamp01(-7.5+2.5) = 0, so alpha equals
                // fillAlpha. At the edge pixel (0.5, 7.5), distance is -0.5, inside is 1, and
                // alpha is 1.
                float outside = Mathf.Clamp01(0.5f - distance);
                float inside = Mathf.Clamp01(distance + thickness + 0.5f);
                pixels[y * FRAME_SIZE + x] = new Color(1, 1, 1, outside * Mathf.Max(fillAlpha, inside));
            }
        }
        texture.SetPixels(pixels);
        texture.Apply();
        float slice = FRAME_RADIUS + 1;
        // 6-pixel borders on all four sides, matching the 9-slice used by UseFrame.
        Sprite sprite = Sprite.Create(texture, new Rect(0, 0, FRAME_SIZE, FRAME_SIZE), new Vector2(0.5f, 0.5f), 100, 0, SpriteMeshType.FullRect, new Vector4(slice, slice, slice, slice));
        sprite.hideFlags = HideFlags.HideAndDontSave;
        return sprite;
    }

    /// <summary>
    /// Anchors the caption icon to the button's middle-left, so it stays in place when the button
    /// shrinks.
    /// </summary>
    void PlaceCaptionIcon()
    {
        RectTransform icon = _dropdown.captionImage.rectTransform;
        icon.anchorMin = new Vector2(0, 0.5f);
        icon.anchorMax = new Vector2(0, 0.5f);
        icon.pivot = new Vector2(0, 0.5f);
        icon.anchoredPosition = new Vector2(_captionIconLeft, 0);
        icon.sizeDelta = new Vector2(_captionIconSize, _captionIconSize);
        _dropdown.captionImage.preserveAspect = true;
    }

    void RefreshButton()
    {
        if (!_compactWhenIcon)
        {
            return;
        }
        int value = _dropdown.value;
        // Compact only for a valid index past the header rows whose option has an image. With one
        // header row, value 0 always gives the full width.
        bool compact = _isGrid && value >= _headerRows && value < _dropdown.options.Count && _dropdown.options[value].image;
        SetButtonWidth(compact ? _compactWidth : _fullWidth, compact ? _compactWidth : _fullPreferredWidth);
    }

    void SetButtonWidth(float width, float preferredWidth)
    {
        RectTransform rect = (RectTransform)transform;
        // Keeps the right edge fixed. Shrinking from 200 to 64 with pivot 0.5 shrinks each side by
        // 68, so the position moves right by 68. With pivot 1, delta is 0.
        float delta = (rect.rect.width - width) * (1 - rect.pivot.x);
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        //inside a layout group the anchored position is owned by the group
        if (!transform.parent || transform.parent.GetComponent<ILayoutGroup>() == null)
        {
            rect.anchoredPosition += new Vector2(delta, 0);
        }
        LayoutElement layout = GetComponent<LayoutElement>();
        if (layout)
        {
            layout.preferredWidth = preferredWidth;
        }
        // Queues a layout rebuild, so parents pick up the new size and preferred width.
        LayoutRebuilder.MarkLayoutForRebuild(rect);
    }
}
