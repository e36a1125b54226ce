using System;
using MvvmCross;

namespace TorriRen.Core.Models.Dialogs
{
    /// <summary>
    /// A confirm dialog with up to three named buttons; the result is the text of the chosen one.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ExtendedConfirmConfig
    {
        public string Title { get; set; }

        public string Message { get; set; }

        public string OkText { get; set; }

        public string NeutralText { get; set; }

        public string CancelText { get; set; }

        /// <summary>
        /// Called with the chosen button text by the callback-style Confirm.
        /// </summary>
        public Action<string> OnAction { get; set; }
    }
}
