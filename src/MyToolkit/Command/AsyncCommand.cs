/*
 * A parameterless command that runs an asynchronous delegate and reports itself non-executable
 * until the returned task finishes. Every change to IsRunning goes through the base notifications,
 * so bindings re-query CanExecute when a run starts and when it ends.
 */
using System;
using System.Threading.Tasks;

namespace MyToolkit.Command
{
	public class AsyncCommand : CommandBase
	{
		private readonly Func<Task> _execute;
		private readonly Func<bool> _canExecute;
		private bool _isRunning;

		public AsyncCommand(Func<Task> execute)
			: this(execute, null)
		{
		}

		public AsyncCommand(Func<Task> execute, Func<bool> canExecute)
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

		protected async override void Execute()
		{
			if (_execute != null)
			{
				// The delegate's synchronous part runs before IsRunning is set, and a null task
				// leaves the command idle.
				var task = _execute();
				if (task != null)
				{
					IsRunning = true;
					try
					{
						await task;
					}
					finally
					{
						// The finally block resets IsRunning even when the awaited task faults.
						IsRunning = false;
					}
				}
			}
		}

		public override bool CanExecute
		{
			get { return !IsRunning && (_canExecute == null || _canExecute()); }
		}
	}
}
