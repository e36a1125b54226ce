using MvvmCross;

namespace TorriRen.Core.Models.API
{
    /// <summary>
    /// Either data (IsOk) or an error (HasError); the constructor used decides which, even when the
    /// error text is null.
    /// </summary>
    [Preserve(AllMembers = true)]
    public class ApiClientResponse<TData, TError>
    {
        public TData Data { get; }

        public TError Error { get; }

        public bool IsOk { get; }

        public bool HasError => !IsOk;

        public ApiClientResponse(TData data)
        {
            Data = data;
            IsOk = true;
        }

        public ApiClientResponse(TError error)
        {
            Error = error;
        }
    }
}
