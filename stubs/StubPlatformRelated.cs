/*
 * Stand-in for the platform's subclass of PlatformRelatedBase, with the one call that sets up
 * the platform stand-in for a program that uses the library.
 */
using System;
using System.Threading;
using Brivonia.Services.Platform;
using Xamarin.Forms;

namespace Brivonia.Stubs
{
    public class StubPlatformRelated : PlatformRelatedBase
    {
        private static Size _screenSize;

        /// <summary>
        /// Sets the platform stand-in on Device.PlatformServices and registers this class for
        /// IPlatformRelated, with the given screen size.
        /// </summary>
        public static void Init(Size screenSize)
        {
            _screenSize = screenSize;
            Device.PlatformServices = new StubPlatformServices();
            DependencyService.Register<IPlatformRelated, StubPlatformRelated>();
        }

        public override Size ScreenSize => _screenSize;

        protected override string GetResourceFullName(string assemblyName, string fileName) => assemblyName + "." + fileName;

        public override IDisposable CreateNewTimer(TimeSpan delay, Action callback, bool repeatable = false) =>
            new TimerHandle(delay, callback, repeatable);

        /// <summary>
        /// Runs the callback once, or repeatedly until disposed; never after Dispose returns.
        /// </summary>
        private class TimerHandle : IDisposable
        {
            private readonly Timer _timer;
            private bool _disposed;

            public TimerHandle(TimeSpan delay, Action callback, bool repeatable)
            {
                _timer = new Timer(_ =>
                {
                    lock (this)
                    {
                        if (!_disposed)
                            callback();
                    }
                }, null, delay, repeatable ? delay : Timeout.InfiniteTimeSpan);
            }

            public void Dispose()
            {
                lock (this)
                {
                    _disposed = true;
                    _timer.Dispose();
                }
            }
        }
    }
}
