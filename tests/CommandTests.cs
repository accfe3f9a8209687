/*
 * Checks MyToolkit's AsyncCommand and AsyncCommand<T>. A run starts only when the predicate allows
 * it and no task is running, and the change events come in a fixed order. A task that fails still
 * frees the command, and its exception reaches the SynchronizationContext, which RunFaulting
 * supplies so the exception can be inspected.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MyToolkit.Command;
using Xunit;

namespace Brivonia.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// Runs posted work at once and keeps what an async void method throws, as a UI thread would show it.
        /// </summary>
        private class CatchingContext : SynchronizationContext
        {
            /// <summary>
            /// Set by Post when the posted work throws; it stays null if nothing failed.
            /// </summary>
            public Exception Caught;

            public override void Post(SendOrPostCallback d, object state)
            {
                try { d(state); }
                catch (Exception e) { Caught = e; }
            }
        }

        /// <summary>
        /// Starts the command under CatchingContext, then fails its task. The continuation is
        /// posted from inside SetException and Post runs it at once, so Caught is already filled
        /// when SetException returns.
        /// </summary>
        private static Exception RunFaulting(Func<bool> tryExecute, TaskCompletionSource<bool> task)
        {
            var previous = SynchronizationContext.Current;
            var context = new CatchingContext();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                Assert.True(tryExecute());
                task.SetException(new InvalidOperationException("failed"));
                return context.Caught;
            }
            finally
            {
                // Restored in finally, so a failed assertion does not leave the context on the
                // test thread.
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        [Fact]
        public void AsyncCommandRunsAndRefusesWhileItsTaskRuns()
        {
            var task = new TaskCompletionSource<bool>();
            var runs = 0;
            var command = new AsyncCommand(() => { runs++; return task.Task; });
            var raised = new List<string>();
            command.PropertyChanged += (sender, e) => raised.Add(e.PropertyName);
            command.CanExecuteChanged += (sender, e) => raised.Add("CanExecuteChanged");

            Assert.True(command.TryExecute());
            Assert.False(command.CanExecute);
            Assert.False(command.TryExecute());
            task.SetResult(true);

            Assert.True(command.CanExecute);
            Assert.Equal(1, runs);
            // The start and the end each raise PropertyChanged for CanExecute, then
            // CanExecuteChanged.
            Assert.Equal(new[] { "CanExecute", "CanExecuteChanged", "CanExecute", "CanExecuteChanged" }, raised);

            task = new TaskCompletionSource<bool>();
            // A fresh task makes the next run fail; afterwards CanExecute is true again.
            Assert.Equal("failed", RunFaulting(command.TryExecute, task)?.Message);
            Assert.True(command.CanExecute);
        }

        [Fact]
        public void AsyncCommandObeysCanExecuteAndNeedsAnAction()
        {
            var runs = 0;
            var command = new AsyncCommand(() => { runs++; return Task.CompletedTask; }, () => false);
            Assert.False(command.TryExecute());
            Assert.Equal(0, runs);
            Assert.Throws<ArgumentNullException>(() => new AsyncCommand(null));
        }

        [Fact]
        public void AsyncCommandOfTHandsOnItsParameter()
        {
            var task = new TaskCompletionSource<bool>();
            var got = new List<int>();
            var command = new AsyncCommand<int>(p => { got.Add(p); return task.Task; }, p => p > 0);
            ICommand asCommand = command;

            Assert.False(command.TryExecute(0));
            Assert.True(asCommand.CanExecute(2));
            asCommand.Execute(2);
            // Refused because the task started by Execute(2) is still running, even though 3
            // passes the predicate.
            Assert.False(command.CanExecute(3));
            task.SetResult(true);

            Assert.True(command.TryExecute(3));
            Assert.False(asCommand.CanExecute(null));
            // Execute does not check the predicate: null comes through as 0 and runs, as the final
            // 0 in got shows.
            asCommand.Execute(null);
            Assert.Equal(new[] { 2, 3, 0 }, got);

            task = new TaskCompletionSource<bool>();
            Assert.Equal("failed", RunFaulting(() => command.TryExecute(1), task)?.Message);
            Assert.True(command.CanExecute(1));
            // A parameter is cast to int, not converted, so a string throws.
            Assert.Throws<InvalidCastException>(() => asCommand.CanExecute("2"));
            Assert.Throws<ArgumentNullException>(() => new AsyncCommand<int>(null));
        }
    }
}
