/*
 * Serializable per-module settings keyed by module index: a display-name override and an enable
 * toggle that defaults to true.
 */
using System;

namespace DradeRa
{
    [Serializable]
    public class ModuleNameOverride
    {
        public int moduleIndex;
        public string name;
    }

    [Serializable]
    public class ModulePlayerToggle
    {
        public int moduleIndex;
        public bool defaultEnabled = true;
    }
}
