/*
 * Keeps the app's local SQLite store of transit data, account and token data, ads, favorites and
 * code images behind one async connection taken from the Xamarin.Forms dependency service. The
 * constructor creates every table before any other method runs, so the other methods can assume
 * the tables exist. Most writes replace data: they delete the table's rows, or the rows matching a
 * key, and then insert the new ones. Every method catches its own exceptions and reports failure
 * as null or false instead of throwing. Single-row getters also return null for an empty result,
 * because indexing the empty list throws inside the same try.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using SQLite;
using DallaTo.Models;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DallaTo.Data
{
    public class MelvariaDb
    {
        /// <summary>
        /// The one connection that every method shares; it is set once in the constructor and never
        /// replaced.
        /// </summary>
        readonly SQLiteAsyncConnection database;

        public MelvariaDb()
        {
            // The connection comes from whatever ISQLite implementation the platform has
            // registered with the dependency service.
            ISQLite db = DependencyService.Get<ISQLite>();
            database = db.GetConnection();
            // Each CreateTableAsync creates its table if it is absent. Each one is blocked on with
            // Wait, so the constructor returns only after all seventeen tables exist.
            database.CreateTableAsync<BusStop>().Wait();
            database.CreateTableAsync<Models.Route>().Wait();
            database.CreateTableAsync<MoverStation>().Wait();
            database.CreateTableAsync<TrainStation>().Wait();
            database.CreateTableAsync<UpdateLog>().Wait();
            database.CreateTableAsync<Account>().Wait();
            database.CreateTableAsync<Token>().Wait();
            database.CreateTableAsync<QrData>().Wait();
            database.CreateTableAsync<ApiData>().Wait();
            database.CreateTableAsync<RiderAlert>().Wait();
            database.CreateTableAsync<AdditionalInfo>().Wait();
            database.CreateTableAsync<FavHistory>().Wait();
            database.CreateTableAsync<ParkRide>().Wait();
            database.CreateTableAsync<AdBase>().Wait();
            database.CreateTableAsync<StarsAccount>().Wait();
            database.CreateTableAsync<Transaction>().Wait();
            database.CreateTableAsync<CodeImage>().Wait();
        }

        public StarsAccount GetStarsAccount()
        {
            try
            {
                // Result blocks the caller until the query finishes. An empty table makes index 0
                // throw, and the catch turns that into the null return below.
                return database.QueryAsync<StarsAccount>("Select * from StarsAccount").Result[0];
            }
            catch (Exception e)
            {

            }
            return null;
        }
        public List<Transaction> GetStarsTransactions()
        {
            try
            {
                // Returns null on failure, which callers can tell apart from the empty list they
                // get when the table has no rows.
                return database.QueryAsync<Transaction>("Select * from Transaction").Result;
            }
            catch (Exception e)
            {

            }
            return null;
        }
        /// <summary>
        /// Keeps at most one stars account by clearing the table before the insert. If the insert
        /// fails after the delete, the table is left empty and false is returned.
        /// </summary>
        public bool AddStarAccount(StarsAccount acc)
        {
            try
            {
                database.DeleteAllAsync<StarsAccount>().Wait();
                database.InsertAsync(acc).Wait();
                return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }
        public bool AddTransactions(List<Transaction> t)
        {
            try
            {
                // Replaces the whole transaction set. The stored rows are always exactly the last
                // list that was saved, never a merge with earlier lists.
                database.DeleteAllAsync<Transaction>().Wait();
                database.InsertAllAsync(t).Wait();
                return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }

        internal AdBase GetAd(string slotid)
        {
            try
            {
                // Reads the ad stored under a slot's insertion id, which UpdateAd uses as its
                // replacement key. The result is null when no ad has been stored for that slot.
                return database.QueryAsync<AdBase>("Select * from AdBase  where adInsertionId=? ", $"{slotid}").Result[0];
            }
            catch (Exception e)
            {

            }
            return null;

        }

        public async Task<bool> RefreshParkRide(List<ParkRide> parks)
        {
            try
            {
                // Clears the table and then inserts the new rows in one transaction, which is what
                // the true argument requests. An empty list leaves the table empty and still
                // returns true.
                await database.DeleteAllAsync<ParkRide>();
                await database.InsertAllAsync(parks, true);
                return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }

        public async Task<List<ParkRide>> GetParkRides()
        {
            try
            {
                return await database.QueryAsync<ParkRide>("Select * from ParkRide");
            }
            catch (Exception e)
            {

            }
            return null;
         }

        public async Task<List<FavHistory>> GetFavHistory()
        {
            try
            {
                return await database.QueryAsync<FavHistory>("Select * from FavHistory");
            }
            catch (Exception e)
            {

            }
            return null;
        }
        /// <summary>
        /// Counts how often a favorite or history entry is used. If a stored row with the same key
        /// already exists, that row's Count is raised by one. Otherwise f is inserted as a new row.
        /// </summary>
        public async Task<bool> UpdateFavHistory(FavHistory f)
        {
            try
            {
                bool isnew = false; 
                if (f.Type == "Bus")
                {
                    // A bus entry's key is its direction, stop ID, stop sequence, route ID and
                    // favorite flag. The direction and the flag are passed as interpolated
                    // strings.
                    var oldf = await database.QueryAsync<FavHistory>("Select * from FavHistory  where Direction=? and StopID=? and StopSequence=? and RouteID=? and IsFavorite=? ", $"{f.Direction}", f.StopID, f.StopSequence, f.RouteID, $"{f.IsFavorite}");
                    if (oldf != null && oldf.Count > 0)
                    { 
                        // Only the first matching row is incremented. For example, if a bus stop
                        // was saved once and this method is called twice with the same key, that
                        // row's Count goes up by two, and no second row is created.
                        oldf[0].Count += 1;
                        await database.UpdateAsync(oldf[0]);
                    }
                    else
                        isnew = true;
                } 
                else
                {
                    // Non-bus entries are keyed by station ID, favorite flag and type, so the same
                    // station can exist once as a favorite and once as history.
                    List<FavHistory> noldf = await database.QueryAsync<FavHistory>("Select * from FavHistory where StationID=? and IsFavorite=? and Type=? ", $"{f.StationID}", $"{f.IsFavorite}", $"{f.Type}");
                    if (noldf != null && noldf.Count > 0)
                    { 
                        noldf[0].Count += 1;
                        await database.UpdateAsync(noldf[0]);
                    }
                    else
                        isnew = true;
                }
                if (isnew)
                {
                    // The creation time is set only when a new row is inserted. The Count that f
                    // already carries is stored unchanged.
                    f.DateCreated = DateTime.Now;
                    await database.InsertAsync(f);
                }
                return true;
            }
            catch (Exception e)
            {
               string msg =  e.Message;
            }
            return false;
        }
        public async Task<bool> DeleteFavorite(FavHistory f)
        {
            try
            {
                // Uses the same keys as UpdateFavHistory, so every row that method would count
                // into is removed, duplicates included. It returns true whether or not any row
                // matched.
                if (f.Type == "Bus")
                {
                    await database.QueryAsync<FavHistory>("Delete from FavHistory  where Direction=? and StopID=? and StopSequence=? and RouteID=? and IsFavorite=? ", $"{f.Direction}", f.StopID, f.StopSequence, f.RouteID, $"{f.IsFavorite}");
                }
                else
                {
                    await database.QueryAsync<FavHistory>("Delete from FavHistory where StationID=? and IsFavorite=? and Type=?", $"{f.StationID}", $"{f.IsFavorite}", $"{f.Type}");
                }
                return true;
            }
            catch (Exception e)
            {
 
            }
            return false;
        }

        public async Task<bool> ClearCodeImages()
        {
            try
            {
                await database.DeleteAllAsync<CodeImage>();
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        public async Task<bool> InsertCodeImage(CodeImage i)
        {
            try
            {
                // Nothing is written without image data, and in that case false is returned. This
                // method deletes nothing, so replacing an image needs ClearCodeImages first, or
                // else GetCodeImage sees only the first stored row of a type.
                if (i != null && i.ItemData != null)
                {
                    await database.InsertAsync(i);
                    return true;
                }
            }
            catch (Exception e)
            {
                string msg = e.Message;
            }
            return false;
        }
        public async Task<CodeImage> GetCodeImage(string type)
        {
            try
            {
                // Returns the first image stored for the type, or null when none exists.
                return (await database.QueryAsync<CodeImage>("Select * from CodeImage where Type=?", $"{type}"))[0];
            }
            catch (Exception e)
            {
                string msg = e.Message;
            }
            return null;
        }

        public async Task<bool> UpdateAd(AdBase theAd)
        {
            try
            {
                // Replaces by key: any ad with the same insertion id is removed before the insert,
                // which keeps one ad per slot.
                await database.QueryAsync<AdBase>("Delete from AdBase where adInsertionId=? ", $"{theAd.adInsertionId}");
                await database.InsertAsync(theAd);
                return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }

        public async Task<AdditionalInfo> GetAdditionalInfo(string type)
        {
            try
            {
                // Returns the first row whose InfoType matches, or null when there is none.
                return (await database.QueryAsync<AdditionalInfo>("Select * from AdditionalInfo where InfoType=?", $"{type}"))[0];
            }
            catch (Exception e)
            { 
            }
            return null;
        }

        public async Task<bool> AddAdditionalInfo(AdditionalInfo info)
        {
            try
            {
              // Appends a row without removing older rows of the same InfoType.
              await  database.InsertAsync(info);
                return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }

        public async Task<bool> DeleteAdditionalInfo()
        {
            try
            {
                // Removes the rows of every InfoType, not just one type.
                await database.QueryAsync<AdditionalInfo>("Delete from AdditionalInfo");
                return true;
            }
            catch (Exception e)
            {

            }
            return false;
        }
        public async Task<IEnumerable<RiderAlert>> GetRiderAlerts()
        {
            try
            {
                return await database.QueryAsync<RiderAlert>("select * from RiderAlert");
            }
            catch (Exception e)
            {

            }
            return null;
        }

        public async Task<bool> RefreshRiderAlerts(List<RiderAlert> alerts)
        {
            try
            {
                await database.QueryAsync<RiderAlert>("Delete from RiderAlert");
                // Success depends on the inserted row count. For example, an empty list still
                // clears the table but returns false, because the count is 0.
                return await database.InsertAllAsync(alerts, true) > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        public async Task<IEnumerable<BusStop>> GetStops(int id)
        {
            try
            {
                // Returns only the stops whose RouteId equals id.
                return await database.QueryAsync<BusStop>("select * from BusStop where RouteId=?", id);
            }
            catch (Exception e)
            {

            }
            return null;

        }
        public async Task<bool> RefreshStops(List<BusStop> stops)
        {
            try
            {
                // The delete runs before the list is checked. A null or empty list therefore
                // clears the stops and returns false, so false does not mean the table is
                // unchanged.
                await database.DeleteAllAsync<BusStop>();
                if (stops != null && stops.Count > 0)
                {
                    await database.InsertAllAsync(stops, true);
                    return true;
                }
            }
            catch (Exception e)
            {
            }
            return false;

        } 

        public async Task<IEnumerable<Models.Route>> GetRoutes()
        {
            try
            {
                return await database.QueryAsync<Models.Route>("select * from Route");
            }
            catch (Exception e)
            {

            }
            return null;
        }
        public async Task<bool> RefreshRoutes(List<Models.Route> routes)
        {
            try
            {
                // Same order as RefreshStops: the routes are cleared even when the method returns
                // false for an empty or null list.
                await database.DeleteAllAsync<Models.Route>();
                if (routes != null && routes.Count > 0)
                {
                    await database.InsertAllAsync(routes, true);
                    return true;
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        public async Task<IEnumerable<MoverStation>> GetMoverStations()
        {
            try
            {
                return await database.QueryAsync<MoverStation>("select * from MoverStation");
            }
            catch (Exception e)
            {

            }
            return null;
        }
        public async Task<bool> RefreshMoverStations(List<MoverStation> stations)
        {
            try
            {
                // The delete is waited on synchronously, which blocks the calling thread until it
                // finishes, and the insert is then awaited. An empty list still leaves the table
                // cleared.
                database.DeleteAllAsync<MoverStation>().Wait();
                if (stations != null && stations.Count > 0)
                {
                    await database.InsertAllAsync(stations, true);
                    return true;
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        public async Task<IEnumerable<TrainStation>> GetTrainStations()
        {
            try
            {
                return await database.QueryAsync<TrainStation>("select * from TrainStation");
            }
            catch (Exception e)
            {

            }
            return null;
        }
        public async Task<bool> RefreshTrainStations(List<TrainStation> stations)
        {
            try
            {
                // The stations are cleared before the list is checked, as in the other refresh
                // methods.
                await database.DeleteAllAsync<TrainStation>();
                if (stations != null && stations.Count > 0)
                {
                    await database.InsertAllAsync(stations, true);
                    return true;
                }
            }
            catch (Exception e)
            {
            }
            return false;
        }

        public async Task<IEnumerable<UpdateLog>> GetUpdateLog()
        {
            try
            {
                // Holds at most one row per UpdateType, because UpdateLog replaces the rows by
                // that key.
                return await database.QueryAsync<UpdateLog>("select * from UpdateLog");
            }
            catch (Exception e)
            {

            }
            return null;
        }

        public async Task<Account> GetAccount()
        {
            try
            {
                // Returns the single stored account, or null when no account is stored.
                return (await database.QueryAsync<Account>("select * from Account"))[0];
            }
            catch (Exception e)
            {

            }
            return null;
        }
        public async Task<bool> Logout()
        {
            try
            {
                // Clears the account, stars account, transactions and API data, while the token,
                // favorites and transit tables are kept. If one delete fails, the earlier deletes
                // stay done and false is returned.
                await database.DeleteAllAsync<Account>();
                await database.DeleteAllAsync<StarsAccount>();
                await database.DeleteAllAsync<Transaction>();
                await database.DeleteAllAsync<ApiData>();
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }
        public async Task<Token> GetToken()
        {
            try
            {
                return (await database.QueryAsync<Token>("select * from Token"))[0];
            }
            catch (Exception e)
            {

            }
            return null;
        }
        public async Task<bool> UpdateToken(Token t)
        {
            try
            {
                // Keeps a single token row. It returns true only when the insert reports a row
                // written.
                await database.QueryAsync<Token>("Delete from Token");
                return await database.InsertAsync(t) > 0;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public async Task<bool> UpdateLog(UpdateLog log)
        {
            try
            {
                // Keeps one entry per update type. For example, logging the same UpdateType twice
                // leaves only the second row.
                string query = "Delete from UpdateLog where UpdateType = ?";
                await database.QueryAsync<UpdateLog>(query, $"{log.UpdateType}");
                await database.InsertAsync(log);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public async Task<bool> UpdateAccount(Account a)
        {
            try
            {
                // Clears every stored account before the insert, so at most one account remains.
                // The query's type argument only shapes result mapping, and the result is
                // discarded.
                await database.QueryAsync<UpdateLog>("Delete from Account");
                await database.InsertAsync(a);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public async Task<bool> RefreshApiData(ApiData d)
        {
            try
            {
                // Replaces the API data with a single row and returns true only when the insert
                // reports a row written.
                await database.QueryAsync<UpdateLog>("Delete from ApiData");
                int i = await database.InsertAsync(d);
                if (i > 0)
                    return true;
            }
            catch (Exception e)
            {
            }
            return false;
        }
        public async Task<ApiData> GetApiData()
        {
            try
            {
                string query = "select * from ApiData";
                // Returns the single stored row, or null when the table is empty.
                return (await database.QueryAsync<ApiData>(query))[0];
            }
            catch (Exception e)
            {

            }
            return null;
        }
    }
}
