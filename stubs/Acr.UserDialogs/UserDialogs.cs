// Stand-in for Acr.UserDialogs (not served here): the dialog calls the project makes, held in process for the phone stand-in.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// This stub's MaskType has no members, while the real one has Black, Clear, Gradient and None.
    /// </summary>
    public enum MaskType { }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(2.5);
        public Color? MessageTextColor { get; set; }
        public Color? BackgroundColor { get; set; }
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
    }

    public interface IUserDialogs
    {
        IDisposable Toast(ToastConfig cfg);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);
        Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; private set; }

        public static void Init(object application)
        {
            // Init ignores its argument, unlike the real library, whose Android Init keeps the
            // activity it is given to show its dialogs on.
            Instance ??= new UserDialogsImplementation();
        }
    }

    /// <summary>An open alert or action sheet; the buttons are listed in the order shown, cancel last.</summary>
    public class OpenDialog
    {
        internal TaskCompletionSource<string> Completion = new TaskCompletionSource<string>();
        public string Title { get; set; }
        public string Message { get; set; }
        public IReadOnlyList<string> Buttons { get; set; }
        public string CancelText { get; set; }
    }

    /// <summary>
    /// Keeps what is on screen: toasts (until the phone has shown them), the loading text (null when
    /// hidden) and the open dialogs (the first is on top).
    /// </summary>
    public class UserDialogsImplementation : IUserDialogs
    {
        private readonly object _lock = new object();
        private readonly List<string> _toasts = new List<string>();
        private readonly List<OpenDialog> _dialogs = new List<OpenDialog>();

        public string LoadingText { get; private set; }

        public IReadOnlyList<string> Toasts
        {
            get { lock (_lock) return _toasts.ToArray(); }
        }

        public OpenDialog Dialog
        {
            get { lock (_lock) return _dialogs.Count > 0 ? _dialogs[0] : null; }
        }

        private void Change(Action action)
        {
            lock (_lock)
                action();
        }

        public IDisposable Toast(ToastConfig cfg)
        {
            Change(() => _toasts.Add(cfg.Message));
            // Returns null, unlike the real library, whose Toast gives an IDisposable that
            // dismisses the toast, so a caller that disposes the result gets a
            // NullReferenceException here.
            return null;
        }

        /// <summary>The phone calls this once it has shown the toasts.</summary>
        public void ClearToasts() => Change(() => _toasts.Clear());

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var list = new List<string>(buttons ?? Array.Empty<string>());
            if (destructive != null)
                list.Add(destructive);
            if (cancel != null)
                list.Add(cancel);
            return Open(new OpenDialog { Title = title, Buttons = list, CancelText = cancel }, cancelToken);
        }

        public Task AlertAsync(AlertConfig config, CancellationToken? cancelToken = null)
        {
            return Open(new OpenDialog { Title = config.Title, Message = config.Message, Buttons = new[] { config.OkText }, CancelText = config.OkText }, cancelToken);
        }

        public Task<string> Open(OpenDialog dialog, CancellationToken? cancelToken)
        {
            Change(() => _dialogs.Add(dialog));
            cancelToken?.Register(() => Close(dialog, dialog.CancelText));
            return dialog.Completion.Task;
        }

        /// <summary>Picks a button of the dialog on top by index (0-based); false when there is none.</summary>
        public bool Pick(int index)
        {
            var dialog = Dialog;
            if (dialog == null || index < 0 || index >= dialog.Buttons.Count)
                return false;
            Close(dialog, dialog.Buttons[index]);
            return true;
        }

        private void Close(OpenDialog dialog, string result)
        {
            var removed = false;
            Change(() => removed = _dialogs.Remove(dialog));
            if (removed)
                dialog.Completion.TrySetResult(result);
        }

        public void ShowLoading(string title = null, MaskType? maskType = null) => Change(() => LoadingText = title ?? "Loading...");

        public void HideLoading() => Change(() => LoadingText = null);
    }
}
