/*
 * A search bar that waits for typing to pause before asking for completions. Each text change
 * disposes any pending timer and asks the platform service for a new one lasting Delay seconds.
 * When a timer fires, the text from the change that started it goes to AutocompletionCommand, if
 * CanExecute allows, and the timer is cleared.
 */
using Brivonia.Services.Platform;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Brivonia.Services.CustomControls
{
    public class AutocompletionBar : SearchBar
    {
        public static readonly BindableProperty AutocompletionCommandProperty = BindableProperty.Create(nameof(AutocompletionCommand), typeof(ICommand), typeof(AutocompletionBar), default(ICommand));
        /// <summary>
        /// Delay is in seconds and defaults to 1, so a suggestion request fires one second after
        /// the last keystroke.
        /// </summary>
        public static readonly BindableProperty DelayProperty = BindableProperty.Create(nameof(Delay), typeof(float), typeof(AutocompletionBar), 1f);

        private readonly IPlatformRelated _services;

        //platform-specific
        private IDisposable _timer;

        public AutocompletionBar()
        {
            TextChanged += OnTextChanged;
            _services = DependencyService.Get<IPlatformRelated>();
        }

        public ICommand AutocompletionCommand
        {
            get { return (ICommand)GetValue(AutocompletionCommandProperty); }
            set { SetValue(AutocompletionCommandProperty, value); }
        }

        public float Delay
        {
            get { return (float)GetValue(DelayProperty); }
            set { SetValue(DelayProperty, value); }
        }

        private void OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // Disposing the earlier timer restarts the wait, so quick successive edits produce
            // only one command call, for the latest text.
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
            _timer=_services.CreateNewTimer(
                TimeSpan.FromSeconds(Delay),
                () =>
                {
                    if (AutocompletionCommand.CanExecute(e.NewTextValue))
                    {
                        AutocompletionCommand.Execute(e.NewTextValue);
                    }
                    // Clearing the field after firing keeps the next text change from disposing a
                    // timer that has already run.
                    _timer.Dispose();
                    _timer = null;
                });
        }
    }
}
