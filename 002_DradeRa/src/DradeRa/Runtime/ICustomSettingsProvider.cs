/*
 * Implementers add their own controls to a settings screen through the given context.
 */
using DradeRa.Runtime.UI.Controls;

namespace DradeRa.Runtime
{
    public interface ICustomSettingsProvider
    {
        void PopulateExtraControls(SettingsControlContext ctx);
    }
}
