/*
 * Android ISQLite registered with DependencyService: each GetConnection call makes a new
 * SQLiteAsyncConnection to Melvaria.db3 in the app's data directory.
 */
using System.IO;
using DallaTo.Data;
using DallaTo.Droid.DependencyServices;
using SQLite;
using Xamarin.Essentials;
using Xamarin.Forms;

[assembly: Dependency(typeof(SQLiteAndroid))]
namespace DallaTo.Droid.DependencyServices
{
    public class SQLiteAndroid : ISQLite
    {
        public SQLiteAsyncConnection GetConnection()
        {
            return new SQLiteAsyncConnection(Path.Combine(FileSystem.AppDataDirectory, "Melvaria.db3"));
        }
    }
}
