using System;
using System.Net.Http;
using MvvmCross;
using TorriRen.Core.Adapters;

namespace TorriRen.Droid.Adapters
{
    /// <summary>
    /// The platform's HTTP handler and the time limits the API calls use.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class NativeHttpAdapter : INativeHttpAdapter
    {
        public HttpMessageHandler HttpMessageHandler { get; } = new HttpClientHandler();

        public TimeSpan ServerTimeout => TimeSpan.FromSeconds(30);

        public TimeSpan MaximumExecutionTime => TimeSpan.FromSeconds(60);
    }
}
