/*
 * Forwards the app's exception reports, signed-in user identity and timing measurements to the
 * shared Raygun client, so one object can serve as the network-stats, view-stats and
 * exception-reporter adapter. Each call also writes a debug log line through the injected logger.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.Logging;
using Mindscape.Raygun4Net;
using Mindscape.Raygun4Net.Messages;
using TorriRen.Core.Adapters;

namespace TorriRen.Raygun
{
    [MvvmCross.Preserve(AllMembers = true)]
    public sealed class RaygunAdapter :
        INetworkStatsAdapter,
        IViewStatsAdapter,
        IExceptionReporterAdapter
    {
        public const string ApiKey = "YOUR_RAYGUN_API_KEY";

        readonly ILogger<RaygunAdapter> _logger;

        public RaygunAdapter(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<RaygunAdapter>();
        }

        public void SetUserInfo(string userId, string userFullName)
        {
            // The identity is set on the shared client, so it applies to reports sent after this
            // call until it is replaced or cleared.
            RaygunClient.Current.UserInfo = new RaygunIdentifierMessage(userId) { IsAnonymous = false, FullName = userFullName };
            _logger.LogDebug("Set user info; userId = {0}; userFullName = {1}", userId, userFullName);
        }

        public void RemoveUserInfo()
        {
            RaygunClient.Current.UserInfo = null;
            _logger.LogDebug("RemoveUserInfo");
        }

        public void Log(Exception e, params string[] tags)
        {
            // Tags are copied before "nonfatal" is added, so the caller's array stays unchanged;
            // for example, tags {"sync"} are sent as {"sync", "nonfatal"}.
            var _tags = tags.ToList();
            _tags.Add("nonfatal");
            RaygunClient.Current.SendInBackground(e, _tags);
            _logger.LogDebug("Log: {0}", e.Message);
        }

        public void Log(Exception e, IList<string> tags)
        {
            // Copied like the params overload, so the caller's list, which may be read-only, stays
            // unchanged.
            var _tags = tags.ToList();
            _tags.Add("nonfatal");
            RaygunClient.Current.SendInBackground(e, _tags);
            _logger.LogDebug("Log: {0}", e.Message);
        }

        public void LogNetworkCall(string name, long milliseconds)
        {
            // The name and duration are sent to Raygun as a timing event of the network-call type.
            RaygunClient.Current.SendPulseTimingEvent(RaygunPulseEventType.NetworkCall, name, milliseconds);
            _logger.LogDebug("LogNetworkCall: {0}: {1} ms", name, milliseconds);
        }

        public void LogViewLoaded(string name, long milliseconds)
        {
            // Same as LogNetworkCall, but the event is typed as a view load.
            RaygunClient.Current.SendPulseTimingEvent(RaygunPulseEventType.ViewLoaded, name, milliseconds);
            _logger.LogDebug("LogViewLoaded: {0}: {1} ms", name, milliseconds);
        }
    }
}
