/*
 * Reports exceptions with tags, and attaches or clears the current user's identity on those
 * reports.
 */
using System;
using System.Collections.Generic;
using MvvmCross;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IExceptionReporterAdapter
    {
        void SetUserInfo(string userId, string userFullName);

        void RemoveUserInfo();

        void Log(Exception e, IList<string> tags);

        /// <summary>
        /// LocaleAdapter calls this overload with no tags, so tags arrives as an empty array.
        /// </summary>
        void Log(Exception e, params string[] tags);
    }
}
