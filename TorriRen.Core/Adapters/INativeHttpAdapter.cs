/*
 * Supplies a platform HttpMessageHandler plus a server timeout and a maximum execution time for
 * HTTP calls.
 */
using System;
using System.Net.Http;
using MvvmCross;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface INativeHttpAdapter
    {
        HttpMessageHandler HttpMessageHandler { get; }
        TimeSpan ServerTimeout { get; }
        TimeSpan MaximumExecutionTime { get; }
    }
}
