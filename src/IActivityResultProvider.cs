/*
 * Lets callers start an activity with a request code and receive its result, request code, result
 * code and intent, through the ActivityResult event.
 */
using System;

namespace SolmeTix
{
    public interface IActivityResultProvider
    {
        event Action<int, Android.App.Result, Android.Content.Intent> ActivityResult;

        void StartActivityForResult(Android.Content.Intent intent, int requestCode);
    }
}
