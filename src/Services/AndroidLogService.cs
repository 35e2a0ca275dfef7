/*
 * Loads the application's display label into _appName, using the global Android application
 * context, when an instance is created.
 */
using SolmeTix.Utils;

namespace SolmeTix.Services
{
    public class AndroidLogService : ILogService
    {
        private readonly string _appName = Android.App.Application.Context.ApplicationInfo.LoadLabel(Android.App.Application.Context.PackageManager);

        public AndroidLogService()
        {
          
        }

       
    }
}
