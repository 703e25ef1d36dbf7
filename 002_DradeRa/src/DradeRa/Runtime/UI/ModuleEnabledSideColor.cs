/*
 * Tints an assigned UI Image to show a module's state: SetModuleEnabled applies the inspector-set
 * enabled colour or the translucent grey disabled colour, and does nothing when no image is
 * assigned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DradeRa.Runtime.UI
{
    public class ModuleEnabledSideColor : MonoBehaviour
    {
        [SerializeField]
        private Image targetImage;

        [SerializeField]
        private Color enabledColor = new Color(0.37f, 0.85f, 0.47f, 1f);

        [SerializeField]
        private Color disabledColor = new Color(0.55f, 0.55f, 0.55f, 0.6f);

        public void SetModuleEnabled(bool isEnabled)
        {
            if (!(targetImage == null))
            {
                targetImage.color = (isEnabled ? enabledColor : disabledColor);
            }
        }
    }
}
