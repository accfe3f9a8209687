/*
 * A base for commands with a typed parameter. ICommand's object parameter is cast to T on the way
 * to the abstract members. Unlike the parameterless base, it raises only CanExecuteChanged and no
 * PropertyChanged.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows.Input;

namespace MyToolkit.Command
{
	public abstract class CommandBase<T> : ICommand
	{
		protected abstract void Execute(T parameter);
		[DebuggerStepThrough]
		public abstract bool CanExecute(T parameter);

		[DebuggerStepThrough]
		bool ICommand.CanExecute(object parameter)
		{
			// A null parameter passes as default(T); an object of another type throws InvalidCastException.
			return CanExecute((T)(parameter ?? default(T)));
		}

		/// <summary>
		/// Checks the predicate with the same parameter before running, and returns whether
		/// execution happened.
		/// </summary>
		public bool TryExecute(T parameter)
		{
			if (!CanExecute(parameter))
				return false;

			Execute(parameter);
			return true;
		}

		void ICommand.Execute(object parameter)
		{
			// Uses the same conversion as the CanExecute path, so both see identical values.
			Execute((T)(parameter ?? default(T)));
		}

		public event EventHandler CanExecuteChanged;
		public virtual void RaiseCanExecuteChanged()
		{
			var handler = CanExecuteChanged;
			if (handler != null)
				handler(this, new EventArgs());
		}
	}
}
