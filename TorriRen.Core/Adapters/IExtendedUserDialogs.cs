/*
 * Extends the Acr.UserDialogs dialog service with confirm dialogs built from an
 * ExtendedConfirmConfig.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross;
using TorriRen.Core.Models.Dialogs;

#pragma warning disable CA1716 // Identifiers should not match keywords

namespace TorriRen.Core.Adapters
{
    [Preserve]
    public interface IExtendedUserDialogs : IUserDialogs
    {
        IDisposable Confirm(ExtendedConfirmConfig config);

        /// <summary>
        /// Unlike the base ConfirmAsync, this one returns a string rather than a bool, and the
        /// cancellation token is optional and nullable.
        /// </summary>
        Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = null);
    }
}
