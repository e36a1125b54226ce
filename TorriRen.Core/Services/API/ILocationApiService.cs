/*
 * Geocodes an address into a GeoPosition and wraps it in an ApiClientResponse whose second type
 * argument is string.
 */
using System.Threading.Tasks;
using MvvmCross;
using TorriRen.Core.Models;
using TorriRen.Core.Models.API;
using TorriRen.Core.Services.API;

namespace TorriRen.Core.Services.API
{
    [Preserve(AllMembers = true)]
    public interface ILocationApiService
    {
        Task<ApiClientResponse<GeoPosition, string>> GeocodeAsync(string address);
    }
}
