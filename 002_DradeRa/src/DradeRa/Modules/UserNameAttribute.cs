using System;

namespace DradeRa.Modules
{
    /// <summary>
    /// The name a module shows to players in the custom settings and on its runtime card, in place
    /// of its type name. A per-brain display name still wins over it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class UserNameAttribute : Attribute
    {
        public string Name { get; }

        public UserNameAttribute(string name)
        {
            Name = name;
        }
    }
}
