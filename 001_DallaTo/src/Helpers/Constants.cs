/*
 * Gathers the app's shared constants: version text, API endpoints built from an environment
 * variable, a lookup from pass and card codes to names, colour hex strings, arrow glyphs, CSS
 * style blocks, and groups of string keys for forwarding targets, settings entries, messages,
 * nearby filters, store options and update categories. Most members are compile-time constants.
 * The URL properties are recomputed on each read, and the dictionary and one property can change
 * at run time.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace DallaTo.Data
{
    /// <summary>
    /// Declared without an access modifier, so the class is internal and code outside this assembly
    /// cannot reach any of these members.
    /// </summary>
    class Constants
    {
        /// <summary>
        /// A const, so the version text changes only when edited here and is not read from package
        /// metadata.
        /// </summary>
        public const string APPVERSION = "6.0.8";
        public const string TransitStoreBaseUrl = "https://transitstore.example";
        /// <summary>
        /// Expression-bodied, so the environment variable is read again on every access; when it is
        /// unset the default root is used. TrimEnd strips every trailing slash, so the suffixes
        /// below always follow exactly one slash. For example, a root of "host//" becomes "host",
        /// and baseUrl becomes "host/v1".
        /// </summary>
        static string apiRoot => (System.Environment.GetEnvironmentVariable("DALLATO_API_URL") ?? "https://mobileapi.example").TrimEnd('/');
        /// <summary>
        /// This property and the two below are rebuilt from apiRoot on every read, so setting the
        /// environment variable later in the process changes every URL built after that.
        /// </summary>
        public static string baseUrl => apiRoot + "/v1";
        public static string tokenUrl => apiRoot + "/token";
        public static string transitWatchUrl => apiRoot + "/transitwatch";
        public const bool isTest= false;

        /// <summary>
        /// A public static field holding a mutable dictionary, so code in this assembly can add,
        /// remove or replace entries, or swap the whole instance. Keys use the default
        /// case-sensitive string comparer. Two keys map to the same value, so the mapping cannot be
        /// reversed one-to-one. The indexer throws KeyNotFoundException for an unknown key, while
        /// TryGetValue returns false.
        /// </summary>
        public static Dictionary<string, string> PassAndCardsDictionary = new Dictionary<string, string>
        {
            {"17234","mobile1day" },
            {"234","mobile1day" },
            {"1","card1day" },
            {"2","card1monthwithparking" },
            {"3","card1month" },
            {"4","card7day" },
            {"5","cardcash" },
            {"6","college1month" },
            {"7","regional1day" },
        };
        /// <summary>
        /// Each value is a six-digit #RRGGBB hex string with no alpha channel, which is the form
        /// Xamarin.Forms Color.FromHex accepts.
        /// </summary>
        public class Colors
        {
            public const string BusBlue = "#0b69a5";
            public const string MoverBLU = "#229AD6";
            public const string MoverGRN = "#7CC243";
            public const string MoverORG = "#F15D2B";
            public const string MoverPRP = "#920cf9";
            public const string MoverBDK = "#002d8b";
            public const string MoverBLK = "#000000";
            public const string RailGreen = "#7BC143";
            public const string RailOrange = "#F15C2C";
        }
        /// <summary>
        /// Each value is a one-character string holding an arrow glyph, so it can be placed
        /// directly into displayed text.
        /// </summary>
        public class UnicodeArrows
        {
            public const string Up = "⇧";
            public const string Down = "⇩";
            public const string Right = "⇨";
            public const string Left = "⇦";
        }
        /// <summary>
        /// Each value is a complete HTML style element that sets only the body's background, text
        /// colour and font. It therefore takes effect only inside HTML content. TRSPBGR uses an
        /// rgba background with alpha 0.2, so most of what lies behind shows through.
        /// </summary>
        public class HTMSTYLES
        {
            public const string BLACKBGR = "<style>body { background-color:#20262b;color:white;font-family:Arial } </style>";
            public const string WHITEBGR = "<style>body { background-color:white;color:#20262b;font-family:Arial }</style>";
            public const string TRSPBGR = "<style>body { background:rgba(0,0,0,0.2);color:#20262b;font-family:Arial }</style>";
        }
        public static class APPFORWARDTYPES
        {
            /// <summary>
            /// The only member here that is a property rather than a const. It stays null until
            /// code in this assembly assigns it, because its setter is internal.
            /// </summary>
            public static string Feedback { get; internal set; }
            public const string MetrobusRouteMap = "Metrobus Route Map";
            public const string Facebook = "Facebook";
            public const string Instagram = "Instagram";
            public const string FlightInformation = "Flight Information";
            public const string MainWebSite = "Main Web Site";
            public const string RiderAlertsRegistration = "Rider Alerts Registration";
            public const string STSConnect = "STS Connect";
            public const string SystemMapMetrobus = "System Map Metrobus";
            public const string SystemMapMetromover = "System Map Metromover";
            public const string SystemMapMetrorail = "System Map Metrorail";
            public const string TransitStore = "Transit Store";
            public const string TripPlanner = "Trip Planner";
            public const string Twitter = "Twitter";
            public const string MAPBUS = "Map Bus";
            public const string MAPTRAIN = "Map Train";
            public const string MAPMOVER = "Map Mover";
            public const string PRIVACY = "Privacy Policy";
            public const string TERMS = "Terms and Conditions";
        }
        /// <summary>
        /// String keys whose values sometimes differ from their member names; examples are
        /// VIAAndroid, whose value is "Link_Android_VIA", and Link_Android_App. The two app-link
        /// values also differ in letter case ("TransitApp" and "Transitapp"). A case-sensitive
        /// comparison must therefore use each value exactly as written.
        /// </summary>
        public static class ADDITIONALINFO
        {
            public const string Rewards = "Rewards";
            public const string AndroidCurrentAppVersion = "AndroidCurrentAppVersion";
            public const string AndroidSupportedVersion = "AndroidSupportedVersion";
            public const string Bus = "Bus";
            public const string BusStopLookUp = "BusStopLookUp";
            public const string Evac = "Evac";
            public const string FAQ = "FAQ";
            public const string Fares = "Fares";
            public const string Favorites = "Favorites";
            public const string HurricaneActive = "HurricaneActive";
            public const string HurricaneTitle = "HurricaneTitle";
            public const string iOSCurrentAppVersion = "iOSCurrentAppVersion";
            public const string iOSSupportedVersion = "iOSSupportedVersion";
            public const string Link_Android_App = "Link_Android_TransitApp";
            public const string Link_iOS_App = "Link_iOS_Transitapp";
            public const string Link_Android_EasyPay = "Link_Android_EasyPay";
            public const string Link_Android_EOC = "Link_Android_EOC";
            public const string Link_Android_PayByPhone = "Link_Android_PayByPhone";
            public const string Link_Android_TransitWatch = "Link_Android_TransitWatch";
            public const string Link_iOS_EasyPay = "Link_iOS_EasyPay";
            public const string Link_iOS_EOC = "Link_iOS_EOC";
            public const string Link_iOS_PayByPhone = "Link_iOS_PayByPhone";
            public const string Link_iOS_TransitWatch = "Link_iOS_TransitWatch";
            public const string LocationFrequency = "LocationFrequency";
            public const string Mover = "Mover";
            public const string Phone = "Phone";
            public const string Promotion = "Promotion";
            public const string PromotionDescription = "PromotionDescription";
            public const string PromotionLink = "PromotionLink";
            public const string Rail = "Rail";
            public const string RailSchedules = "RailSchedules";
            public const string RealTimeUpdateFrequency = "RealTimeUpdateFrequency";
            public const string SalesOutletsNewLimit = "SalesOutletsNewLimit";
            public const string Store = "Store";
            public const string StreetView = "StreetView";
            public const string STS = "STS";
            public const string STSphone = "STSphone";
            public const string TransitWatch = "TransitWatch";
            public const string UpdateFrequency = "UpdateFrequency";
            public const string URL_Scheme_EasyPay = "URL_Scheme_EasyPay";
            public const string URL_Scheme_EOC = "URL_Scheme_EOC";
            public const string URL_Scheme_PayByPhone = "URL_Scheme_PayByPhone";
            public const string URL_Scheme_TransitWatch = "URL_Scheme_TransitWatch";
            public const string UseRouteColors = "UseRouteColors";
            public const string SafetyHotline = "SafetyHotline";
            public const string VIAAndroid = "Link_Android_VIA";
            public const string VIAios = "Link_iOS_VIA";
        }
        /// <summary>
        /// Message identifiers that are told apart only by their string values, so every value here
        /// must stay distinct. ONSLEEP and ONRESUME are internal, while the rest are public.
        /// </summary>
        public static class MESSAGECENTER
        {
            public const string ISPDF = "this is a pdf";
            public const string LOGINSUCCESSFUL = "Login successfull";
            public const string DONELOADING = "Done loading";
            public const string TABACTIVATED = "Tab activated";
            public const string PASSACTIVATED = "Easy pass activated";
            public const string LOCATIONUPDATED = "Location updated";
            internal const string ONSLEEP = "app slept";
            internal const string ONRESUME = "app resumed";
            public const string ONSTART = "app started";
            public const string LOGOUT = "Logged out";
            public const string REFRESHPASSES = "refresh passes";


        }
        /// <summary>
        /// BUS, MOVER and RAIL hold the same strings as ADDITIONALINFO's Bus, Mover and Rail, so
        /// values from the two groups compare equal.
        /// </summary>
        public static class NearByTypes
        {
            public const string BUS = "Bus";
            public const string MOVER = "Mover";
            public const string RAIL = "Rail";
            public const string ALL = "All";
        }
        /// <summary>
        /// All values are lower case. EASYCARD's value is the plural "easycards", so the value, not
        /// the member name, is the text in use.
        /// </summary>
        public static class TransitStoreOptions
        {
            public const string REGISTER = "register";
            public const string EASYPASS = "easypass";
            public const string EASYCARD = "easycards";
            public const string PLATES = "licenseplates";
            public const string PAYMENT = "paymentinfo";
            public const string CHGPASSWORD = "changepassword";
            public const string SHIPPING = "shippinginfo";
            public const string PERSONALINFO = "personalinfo";
            public const string HISTORY = "history";
            public const string PRODUCTS = "products";
            public const string FORGOT = "forgot";
        }
        /// <summary>
        /// CodeImages holds "VendorCache" and TransitWatch holds "TransitWatchSchema", so these two
        /// values cannot be derived from their member names.
        /// </summary>
        public static class UpdateTypes
        {
            public const string CodeImages = "VendorCache";
            public const string Facilities = "Facilities";
            public const string Navigation = "Navigation";
            public const string RiderAlerts = "RiderAlerts";
            public const string ServiceUpdates = "ServiceUpdates";
            public const string AdditionalInfo = "AdditionalInfo";
            public const string TrainStations = "TrainStations";
            public const string TrainServices = "TrainServices";
            public const string TrainDirections = "TrainDirections";
            public const string MoverStations = "MoverStations";
            public const string TriRailStations = "TriRailStations";
            public const string BusRoutes = "BusRoutes";
            public const string BusRouteDirections = "BusRouteDirections";
            public const string BusRouteService = "BusRouteService";
            public const string PointsOfInterest = "PointsOfInterest";
            public const string SalesOutlets = "SalesOutlets";
            /// <summary>
            /// A const, unrelated to the settable Feedback property in APPFORWARDTYPES even though
            /// both members share the same name.
            /// </summary>
            public const string Feedback = "Feedback";
            public const string HurricaneCenters = "HurricaneCenters";
            public const string HurricaneEvacuationPoints = "HurricaneEvacuationPoints";
            public const string BusParkRide = "BusParkRide";
            public const string MoverRouteMap = "MoverRouteMap";
            public const string TrainRouteMap = "TrainRouteMap";
            public const string TriRailRouteMap = "TriRailRouteMap";
            public const string BusRouteMap = "BusRouteMap";
            public const string TransitWatch = "TransitWatchSchema";
        }

    }
}
