/*
 * Draws an F12-toggled IMGUI window that shows subscription state and lets the user flip the
 * subscription, change its recorded source and open checkout plans. Update only flips visibility.
 * OnGUI builds the styles on first use, derives a scale from the screen, sizes and clamps the
 * window rect in unscaled virtual units, then draws it under a scaling GUI.matrix. DrawWindow
 * stacks the status, source and checkout panels in a scroll view, and each button calls straight
 * into the static SubscriptionHandler or BillingService.
 */
using System;
using UnityEngine;
using static PlayerDB;

namespace Subscription
{
    /// <summary>
    /// Debug-only overlay that shows the current subscription state.
    /// Drawn with immediate-mode OnGUI (no scene or prefab wiring) and toggled with F12.
    /// The whole window is scaled uniformly off the screen size, so resizing the display
    /// (windowed vs fullscreen vs higher resolution) keeps it the same apparent size —
    /// and since the size is recomputed from the live screen size every frame, the window
    /// is kept inside the screen when switching between fullscreen and windowed.
    /// </summary>
    public class SubscriptionStatusDebugger : MonoBehaviour
    {
        /// <summary>
        /// GUI.Window uses this id to track the window and its drag state across frames, so it must
        /// not clash with another window drawn in the same OnGUI pass.
        /// </summary>
        private const int WINDOW_ID = 999;
        /// <summary>
        /// Design sizes are in virtual units and are multiplied by _uiScale on screen. At scale
        /// 1.5, the 300-wide window covers 450 pixels.
        /// </summary>
        private const float DESIGN_WIDTH = 300f;
        private const float DESIGN_HEIGHT = 500f;
        /// <summary>
        /// This gap, in virtual units, is left at the screen edges both when capping the window
        /// size and when placing it top-right.
        /// </summary>
        private const float SCREEN_MARGIN = 16f;
        
        // Palette
        private static readonly Color ColWindow = new Color(0.10f, 0.11f, 0.14f, 0.97f);
        private static readonly Color ColPanel = new Color(0.15f, 0.16f, 0.20f, 1f);
        private static readonly Color ColAccent = new Color(0.45f, 0.36f, 0.98f, 1f);
        private static readonly Color ColAccentHi = new Color(0.55f, 0.47f, 1f, 1f);
        private static readonly Color ColSecondary = new Color(0.22f, 0.24f, 0.30f, 1f);
        private static readonly Color ColSecondaryHi = new Color(0.29f, 0.32f, 0.39f, 1f);
        private static readonly Color ColText = new Color(0.92f, 0.93f, 0.96f, 1f);
        private static readonly Color ColMuted = new Color(0.60f, 0.63f, 0.71f, 1f);
        private static readonly Color ColSuccess = new Color(0.34f, 0.80f, 0.48f, 1f);
        private static readonly Color ColWarning = new Color(0.98f, 0.66f, 0.28f, 1f);

        private float _uiScale = 1.5f;

        private bool _isVisible;
        /// <summary>
        /// The position persists between frames so a drag sticks, while width and height are
        /// rewritten every frame.
        /// </summary>
        private Rect _windowRect = new Rect(0f, 0f, DESIGN_WIDTH, DESIGN_HEIGHT);
        private Vector2 _scroll = Vector2.zero;
        /// <summary>
        /// While this is false, the next OnGUI snaps the window to the top-right corner; the reset
        /// button clears it.
        /// </summary>
        private bool _placed;
        private bool _stylesBuilt;

        private GUIStyle _windowStyle;
        private GUIStyle _titleStyle;
        private GUIStyle _subtitleStyle;
        private GUIStyle _sectionStyle;
        private GUIStyle _descStyle;
        private GUIStyle _labelStyle;
        private GUIStyle _valueStyle;
        private GUIStyle _panelStyle;
        private GUIStyle _primaryBtn;
        private GUIStyle _secondaryBtn;

        private void Update()
        {
            // Only a user whose permission value is 99 can toggle the window. OnGUI does not check
            // this again.
            if (PlayerDB.userData.permission != 99)
                return;
            
            if (Input.GetKeyDown(KeyCode.F12))
                _isVisible = !_isVisible;
        }

        private void OnGUI()
        {
            
            if (!_isVisible)
                return;

            // GUI.skin is only usable inside OnGUI, so the styles are built here on the first
            // visible frame rather than at startup.
            BuildStyles();

            // The scale follows the tighter axis against 1600×900. At 1920×1080 it is 1.2. At
            // 1280×720 it is 0.8, raised to 1. At 3840×2160 it is 2.4, capped at 1.75.
            _uiScale = Mathf.Clamp(Mathf.Min(Screen.width / 1600f, Screen.height / 900f), 1f, 1.75f);

            // Size against the live screen size (not a captured origin) so toggling
            // fullscreen/windowed keeps the window on screen right away.
            float virtualWidth = Screen.width / _uiScale;
            float virtualHeight = Screen.height / _uiScale;

            // Caps the size so the margins still fit. At 1280×720 and scale 1 the height stays
            // 500, while on a screen 400 units high it shrinks to 368.
            _windowRect.width = Mathf.Min(DESIGN_WIDTH, virtualWidth - SCREEN_MARGIN * 2f);
            _windowRect.height = Mathf.Min(DESIGN_HEIGHT, virtualHeight - SCREEN_MARGIN * 2f);

            if (!_placed)
            {
                // Places the window top-right. At 1920 pixels wide and scale 1.2 the virtual width
                // is 1600, so x becomes 1600 - 300 - 16 = 1284.
                _windowRect.x = virtualWidth - _windowRect.width - SCREEN_MARGIN;
                _windowRect.y = SCREEN_MARGIN;
                _placed = true;
            }

            // Keeps the whole window visible after a resize or a drag. Mathf.Max keeps the upper
            // bound at zero or above when the window is wider than the screen.
            _windowRect.x = Mathf.Clamp(_windowRect.x, 0f, Mathf.Max(0f, virtualWidth - _windowRect.width));
            _windowRect.y = Mathf.Clamp(_windowRect.y, 0f, Mathf.Max(0f, virtualHeight - _windowRect.height));

            var previousMatrix = GUI.matrix;
            // The matrix scales everything drawn in the window, which is why the rect stays in
            // virtual units. Restoring the previous matrix afterwards leaves other OnGUI drawing
            // unscaled.
            GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(_uiScale, _uiScale, 1f));
            // GUI.Window returns the rect after dragging, and storing it is what makes a drag
            // persist.
            _windowRect = GUI.Window(WINDOW_ID, _windowRect, DrawWindow, GUIContent.none, _windowStyle);
            GUI.matrix = previousMatrix;
        }

        private void DrawWindow(int windowID)
        {
            GUILayout.Label("SUBSCRIPTION DEBUGGER", _titleStyle);
            GUILayout.Label("Admin only · F12 to toggle · drag to move", _subtitleStyle);
            GUILayout.Space(8f);

            // 78 units are reserved for the title, subtitle and spacing above the scroll view. The
            // floor of 120 keeps a short window's scroll area usable.
            float scrollHeight = _windowRect.height - 78f;
            _scroll = GUILayout.BeginScrollView(_scroll, GUILayout.Height(Mathf.Max(120f, scrollHeight)));

            DrawStatusPanel();

            GUILayout.Space(10f);

            if (GUILayout.Button("Toggle Subscription", _primaryBtn, GUILayout.Height(34f)))
                SubscriptionHandler.ToggleSub();

            GUILayout.Space(12f);

            DrawSourcePanel();

            GUILayout.Space(12f);

            DrawCreatePanel();

            GUILayout.Space(12f);

            // Clearing the flag makes the next OnGUI place the window top-right again.
            if (GUILayout.Button("Reset Window Position", _secondaryBtn, GUILayout.Height(26f)))
                _placed = false;

            GUILayout.EndScrollView();
            // This is called last so the buttons above get clicks first. Only the top 60 units of
            // the window act as the drag handle.
            GUI.DragWindow(new Rect(0f, 0f, _windowRect.width, 60f));
        }

        private void DrawStatusPanel()
        {
            GUILayout.BeginVertical(_panelStyle);
            GUILayout.Label("STATUS", _sectionStyle);

            var state = SubscriptionHandler.SubscriptionState;
            bool isSubscribed = SubscriptionHandler.HasValidSubscription();

            // Valid shows green, Expired orange, and any other state the muted grey.
            Color stateColor = state switch
            {
                SubscriptionState.Valid => ColSuccess,
                SubscriptionState.Expired => ColWarning,
                _ => ColMuted
            };

            DrawRow("State", state.ToString(), stateColor);
            DrawRow("Subscribed", isSubscribed ? "Yes" : "No", isSubscribed ? ColSuccess : ColMuted);
            DrawRow("Source", SubscriptionHandler.GetSubscriptionSource().ToString(), ColText);

            DateTimeOffset endDate = SubscriptionHandler.GetSubscriptionEndDate();
            // MinValue stands for no end date and is shown as a dash. Other dates are converted to
            // local time before formatting.
            string endDateText = endDate == DateTimeOffset.MinValue
                ? "—"
                : endDate.ToLocalTime().ToString("yyyy-MM-dd HH:mm");
            DrawRow("Ends", endDateText, ColText);

            GUILayout.EndVertical();
        }

        private void DrawSourcePanel()
        {
            GUILayout.BeginVertical(_panelStyle);
            GUILayout.Label("SUBSCRIPTION SOURCE", _sectionStyle);
            GUILayout.Label("Determines where the \"Manage subscription\" button (Profile) redirects, based on where the sub was acquired.", _descStyle);
            GUILayout.Space(6f);

            // The source is read once per frame so the button for the current source is drawn in
            // the primary style.
            var current = SubscriptionHandler.GetSubscriptionSource();

            GUILayout.BeginHorizontal();
            DrawSourceButton("PayPal", SubscriptionHandler.PaymentMethod.PayPal, current);
            DrawSourceButton("Stripe", SubscriptionHandler.PaymentMethod.Stripe, current);
            GUILayout.EndHorizontal();

            GUILayout.Space(6f);

            GUILayout.BeginHorizontal();
            DrawSourceButton("Shopify", SubscriptionHandler.PaymentMethod.Shopify, current);
            DrawSourceButton("Unknown", SubscriptionHandler.PaymentMethod.Unknown, current);
            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
        }

        private void DrawCreatePanel()
        {
            GUILayout.BeginVertical(_panelStyle);
            GUILayout.Label("CREATE SUBSCRIPTION", _sectionStyle);
            GUILayout.Label("Opens the Stripe checkout portal for the selected plan.", _descStyle);
            GUILayout.Space(6f);

            GUILayout.BeginHorizontal();
            // The checkout task is discarded so OnGUI never waits on it, and each click starts a
            // separate call.
            if (GUILayout.Button("1 Day", _secondaryBtn, GUILayout.Height(28f)))
                _ = BillingService.OpenCheckoutAsync("1day");

            if (GUILayout.Button("1 Month", _secondaryBtn, GUILayout.Height(28f)))
                _ = BillingService.OpenCheckoutAsync("1month");

            if (GUILayout.Button("1 Year", _secondaryBtn, GUILayout.Height(28f)))
                _ = BillingService.OpenCheckoutAsync("12months");
            GUILayout.EndHorizontal();

            GUILayout.EndVertical();
        }

        private void DrawSourceButton(string label, SubscriptionHandler.PaymentMethod method, SubscriptionHandler.PaymentMethod current)
        {
            // Highlights the selected source. Clicking any button, including the selected one,
            // calls SetSubSource.
            var style = method == current ? _primaryBtn : _secondaryBtn;
            if (GUILayout.Button(label, style, GUILayout.Height(28f)))
                SubscriptionHandler.SetSubSource(method);
        }

        private void DrawRow(string label, string value, Color valueColor)
        {
            GUILayout.BeginHorizontal();
            GUILayout.Label(label, _labelStyle, GUILayout.Width(90f));

            // _valueStyle is shared by every row, so its colour is swapped for this label only.
            // Restoring it keeps the style's ColText default.
            Color previous = _valueStyle.normal.textColor;
            _valueStyle.normal.textColor = valueColor;
            GUILayout.Label(value, _valueStyle);
            _valueStyle.normal.textColor = previous;

            GUILayout.EndHorizontal();
        }

        // ---------------- Styles ----------------

        private void BuildStyles()
        {
            // Styles and textures are built once per component and reused on every later frame.
            if (_stylesBuilt)
                return;

            _windowStyle = new GUIStyle(GUI.skin.window)
            {
                padding = new RectOffset(14, 14, 12, 12),
                border = new RectOffset(8, 8, 8, 8)
            };
            _windowStyle.normal.background = MakeTex(ColWindow);
            // IMGUI draws a focused window with its onNormal state, so copying the texture keeps
            // the window the same colour when focused.
            _windowStyle.onNormal.background = _windowStyle.normal.background;

            _titleStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 15,
                fontStyle = FontStyle.Bold,
                alignment = TextAnchor.MiddleLeft
            };
            _titleStyle.normal.textColor = ColText;

            _subtitleStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 10
            };
            _subtitleStyle.normal.textColor = ColMuted;

            _sectionStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 11,
                fontStyle = FontStyle.Bold
            };
            _sectionStyle.normal.textColor = ColAccentHi;

            _descStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 10,
                wordWrap = true
            };
            _descStyle.normal.textColor = ColMuted;

            _labelStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 11
            };
            _labelStyle.normal.textColor = ColMuted;

            _valueStyle = new GUIStyle(GUI.skin.label)
            {
                fontSize = 11,
                fontStyle = FontStyle.Bold
            };
            _valueStyle.normal.textColor = ColText;

            _panelStyle = new GUIStyle(GUI.skin.box)
            {
                padding = new RectOffset(10, 10, 8, 10),
                margin = new RectOffset(0, 0, 0, 0)
            };
            _panelStyle.normal.background = MakeTex(ColPanel);

            // The primary style marks the main action and the selected source; the secondary style
            // is used for the other buttons.
            _primaryBtn = MakeButton(ColAccent, ColAccentHi, Color.white);
            _secondaryBtn = MakeButton(ColSecondary, ColSecondaryHi, ColText);

            _stylesBuilt = true;
        }

        /// <summary>Builds a flat button style with solid color textures for the states Unity otherwise renders in its default blue highlight.</summary>
        private static GUIStyle MakeButton(Color normal, Color hover, Color textColor)
        {
            // A zero border is enough because the backgrounds are flat 1×1 textures, stretched
            // with no edges to preserve.
            var style = new GUIStyle(GUI.skin.button)
            {
                fontSize = 11,
                fontStyle = FontStyle.Bold,
                border = new RectOffset(0, 0, 0, 0),
                margin = new RectOffset(2, 2, 2, 2),
                padding = new RectOffset(6, 6, 4, 4),
                alignment = TextAnchor.MiddleCenter
            };

            var normalTex = MakeTex(normal);
            var hoverTex = MakeTex(hover);

            style.normal.background = normalTex;
            style.hover.background = hoverTex;
            // Pressed buttons reuse the hover texture and focused ones the normal texture, so no
            // drawn state falls back to the default skin look.
            style.active.background = hoverTex;
            style.focused.background = normalTex;
            style.onNormal.background = normalTex;
            style.onHover.background = hoverTex;

            style.normal.textColor = textColor;
            style.hover.textColor = textColor;
            style.active.textColor = textColor;
            style.focused.textColor = textColor;
            style.onNormal.textColor = textColor;

            return style;
        }

        private static Texture2D MakeTex(Color color)
        {
            // HideAndDontSave keeps these generated textures out of the hierarchy, out of saved
            // scenes and out of unused-asset unloading.
            var tex = new Texture2D(1, 1)
            {
                hideFlags = HideFlags.HideAndDontSave
            };
            tex.SetPixel(0, 0, color);
            // Apply uploads the pixel to the GPU. Without it, the SetPixel change is not used when
            // the style draws.
            tex.Apply();

            return tex;
        }
    }
}
