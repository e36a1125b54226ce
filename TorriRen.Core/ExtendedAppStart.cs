/*
 * Makes the MvvmCross app start navigate to TViewModel only the first time; later calls return
 * without navigating.
 */
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System.Threading.Tasks;

namespace TorriRen.Core
{
	[Preserve (AllMembers = true)]
	public class ExtendedAppStart<TViewModel> : MvxAppStart<TViewModel>
		where TViewModel : IMvxViewModel
	{
		public ExtendedAppStart(IMvxApplication application, IMvxNavigationService navigationService)
			: base(application, navigationService)
		{
		}

		bool Loaded { get; set; }

		protected override async Task NavigateToFirstViewModel(object hint = null)
		{
			if (Loaded)
			{
				return;
			}

			await base.NavigateToFirstViewModel(hint);

			// The flag is set only after the base navigation completes, so a second call that
			// arrives while the first is still awaiting will also navigate.
			Loaded = true;
		}
	}
}
