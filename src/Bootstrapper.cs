/*
 * Starts the app's modules with a PlatformModule placed ahead of the caller's.
 */
using System.Linq;

namespace SolmeTix
{
public static class Bootstrapper
{
    public static void Run(params Module[] modules)
    {
        new BootstrapperRunner().Run(modules.Prepend(new PlatformModule()).ToArray());
    }
}
}
