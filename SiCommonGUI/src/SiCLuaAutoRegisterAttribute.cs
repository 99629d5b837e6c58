using System;

namespace SiCommonGUI
{
    /// <summary>
    /// Names the script object under which a class is registered for Lua.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SiCLuaAutoRegisterAttribute : Attribute
    {
        public SiCLuaAutoRegisterAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
