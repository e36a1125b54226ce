/*
 * Asynchronously fetches a DevExpressAuthModel from the platform side for the upgrade handling.
 */
using System.Threading.Tasks;
using MvvmCross;
using TorriRen.Core.Models;

namespace TorriRen.Core.Adapters
{
    [Preserve(AllMembers = true)]
    public interface IDevExpressUpgradeAdapter
    {
        Task<DevExpressAuthModel> GetAuthDataAsync();
    }
}
