/*
 * Wraps the Acr.UserDialogs implementation for shared code. Most members pass straight through.
 * The extended confirm builds its button list from the config and opens it through the
 * implementation's Open method.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models.Dialogs;

namespace TorriRen.Droid.Adapters
{
    /// <summary>
    /// Acr's dialogs, plus a confirm with up to three named buttons that yields the chosen text.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedUserDialogs : IExtendedUserDialogs
    {
        /// <summary>
        /// The cast throws if UserDialogs.Instance is of another type. It runs when this adapter is
        /// first constructed.
        /// </summary>
        readonly UserDialogsImplementation _dialogs = (UserDialogsImplementation)UserDialogs.Instance;

        public IDisposable Toast(ToastConfig cfg) => _dialogs.Toast(cfg);

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
            => _dialogs.ActionSheetAsync(title, cancel, destructive, cancelToken, buttons);

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null) => _dialogs.AlertAsync(config, cancelToken);

        public void ShowLoading(string title = null, MaskType? maskType = null) => _dialogs.ShowLoading(title, maskType);

        public void HideLoading() => _dialogs.HideLoading();

        /// <summary>
        /// Returns at once, while the dialog runs in the local Run method; Run passes the chosen
        /// text to OnAction only when OnAction is set.
        /// </summary>
        public IDisposable Confirm(ExtendedConfirmConfig config)
        {
            var cancellation = new CancellationTokenSource();
            Run();
            return cancellation;

            async void Run() => config.OnAction?.Invoke(await ConfirmAsync(config, cancellation.Token));
        }

        public Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = null)
        {
            // The order is OK, neutral, cancel, with unset texts dropped. OK "Save", no neutral
            // and cancel "Cancel" give the buttons Save and Cancel.
            var buttons = new[] { config.OkText, config.NeutralText, config.CancelText }.Where(b => b != null).ToList();
            return _dialogs.Open(new OpenDialog { Title = config.Title, Message = config.Message, Buttons = buttons, CancelText = config.CancelText }, cancelToken);
        }
    }
}
