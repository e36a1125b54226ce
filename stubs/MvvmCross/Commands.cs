// Stand-in for MvvmCross (not served here): commands over delegates.
using System;
using System.Globalization;
using System.Windows.Input;

namespace MvvmCross.Commands
{
	public class MvxCommand : ICommand
	{
		readonly Action _execute;
		readonly Func<bool> _canExecute;

		public MvxCommand(Action execute, Func<bool> canExecute = null)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		/// <summary>
		/// Never raised in this stub, unlike MvvmCross, whose RaiseCanExecuteChanged raises it so
		/// bound controls ask CanExecute again.
		/// </summary>
		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) => _canExecute?.Invoke() ?? true;

		public void Execute(object parameter)
		{
			if (CanExecute(parameter))
				_execute();
		}
	}

	/// <summary>
	/// Execute(object) converts the parameter to T, so "-1" from XAML reaches an int command as -1.
	/// </summary>
	public class MvxCommand<T> : ICommand
	{
		readonly Action<T> _execute;
		readonly Func<T, bool> _canExecute;

		public MvxCommand(Action<T> execute, Func<T, bool> canExecute = null)
		{
			_execute = execute;
			_canExecute = canExecute;
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter) => _canExecute?.Invoke(Convert(parameter)) ?? true;

		public void Execute(object parameter)
		{
			var value = Convert(parameter);
			if (_canExecute?.Invoke(value) ?? true)
				_execute(value);
		}

		static T Convert(object parameter)
		{
			if (parameter is T value)
				return value;
			if (parameter == null)
				return default;
			var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
			if (type.IsEnum)
				return (T)Enum.Parse(type, parameter.ToString(), true);
			return (T)System.Convert.ChangeType(parameter, type, CultureInfo.InvariantCulture);
		}
	}

	public class MvxCommandCollectionBuilder { }
}
