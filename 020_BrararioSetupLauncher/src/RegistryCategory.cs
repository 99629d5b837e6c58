/*
 * Defines an enum that names two registry scopes, current user and local machine.
 */
using System.Security;
using Microsoft.Win32;

namespace Brarario.Setup.Launcher {
    /// <summary>
    /// CurrentUser comes first, so it is zero and is the default value.
    /// </summary>
    internal enum RegistryCategory { CurrentUser, LocalMachine }
}
