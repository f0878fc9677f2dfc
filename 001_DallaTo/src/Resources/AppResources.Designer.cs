#pragma warning disable 1591

namespace DallaTo {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class AppResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal AppResources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DallaTo.AppResources", typeof(AppResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string O1 {
            get {
                return ResourceManager.GetString("O1", resourceCulture);
            }
        }
        
        internal static string O2 {
            get {
                return ResourceManager.GetString("O2", resourceCulture);
            }
        }
        
        internal static string O3 {
            get {
                return ResourceManager.GetString("O3", resourceCulture);
            }
        }

        internal static string O4 {
            get {
                return ResourceManager.GetString("O4", resourceCulture);
            }
        }
        
        internal static string O5 {
            get {
                return ResourceManager.GetString("O5", resourceCulture);
            }
        }
        
        internal static string O6 {
            get {
                return ResourceManager.GetString("O6", resourceCulture);
            }
        }

        internal static string O60 {
            get {
                return ResourceManager.GetString("O60", resourceCulture);
            }
        }

        internal static string O61 {
            get {
                return ResourceManager.GetString("O61", resourceCulture);
            }
        }

        internal static string O7 {
            get {
                return ResourceManager.GetString("O7", resourceCulture);
            }
        }
        
        internal static string O8 {
            get {
                return ResourceManager.GetString("O8", resourceCulture);
            }
        }
        
        internal static string O9 {
            get {
                return ResourceManager.GetString("O9", resourceCulture);
            }
        }
        internal static string O10 {
            get {
                return ResourceManager.GetString("O10", resourceCulture);
            }
        }

        internal static string O11 {
            get {
                return ResourceManager.GetString("O11", resourceCulture);
            }
        }
        internal static string O12 {
            get {
                return ResourceManager.GetString("O12", resourceCulture);
            }
        }

        internal static string O13 {
            get {
                return ResourceManager.GetString("O13", resourceCulture);
            }
        }

        internal static string O14 {
            get {
                return ResourceManager.GetString("O14", resourceCulture);
            }
        }

        internal static string O15 {
            get {
                return ResourceManager.GetString("O15", resourceCulture);
            }
        }

        internal static string O16 {
            get {
                return ResourceManager.GetString("O16", resourceCulture);
            }
        }

        internal static string O17 {
            get {
                return ResourceManager.GetString("O17", resourceCulture);
            }
        }

        internal static string O18 {
            get {
                return ResourceManager.GetString("O18", resourceCulture);
            }
        }

        internal static string O19 {
            get {
                return ResourceManager.GetString("O19", resourceCulture);
            }
        }

        internal static string O20 {
            get {
                return ResourceManager.GetString("O20", resourceCulture);
            }
        }

        internal static string O21 {
            get {
                return ResourceManager.GetString("O21", resourceCulture);
            }
        }

        internal static string O22 {
            get {
                return ResourceManager.GetString("O22", resourceCulture);
            }
        }

        internal static string O23 {
            get {
                return ResourceManager.GetString("O23", resourceCulture);
            }
        }

        internal static string O24 {
            get {
                return ResourceManager.GetString("O24", resourceCulture);
            }
        }

        internal static string O25 {
            get {
                return ResourceManager.GetString("O25", resourceCulture);
            }
        }

        internal static string O26 {
            get {
                return ResourceManager.GetString("O26", resourceCulture);
            }
        }

        internal static string O27 {
            get {
                return ResourceManager.GetString("O27", resourceCulture);
            }
        }

        internal static string O28 {
            get {
                return ResourceManager.GetString("O28", resourceCulture);
            }
        }

        internal static string UPDATED {
            get {
                return ResourceManager.GetString("UPDATED", resourceCulture);
            }
        }

        internal static string HOME {
            get {
                return ResourceManager.GetString("HOME", resourceCulture);
            }
        }
        
        internal static string METRORAIL {
            get {
                return ResourceManager.GetString("METRORAIL", resourceCulture);
            }
        }
        
        internal static string METROMOVER {
            get {
                return ResourceManager.GetString("METROMOVER", resourceCulture);
            }
        }
        
        internal static string METROBUS {
            get {
                return ResourceManager.GetString("METROBUS", resourceCulture);
            }
        }
        
        internal static string MYTRANSIT {
            get {
                return ResourceManager.GetString("MYTRANSIT", resourceCulture);
            }
        }
        
        internal static string NEARBY {
            get {
                return ResourceManager.GetString("NEARBY", resourceCulture);
            }
        }
        
        internal static string HISTORY {
            get {
                return ResourceManager.GetString("HISTORY", resourceCulture);
            }
        }
        
        internal static string FAVORITES {
            get {
                return ResourceManager.GetString("FAVORITES", resourceCulture);
            }
        }
        
        internal static string NEARBYMETROBUS {
            get {
                return ResourceManager.GetString("NEARBYMETROBUS", resourceCulture);
            }
        }
        
        internal static string ARRIVALS {
            get {
                return ResourceManager.GetString("ARRIVALS", resourceCulture);
            }
        }

        internal static string NEARBYMOVER {
            get {
                return ResourceManager.GetString("NEARBYMOVER", resourceCulture);
            }
        }

        internal static string NEARBYRAIL {
            get {
                return ResourceManager.GetString("NEARBYRAIL", resourceCulture);
            }
        }

        internal static string OUTOFRANGE {
            get {
                return ResourceManager.GetString("OUTOFRANGE", resourceCulture);
            }
        }

        internal static string SEEALLNEARBY {
            get {
                return ResourceManager.GetString("SEEALLNEARBY", resourceCulture);
            }
        }

        internal static string LOGINORREGISTER {
            get {
                return ResourceManager.GetString("LOGINORREGISTER", resourceCulture);
            }
        }

        internal static string USERNAME {
            get {
                return ResourceManager.GetString("USERNAME", resourceCulture);
            }
        }

        internal static string PASSWORD {
            get {
                return ResourceManager.GetString("PASSWORD", resourceCulture);
            }
        }

        internal static string LOGIN {
            get {
                return ResourceManager.GetString("LOGIN", resourceCulture);
            }
        }

        internal static string REGISTER {
            get {
                return ResourceManager.GetString("REGISTER", resourceCulture);
            }
        }

        internal static string RESETPASSWORD {
            get {
                return ResourceManager.GetString("RESETPASSWORD", resourceCulture);
            }
        }

        internal static string PLANATRIP {
            get {
                return ResourceManager.GetString("PLANATRIP", resourceCulture);
            }
        }

        internal static string NEEDHELP {
            get {
                return ResourceManager.GetString("NEEDHELP", resourceCulture);
            }
        }

        internal static string CURRENTLOCATION {
            get {
                return ResourceManager.GetString("CURRENTLOCATION", resourceCulture);
            }
        }

        internal static string TO {
            get {
                return ResourceManager.GetString("TO", resourceCulture);
            }
        }

        internal static string FROM {
            get {
                return ResourceManager.GetString("FROM", resourceCulture);
            }
        }

        internal static string GETDIRECTIONS {
            get {
                return ResourceManager.GetString("GETDIRECTIONS", resourceCulture);
            }
        }

        internal static string TRANSITWATCH {
            get {
                return ResourceManager.GetString("TRANSITWATCH", resourceCulture);
            }
        }

        internal static string SEESOMETHING {
            get {
                return ResourceManager.GetString("SEESOMETHING", resourceCulture);
            }
        }

        internal static string REPORTBUTTON {
            get {
                return ResourceManager.GetString("REPORTBUTTON", resourceCulture);
            }
        }
        
        internal static string REPORTINCIDENT {
            get {
                return ResourceManager.GetString("REPORTINCIDENT", resourceCulture);
            }
        }
        
        internal static string CALLHOTLINE {
            get {
                return ResourceManager.GetString("CALLHOTLINE", resourceCulture);
            }
        }
        
        internal static string ROUTE {
            get {
                return ResourceManager.GetString("ROUTE", resourceCulture);
            }
        }
        
        internal static string MILES {
            get {
                return ResourceManager.GetString("MILES", resourceCulture);
            }
        }
        
        internal static string BUS {
            get {
                return ResourceManager.GetString("BUS", resourceCulture);
            }
        }
        
        internal static string RAIL {
            get {
                return ResourceManager.GetString("RAIL", resourceCulture);
            }
        }
        
        internal static string MOVER {
            get {
                return ResourceManager.GetString("MOVER", resourceCulture);
            }
        }
        
        internal static string STS {
            get {
                return ResourceManager.GetString("STS", resourceCulture);
            }
        }
        
        internal static string QUICKLINKS {
            get {
                return ResourceManager.GetString("QUICKLINKS", resourceCulture);
            }
        }
        
        internal static string BUSTRACKER {
            get {
                return ResourceManager.GetString("BUSTRACKER", resourceCulture);
            }
        }
        
        internal static string ROUTEINFORMATION {
            get {
                return ResourceManager.GetString("ROUTEINFORMATION", resourceCulture);
            }
        }
        
        internal static string SYSTEMMAP {
            get {
                return ResourceManager.GetString("SYSTEMMAP", resourceCulture);
            }
        }

        internal static string RIDERALERTS {
            get {
                return ResourceManager.GetString("RIDERALERTS", resourceCulture);
            }
        }
        
        internal static string SERVICEUPDATES {
            get {
                return ResourceManager.GetString("SERVICEUPDATES", resourceCulture);
            }
        }
        
        internal static string UPDATEDETAILS {
            get {
                return ResourceManager.GetString("UPDATEDETAILS", resourceCulture);
            }
        }
        
        internal static string NEARESTMETROBUS {
            get {
                return ResourceManager.GetString("NEARESTMETROBUS", resourceCulture);
            }
        }
        
        internal static string NEARESTMETRORAIL {
            get {
                return ResourceManager.GetString("NEARESTMETRORAIL", resourceCulture);
            }
        }
        
        internal static string NEARESTMETROMOVER {
            get {
                return ResourceManager.GetString("NEARESTMETROMOVER", resourceCulture);
            }
        }
        
        internal static string FINDMETROBUS {
            get {
                return ResourceManager.GetString("FINDMETROBUS", resourceCulture);
            }
        }
        
        internal static string ENTERINFO {
            get {
                return ResourceManager.GetString("ENTERINFO", resourceCulture);
            }
        }

        internal static string ENTERADDRESS {
            get {
                return ResourceManager.GetString("ENTERADDRESS", resourceCulture);
            }
        }

        internal static string ENTERSTOPNUMBER {
            get {
                return ResourceManager.GetString("ENTERSTOPNUMBER", resourceCulture);
            }
        }
        
        internal static string SEARCHBTN {
            get {
                return ResourceManager.GetString("SEARCHBTN", resourceCulture);
            }
        }
        
        internal static string NEARESTPARK {
            get {
                return ResourceManager.GetString("NEARESTPARK", resourceCulture);
            }
        }
        
        internal static string METROBUSINFO {
            get {
                return ResourceManager.GetString("METROBUSINFO", resourceCulture);
            }
        }
        
        internal static string TRAINTRACKER {
            get {
                return ResourceManager.GetString("TRAINTRACKER", resourceCulture);
            }
        }
        
        internal static string ELEVATORSESCALATORS {
            get {
                return ResourceManager.GetString("ELEVATORSESCALATORS", resourceCulture);
            }
        }
        
        internal static string FINDRAIL {
            get {
                return ResourceManager.GetString("FINDRAIL", resourceCulture);
            }
        }
        
        internal static string METRORAILINFO {
            get {
                return ResourceManager.GetString("METRORAILINFO", resourceCulture);
            }
        }
        
        internal static string MOVERTRACKER {
            get {
                return ResourceManager.GetString("MOVERTRACKER", resourceCulture);
            }
        }
        
        internal static string FINDMOVER {
            get {
                return ResourceManager.GetString("FINDMOVER", resourceCulture);
            }
        }
        
        internal static string MOVERINFO {
            get {
                return ResourceManager.GetString("MOVERINFO", resourceCulture);
            }
        }
        
        internal static string STSCONNECT {
            get {
                return ResourceManager.GetString("STSCONNECT", resourceCulture);
            }
        }
        
        internal static string CONTACTSTS {
            get {
                return ResourceManager.GetString("CONTACTSTS", resourceCulture);
            }
        }
        
        internal static string STSINFO {
            get {
                return ResourceManager.GetString("STSINFO", resourceCulture);
            }
        }
        
        internal static string BUY {
            get {
                return ResourceManager.GetString("BUY", resourceCulture);
            }
        }
        
        internal static string MOBILEPASSES {
            get {
                return ResourceManager.GetString("MOBILEPASSES", resourceCulture);
            }
        }
        
        internal static string BUYACTIVATE {
            get {
                return ResourceManager.GetString("BUYACTIVATE", resourceCulture);
            }
        }
        
        internal static string NOUNUSED {
            get {
                return ResourceManager.GetString("NOUNUSED", resourceCulture);
            }
        }
        
        internal static string NOTACTIVE {
            get {
                return ResourceManager.GetString("NOTACTIVE", resourceCulture);
            }
        }
        
        internal static string BUYPASS {
            get {
                return ResourceManager.GetString("BUYPASS", resourceCulture);
            }
        }
        
        internal static string EASYCARDS {
            get {
                return ResourceManager.GetString("EASYCARDS", resourceCulture);
            }
        }
        
        internal static string MANAGECARDBTN {
            get {
                return ResourceManager.GetString("MANAGECARDBTN", resourceCulture);
            }
        }
        
        internal static string MANAGECARD {
            get {
                return ResourceManager.GetString("MANAGECARD", resourceCulture);
            }
        }
        
        internal static string NOEASYCARDS {
            get {
                return ResourceManager.GetString("NOEASYCARDS", resourceCulture);
            }
        }
        
        internal static string ORDEREASY {
            get {
                return ResourceManager.GetString("ORDEREASY", resourceCulture);
            }
        }

        internal static string VER {
            get {
                return ResourceManager.GetString("VER", resourceCulture);
            }
        }
        
        internal static string MYREWARDS {
            get {
                return ResourceManager.GetString("MYREWARDS", resourceCulture);
            }
        }

        internal static string STARTEARNING {
            get {
                return ResourceManager.GetString("STARTEARNING", resourceCulture);
            }
        }

        internal static string HELPCENTER {
            get {
                return ResourceManager.GetString("HELPCENTER", resourceCulture);
            }
        }

        internal static string FEEDBACK {
            get {
                return ResourceManager.GetString("FEEDBACK", resourceCulture);
            }
        }

        internal static string RIDERREGISTRATION {
            get {
                return ResourceManager.GetString("RIDERREGISTRATION", resourceCulture);
            }
        }

        internal static string HURRICANEEVAC {
            get {
                return ResourceManager.GetString("HURRICANEEVAC", resourceCulture);
            }
        }

        internal static string EASYPERKS {
            get {
                return ResourceManager.GetString("EASYPERKS", resourceCulture);
            }
        }

        internal static string RATEOURAPP {
            get {
                return ResourceManager.GetString("RATEOURAPP", resourceCulture);
            }
        }

        internal static string PRIVACYPOLICY {
            get {
                return ResourceManager.GetString("PRIVACYPOLICY", resourceCulture);
            }
        }

        internal static string TERMS {
            get {
                return ResourceManager.GetString("TERMS", resourceCulture);
            }
        }

        internal static string REPORTTAB {
            get {
                return ResourceManager.GetString("REPORTTAB", resourceCulture);
            }
        }

        internal static string STATUSTAB {
            get {
                return ResourceManager.GetString("STATUSTAB", resourceCulture);
            }
        }
        
        internal static string LIFETHREAT {
            get {
                return ResourceManager.GetString("LIFETHREAT", resourceCulture);
            }
        }
        
        internal static string TAKEPICTURE {
            get {
                return ResourceManager.GetString("TAKEPICTURE", resourceCulture);
            }
        }
        
        internal static string PHOTOINCLUDED {
            get {
                return ResourceManager.GetString("PHOTOINCLUDED", resourceCulture);
            }
        }
        
        internal static string INCIDENTTYPE {
            get {
                return ResourceManager.GetString("INCIDENTTYPE", resourceCulture);
            }
        }
        
        internal static string TAP {
            get {
                return ResourceManager.GetString("TAP", resourceCulture);
            }
        }
        
        internal static string LOCATIONDETAILS {
            get {
                return ResourceManager.GetString("LOCATIONDETAILS", resourceCulture);
            }
        }
        
        internal static string DESCRIPTION {
            get {
                return ResourceManager.GetString("DESCRIPTION", resourceCulture);
            }
        }
        
        internal static string DESCRIPTIONHOLDER {
            get {
                return ResourceManager.GetString("DESCRIPTIONHOLDER", resourceCulture);
            }
        }
        
        internal static string LOCATIONTYPE {
            get {
                return ResourceManager.GetString("LOCATIONTYPE", resourceCulture);
            }
        }
        
        internal static string LOCATIONDESCRIPTION {
            get {
                return ResourceManager.GetString("LOCATIONDESCRIPTION", resourceCulture);
            }
        }
        
        internal static string DATEANDTIME {
            get {
                return ResourceManager.GetString("DATEANDTIME", resourceCulture);
            }
        }
        
        internal static string CANCONTACT {
            get {
                return ResourceManager.GetString("CANCONTACT", resourceCulture);
            }
        }
        
        internal static string NAME {
            get {
                return ResourceManager.GetString("NAME", resourceCulture);
            }
        }
        
        internal static string PHONE {
            get {
                return ResourceManager.GetString("PHONE", resourceCulture);
            }
        }
        
        internal static string EMAIL {
            get {
                return ResourceManager.GetString("EMAIL", resourceCulture);
            }
        }
        
        internal static string SENDREPORTBTN {
            get {
                return ResourceManager.GetString("SENDREPORTBTN", resourceCulture);
            }
        }
        
        internal static string NOREPORTS {
            get {
                return ResourceManager.GetString("NOREPORTS", resourceCulture);
            }
        }
        
        internal static string METROBUSROUTES {
            get {
                return ResourceManager.GetString("METROBUSROUTES", resourceCulture);
            }
        }
        
        internal static string ALLROUTESTAB {
            get {
                return ResourceManager.GetString("ALLROUTESTAB", resourceCulture);
            }
        }
        
        internal static string NEARBYMETROBUSROUTES {
            get {
                return ResourceManager.GetString("NEARBYMETROBUSROUTES", resourceCulture);
            }
        }
        
        internal static string ALLMETROBUSROUTES {
            get {
                return ResourceManager.GetString("ALLMETROBUSROUTES", resourceCulture);
            }
        }
        
        internal static string ENABLELOCATION {
            get {
                return ResourceManager.GetString("ENABLELOCATION", resourceCulture);
            }
        }
        
        internal static string NORTHBOUND {
            get {
                return ResourceManager.GetString("NORTHBOUND", resourceCulture);
            }
        }
        
        internal static string SOUTHBOUND {
            get {
                return ResourceManager.GetString("SOUTHBOUND", resourceCulture);
            }
        }
        
        internal static string WESTBOUND {
            get {
                return ResourceManager.GetString("WESTBOUND", resourceCulture);
            }
        }
        
        internal static string EASTBOUND {
            get {
                return ResourceManager.GetString("EASTBOUND", resourceCulture);
            }
        }
        
        internal static string SELECTSTOP {
            get {
                return ResourceManager.GetString("SELECTSTOP", resourceCulture);
            }
        }
        
        internal static string DISTANCE {
            get {
                return ResourceManager.GetString("DISTANCE", resourceCulture);
            }
        }
        
        internal static string RTORDER {
            get {
                return ResourceManager.GetString("RTORDER", resourceCulture);
            }
        }
        
        internal static string ADDTOFAVORITESBTN {
            get {
                return ResourceManager.GetString("ADDTOFAVORITESBTN", resourceCulture);
            }
        }
        
        internal static string ROUTEDETAILS {
            get {
                return ResourceManager.GetString("ROUTEDETAILS", resourceCulture);
            }
        }
        
        internal static string STATIONDETAILS {
            get {
                return ResourceManager.GetString("STATIONDETAILS", resourceCulture);
            }
        }
        
        internal static string ROUTESCHEDULE {
            get {
                return ResourceManager.GetString("ROUTESCHEDULE", resourceCulture);
            }
        }
        
        internal static string ROUTEMAP {
            get {
                return ResourceManager.GetString("ROUTEMAP", resourceCulture);
            }
        }
        
        internal static string MAP {
            get {
                return ResourceManager.GetString("MAP", resourceCulture);
            }
        }
        
        internal static string INFORMATION {
            get {
                return ResourceManager.GetString("INFORMATION", resourceCulture);
            }
        }
        
        internal static string TRACKER {
            get {
                return ResourceManager.GetString("TRACKER", resourceCulture);
            }
        }
        
        internal static string CONNECTINGTROUTESBTN {
            get {
                return ResourceManager.GetString("CONNECTINGTROUTESBTN", resourceCulture);
            }
        }
        
        internal static string SCHEDULE {
            get {
                return ResourceManager.GetString("SCHEDULE", resourceCulture);
            }
        }
        
        internal static string SELECTTYPESCHEDULE {
            get {
                return ResourceManager.GetString("SELECTTYPESCHEDULE", resourceCulture);
            }
        }
        
        internal static string METRORAILSTATIONS {
            get {
                return ResourceManager.GetString("METRORAILSTATIONS", resourceCulture);
            }
        }
        
        internal static string ALLSTATIONS {
            get {
                return ResourceManager.GetString("ALLSTATIONS", resourceCulture);
            }
        }
        
        internal static string SELECTSTATION {
            get {
                return ResourceManager.GetString("SELECTSTATION", resourceCulture);
            }
        }

        internal static string RAILSTATION {
            get {
                return ResourceManager.GetString("RAILSTATION", resourceCulture);
            }
        }

        internal static string ALERTS {
            get {
                return ResourceManager.GetString("ALERTS", resourceCulture);
            }
        }

        internal static string QUICKACTIONS {
            get {
                return ResourceManager.GetString("QUICKACTIONS", resourceCulture);
            }
        }

        internal static string REMOVEFAVORITE {
            get {
                return ResourceManager.GetString("REMOVEFAVORITE", resourceCulture);
            }
        }

        internal static string STATIONSCHEDULE {
            get {
                return ResourceManager.GetString("STATIONSCHEDULE", resourceCulture);
            }
        }

        internal static string STATIONINFO {
            get {
                return ResourceManager.GetString("STATIONINFO", resourceCulture);
            }
        }

        internal static string ADDRESS {
            get {
                return ResourceManager.GetString("ADDRESS", resourceCulture);
            }
        }

        internal static string PARKINGCAPACITY {
            get {
                return ResourceManager.GetString("PARKINGCAPACITY", resourceCulture);
            }
        }

        internal static string PLACESINTEREST {
            get {
                return ResourceManager.GetString("PLACESINTEREST", resourceCulture);
            }
        }

        internal static string CONNECTING {
            get {
                return ResourceManager.GetString("CONNECTING", resourceCulture);
            }
        }

        internal static string OTHERINFO {
            get {
                return ResourceManager.GetString("OTHERINFO", resourceCulture);
            }
        }

        internal static string REALTIMEPARKING {
            get {
                return ResourceManager.GetString("REALTIMEPARKING", resourceCulture);
            }
        }

        internal static string AVAILABLE {
            get {
                return ResourceManager.GetString("AVAILABLE", resourceCulture);
            }
        }

        internal static string DISABLED {
            get {
                return ResourceManager.GetString("DISABLED", resourceCulture);
            }
        }

        internal static string STROLLER {
            get {
                return ResourceManager.GetString("STROLLER", resourceCulture);
            }
        }

        internal static string ASOF {
            get {
                return ResourceManager.GetString("ASOF", resourceCulture);
            }
        }

        internal static string FACILITIES {
            get {
                return ResourceManager.GetString("FACILITIES", resourceCulture);
            }
        }

        internal static string ELEVATORSOOS {
            get {
                return ResourceManager.GetString("ELEVATORSOOS", resourceCulture);
            }
        }

        internal static string ESCALATORSOOS {
            get {
                return ResourceManager.GetString("ESCALATORSOOS", resourceCulture);
            }
        }

        internal static string RAILESCALATORSOK {
            get {
                return ResourceManager.GetString("RAILESCALATORSOK", resourceCulture);
            }
        }

        internal static string MOVERESCALATORSOK {
            get {
                return ResourceManager.GetString("MOVERESCALATORSOK", resourceCulture);
            }
        }

        internal static string POINTS {
            get {
                return ResourceManager.GetString("POINTS", resourceCulture);
            }
        }

        internal static string EARN {
            get {
                return ResourceManager.GetString("EARN", resourceCulture);
            }
        }

        internal static string REDEEM {
            get {
                return ResourceManager.GetString("REDEEM", resourceCulture);
            }
        }

        internal static string PROMO1 {
            get {
                return ResourceManager.GetString("PROMO1", resourceCulture);
            }
        }

        internal static string PROMO2 {
            get {
                return ResourceManager.GetString("PROMO2", resourceCulture);
            }
        }

        internal static string DASHBOARD {
            get {
                return ResourceManager.GetString("DASHBOARD", resourceCulture);
            }
        }

        internal static string YOURPOINTS {
            get {
                return ResourceManager.GetString("YOURPOINTS", resourceCulture);
            }
        }

        internal static string YOURNAME {
            get {
                return ResourceManager.GetString("YOURNAME", resourceCulture);
            }
        }

        internal static string EARNINGSINCE {
            get {
                return ResourceManager.GetString("EARNINGSINCE", resourceCulture);
            }
        }

        internal static string INSTRUCTIONS1 {
            get {
                return ResourceManager.GetString("INSTRUCTIONS1", resourceCulture);
            }
        }

        internal static string INSTRUCTIONS2 {
            get {
                return ResourceManager.GetString("INSTRUCTIONS2", resourceCulture);
            }
        }

        internal static string INSTRUCTIONS3 {
            get {
                return ResourceManager.GetString("INSTRUCTIONS3", resourceCulture);
            }
        }

        internal static string INSTRUCTIONS4 {
            get {
                return ResourceManager.GetString("INSTRUCTIONS4", resourceCulture);
            }
        }

        internal static string INSTRUCTIONS5 {
            get {
                return ResourceManager.GetString("INSTRUCTIONS5", resourceCulture);
            }
        }

        internal static string REWARDSHISTORY {
            get {
                return ResourceManager.GetString("REWARDSHISTORY", resourceCulture);
            }
        }

        internal static string WATCHVIDEOS {
            get {
                return ResourceManager.GetString("WATCHVIDEOS", resourceCulture);
            }
        }

        internal static string VISITWEBSITES {
            get {
                return ResourceManager.GetString("VISITWEBSITES", resourceCulture);
            }
        }

        internal static string FAQ {
            get {
                return ResourceManager.GetString("FAQ", resourceCulture);
            }
        }

        internal static string FARES {
            get {
                return ResourceManager.GetString("FARES", resourceCulture);
            }
        }

        internal static string TAPFORRECENT {
            get {
                return ResourceManager.GetString("TAPFORRECENT", resourceCulture);
            }
        }

        internal static string MYACCOUNT {
            get {
                return ResourceManager.GetString("MYACCOUNT", resourceCulture);
            }
        }
        
        internal static string PROFILE {
            get {
                return ResourceManager.GetString("PROFILE", resourceCulture);
            }
        }
        
        internal static string VEHICLES {
            get {
                return ResourceManager.GetString("VEHICLES", resourceCulture);
            }
        }
        
        internal static string PAYMENT {
            get {
                return ResourceManager.GetString("PAYMENT", resourceCulture);
            }
        }
        
        internal static string PURCHASES {
            get {
                return ResourceManager.GetString("PURCHASES", resourceCulture);
            }
        }
        
        internal static string LOGOUT {
            get {
                return ResourceManager.GetString("LOGOUT", resourceCulture);
            }
        }
        
        internal static string NOCONNECTING {
            get {
                return ResourceManager.GetString("NOCONNECTING", resourceCulture);
            }
        }
        
        internal static string INTERNETCONNECTION {
            get {
                return ResourceManager.GetString("INTERNETCONNECTION", resourceCulture);
            }
        }
        
        internal static string NOCONNECTION {
            get {
                return ResourceManager.GetString("NOCONNECTION", resourceCulture);
            }
        }
        
        internal static string SEEALLTRANSIT {
            get {
                return ResourceManager.GetString("SEEALLTRANSIT", resourceCulture);
            }
        }
        
        internal static string TRACK {
            get {
                return ResourceManager.GetString("TRACK", resourceCulture);
            }
        }
        
        internal static string MENU {
            get {
                return ResourceManager.GetString("MENU", resourceCulture);
            }
        }
        
        internal static string ALLPARK {
            get {
                return ResourceManager.GetString("ALLPARK", resourceCulture);
            }
        }
        
        internal static string CLEARADDRESS {
            get {
                return ResourceManager.GetString("CLEARADDRESS", resourceCulture);
            }
        }
        
        internal static string CHANGEPWD {
            get {
                return ResourceManager.GetString("CHANGEPWD", resourceCulture);
            }
        }
        
        internal static string MOVERSTATION {
            get {
                return ResourceManager.GetString("MOVERSTATION", resourceCulture);
            }
        }
        
        internal static string SCANCODE {
            get {
                return ResourceManager.GetString("SCANCODE", resourceCulture);
            }
        }
        
        internal static string SEARCHRESULTS {
            get {
                return ResourceManager.GetString("SEARCHRESULTS", resourceCulture);
            }
        }
        
        internal static string NEARANADDRESS {
            get {
                return ResourceManager.GetString("NEARANADDRESS", resourceCulture);
            }
        }
        
        internal static string NORIDERBUS {
            get {
                return ResourceManager.GetString("NORIDERBUS", resourceCulture);
            }
        }
        
        internal static string NORIDERRAIL {
            get {
                return ResourceManager.GetString("NORIDERRAIL", resourceCulture);
            }
        }
        
        internal static string NORIDERMOVER {
            get {
                return ResourceManager.GetString("NORIDERMOVER", resourceCulture);
            }
        }
        
        internal static string ACTIVATEQUESTION {
            get {
                return ResourceManager.GetString("ACTIVATEQUESTION", resourceCulture);
            }
        }
        
        internal static string STARS {
            get {
                return ResourceManager.GetString("STARS", resourceCulture);
            }
        }
        
        internal static string VIEWAD {
            get {
                return ResourceManager.GetString("VIEWAD", resourceCulture);
            }
        }
        
        internal static string CLICKAD {
            get {
                return ResourceManager.GetString("CLICKAD", resourceCulture);
            }
        }
        
        internal static string CLICKDETAILS {
            get {
                return ResourceManager.GetString("CLICKDETAILS", resourceCulture);
            }
        }
        
        internal static string RESPOND {
            get {
                return ResourceManager.GetString("RESPOND", resourceCulture);
            }
        }
        
        internal static string PROMOTION {
            get {
                return ResourceManager.GetString("PROMOTION", resourceCulture);
            }
        }
        
        internal static string ACTIVATION {
            get {
                return ResourceManager.GetString("ACTIVATION", resourceCulture);
            }
        }
        
        internal static string ACTIVATEPROMPT {
            get {
                return ResourceManager.GetString("ACTIVATEPROMPT", resourceCulture);
            }
        }
        
        internal static string YES {
            get {
                return ResourceManager.GetString("YES", resourceCulture);
            }
        }
        
        internal static string NO {
            get {
                return ResourceManager.GetString("NO", resourceCulture);
            }
        }
        
        internal static string ACTIVATIONERROR {
            get {
                return ResourceManager.GetString("ACTIVATIONERROR", resourceCulture);
            }
        }

        internal static string ACTIVATIONSUCCESS {
            get {
                return ResourceManager.GetString("ACTIVATIONSUCCESS", resourceCulture);
            }
        }

        internal static string MYLOCATION {
            get {
                return ResourceManager.GetString("MYLOCATION", resourceCulture);
            }
        }

        internal static string STOPNUMBER {
            get {
                return ResourceManager.GetString("STOPNUMBER", resourceCulture);
            }
        }

        internal static string MISSINGADDRESS {
            get {
                return ResourceManager.GetString("MISSINGADDRESS", resourceCulture);
            }
        }

        internal static string ADDRESSERROR {
            get {
                return ResourceManager.GetString("ADDRESSERROR", resourceCulture);
            }
        }

        internal static string SEARCHBYSTOP {
            get {
                return ResourceManager.GetString("SEARCHBYSTOP", resourceCulture);
            }
        }

        internal static string ERROR {
            get {
                return ResourceManager.GetString("ERROR", resourceCulture);
            }
        }

        internal static string TWERROR {
            get {
                return ResourceManager.GetString("TWERROR", resourceCulture);
            }
        }

        internal static string TWMISSINGERROR {
            get {
                return ResourceManager.GetString("TWMISSINGERROR", resourceCulture);
            }
        }

        internal static string TWSUCCESS {
            get {
                return ResourceManager.GetString("TWSUCCESS", resourceCulture);
            }
        }

        internal static string TWFAILURE {
            get {
                return ResourceManager.GetString("TWFAILURE", resourceCulture);
            }
        }

        internal static string UPDATENOW {
            get {
                return ResourceManager.GetString("UPDATENOW", resourceCulture);
            }
        }

        internal static string CLOSE {
            get {
                return ResourceManager.GetString("CLOSE", resourceCulture);
            }
        }

        internal static string VIAMENU {
            get {
                return ResourceManager.GetString("VIAMENU", resourceCulture);
            }
        }

        internal static string NODATAAVAILABLE {
            get {
                return ResourceManager.GetString("NODATAAVAILABLE", resourceCulture);
            }
        }

        internal static string REMAINING {
            get {
                return ResourceManager.GetString("REMAINING", resourceCulture);
            }
        }

        internal static string GPSDATA {
            get {
                return ResourceManager.GetString("GPSDATA", resourceCulture);
            }
        }

        internal static string NOSERVICEUPDATES {
            get {
                return ResourceManager.GetString("NOSERVICEUPDATES", resourceCulture);
            }
        }
    }
}

#pragma warning restore 1591
