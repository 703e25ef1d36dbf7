/*
 * Settings UI sections take a title and arguments, and give a transform where their content goes.
 */
using UnityEngine;

namespace DradeRa.Runtime.UI.Controls
{
    public interface IUserSettingSection
    {
        void Init(string title, string[] args);

        Transform GetContentParent();

    }

    public interface IUserSettingToggleSection : IUserSettingSection
    {
        /// <summary>
        /// Links a toggle to a value override and calls back when it changes.
        /// </summary>
        void BindToggle(ValueOverride ov, System.Action onChanged);
    }
}
