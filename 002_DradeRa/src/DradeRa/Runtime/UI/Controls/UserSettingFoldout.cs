/*
 * Collapsible settings section whose header button shows or hides the content container and
 * rotates an arrow to match. Showing or hiding content changes sizes, so each change forces an
 * immediate layout rebuild of the foldout and then of every ancestor carrying a LayoutGroup or
 * ContentSizeFitter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace DradeRa.Runtime.UI.Controls
{
    /// <summary>
    /// A collapsible section header for the settings panel.
    /// Clicking the header toggles visibility of child controls.
    /// </summary>
    public class UserSettingFoldout : MonoBehaviour, IUserSettingSection
    {
        [SerializeField] private Button headerButton;
        [SerializeField] private RectTransform arrowImage;
        [SerializeField] private TMP_Text titleLabel;
        [SerializeField] private Transform contentContainer;

        /// <summary>
        /// Callers place child controls under this container, which is also the object that gets
        /// shown or hidden.
        /// </summary>
        public Transform GetContentParent() => contentContainer;

        public void Init(string title, string[] args)
        {
            if (titleLabel != null)
                titleLabel.text = title;

            // Init always leaves the section collapsed before the click listener is attached.
            Apply(false); // start collapsed

            if (headerButton != null)
                headerButton.onClick.AddListener(() => Apply(!contentContainer.gameObject.activeSelf));
        }

        private void Apply(bool expanded)
        {
            if (contentContainer != null)
                contentContainer.gameObject.SetActive(expanded);

            if (arrowImage != null)
                arrowImage.localRotation = Quaternion.Euler(0f, 0f, expanded ? -90f : 0f);

            UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);

            Transform ancestor = transform.parent;
            while (ancestor != null)
            {
                if (ancestor.GetComponent<UnityEngine.UI.LayoutGroup>() != null ||
                    ancestor.GetComponent<UnityEngine.UI.ContentSizeFitter>() != null)
                {
                    UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(ancestor as RectTransform);
                }
                ancestor = ancestor.parent;
            }
        }
    }
}
