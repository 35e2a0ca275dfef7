/*
 * Registers the Android implementations of logging, main-thread dispatch, timers and key-value
 * storage, each through batch.Replace with a factory lambda.
 */
using SolmeTix;
using System;

namespace SolmeTix
{
    class PlatformModule : Module
    {
        public override void RegisterServices(ICompositionBatch batch)
        {
            batch.Replace<ILogService>(() => new AndroidLogService());

            batch.Replace<IMainThreadDispatcher>(() => new MainThreadDispatcher());

            batch.Replace<ITimerFactory>(() => new TimerFactory());

            batch.Replace<IAppKeyValueStore>(() => new SharedPreferencesKeyValueStore());
        }
    }
}
