/*
 * Recolors the characters of each TMP link in the attached TextMeshProUGUI's mesh by hover, press
 * and interactable state, and routes clicks to actions by link id. Pointer enter and exit switch
 * per-frame hit testing in Update on and off, and Update records which link index is hovered.
 * Pointer down and up set a pressed flag. Each color-relevant change funnels into
 * RefreshLinkColors, which writes vertex colors straight into the mesh and uploads only the color
 * stream. A text rebuild regenerates those colors, so a global TMP text-changed listener repaints
 * after it.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

// Makes TMP <link="..."> tags inside a TextMeshProUGUI drive an in-place color swap.
//
// The component OWNS the link colors. A link is painted with the Normal color, with the
// Highlighted color while hovered, with the Pressed color while pressed, or with the
// Disabled color when not interactable. Hover is driven by a per-frame raycast against
// TMP's link info while the pointer is over this object.
//
// The inspector maps each <link="id"> id to an action.
[RequireComponent(typeof(TextMeshProUGUI))]
public class LinkableTMP : MonoBehaviour,
    IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
{
    [Serializable]
    public class LinkBinding
    {
        [Tooltip("The id inside <link=\"id\">, matched against the clicked link.")]
        public string id;
        public UnityEvent onClick;
    }

    [Serializable]
    public class LinkClickedEvent : UnityEvent<string> { }

    [Header("Link colors (owned by this component, not the translation)")]
    [SerializeField] private Color32 _normalColor = new Color32(0xE3, 0xB6, 0xFF, 0xFF);
    [SerializeField] private Color32 _highlightedColor = new Color32(0xFF, 0xFF, 0xFF, 0xFF);
    [SerializeField] private Color32 _pressedColor = new Color32(0xC9, 0xA0, 0xE6, 0xFF);
    [SerializeField] private Color32 _disabledColor = new Color32(0xE3, 0xB6, 0xFF, 0x80);

    [Header("Behaviour")]
    [SerializeField]
    [Tooltip("When off, links show the disabled color and ignore clicks.")]
    private bool _interactable = true;

    [Header("Actions")] 
    [SerializeField]
    [Tooltip("Per-link actions, matched by the <link=\"id\"> id.")]
    private List<LinkBinding> _links = new List<LinkBinding>();
    [SerializeField]
    [Tooltip("Raised on every link click with the link id. Useful for code-side routing.")]
    private LinkClickedEvent _onLinkClicked = new LinkClickedEvent();
    
    public bool interactable
    {
        get { return _interactable; }
        set
        {
            if (_interactable == value) return;
            _interactable = value;
            RefreshLinkColors();
        }
    }

    public LinkClickedEvent onLinkClicked => _onLinkClicked;

    private TextMeshProUGUI _tmp;
    private PointerEventData _pointer;
    private bool _pointerInside;
    private bool _pressed;
    /// <summary>
    /// -1 means no link is hovered, the same value FindIntersectingLink returns on a miss.
    /// </summary>
    private int _hoveredLink = -1;

    void Awake()
    {
        _tmp = GetComponent<TextMeshProUGUI>();
    }

    void OnEnable()
    {
        TMPro_EventManager.TEXT_CHANGED_EVENT.Add(OnTextChanged);
        RefreshLinkColors();
    }

    void OnDisable()
    {
        // Clears pointer state as well as unsubscribing, so a re-enable starts with no hover or
        // press even if no exit event arrived while disabled.
        TMPro_EventManager.TEXT_CHANGED_EVENT.Remove(OnTextChanged);
        _pointerInside = false;
        _pressed = false;
        _hoveredLink = -1;
        _pointer = null;
    }

    void Update()
    {
        // Only track hover while the pointer is over this object.
        if (!_pointerInside || _pointer == null || _tmp.textInfo == null)
            return;

        // While not interactable, hover is forced to none; ResolveColor would return the disabled
        // color anyway.
        int found = _interactable
            ? TMP_TextUtilities.FindIntersectingLink(_tmp, _pointer.position, GetEventCamera())
            : -1;

        // Repaints only when the hovered index changes, not every frame.
        if (found == _hoveredLink)
            return;

        _hoveredLink = found;
        RefreshLinkColors();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Update reads this event object's position every frame while the pointer is inside.
        _pointer = eventData;
        _pointerInside = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _pointerInside = false;
        _pressed = false;
        _pointer = null;

        if (_hoveredLink == -1)
            return;

        _hoveredLink = -1;
        RefreshLinkColors();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press on text outside any link never shows the pressed color.
        if (!_interactable || _hoveredLink == -1)
            return;

        _pressed = true;
        RefreshLinkColors();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_pressed)
            return;

        _pressed = false;
        RefreshLinkColors();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_interactable || _tmp.textInfo == null)
            return;

        // Hit-tests again at the click's own position rather than relying on _hoveredLink.
        int index = TMP_TextUtilities.FindIntersectingLink(_tmp, eventData.position, GetEventCamera());
        if (index == -1)
            return;

        InvokeLink(_tmp.textInfo.linkInfo[index].GetLinkID());
    }

    private void InvokeLink(string id)
    {
        // Only the first binding whose id matches runs and null entries are skipped;
        // _onLinkClicked is raised afterwards whether or not any binding matched.
        foreach (var binding in _links)
        {
            if (binding == null || binding.id != id)
                continue;

            if (binding.onClick != null)
                binding.onClick.Invoke();
            break;
        }

        _onLinkClicked.Invoke(id);
    }

    void OnTextChanged(UnityEngine.Object obj)
    {
        // TEXT_CHANGED_EVENT fires for every TMP object, so other senders are ignored. A rebuild
        // resets vertex colors and may renumber links, hence the hover reset and repaint.
        if (obj != _tmp)
            return;

        _hoveredLink = -1;
        RefreshLinkColors();
    }

    public void RefreshLinkColors()
    {
        // Fetched here too because public callers such as SetLinkColors or the interactable setter
        // can run before Awake.
        if (_tmp == null)
            _tmp = GetComponent<TextMeshProUGUI>();

        var textInfo = _tmp.textInfo;
        if (textInfo == null || textInfo.linkCount == 0)
            return;

        for (int i = 0; i < textInfo.linkCount; i++)
            ApplyColorToLink(textInfo, i, ResolveColor(i));

        // Uploads only the Colors32 stream of the modified mesh, leaving geometry untouched.
        _tmp.UpdateVertexData(TMP_VertexDataUpdateFlags.Colors32);
    }

    /// <summary>
    /// Disabled wins over everything, and only the hovered link can be pressed or highlighted: with
    /// link 2 hovered and _pressed true, link 2 gets _pressedColor and the rest get _normalColor.
    /// </summary>
    private Color32 ResolveColor(int linkIndex)
    {
        if (!_interactable) return _disabledColor;
        if (linkIndex != _hoveredLink) return _normalColor;
        return _pressed ? _pressedColor : _highlightedColor;
    }

    static void ApplyColorToLink(TMP_TextInfo textInfo, int linkIndex, Color32 color)
    {
        var linkInfo = textInfo.linkInfo[linkIndex];
        int start = linkInfo.linkTextfirstCharacterIndex;
        int end = start + linkInfo.linkTextLength;

        // Each visible character is a quad of four vertices starting at vertexIndex in its
        // material's mesh, and invisible characters such as spaces have no quad. A link whose
        // first index is 5 with length 3 paints characters 5, 6 and 7.
        for (int i = start; i < end && i < textInfo.characterInfo.Length; i++)
        {
            var charInfo = textInfo.characterInfo[i];
            if (!charInfo.isVisible)
                continue;

            int materialIndex = charInfo.materialReferenceIndex;
            if (materialIndex < 0 || materialIndex >= textInfo.meshInfo.Length)
                continue;

            var colors = textInfo.meshInfo[materialIndex].colors32;
            int vertexIndex = charInfo.vertexIndex;
            if (colors == null || vertexIndex + 3 >= colors.Length)
                continue;

            colors[vertexIndex] = color;
            colors[vertexIndex + 1] = color;
            colors[vertexIndex + 2] = color;
            colors[vertexIndex + 3] = color;
        }
    }

    Camera GetEventCamera()
    {
        var canvas = _tmp.canvas;
        // Screen-space overlay canvases pass a null camera to TMP's hit testing; other render
        // modes use the canvas's worldCamera.
        if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            return null;
        return canvas.worldCamera;
    }

    /// <summary>Replaces the link colors and repaints the links.</summary>
    public void SetLinkColors(Color32 normal, Color32 highlighted, Color32 pressed, Color32 disabled)
    {
        _normalColor = normal;
        _highlightedColor = highlighted;
        _pressedColor = pressed;
        _disabledColor = disabled;
        RefreshLinkColors();
    }
}
