/*
 * Bundles the callbacks a settings UI builder hands to a module's control code. With them, the
 * module can add headers, controls and nested sections for its brain and module index without
 * knowing how they are drawn. Each section helper returns a new context from the supplied factory,
 * and nested controls are added through that context.
 */
using System;
using DradeRa;
using DradeRa.Runtime;

namespace DradeRa.Runtime
{
    public sealed class SettingsControlContext
    {
        public readonly DradeRa Brain;
        public readonly int ModuleIndex;
        public readonly Action<string> AddGroupHeader;
        public readonly Func<string, ValueOverride> GetOrCreateOverride;
        public readonly Action<UserEditableFieldScanner.UserEditableFieldInfo, ValueOverride> AddControl;
        public readonly Action<string, ValueOverride> AddBoolOverrideControl;
        /// <summary>
        /// Takes a section kind, a title and extra string arguments. The helpers below pass
        /// "foldout" with the persist key as the single argument, and "group" with none.
        /// </summary>
        public readonly Func<string, string, string[], SettingsControlContext> CreateSection;
        // Optional: builds a foldout whose title carries an enable checkbox bound to
        // the given override. When absent, ToggleFoldout falls back to a plain foldout.
        public readonly Func<string, string, ValueOverride, SettingsControlContext> CreateToggleFoldout;

        /// <summary>
        /// Only createToggleFoldout is optional; the other delegates are stored as given and called
        /// directly by the helpers.
        /// </summary>
        public SettingsControlContext(DradeRa brain, int moduleIndex, Action<string> addGroupHeader, Func<string, ValueOverride> getOrCreateOverride, Action<UserEditableFieldScanner.UserEditableFieldInfo, ValueOverride> addControl, Action<string, ValueOverride> addBoolOverrideControl, Func<string, string, string[], SettingsControlContext> createSection, Func<string, string, ValueOverride, SettingsControlContext> createToggleFoldout = null)
        {
            Brain = brain;
            ModuleIndex = moduleIndex;
            AddGroupHeader = addGroupHeader;
            GetOrCreateOverride = getOrCreateOverride;
            AddControl = addControl;
            AddBoolOverrideControl = addBoolOverrideControl;
            CreateSection = createSection;
            CreateToggleFoldout = createToggleFoldout;
        }

        public SettingsControlContext Foldout(string title, string persistKey)
        {
            return CreateSection("foldout", title, new[] { persistKey });
        }

        public SettingsControlContext Group(string title)
        {
            return CreateSection("group", title, Array.Empty<string>());
        }

        public SettingsControlContext ToggleFoldout(string title, string persistKey, ValueOverride enableOv)
        {
            if (CreateToggleFoldout != null) return CreateToggleFoldout(title, persistKey, enableOv);
            return Foldout(title, persistKey);
        }
    }
}
