/*
 * Shows an error toast through Acr.UserDialogs, with white text on a fixed background color for
 * two and a half seconds.
 */
using Acr.UserDialogs;

using MvvmCross;

using System;
using System.Drawing;

namespace TorriRen.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public static class UserDialogsExtensions
    {
        public static void ErrorToast(this IUserDialogs self, string message) =>
            self.Toast(new ToastConfig(message)
            {
                Duration = TimeSpan.FromSeconds(2.5),
                MessageTextColor = Color.White,
                BackgroundColor = Color.FromArgb(183, 28, 28)
            });
    }
}
