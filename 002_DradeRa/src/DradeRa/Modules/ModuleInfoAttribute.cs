/*
 * Class-only attribute holding a module's category plus an optional menu name, description and
 * hidden flag; with Inherited false, subclasses do not pick up a parent's info.
 */
using System;

namespace DradeRa.Modules
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class ModuleInfoAttribute : Attribute
    {
        public string Category { get; }
        public string Description { get; }
        public string MenuName { get; }
        public bool Hidden { get; set; }

        public ModuleInfoAttribute(string category, string menuName = null, string description = null)
        {
            Category = category;
            MenuName = menuName;
            Description = description;
        }
    }
}
