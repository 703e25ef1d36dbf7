using UnityEngine;
using TMPro;

namespace DradeRa.Runtime.UI.Controls
{
    /// <summary>
    /// Simple grouping header that displays a title label.
    /// Attach to a prefab alongside a content VerticalLayoutGroup.
    /// All child controls are spawned as children of <see cref="contentContainer"/>.
    /// </summary>
    public class UserSettingGroup : MonoBehaviour, IUserSettingSection
    {
        [SerializeField] private TMP_Text titleLabel;
        [SerializeField] private Transform contentContainer;

        public Transform GetContentParent() => contentContainer;

        /// <summary>
        /// Only sets the title; args are not used and there is no collapse state.
        /// </summary>
        public void Init(string title, string[] args)
        {
            if (titleLabel != null)
                titleLabel.text = title;
        }
    }
}
