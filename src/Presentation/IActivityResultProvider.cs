/*
 * Lets code start an Android activity for a result and receive it through an event.
 */
using System;
using Android.App;
using Android.Content;

namespace SolmeTix.Presentation
{
	public interface IActivityResultProvider
	{
		event Action<int, Result, Intent> ActivityResult;

		void StartActivityForResult(Intent intent, int requestCode);
	}
}
