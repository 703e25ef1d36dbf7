/*
 * Builds an editing sidebar at runtime and adds rows to it. Awake makes a screen-space canvas, an
 * EventSystem and a left scroll view when none are assigned. CreateText, CreateSpace and
 * CreateFloatSlider then append rows under contentParent in call order, and the vertical layout
 * stacks them in that order. Each slider starts from a getter value and sends every change to a
 * setter delegate. Start hides the canvas, and P toggles it.
 */
using System;
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds a runtime sidebar entirely in code for editing behaviour tree values.
/// Call CreateText / CreateSpace / CreateFloatSlider to add rows.
/// Press P to hide or show the panel.
/// </summary>
public class BTRuntimePanel : MonoBehaviour
{
    /// <summary>
    /// If a canvas is assigned but contentParent is not, the sidebar and its title row are built
    /// under that canvas. If contentParent is assigned, no sidebar or title is built.
    /// </summary>
    [Header("Optional: assign your own UI root")]
    public Canvas canvas;
    public RectTransform contentParent;
    public Font font;

    private BehaviorTree bt;

    private void Awake()
    {
        // The font is resolved before EnsureUIRoot because that call already creates the title
        // labels with it.
        if (font == null)
            font = Resources.GetBuiltinResource<Font>("Arial.ttf");

        // All row builders parent to contentParent, so they depend on this having run first.
        EnsureUIRoot();
    }

    private void Start()
    {
        // Hiding only disables the Canvas component. The rows and this component stay active, so
        // Update keeps polling for P.
        SetVisible(false);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.P))
            ToggleVisible();
    }
    public void SetBehaviorTree(BehaviorTree behaviorTree)
    {
        bt = behaviorTree;
    }
    public void CreateText(string text)
    {
       
        // A flexible width of 1 with no preferred width makes the label fill the 34-unit row.
        var row = NewRow("TextRow", 34f);
        MakeLabel(text, row, anchor: TextAnchor.MiddleLeft,
                  preferredWidth: -1f, flexible: 1f, fontSize: 16, bold: true);

    }
    public void CreateSpace(float height = 12f)
    {
        // The spacer has no graphic, so only its preferredHeight contributes to the vertical
        // layout.
        GameObject go = new GameObject("Spacer", typeof(RectTransform), typeof(LayoutElement));
        go.transform.SetParent(contentParent, false);
        go.GetComponent<LayoutElement>().preferredHeight = height;
    }

    public void CreateFloatSlider(string label, Func<float> getter, Action<float> setter, float min, float max)
    {
        // The label is its own 20-high entry above the slider row, not a child of that row.
        GameObject labelGo = new GameObject("Label", typeof(RectTransform), typeof(Text), typeof(LayoutElement));
        labelGo.transform.SetParent(contentParent, false);
        Text t = labelGo.GetComponent<Text>();
        t.text = label;
        t.font = font;
        t.fontSize = 14;
        t.color = new Color(0.92f, 0.92f, 0.92f);
        t.alignment = TextAnchor.LowerLeft;
        labelGo.GetComponent<LayoutElement>().preferredHeight = 20f;

        var row = NewRow("SliderRow", 56f);

        GameObject container = new GameObject("SliderContainer", typeof(RectTransform), typeof(LayoutElement));
        container.transform.SetParent(row, false);
        var containerLayout = container.GetComponent<LayoutElement>();
        // The container takes whatever width is left in the row after the 80-wide value label and
        // the 12-unit spacing.
        containerLayout.flexibleWidth = 1f;
        containerLayout.minHeight = 40f;

        var containerRT = container.GetComponent<RectTransform>();
        containerRT.anchorMin = new Vector2(0f, 0.5f);
        containerRT.anchorMax = new Vector2(1f, 0.5f);
        containerRT.pivot = new Vector2(0.5f, 0.5f);
        containerRT.sizeDelta = new Vector2(-90f, 36f);

        GameObject track = new GameObject("Track", typeof(RectTransform), typeof(Image));
        track.transform.SetParent(container.transform, false);
        var trackRT = track.GetComponent<RectTransform>();
        trackRT.anchorMin = new Vector2(0f, 0.5f);
        trackRT.anchorMax = new Vector2(1f, 0.5f);
        trackRT.pivot = new Vector2(0.5f, 0.5f);
        // The track stretches across the container and is a raycast target. Presses on it bubble
        // up to the Slider on the container.
        trackRT.sizeDelta = new Vector2(0f, 6f);
        var trackImg = track.GetComponent<Image>();
        trackImg.color = new Color(0.22f, 0.22f, 0.22f, 1f);
        trackImg.raycastTarget = true;

        GameObject handle = new GameObject("Handle", typeof(RectTransform), typeof(Image));
        handle.transform.SetParent(container.transform, false);
        var handleRT = handle.GetComponent<RectTransform>();
        // The Slider positions the handle by setting its anchors inside its parent, here the
        // container, so the handle travels the container's width.
        handleRT.sizeDelta = new Vector2(16f, 28f);
        var handleImg = handle.GetComponent<Image>();
        handleImg.color = new Color(0.98f, 0.98f, 0.98f, 0.98f);

        // The Slider is added after the track and handle exist, so its handle and target graphic
        // can be wired in directly.
        var slider = container.AddComponent<Slider>();
        slider.transition = Selectable.Transition.ColorTint;
        slider.targetGraphic = handleImg;
        slider.handleRect = handleRT;
        slider.direction = Slider.Direction.LeftToRight;
        slider.minValue = min;
        slider.maxValue = max;

        // An out-of-range start is clamped. A getter of 3 with range 0..2 shows 2, and a null
        // getter starts at min. The clamped value is not sent to the setter.
        float current = getter != null ? Mathf.Clamp(getter(), min, max) : min;
        // Setting the value without notification keeps the setter from firing while the row is
        // being built.
        slider.SetValueWithoutNotify(current);

        // The value text is created after the container, so it sits on the right. "0.##" shows at
        // most two decimals: 1.257 shows as 1.26 and 2 shows as 2.
        var valueText = MakeLabel(current.ToString("0.##"), row, anchor: TextAnchor.MiddleRight,
                                  preferredWidth: 80f, flexible: 0f, fontSize: 16, bold: true);
        valueText.color = new Color(0.55f, 1f, 0.6f);

        // The label updates before the setter runs, and a null setter is allowed.
        slider.onValueChanged.AddListener(v =>
        {
            valueText.text = v.ToString("0.##");
            setter?.Invoke(v);
        });
    }

    public void SetVisible(bool visible)
    {
        if (canvas != null)
            canvas.enabled = visible;
    }

    public void ToggleVisible()
    {
        if (canvas != null)
            canvas.enabled = !canvas.enabled;
    }

    // -------------------------------------------------------------------
    // UI BUILDER
    // -------------------------------------------------------------------

    private void EnsureUIRoot()
    {
        if (canvas == null)
        {
            // The generated canvas is a root object, not a child of this GameObject.
            GameObject canvasGo = new GameObject("BTRuntimePanel_Canvas", typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
            canvas = canvasGo.GetComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.sortingOrder = 100;

            CanvasScaler scaler = canvasGo.GetComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // UI units are relative to 1920x1080, with width and height weighted equally. The
            // 520-wide sidebar scales with the screen.
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            scaler.matchWidthOrHeight = 0.5f;
        }

        // The slider needs an EventSystem to receive input, so one is created only when the scene
        // has none. StandaloneInputModule reads the legacy input manager.
        if (FindFirstObjectByType<EventSystem>() == null)
        {
            new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
        }

        // Full-height left sidebar
        if (contentParent == null)
        {
            GameObject panelGo = new GameObject("BTRuntimePanel_Root", typeof(RectTransform), typeof(Image));
            panelGo.transform.SetParent(canvas.transform, false);
            var panelRT = panelGo.GetComponent<RectTransform>();
            panelRT.anchorMin = new Vector2(0f, 0f);
            // Anchoring the bottom-left and top-left corners with a zero height delta gives a
            // full-height strip 520 units wide at the left edge.
            panelRT.anchorMax = new Vector2(0f, 1f);
            panelRT.pivot = new Vector2(0f, 1f);
            panelRT.sizeDelta = new Vector2(520f, 0f);

            Image panelImg = panelGo.GetComponent<Image>();
            panelImg.color = new Color(0.08f, 0.08f, 0.08f, 0.96f);

            GameObject scrollGO = new GameObject("ScrollView", typeof(RectTransform), typeof(ScrollRect), typeof(Image), typeof(Mask));
            scrollGO.transform.SetParent(panelGo.transform, false);
            var scrollRT = scrollGO.GetComponent<RectTransform>();
            scrollRT.anchorMin = Vector2.zero;
            scrollRT.anchorMax = Vector2.one;
            // The scroll view is inset 12 units from every edge of the sidebar.
            scrollRT.offsetMin = new Vector2(12f, 12f);
            scrollRT.offsetMax = new Vector2(-12f, -12f);

            Image scrollImg = scrollGO.GetComponent<Image>();
            scrollImg.color = new Color(0f, 0f, 0f, 0.25f);

            Mask mask = scrollGO.GetComponent<Mask>();
            // Hiding the mask graphic keeps the clipping but does not draw the scroll view's
            // tinted image.
            mask.showMaskGraphic = false;

            // Content is anchored to the top with a preferred-height fitter, so it grows downward
            // as rows are added. The ScrollRect scrolls it once it exceeds the view.
            GameObject contentGO = new GameObject("Content", typeof(RectTransform), typeof(VerticalLayoutGroup), typeof(ContentSizeFitter));
            contentGO.transform.SetParent(scrollGO.transform, false);
            contentParent = contentGO.GetComponent<RectTransform>();
            contentParent.anchorMin = new Vector2(0f, 1f);
            contentParent.anchorMax = new Vector2(1f, 1f);
            contentParent.pivot = new Vector2(0.5f, 1f);
            contentParent.anchoredPosition = Vector2.zero;
            contentParent.sizeDelta = new Vector2(0f, 0f);

            ContentSizeFitter fitter = contentGO.GetComponent<ContentSizeFitter>();
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            ScrollRect sr = scrollGO.GetComponent<ScrollRect>();
            sr.content = contentParent;
            sr.horizontal = false;
            sr.vertical = true;
            sr.scrollSensitivity = 24f;

            // contentParent was assigned above, so CreateSpace and NewRow already target the new
            // content area.
            CreateSpace(4f);

            // Header row
            var row = NewRow("TitleRow", 42f);
            // Both title labels have flexible width 1, so they split the row evenly.
            var title = MakeLabel("BT Panel", row, TextAnchor.MiddleCenter, preferredWidth: -1f, flexible: 1f, fontSize: 20, bold: true);
            title.color = new Color(0.35f, 0.85f, 1f);
            MakeLabel("Hide/Show with P", row, TextAnchor.MiddleCenter, preferredWidth: -1f, flexible: 1f, fontSize: 20, bold: true);

            CreateSpace(6f);
        }

    }

    private RectTransform NewRow(string name, float height = 44f)
    {
        // Every row is a horizontal layout with a dark background. Rows with text, such as the
        // labels and the value text, have their own layout elements.
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(HorizontalLayoutGroup), typeof(LayoutElement), typeof(Image));
        go.transform.SetParent(contentParent, false);

        RectTransform rt = go.GetComponent<RectTransform>();
        HorizontalLayoutGroup hlg = go.GetComponent<HorizontalLayoutGroup>();
        hlg.childAlignment = TextAnchor.MiddleCenter;
        hlg.spacing = 12f;
        // Children are sized by their layout elements without forced expansion, so preferred and
        // flexible widths decide the split.
        hlg.childControlWidth = true;
        hlg.childControlHeight = true;
        hlg.childForceExpandWidth = false;
        hlg.childForceExpandHeight = false;
        hlg.padding = new RectOffset(12, 12, 3, 3);

        LayoutElement le = go.GetComponent<LayoutElement>();
        le.preferredHeight = height;
        // Equal minimum and preferred heights keep the row at a fixed height in the vertical
        // layout.
        le.minHeight = height;

        Image img = go.GetComponent<Image>();
        img.color = new Color(0.14f, 0.14f, 0.14f, 0.7f);
        // The row background is not a raycast target, so pointer hits pass through to what lies
        // beneath it.
        img.raycastTarget = false;

        return rt;
    }

    private Text MakeLabel(string text, RectTransform parent, TextAnchor anchor, float preferredWidth = -1f, float flexible = 0f, int fontSize = 14, bool bold = false)
    {
        GameObject go = new GameObject("Text", typeof(RectTransform), typeof(Text), typeof(LayoutElement));
        go.transform.SetParent(parent, false);

        Text t = go.GetComponent<Text>();
        t.text = text;
        t.font = font;
        t.fontSize = fontSize;
        t.fontStyle = FontStyle.Normal;
        t.alignment = anchor;
        t.color = new Color(0.96f, 0.96f, 0.96f);
        t.raycastTarget = false;
        // Best fit shrinks long text to as small as 10. With fontSize 16 the text sizes between 10
        // and 16, and a non-positive fontSize caps it at 114.
        t.resizeTextForBestFit = true;
        t.resizeTextMinSize = 10;
        t.resizeTextMaxSize = fontSize > 0 ? fontSize : 114;

        LayoutElement le = go.GetComponent<LayoutElement>();
        // Zero or negative arguments leave the layout element values unset, so the text's own
        // preferred width and no flex apply.
        if (preferredWidth > 0f) le.preferredWidth = preferredWidth;
        if (flexible > 0f) le.flexibleWidth = flexible;

        return t;
    }

}
