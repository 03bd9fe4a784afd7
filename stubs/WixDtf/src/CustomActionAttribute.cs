// Stand-in for DTF's CustomActionAttribute: marks a method that the host (Windows Installer) may call as a custom
// action, under its own name or the name given.
using System;

namespace Microsoft.Deployment.WindowsInstaller
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CustomActionAttribute : Attribute
    {
        public CustomActionAttribute()
        {
        }

        public CustomActionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
