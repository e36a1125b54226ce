/*
 * Adapts a Task-returning delegate to the synchronous MvxCommand. The task is handed to
 * DiscardTask and not awaited, so Execute returns once the delegate first yields.
 */
using MvvmCross;
using MvvmCross.Commands;
using TorriRen.Core.Helpers;
using System;
using System.Threading.Tasks;

namespace TorriRen.Core
{
	[Preserve(AllMembers = true)]
	public class ExtendedMvxAsyncCommand : MvxCommand
	{
		/// <summary>
		/// One shared always-true predicate, so CanExecute never disables the command, even while a
		/// previous run is still in progress.
		/// </summary>
		static readonly Func<bool> s_canExecute = () => true;

		public ExtendedMvxAsyncCommand(Func<Task> execute)
			: base(() => execute().DiscardTask(), s_canExecute)
		{
		}
	}

	[Preserve(AllMembers = true)]
	public class ExtendedMvxAsyncCommand<T> : MvxCommand<T>
	{
		static readonly Func<T, bool> s_canExecute = (arg) => true;

		public ExtendedMvxAsyncCommand(Func<T, Task> execute)
			: base((T arg) => execute(arg).DiscardTask(), s_canExecute)
		{
		}
	}
}
