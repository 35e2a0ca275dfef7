/*
 * Exposes the Android resource designer's IDs under the app's root namespace.
 */
namespace SolmeTix
{
    public class Resource : _Microsoft.Android.Resource.Designer.Resource
    {
    }
}
