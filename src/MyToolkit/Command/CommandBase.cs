/*
 * A base for parameterless commands. The ICommand members ignore their parameter and forward to
 * the abstract Execute and CanExecute. TryExecute checks before running and reports whether it
 * ran. RaiseCanExecuteChanged notifies twice: PropertyChanged for "CanExecute" for property
 * bindings, then CanExecuteChanged for command consumers.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Runtime.CompilerServices;

namespace MyToolkit.Command
{
	public abstract class CommandBase : INotifyPropertyChanged, ICommand
	{
		public event EventHandler CanExecuteChanged;

		/// <summary>
		/// Returns false without running when the command is not executable.
		/// </summary>
		public bool TryExecute()
		{
			if (!CanExecute)
				return false;

			Execute();
			return true;
		}

		void ICommand.Execute(object parameter)
		{
			Execute();
		}

		bool ICommand.CanExecute(object parameter)
		{
			return CanExecute;
		}
		
		protected abstract void Execute();
		public abstract bool CanExecute { get; }
		public virtual void RaiseCanExecuteChanged()
		{
			RaisePropertyChanged("CanExecute");
			// Copying the delegate to a local keeps a handler removed between the null check and
			// the call from causing a null invocation.
			var handler = CanExecuteChanged;
			if (handler != null)
				handler(this, new EventArgs());
		}
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raises the <see cref="PropertyChanged" /> event.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		public void RaisePropertyChanged([CallerMemberName]string propertyName = null)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
