/*
 * A parameterized version of the asynchronous command. The predicate receives the same parameter
 * that execution gets, and the command refuses to run while a previous task is pending. IsRunning
 * changes raise CanExecuteChanged, so bound controls disable and re-enable around each run.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace MyToolkit.Command
{
	public class AsyncCommand<TParameter> : CommandBase<TParameter>
	{
		private readonly Func<TParameter, Task> _execute;
		private readonly Predicate<TParameter> _canExecute;
		private bool _isRunning;

		public AsyncCommand(Func<TParameter, Task> execute)
			: this(execute, null)
		{
		}

		public AsyncCommand(Func<TParameter, Task> execute, Predicate<TParameter> canExecute)
		{
			if (execute == null)
				throw new ArgumentNullException("execute");

			_execute = execute;
			_canExecute = canExecute;
		}

		public bool IsRunning
		{
			get { return _isRunning; }
			private set
			{
				_isRunning = value;
				RaiseCanExecuteChanged();
			}
		}

		[DebuggerStepThrough]
		public override bool CanExecute(TParameter parameter)
		{
			// The running check comes first, so the predicate is not consulted while a task is
			// pending.
			return !IsRunning && (_canExecute == null || _canExecute(parameter));
		}

		protected async override void Execute(TParameter parameter)
		{
			if (_execute != null)
			{
				// IsRunning becomes true only after the delegate returns its task, and a null task
				// means nothing is tracked.
				var task = _execute(parameter);
				if (task != null)
				{
					IsRunning = true;
					try
					{
						await task;
					}
					finally
					{
						// Resetting in finally re-enables the command even if the task throws.
						IsRunning = false;
					}
				}
			}
		}
	}
}
