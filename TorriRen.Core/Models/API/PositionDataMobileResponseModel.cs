/*
 * Describes the JSON shape of the mobile position-data reply so Newtonsoft.Json can deserialize it
 * into one object graph. The outer class carries a status code and message next to
 * PositionDataMobile, whose arrays hold construction sites, icons, map views, markers, marker
 * group names and status icons. Construction sites nest polygons of latitude/longitude points and
 * the trackers on that site, and each marker nests three colour records and an info record. Every
 * JsonProperty pins a C# member to a fixed JSON key, so a property can be renamed freely but
 * changing a key string breaks the mapping. No member has logic, and a key absent from the reply
 * leaves its member at its default value.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;

namespace TorriRen.Core.Models.API
{
    /// <summary>
    /// MvvmCross.Preserve with AllMembers keeps the linker from stripping these properties, which
    /// Newtonsoft.Json reaches by reflection; each nested class repeats it for the same reason.
    /// </summary>
    [MvvmCross.Preserve(AllMembers = true)]
    public class PositionDataMobileResponseModel
    {
        [JsonProperty("StatusCode")]
        public int StatusCode { get; set; }
        [JsonProperty("StatusMessage")]
        public string StatusMessage { get; set; }
        [JsonProperty("PositionDataMobile")]
        public PositionDataMobileModel PositionDataMobile { get; set; }


        /// <summary>
        /// One vertex of a polygon; PolygonModel.Points lists these in the order the JSON array
        /// gives them.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class PolygonPointModel
        {
            [JsonProperty("Latitude")]
            public double Latitude { get; set; }
            [JsonProperty("Longitude")]
            public double Longitude { get; set; }
        }

        /// <summary>
        /// A polygon keyed by a Guid; a reply without ID leaves Guid.Empty, and without Points
        /// leaves the array null.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class PolygonModel
        {
            [JsonProperty("ID")]
            public Guid Id { get; set; }
            [JsonProperty("Points")]
            public PolygonPointModel[] Points { get; set; }
        }

        /// <summary>
        /// Tracker entry listed under a construction site; LastRefresh stays the raw string from
        /// the reply and is not parsed into a date here.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class TrackersOnConstructionSiteModel
        {
            [JsonProperty("Bezeichnung")]
            public string Bezeichnung { get; set; }
            [JsonProperty("ID_Tracker")]
            public Guid IdTracker { get; set; }
            [JsonProperty("INR")]
            public string Inr { get; set; }
            [JsonProperty("LastRefresh")]
            public string LastRefresh { get; set; }
            [JsonProperty("Status")]
            public int Status { get; set; }
        }

        /// <summary>
        /// ID is a string while GuidPro is a Guid, so the two identifiers cannot be compared
        /// without conversion; Polygons and TrackersOnConstructionSite stay null when their keys
        /// are absent.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class ConstructionSiteModel
        {
            [JsonProperty("AuftrNr")]
            public string AuftrNr { get; set; }
            [JsonProperty("Bezeichnung")]
            public string Bezeichnung { get; set; }
            [JsonProperty("Domain")]
            public string Domain { get; set; }
            [JsonProperty("GuidPro")]
            public Guid GuidPro { get; set; }
            [JsonProperty("ID")]
            public string ID { get; set; }
            [JsonProperty("KundenNr")]
            public string KundenNr { get; set; }
            [JsonProperty("NichtVerrechnen")]
            public bool NichtVerrechnen { get; set; }
            [JsonProperty("Polygons")]
            public PolygonModel[] Polygons { get; set; }
            [JsonProperty("Priority")]
            public int Priority { get; set; }
            [JsonProperty("TrackersOnConstructionSite")]
            public TrackersOnConstructionSiteModel[] TrackersOnConstructionSite { get; set; }
        }

        /// <summary>
        /// Shared by both Icons and StatusIcons in PositionDataMobileModel; Image holds whatever
        /// string the server sends under img.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class IconModel
        {
            [JsonProperty("id")]
            public int Id { get; set; }
            [JsonProperty("img")]
            public string Image { get; set; }
            [JsonProperty("sort")]
            public int Sort { get; set; }
            [JsonProperty("text")]
            public string Text { get; set; }
        }

        /// <summary>
        /// Map view entry with a latitude, a longitude and an integer zoom level.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class MapViewModel
        {
            [JsonProperty("Bezeichnung")]
            public string Bezeichnung { get; set; }
            [JsonProperty("Domain")]
            public string Domain { get; set; }
            [JsonProperty("ID")]
            public string Id { get; set; }
            [JsonProperty("KundenNr")]
            public string KundenNr { get; set; }
            [JsonProperty("Latitude")]
            public double Latitude { get; set; }
            [JsonProperty("Longitude")]
            public double Longitude { get; set; }
            [JsonProperty("Zoom")]
            public int Zoom { get; set; }
        }

        /// <summary>
        /// Colour read from the keys R, G and B into shorts; nothing here limits the range, so
        /// values outside 0 to 255 pass through unchanged.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class ColorModel
        {
            [JsonProperty("B")]
            public short Blue { get; set; }
            [JsonProperty("G")]
            public short Green { get; set; }
            [JsonProperty("R")]
            public short Red { get; set; }
        }

        [MvvmCross.Preserve(AllMembers = true)]
        public class MarkerInfoModel
        {
            [JsonProperty("content")]
            public string Content { get; set; }
            [JsonProperty("title")]
            public string Title { get; set; }
        }

        /// <summary>
        /// The largest record in the reply, mixing position, time, status flags, three Run values
        /// with their active flags and colours, and tracker identity.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class MarkerModel
        {
            [JsonProperty("ID_ConstructionSite")]
            public string IdConstructionSite { get; set; }

            [JsonProperty("Latitude")]
            public double Latitude { get; set; }

            [JsonProperty("Longitude")]
            public double Longitude { get; set; }

            /// <summary>
            /// Time stays the raw string from the reply; unlike the trip models, no date converter
            /// is applied here.
            /// </summary>
            [JsonProperty("Time")]
            public string Time { get; set; }

            /// <summary>
            /// Declared as object[], so Newtonsoft.Json fills each element with whatever token or
            /// primitive it finds rather than a typed model; callers must inspect the elements
            /// before use.
            /// </summary>
            [JsonProperty("ConstructionSitesList")]
            public object[] ConstructionSitesList { get; set; }

            [JsonProperty("ID")]
            public Guid Id { get; set; }

            [JsonProperty("IsCurrentPosition")]
            public bool IsCurrentPosition { get; set; }

            [JsonProperty("IsDriveway")]
            public bool IsDriveway { get; set; }

            [JsonProperty("RunTime")]
            public int RunTime { get; set; }

            [JsonProperty("Speed")]
            public int Speed { get; set; }

            [JsonProperty("Status")]
            public int Status { get; set; }

            [JsonProperty("AlarmOutsideWorkingPolygon")]
            public bool AlarmOutsideWorkingPolygon { get; set; }

            [JsonProperty("AlarmWorkTime")]
            public bool AlarmWorkTime { get; set; }

            [JsonProperty("ConstructionSite")]
            public string ConstructionSite { get; set; }

            [JsonProperty("ID_Tracker")]
            public Guid IdTracker { get; set; }

            [JsonProperty("Run1")]
            public double Run1 { get; set; }

            [JsonProperty("Run1Active")]
            public bool Run1Active { get; set; }

            [JsonProperty("Run2")]
            public double Run2 { get; set; }

            [JsonProperty("Run2Active")]
            public bool Run2Active { get; set; }

            [JsonProperty("Run3")]
            public double Run3 { get; set; }

            [JsonProperty("Run3Active")]
            public bool Run3Active { get; set; }

            [JsonProperty("RunTimeTotal")]
            public double RunTimeTotal { get; set; }

            [JsonProperty("Bezeichnung")]
            public string Bezeichnung { get; set; }

            [JsonProperty("GPSSystemName")]
            public string GPSSystemName { get; set; }

            [JsonProperty("Gruppe")]
            public string Gruppe { get; set; }

            [JsonProperty("INR")]
            public string Inr { get; set; }

            [JsonProperty("InfoText")]
            public string InfoText { get; set; }

            [JsonProperty("Run1Color")]
            public ColorModel Run1Color { get; set; }

            [JsonProperty("Run2Color")]
            public ColorModel Run2Color { get; set; }

            [JsonProperty("Run3Color")]
            public ColorModel Run3Color { get; set; }

            [JsonProperty("SerialNumber")]
            public string SerialNumber { get; set; }

            [JsonProperty("Stamm")]
            public string Stamm { get; set; }

            /// <summary>
            /// Has the same int type as IconModel.Id.
            /// </summary>
            [JsonProperty("iconID")]
            public int IconId { get; set; }

            [JsonProperty("info")]
            public MarkerInfoModel Info { get; set; }

            /// <summary>
            /// The C# name differs from its JSON key Fahrzeug, so the key string, not the property
            /// name, must match the server.
            /// </summary>
            [JsonProperty("Fahrzeug")]
            public bool IsVehicle { get; set; }
        }

        /// <summary>
        /// Root of the payload holding every array; an array whose key is missing stays null rather
        /// than empty, so consumers must check before iterating.
        /// </summary>
        [MvvmCross.Preserve(AllMembers = true)]
        public class PositionDataMobileModel
        {
            [JsonProperty("constructionsites")]
            public ConstructionSiteModel[] ConstructionSites { get; set; }

            [JsonProperty("icons")]
            public IconModel[] Icons { get; set; }

            [JsonProperty("mapviews")]
            public MapViewModel[] MapViews { get; set; }

            [JsonProperty("markers")]
            public MarkerModel[] Markers { get; set; }

            /// <summary>
            /// Plain group names read from markersgruppen, not marker objects.
            /// </summary>
            [JsonProperty("markersgruppen")]
            public string[] MarkersGroup { get; set; }

            [JsonProperty("statusicons")]
            public IconModel[] StatusIcons { get; set; }
        }
    }
}
