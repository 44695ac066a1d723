// Stand-in for ClientDependency.Core, the client dependency framework that Umbraco 4 ships: only the attribute
// and the enum that the picker names. The host's loader that acts on the attribute is not rebuilt.
using System;

namespace ClientDependency.Core
{
    /// <summary>
    /// The kinds of client files
    /// </summary>
    public enum ClientDependencyType
    {
        Javascript,
        Css
    }

    /// <summary>
    /// Names a client file that a control needs
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ClientDependencyAttribute : Attribute
    {
        public ClientDependencyAttribute(ClientDependencyType dependencyType, string filePath, string pathNameAlias)
        {
        }
    }
}
