/*
 * Keeps an auth model that other code in this assembly stores through SetAuthData, and returns it
 * as an already-completed task from GetAuthDataAsync.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using TorriRen.Core.Adapters;
using TorriRen.Core.Models;

namespace TorriRen.Droid.Adapters;

[Preserve(AllMembers = true)]
public class DevExpressUpgradeAdapter : IDevExpressUpgradeAdapter
{
    private readonly ILogger<DevExpressUpgradeAdapter> _logger;
    /// <summary>
    /// Holds its default value until SetAuthData runs.
    /// </summary>
    private DevExpressAuthModel _authModel;

    public DevExpressUpgradeAdapter(ILogger<DevExpressUpgradeAdapter> logger)
    {
        _logger = logger;
    }

    public Task<DevExpressAuthModel> GetAuthDataAsync()
    {
        _logger.LogInformation("GetAuthData");
        // Returns whatever is stored at call time, and does not wait for data to be set.
        return Task.FromResult(_authModel);
    }

    /// <summary>
    /// A later call replaces the earlier model.
    /// </summary>
    internal void SetAuthData(DevExpressAuthModel authData)
    {
        _authModel = authData;
    }
}
