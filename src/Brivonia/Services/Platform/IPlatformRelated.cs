/*
 * Contract for platform features that shared code can use without a platform-specific library: the
 * screen size, resource streams and timers. A timer runs its callback once, or repeatedly when
 * asked, until the handle it returns is disposed.
 */
using Brivonia.Services;
using System;
using System.IO;
using Xamarin.Forms;

namespace Brivonia.Services.Platform
{
	/// <summary>
	/// Interface with common functionality that should be able to be
	/// called with no dependencies on a platform-specific library.
	/// </summary>
	public interface IPlatformRelated
	{
		/// <summary>
		/// Gets a Size object that represents some properties of the device screen.
		/// </summary>
		Size ScreenSize { get; }

		/// <summary>
		/// Returns a stream for the named resource file.
		/// </summary>
		Stream GetResourceStream(string fileName);

		/// <summary>
		/// Dispose the returned object to cancel running callback.
		/// </summary>
		/// <param name="repeatable">If true, callback will repeat on duration time, until Dispose is called on returned object</param>
		/// <returns>Object to dispose for stop repeating callback, or null</returns>
		IDisposable CreateNewTimer(TimeSpan delay, Action callback, bool repeatable = false);
	}
}
