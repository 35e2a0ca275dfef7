/*
 * Checks that Bootstrapper.Run registers the platform's log, dispatcher, key-value store and timer
 * services before any app module, so a module's replacement wins. It also checks that a later run
 * without modules puts the platform timer back.
 */
using SolmeTix.Trimming;

namespace SolmeTix.Tests;

public class StartupTests
{
    class AppModule : Module
    {
        public override void RegisterServices(ICompositionBatch batch)
        {
            batch.Replace<ITimerFactory>(() => new NoTimer());
        }
    }

    /// <summary>
    /// Timer factory that ignores every scheduled action, so its registration is easy to tell apart
    /// from the platform's.
    /// </summary>
    class NoTimer : ITimerFactory
    {
        public void SheduleAction(Action action, int delayMs)
        {
        }
    }

    [Fact]
    public void RunRegistersThePlatformServicesAheadOfTheAppModules()
    {
        MainLoop.Run(() =>
        {
            Bootstrapper.Run(new AppModule());
            Assert.IsType<AndroidLogService>(Service<ILogService>.GetInstance());
            Assert.IsType<MainThreadDispatcher>(Service<IMainThreadDispatcher>.GetInstance());
            Assert.IsType<SharedPreferencesKeyValueStore>(Service<IAppKeyValueStore>.GetInstance());
            // The app's module comes later, so its timer replaces the platform's.
            Assert.IsType<NoTimer>(Service<ITimerFactory>.GetInstance());
            Bootstrapper.Run();
            Assert.IsType<TimerFactory>(Service<ITimerFactory>.GetInstance());
        });
    }
}
