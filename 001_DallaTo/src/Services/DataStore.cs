/*
 * Connects the app's pages to two data sources: the local database reached through App.Database,
 * and remote services reached through ApiClient and CubicClient. Many reads check the database
 * first, fall back to the API when nothing is stored, and save what comes back. Other reads always
 * go to the API. Nearly every API call first builds or loads an ApiData from GetApiData, and many
 * also read the device position from GetLocation, which keeps the last fix for one minute in
 * static fields. Most methods catch every exception and return null, false, an empty object or
 * "Failed", so callers must check results. CheckMobileUpdates compares stored and remote update
 * logs and clears local tables whose timestamps differ, which makes the next read fetch them
 * again.
 */
using DallaTo.Data;
using DallaTo.Helpers;
using DallaTo.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DallaTo.Services
{
    public static class DataStore
    {
        /// <summary>
        /// Last position returned by GetLocation, shared by every caller and reused while it is
        /// less than one minute old.
        /// </summary>
        static Location p;
        /// <summary>
        /// Local time when p was last requested; it starts as default(DateTime), and p is still
        /// null then, so the first call always asks the device.
        /// </summary>
        static DateTime last;
        /// <summary>
        /// Update log rows read from the local database on the first CheckMobileUpdates call and
        /// kept for the life of the process; they are not reloaded after UpdateLog writes new rows.
        /// </summary>
        static IEnumerable<UpdateLog> local;
        /// <summary>
        /// Update log rows from the API, fetched once; if the API returns null this stays null, so
        /// the next CheckMobileUpdates call tries again.
        /// </summary>
        static IEnumerable<UpdateLog> cloud;
        /// <summary>
        /// Passes the database logout result through; any exception becomes false.
        /// </summary>
        public static async Task<bool> Logout()
        {
            try
            {
                return await App.Database.Logout();
            }
            catch
            {

            }
            return false;
        }
        /// <summary>
        /// Prompts the user only when the permission is not already granted, and returns the status
        /// after the prompt. If the user declines, that status (for example Denied) is what the
        /// caller receives.
        /// </summary>
        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(T permission)
        where T : Xamarin.Essentials.Permissions.BasePermission
        {
            var status = await permission.CheckStatusAsync();
            if (status != PermissionStatus.Granted)
            {
                status = await permission.RequestAsync();
            }
            return status;           
        }
        /// <summary>
        /// Returns the cached fix while it is fresh, otherwise asks the device. It never throws and
        /// never returns null.
        /// </summary>
        public static async Task<Location> GetLocation()
        {
            try
            {
                var now = DateTime.Now;
                // Example: a fix taken at 10:00:00 is returned at 10:00:59, but at 10:01:00 the
                // check is no longer "less than", so a new fix is requested.
                if(now < last.AddMinutes(1) && p != null)
                {
                    return p;
                }
                p = await Geolocation.GetLocationAsync();
                // The timestamp is updated even when the request yields null, but the p != null
                // test above still forces a new request on the next call.
                last = now;
                if (p != null) { return p; }
            }
            catch { }
            // Fallback Location with zero coordinates; GetMoverStations and GetTrainStations treat
            // a zero latitude or longitude as an unknown position.
            return new Location();
        }

        /// <summary>
        /// Returns the ad for a slot. A stored ad whose expiration is still in the future is used
        /// first. Otherwise a new ad is requested from CubicClient and typed from its MIME type.
        /// HTML ads are downloaded and unpacked, and the result is stored. On any failure it
        /// returns null.
        /// </summary>
        public static async Task<AdBase> GetAd(string slotid)
        {
            try
            {
                var loc = await GetLocation();
                var now = DateTime.Now;
                var localad = App.Database.GetAd(slotid);
                // A stored ad is reused only when it has an expiration later than now; an ad with
                // no expiration is requested again on every call.
                if (localad != null)
                {
                    if (localad.adInsertionExpiration.HasValue)
                    {
                        if(localad.adInsertionExpiration.Value > now)
                        {
                            return localad;
                        }
                    }       
                }
                var customer = await App.Database.GetAccount();
                // With no stored account, customer_id is sent as an empty string; position comes
                // from GetLocation, so it may be 0,0.
                var requestbody = new AdInsertionBody()
                {
                    customer_id = customer != null ? customer.CustomerUniqueid : "",
                    lat = loc.Latitude,
                    lon = loc.Longitude,
                    slotid = slotid
                };                
                var apidata = await DataStore.GetApiData();
                var TheAd = await CubicClient.GetAdInsertion(requestbody, apidata);
                if (TheAd != null)
                {
                    if (!string.IsNullOrEmpty(TheAd.adCdnUrl))
                    {
                        try
                        {
                            // adPostInteractionOptions holds a JSON string array; if it does not
                            // parse, responseOptions keeps whatever value it had.
                            TheAd.responseOptions = JsonConvert.DeserializeObject<string[]>(TheAd.adPostInteractionOptions);
                        }
                        catch { }
                        // Case-insensitive substring mapping: for example "video/mp4" becomes
                        // "video", "image/png" becomes "image", and "application/zip" becomes
                        // "html". Any other type leaves mimeType unset.
                        if (TheAd.adFileMimeType != null)
                        {
                            if (TheAd.adFileMimeType.ToLower().Contains("video"))
                            {
                                TheAd.mimeType = "video";
                            }
                            else if (TheAd.adFileMimeType.ToLower().Contains("image"))
                            {
                                TheAd.mimeType = "image";
                            }
                            else if (TheAd.adFileMimeType.ToLower().Contains("zip"))
                            {
                                TheAd.mimeType = "html";
                            }
                        }

                        // Only HTML ads are downloaded. Video and image ads are stored and
                        // returned with just their CDN URL.
                        if (TheAd.mimeType != null && TheAd.mimeType == "html")
                        {
                            try
                            {
                                var directoryPath = FileSystem.AppDataDirectory;
                                var downloadpath = System.IO.Path.Combine(directoryPath, slotid + ".zip");
                                // The old archive and the extracted folder for this slot are
                                // removed first, so the new ad never mixes with files from a
                                // previous one. Directory.Delete throws when the folder is
                                // missing, which is why it has its own empty catch.
                                System.IO.File.Delete(downloadpath);

                                var adpath = System.IO.Path.Combine(directoryPath, slotid);
                                try
                                {
                                    System.IO.Directory.Delete(adpath, true);
                                }
                                catch { }


                                // Download and unzip run on the thread pool. A failed download
                                // returns null before anything is stored, so the stored ad for the
                                // slot stays as it was.
                                if (await Task.Run(async () => await DownloaderService.DownloadFile(TheAd.adCdnUrl, downloadpath)))
                                {
                                    var zip = new ZipService();

                                    // UnzipFileAsync yields the path of the entry page relative to
                                    // the extraction folder; an empty result means no usable page,
                                    // so the ad is dropped.
                                    var indexpath = await Task.Run(async () => await zip.UnzipFileAsync(downloadpath, adpath));

                                    if (!string.IsNullOrEmpty(indexpath))
                                    {
                                        var finalpath = adpath + "/" + indexpath;

                                        if (Device.RuntimePlatform == "Android")
                                        {
                                            finalpath = "file://" + finalpath;
                                        }

                                        TheAd.HtmlPath = finalpath;
                                        // Only the archive is deleted; the extracted folder stays,
                                        // because HtmlPath points into it.
                                        System.IO.File.Delete(downloadpath);

                                    }
                                    else
                                    {
                                        return null;
                                    }
                                }
                                else
                                {
                                    return null;
                                }

                            }
                            catch
                            {
                                return null;
                            }
                        }
                        // Stored so that a later call can reuse the ad until its expiration
                        // passes.
                        App.Database.UpdateAd(TheAd);
                        return TheAd;
                    }
                }
            }
            catch { }
            // Reached when the API returns nothing, when adCdnUrl is empty, or when anything above
            // throws.
            return null;
        }

        /// <summary>
        /// Sends a named counter with up to two optional values; false when the call throws.
        /// </summary>
        public static async Task<bool> AppCounter(string name, string var1 = null, string var2 = null)
        {
            try
            {
                var apidata = await GetApiData();
                return (await ApiClient.AppCounter(name, apidata,var1,var2));
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Always asks the API; null on failure.
        /// </summary>
        public static async Task<List<FeedBackType>> GetFeedBackTypes()
        {
            try
            {
                var apidata = await GetApiData();
                return (await ApiClient.GetFeedbackTypes(apidata));
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns park-and-ride sites. Stored rows are used when any exist; otherwise they are
        /// downloaded near the current position and stored.
        /// </summary>
        public static async Task<List<ParkRide>> GetParkRides()
        {
            try
            {
                var loc = await GetLocation();
                //load local data first
                List<ParkRide> parks = await App.Database.GetParkRides();

                //if there is no local data load API data and save into local database
                if (parks == null || !parks.Any())
                {
                    var lat = loc.Latitude;
                    var lon = loc.Longitude;
                    var apidata = await GetApiData();
                    var cloudparks = await ApiClient.GetParkAndRide(lat, lon, apidata);
                    // When the API also returns nothing, execution falls through and returns
                    // parks, which is then null or empty.
                    if (cloudparks != null && cloudparks.Any())
                    {
                        await App.Database.RefreshParkRide(cloudparks);
                        return cloudparks;
                    }

                }
                else
                {
                    //if local data already exist for park and rides then calculate distance to provided location
                    foreach (var item in parks)
                    {
                        // Distances are recomputed on every call, even when loc is the 0,0
                        // fallback; the station methods skip that case.
                        item.DistanceToMe = LocationModel.DistanceTo(loc.Latitude, loc.Longitude, item.Latitude, item.Longitude);
                    }
                }
                return parks;
            }
            catch { }
              
            return null;
        }

        /// <summary>
        /// Loads all favourite and history rows, newest first by DateCreated, and adds a translated
        /// direction to each.
        /// </summary>
        public static async Task<List<FavHistory>> GetFavoritesAndHistory()
        {
            try
            {
                List<FavHistory> favorites = ((await App.Database.GetFavHistory()).OrderByDescending(a => a.DateCreated).ToList());
                foreach (var item in favorites)
                {
                    // Each translation is guarded on its own, so one failing Direction leaves only
                    // that item's TranslatedDirection unset.
                    try
                    {
                        item.TranslatedDirection = item.Direction.Translate();
                    }
                    catch { }
                }
                return favorites;
            }
            catch { }         
            return null;
        }

        /// <summary>
        /// Reloads the whole list on each call. It is true only for a row flagged "Y" whose
        /// direction, station, stop, stop sequence, type and name all equal those of h. If the list
        /// is null the query throws, and the method returns false.
        /// </summary>
        public static async Task<bool> IsFavorite(FavHistory h)
        {
            try
            {
                return (await GetFavoritesAndHistory()).Where(a => a.IsFavorite == "Y" && a.Direction == h.Direction && a.StationID == h.StationID && a.StopID == h.StopID && a.StopSequence == h.StopSequence && a.Type == h.Type && a.Name == h.Name).Any();
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Plain pass-through with no catch, so database exceptions reach the caller.
        /// </summary>
        public static async Task<bool> UpdateFavHistory(FavHistory f)
        {
            return await App.Database.UpdateFavHistory(f);
        }

        /// <summary>
        /// Plain pass-through with no catch, as in UpdateFavHistory.
        /// </summary>
        public static async Task<bool> DeleteFavorite(FavHistory f)
        {
            return await App.Database.DeleteFavorite(f);
        }

        /// <summary>
        /// Returns the stored entry for the type, or downloads and stores it when none is stored.
        /// After CheckMobileUpdates runs DeleteAdditionalInfo, the next call here downloads the
        /// entry again.
        /// </summary>
        public static async Task<AdditionalInfo> GetAdditionalInfo(string type)
        {
            try
            {
                //check if already in local db
                var local = await App.Database.GetAdditionalInfo(type);
                if( local == null)
                {
                    var apidata = await GetApiData();
                    var cloud = await ApiClient.GetAdditionalInfo(type, apidata);
                    App.Database.AddAdditionalInfo(cloud);
                    return cloud;
                }
                else
                {
                    return local;
                }
            }
            catch
            { }

            return null;
        }

        /// <summary>
        /// Always queries the API with a null id and no local caching; null on failure.
        /// </summary>
        public static async Task<IEnumerable<RiderAlert>> GetRiderAlerts(bool refresh = false)
        {
            try
            {
               
                int? id = null;
                var apidata = await GetApiData();
                return await ApiClient.GetRiderAlerts(id,null, apidata);
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Same pattern as GetRiderAlerts, for service updates.
        /// </summary>
        public static async Task<IEnumerable<ServiceUpdateModel>> GetServiceUpdates(bool refresh = false)
        {
            try
            {

                int? id = null;
                var apidata = await GetApiData();
                return await ApiClient.GetServiceUpdates(id, null, apidata);
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Returns the stored account while its last verification is at most 120 seconds old.
        /// Otherwise it asks the API whether the member is still valid, stores a rebuilt account
        /// and returns it.
        /// </summary>
        public static async Task<Account> GetAccount()
        {
            try
            {
                var account = await App.Database.GetAccount();
                //if data valid return
                if (account !=null && account.CustomerUniqueid != null)
                {
                    // Example: with LastAuthVerification at 10:00:00, a call at 10:01:59 returns
                    // the stored row, while a call at 10:02:01 goes to the API.
                    if (DateTime.Now <= account.LastAuthVerification.AddSeconds(120))
                    {
                        return account;
                    }
                }

                //Check with API for valid member
                var memberresponse = await ApiClient.isAuthenticated(account.MobileUniqueid, account.CustomerUniqueid);

                // The rebuilt account keeps the stored mobile id, takes the customer id and opt-in
                // flag from the API, and restarts the 120-second window.
                var Acc = new Account()
                {
                    CustomerUniqueid = memberresponse.CustomerUniqueid,
                    IsOptedIn = memberresponse.IsOptedIn,
                    MobileUniqueid = account.MobileUniqueid,
                    LastAuthVerification = DateTime.Now
                };

                App.Database.UpdateAccount(Acc);
                return Acc;
            }
            catch { }
            // Null when there is no stored account (reading its ids throws), when the API response
            // is null, or when any call fails.
            return null;
        }

        /// <summary>
        /// True once the database delete completes; false if it throws.
        /// </summary>
        public static async Task<bool> DeleteAdditionalInfo()
        {
            try
            {
                await App.Database.DeleteAdditionalInfo();
                return true;
            }
            catch { }
            return false;
        }

        /// <summary>
        /// For each update type, compares the stored log row with the API row. When the local row
        /// is missing or its DateUpdated differs, it clears the matching local data and stores the
        /// API row.
        /// </summary>
        public static async Task<IEnumerable<UpdateLog>> CheckMobileUpdates()
        {
            try
            {
                //Gets loclal and clouds version updates for mobile
                if (local == null) { local = await App.Database.GetUpdateLog(); }
                // The API request runs on the thread pool, and the ApiData it needs is built
                // inside that task.
                if (cloud == null) { cloud = await Task.Run(async () => await ApiClient.GetUpdatesLog(await GetApiData())); }
                // Each update type has its own try, so a failure in one type does not stop the
                // types after it.
                try
                {
                    //If mobile are outdated then refresh mobile  versions
                    var localcachedata = local.Where(a => a.UpdateType == "AdditionalInfo").FirstOrDefault();
                    var cloudcachedata = cloud.Where(a => a.UpdateType == "AdditionalInfo").FirstOrDefault();
                    if (cloudcachedata != null)
                    {
                        // Any difference in DateUpdated counts, so an older API timestamp triggers
                        // a clear as well.
                        if (localcachedata ==null || (localcachedata.DateUpdated != cloudcachedata.DateUpdated) )
                        {
                            await App.Database.DeleteAdditionalInfo();
                            App.Database.UpdateLog(cloudcachedata);
                        }
                    }
                }
                catch { }

                try
                {
                    var localcachedata = local.Where(a => a.UpdateType == "BusRoutes").FirstOrDefault();
                    var cloudcachedata = cloud.Where(a => a.UpdateType == "BusRoutes").FirstOrDefault();
                    if (cloudcachedata != null)
                    {
                        if (localcachedata == null || (localcachedata.DateUpdated != cloudcachedata.DateUpdated))
                        {
                            // Bus routes are refreshed with null in place of downloaded data, and
                            // the log row is then updated.
                            await App.Database.RefreshRoutes(null);
                            App.Database.UpdateLog(cloudcachedata);
                        }
                    }
                }
                catch { }

                try
                {
                    var localcachedata = local.Where(a => a.UpdateType == "MoverStations").FirstOrDefault();
                    var cloudcachedata = cloud.Where(a => a.UpdateType == "MoverStations").FirstOrDefault();
                    if (cloudcachedata != null)
                    {
                        if (localcachedata == null || (localcachedata.DateUpdated != cloudcachedata.DateUpdated))
                        {
                            // Same rule for mover stations.
                            await App.Database.RefreshMoverStations(null);
                            App.Database.UpdateLog(cloudcachedata);
                        }
                    }
                }
                catch { }

                try
                {
                    var localcachedata = local.Where(a => a.UpdateType == "TrainStations").FirstOrDefault();
                    var cloudcachedata = cloud.Where(a => a.UpdateType == "TrainStations").FirstOrDefault();
                    if (cloudcachedata != null)
                    {
                        if (localcachedata == null || (localcachedata.DateUpdated != cloudcachedata.DateUpdated))
                        {
                            // Same rule for train stations.
                            await App.Database.RefreshTrainStations(null);
                            App.Database.UpdateLog(cloudcachedata);
                        }
                    }
                }
                catch { }

                try
                {
                    var localcachedata = local.Where(a => a.UpdateType == "VendorCache").FirstOrDefault();
                    var cloudcachedata = cloud.Where(a => a.UpdateType == "VendorCache").FirstOrDefault();
                    if (cloudcachedata != null)
                    {
                        if (localcachedata == null || (localcachedata.DateUpdated != cloudcachedata.DateUpdated))
                        {
                            // Vendor cache changes run ClearCodeImages; GetCodeImage downloads any
                            // image it then finds missing.
                            await App.Database.ClearCodeImages();
                            App.Database.UpdateLog(cloudcachedata);
                        }
                    }
                }
                catch { }

                try
                {
                    var localcachedata = local.Where(a => a.UpdateType == "TransitWatchSchema").FirstOrDefault();
                    var cloudcachedata = cloud.Where(a => a.UpdateType == "TransitWatchSchema").FirstOrDefault();
                    if (cloudcachedata != null)
                    {
                        if (localcachedata == null || (localcachedata.DateUpdated != cloudcachedata.DateUpdated))
                        {
                            // A change to the TransitWatchSchema entry runs the same
                            // DeleteAdditionalInfo call as the AdditionalInfo entry.
                            await App.Database.DeleteAdditionalInfo();
                            App.Database.UpdateLog(cloudcachedata);
                        }
                    }
                }
                catch { }
            }
            catch { }

            // Always returns null; the method's effect lies only in what it clears and stores.
            return null;
        }

        /// <summary>
        /// Stops for a route near the current position, read directly from the API each time.
        /// </summary>
        public static async Task<List<BusStop>> GetStops(int id)
        {
            try
            {
                var loc = await GetLocation();
                var lat = loc.Latitude;
                var lon = loc.Longitude;
                var apidata = await GetApiData();
                return await ApiClient.GetRouteStops(lat, lon, id, null, apidata);
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Returns stored routes when any exist; otherwise downloads all routes, stores them and
        /// returns the downloaded list.
        /// </summary>
        public static async Task<List<Route>>GetRoutes()
        {
            try
            {
                //load local data
                var local = await App.Database.GetRoutes();
                //if there is no local data then download it from the cloud
                if(local == null || local.Count() == 0)
                {
                    int? id = null;
                    var apidata = await GetApiData();
                    var cloud = await ApiClient.GetRoutes(id,apidata);
                    App.Database.RefreshRoutes(cloud);
                    return cloud;
                }
                else
                {
                    //return local data
                    return local.ToList();
                }                
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Returns mover stations from the database, or downloads and stores them near the current
        /// position when none are stored. Stored rows get fresh distance text.
        /// </summary>
        public static async Task<List<MoverStation>> GetMoverStations()
        {
            try
            {
                var loc = await GetLocation();
                //load local data first
                var local = await App.Database.GetMoverStations();
                //if theres is no local data then download from Cloud and save localy
                if (local == null || local.Count() == 0)
                {
                    var lat = loc.Latitude;
                    var lon = loc.Longitude;
                    int? id = null;
                    var apidata = await GetApiData();
                    var cloud = await ApiClient.GetMoverStations(lat,lon, id, apidata);
                    App.Database.RefreshMoverStations(cloud);
                    return cloud;
                }
                else
                {
                    //if there is local data then recalculate distance to user
                    if (loc.Latitude != 0 && loc.Longitude != 0)
                    {
                        foreach (var item in local)
                        {
                            item.Distance = LocationModel.DistanceTo(loc.Latitude, loc.Longitude, item.Latitude, item.Longitude);
                            // The code treats Distance as miles. Example: 0.005 becomes
                            // (int)(0.005 * 1609) = 8, shown as "8" m. 0.26 is rounded to 0.3,
                            // shown as "0.3" mi.
                            if (item.Distance < .01)
                            {
                                item.DistanceText = ((int)(item.Distance * 1609)).ToString();
                                item.DistanceUnit = "m";
                            }
                            else
                            {
                                item.DistanceText = Math.Round(item.Distance, 1).ToString();
                                item.DistanceUnit = "mi";
                            }
                        }
                    }
                }
                return local.ToList();
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Same flow and distance rules as GetMoverStations, applied to rail stations.
        /// </summary>
        public static async Task<List<TrainStation>> GetTrainStations()
        {
            try
            {
                var loc = await GetLocation();
                //load local data first
                var local = await App.Database.GetTrainStations();
                //if theres is no local data then download from Cloud and save localy
                if (local == null || local.Count() == 0)
                {
                    var lat = loc.Latitude;
                    var lon = loc.Longitude;
                    int? id = null;
                    var apidata = await GetApiData();
                    var cloud = await ApiClient.GetRailStations(lat, lon, id, apidata);
                    App.Database.RefreshTrainStations(cloud);
                    return cloud;
                }
                else
                {
                    //if there is local data then recalculate distance to user
                    if (loc.Latitude != 0 && loc.Longitude != 0)
                    {
                        foreach (var item in local)
                        {
                            item.Distance = LocationModel.DistanceTo(loc.Latitude, loc.Longitude, item.Latitude, item.Longitude);
                            if (item.Distance < .01)
                            {
                                item.DistanceText = ((int)(item.Distance * 1609)).ToString();
                                item.DistanceUnit = "m";
                            }
                            else
                            {
                                item.DistanceText = Math.Round(item.Distance, 1).ToString();
                                item.DistanceUnit = "mi";
                            }
                        }
                    }
                }
                return local.ToList();
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Signs in with username and password. On success it creates or replaces the local
        /// account. It returns the response's usernameErrors text, or "Failed" when anything
        /// throws, including a null response.
        /// </summary>
        public static async Task<string> Authenticate(string username, string password)
        {
            try
            {
                //generate unique id if there is none and save       
                var newacc = false;
                // A device id is created once as a new GUID, then read back on every call and sent
                // with the sign-in.
                if (!Application.Current.Properties.ContainsKey("MobileID"))
                {
                    Application.Current.Properties["MobileID"] = Guid.NewGuid().ToString();
                }
                string id = Application.Current.Properties["MobileID"].ToString();

                //get local account information
                var acc = await GetAccount();
                // GetAccount may itself call the API. A null result (no account, or a failed
                // check) marks the sign-in as a new account.
                if (acc == null || acc.MobileUniqueid == null) { newacc = true; }

                var apidata = await GetApiData();

                //Attempt Authentication here
                var res = await ApiClient.Authenticate(username, password, id,apidata);
                if (res != null && !string.IsNullOrEmpty(res.CustomerUniqueid))
                {
                    // The local row is rewritten only for a new account or a different customer; a
                    // repeat sign-in by the same customer leaves LastAuthVerification unchanged
                    // here.
                    if (newacc || acc.CustomerUniqueid != res.CustomerUniqueid)
                    {
                        //create new account or override old account in local db with new information
                        var a = new Account()
                        {
                            CustomerUniqueid = res.CustomerUniqueid,
                            MobileUniqueid = id,
                            IsOptedIn = res.IsOptedIn,
                            LastAuthVerification = DateTime.Now
                        };
                        await App.Database.UpdateAccount(a);
                    }
                }

                // A null res throws at this point, and the catch turns that into "Failed".
                return res.usernameErrors;

            }
            catch { }

            return "Failed";
        }
        /// <summary>
        /// True only when Essentials reports full internet access, not for local or constrained
        /// access.
        /// </summary>
        private static bool checkConnection()
        {
            if(Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Active passes for the signed-in account. Each pass gets fields copied from its QR data
        /// and an image from the code image cache. Returns null when there is no account, no pass,
        /// or an error.
        /// </summary>
        public static async Task<List<EasyPassActive>> GetActiveEasyPasses()
        {
            try
            {
                //get local account with username and id
                var acc = await GetAccount();
                if (acc != null && !String.IsNullOrEmpty(acc.MobileUniqueid) && !String.IsNullOrEmpty(acc.CustomerUniqueid))
                {
                    var id = acc.MobileUniqueid;
                    var customerid = acc.CustomerUniqueid;
                    var apidata = await GetApiData();
                    var active = await ApiClient.GetActivePasses(id,customerid, apidata);
                    if (active != null && active.data.Count > 0)
                    {
                        //append additional information for splding passes
                        foreach (var item in active.data)
                        {
                            // Copies the QR payload fields onto the pass itself; a pass with null
                            // qr_data throws here and ends the whole method with null.
                            item.EasyPassId = item.qr_data.EasyPassId;
                            item.PassportId = item.qr_data.Id;
                            item.Lang = item.qr_data.Lang;
                            item.TD = item.qr_data.TD;
                            //load base64 image save as imagesource
                            try
                            {
                                
                                // The image name without ".png" is the code image type. A failed
                                // image lookup leaves Img unset but keeps the pass.
                                var img = await GetCodeImage(item.ImageName.Replace(".png", ""));
                                var base64 = img.ItemData;
                                // The factory decodes the Base64 text into a new stream each time
                                // the image source asks for one.
                                item.Img = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(base64)));
                            }
                            catch { }
                        }
                        return active.data;
                    }
                }              
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Registered cards for the signed-in account, one per transit medium, each tagged with the
        /// response's customer id.
        /// </summary>
        public static async Task<List<EasyCard>> GetRegisteredEasyCards()
        {
            try
            {
                List<EasyCard> res = new List<EasyCard>();
                //get local account infomration
                var acc = await GetAccount();
                if (acc != null && !String.IsNullOrEmpty(acc.MobileUniqueid) && !String.IsNullOrEmpty(acc.CustomerUniqueid))
                {
                    var id = acc.MobileUniqueid;
                    var customerid = acc.CustomerUniqueid;
                    var apidata = await GetApiData();
                    var response = await ApiClient.GetEasyCards(id, customerid, apidata);
                    foreach (var item in response.transitMedia)
                    {
                        res.Add(new EasyCard()
                        {
                            customerId = response.customerId,
                            mediaSerialNbr = item.mediaSerialNbr,
                            mediaNickName = item.mediaNickName
                        });
                    }
                }

                // Empty list when there is no signed-in account; null only when a call throws, for
                // example when the response or its transitMedia is null.
                return res;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Has no try, so exceptions from GetAccount callers or the API propagate. Returns null
        /// when the account lacks either id.
        /// </summary>
        public static async Task<List<EasyPassNotActive>> GetPurchasedEasyPasses()
        {
            //get local account information
            var acc = await GetAccount();
            if (acc!=null && acc.MobileUniqueid != null && acc.CustomerUniqueid !=null)
            {
                var id = acc.MobileUniqueid;
                var customerid = acc.CustomerUniqueid;
                var apidata = await GetApiData();
                return await ApiClient.GetPurchasedPasses(id, customerid, apidata);
            }
            return null;
        }

        /// <summary>
        /// Builds the device and place data sent with API calls. A stored copy is reused once it
        /// has a country. Otherwise it is rebuilt from the reverse-geocoded placemark, the device
        /// info and the stored MobileID.
        /// </summary>
        public static async Task<ApiData> GetApiData()
        {
            try
            {
                //Get local city, country, zip code, mobile do, version of app, os version, 
                ApiData api = await App.Database.GetApiData();
                if (api != null && !String.IsNullOrEmpty(api.country))
                {
                   //load local data
                    return api;
                }

                //load placemark data 
                string city = "";
                string country = "";
                string zip = "";
                string state = "";
                var locator = Plugin.Geolocator.CrossGeolocator.Current;
                //get city from the device placemark 
                if (locator.IsGeolocationAvailable && locator.IsGeolocationEnabled)
                {
                    var placemark = await LocationModel.RequestPlaceMarkAsync();
                    if(placemark != null)
                    {
                        city = placemark.Locality;
                        country = placemark.CountryName;
                        zip = placemark.PostalCode;
                        state = placemark.AdminArea;
                    }
                }

                //get mobile do        
                Application.Current.Properties.TryGetValue("MobileID", out var mid);

                //construct data
                var a = new ApiData()
                {
                    //app versin here   
                    appver = Constants.APPVERSION,
                    city = city,
                    country = country,
                    device = DeviceInfo.Model,
                    os = DeviceInfo.Platform.ToString(),
                    osver = DeviceInfo.VersionString,
                    uniqueId = mid != null ? mid.ToString() : "",
                    zip = zip,
                    state = state
                };
                // Stored only when a country was found. Until then, every API call repeats the
                // placemark lookup.
                if (!String.IsNullOrEmpty(country))
                {
                    //save data if data is valid
                    SaveApiData(a);
                }

                return a;
            }
            catch { }

            // On any exception, an ApiData with default fields is sent instead.
            return new ApiData();
        }

        /// <summary>
        /// Pass-through to the database with no catch.
        /// </summary>
        public static async Task<bool> SaveApiData(ApiData d)
        {
            return await App.Database.RefreshApiData(d);
        }

        /// <summary>
        /// Returns the stored image for the type. When none is stored, or its data is empty, it
        /// fetches the data, stores a new row and returns it, even if the fetched data is empty.
        /// </summary>
        public static async Task<CodeImage> GetCodeImage(string type)
        {
            try
            {
                //gets dynamic image
                var img = await App.Database.GetCodeImage(type);
                if(img == null || String.IsNullOrEmpty(img.ItemData))
                {
                    var apidata = await GetApiData();
                    var itemdata = await ApiClient.GetCodeImage(type, apidata);
                    img = new CodeImage() { ItemData = itemdata, Type = type };
                    App.Database.InsertCodeImage(img);
                }
                return img;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Always asks the API; null on failure.
        /// </summary>
        public static async Task<List<Facility>> GetFacilities()
        {
            try
            {
                var apidata = await GetApiData();
                return await ApiClient.GetFacilities(apidata);
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Has no try and sends no ApiData, so exceptions reach the caller.
        /// </summary>
        public static async Task<PopupMsg>GetPopup()
        {
            return await ApiClient.GetPopupMessage();
        }
    }
}
