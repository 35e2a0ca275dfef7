/*
 * Exposes the app's default Android shared preferences as a synchronous string key-value store
 * with a change event. The indexer blocks on async helpers, which wait, retrying every 100 ms,
 * until the preferences can be obtained from the application context.
 */
using Android.Content;
using Android.Preferences;
using System;
using System.Threading.Tasks;

using Application = Android.App.Application;

namespace SolmeTix
{
    public class SharedPreferencesKeyValueStore : IAppKeyValueStore
    {
        public string? this[string key]
        {
            get
            {
                var task = GetValueAsync(key);
                // Blocks the calling thread until the preferences are available and the value has
                // been read.
                task.Wait();
                if (task.IsFaulted || task.IsCanceled)
                {
                    return null;
                }
                return task.Result;
            }
            set
            {
                var task = SetValueAsync(key, value);
                task.Wait();
                if (task.IsFaulted || task.IsCanceled)
                {
                    return;
                }
                // ValueChanged fires only for a real change: a non-null key, a value different
                // from the stored one, and a successful commit. Setting "x" over a stored "x"
                // raises nothing.
                if (task.Result == false)
                {
                    return;
                }
                ValueChanged?.Invoke(key);
            }
        }

        public event Action<string>? ValueChanged;

        private async Task<string?> GetValueAsync(string key)
        {
            if (key == null)
            {
                return null;
            }
            var prefs = await GetSharedPreferencesAsync();
            return prefs.GetString(key, null);
        }

        private async Task<bool> SetValueAsync(string key, string? value)
        {
            if (key == null)
            {
                return false;
            }
            // Reads the current value through the indexer, so an unchanged value skips both the
            // write and the event.
            if (this[key] == value)
            {
                return false;
            }
            var prefs = await GetSharedPreferencesAsync();
            var edit = prefs.Edit();
            // A null value deletes the key rather than storing null, so a later read returns null
            // either way.
            if ( value == null)
            {
                edit.Remove(key);
            }
            else
            {
                edit.PutString(key, value);
            }
            // Commit writes synchronously and reports success as the returned bool.
            return edit.Commit();
        }

        private Task<ISharedPreferences> GetSharedPreferencesAsync()
        {
            var tcs = new TaskCompletionSource<ISharedPreferences>();

            var prefs = GetSharedPreferencesIfReady();
            if (prefs != null)
            {
                tcs.SetResult(prefs);
            }
            else
            {
                // Schedule a retry if not ready yet
                RetryGetSharedPreferences(tcs);
            }

            // The task completes at once when the preferences are available now, otherwise from a
            // retry continuation.
            return tcs.Task;
        }

        /// <summary>
        /// Retries have no limit; each failed attempt schedules another one 100 ms later until the
        /// preferences are obtained.
        /// </summary>
        private void RetryGetSharedPreferences(TaskCompletionSource<ISharedPreferences> tcs)
        {
            Task.Delay(100).ContinueWith(task =>  // Delay for 100ms
            {
                var prefs = GetSharedPreferencesIfReady();
                if (prefs != null)
                {
                    tcs.SetResult(prefs);
                }
                else
                {
                    // Retry again if still not ready
                    RetryGetSharedPreferences(tcs);
                }
            });
        }

        private ISharedPreferences? GetSharedPreferencesIfReady()
        {
            // Return null if the context is not yet ready
            ISharedPreferences? preferences = null;
            try
            {
                // Any exception here is treated as not ready and leads to a retry.
                preferences = PreferenceManager.GetDefaultSharedPreferences(Application.Context);
            }
            catch (Exception)
            {
                /// do nothing
            }
            return preferences;
        }
    }
}
