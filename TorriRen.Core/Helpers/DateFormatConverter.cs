/*
 * Json.NET date converter whose write and parse format is fixed per instance.
 */
using MvvmCross;
using Newtonsoft.Json.Converters;

namespace TorriRen.Core.Helpers
{
    [Preserve(AllMembers = true)]
    public class DateFormatConverter : IsoDateTimeConverter
    {
        public DateFormatConverter(string format)
        {
            // The base converter uses this format when writing and reading dates.
            DateTimeFormat = format;
        }
    }
}
