using System;
using MvvmCross;
using TorriRen.Core.Adapters;

namespace TorriRen.Droid.Adapters
{
    /// <summary>
    /// The Google API key comes from the GOOGLE_API_KEY setting.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class GoogleApiAdapter : IGoogleApiAdapter
    {
        public string ApiKey => Environment.GetEnvironmentVariable("GOOGLE_API_KEY") ?? string.Empty;
    }
}
