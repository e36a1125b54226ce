// Stand-in for Rg.Plugins.Popup (not served here): the stack of shown popups, which appear and disappear like pushed pages.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
	public interface IPopupNavigation
	{
		IReadOnlyList<PopupPage> PopupStack { get; }

		Task PushAsync(PopupPage page);

		Task RemovePageAsync(PopupPage page);
	}
}

namespace Rg.Plugins.Popup.Services
{
	public static class PopupNavigation
	{
		public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();

		private class PopupNavigationImpl : IPopupNavigation
		{
			private readonly List<PopupPage> _stack = new List<PopupPage>();

			public IReadOnlyList<PopupPage> PopupStack => _stack;

			public Task PushAsync(PopupPage page)
			{
				_stack.Add(page);
				page.SendAppearing();
				return Task.CompletedTask;
			}

			public Task RemovePageAsync(PopupPage page)
			{
				// A page that is not on the stack is ignored here, unlike Rg.Plugins.Popup, which
				// throws.
				if (_stack.Remove(page))
					page.SendDisappearing();
				return Task.CompletedTask;
			}
		}
	}
}
