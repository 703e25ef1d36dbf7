/*
 * Parameterless Unity PropertyAttribute whose only information is its presence on a member.
 */
using UnityEngine;

namespace DradeRa
{
    public class TemplateSelectorAttribute : PropertyAttribute
    {
        public TemplateSelectorAttribute() { }
    }
}
