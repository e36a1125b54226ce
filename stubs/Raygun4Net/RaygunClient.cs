// Stand-in for Mindscape.Raygun4Net (not served here): what would be sent to Raygun is written as lines to a local log file instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Mindscape.Raygun4Net.Messages;

namespace Mindscape.Raygun4Net
{
    public enum RaygunPulseEventType
    {
        ViewLoaded,
        NetworkCall
    }

    public class RaygunClient
    {
        private static readonly object s_lock = new object();

        private RaygunClient()
        {
        }

        public static RaygunClient Current { get; private set; }

        public RaygunIdentifierMessage UserInfo { get; set; }

        private static string LogPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "TorriRen", "raygun.log");

        /// <summary>The key is not written anywhere.</summary>
        public static RaygunClient Initialize(string apiKey)
        {
            return Current = new RaygunClient();
        }

        /// <summary>Unhandled exceptions are reported before the process goes down.</summary>
        public RaygunClient AttachCrashReporting()
        {
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Send("crash", e.ExceptionObject.ToString(), "UnhandledException");
            TaskScheduler.UnobservedTaskException += (s, e) => Send("crash", e.Exception.ToString(), "UnobservedTaskException");
            return this;
        }

        /// <summary>Written at once, so the log is complete when the call returns.</summary>
        public void SendInBackground(Exception exception, IList<string> tags)
        {
            // Only the exception's type and message are logged, whereas Raygun receives the whole
            // exception with its stack trace.
            Send("error", $"{exception.GetType().FullName}: {exception.Message}", string.Join(",", tags ?? Array.Empty<string>()));
        }

        public void SendPulseTimingEvent(RaygunPulseEventType eventType, string name, long milliseconds)
        {
            Send("pulse", $"{eventType} {name} {milliseconds} ms", null);
        }

        private void Send(string kind, string text, string tags)
        {
            var user = UserInfo == null ? "anonymous" : $"{UserInfo.Identifier} ({UserInfo.FullName})";
            var line = $"{DateTime.UtcNow:O}\t{kind}\t{text.Replace('\n', ' ').Replace("\r", "")}\ttags={tags}\tuser={user}";
            lock (s_lock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogPath));
                File.AppendAllText(LogPath, line + Environment.NewLine);
            }
        }
    }
}

namespace Mindscape.Raygun4Net.Messages
{
    public class RaygunIdentifierMessage
    {
        public RaygunIdentifierMessage(string user)
        {
            Identifier = user;
        }

        public string Identifier { get; set; }
        public bool IsAnonymous { get; set; }
        public string FullName { get; set; }
    }
}
