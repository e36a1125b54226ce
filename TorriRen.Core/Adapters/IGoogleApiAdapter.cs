/*
 * Supplies a Google API key string, the kind that IApiService.GeocodeAsync takes as an argument.
 */
using MvvmCross;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IGoogleApiAdapter
    {
        string ApiKey { get; }
    }
}
