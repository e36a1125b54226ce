/*
 * Synchronous counterparts of the async commands: the action goes straight to MvxCommand together
 * with a shared predicate that always allows execution.
 */
using MvvmCross;
using MvvmCross.Commands;
using System;

namespace TorriRen.Core
{
	[Preserve(AllMembers = true)]
	public class ExtendedMvxCommand : MvxCommand
	{
		static readonly Func<bool> s_canExecute = () => true;

		public ExtendedMvxCommand(Action execute)
			: base(execute, s_canExecute)
		{
		}
	}

	[Preserve(AllMembers = true)]
	public class ExtendedMvxCommand<T> : MvxCommand<T>
	{
		static readonly Func<T, bool> s_canExecute = (arg) => true;

		public ExtendedMvxCommand(Action<T> execute)
			: base(execute, s_canExecute)
		{
		}
	}
}
