using SQLite;

namespace DallaTo.Data
{
    /// <summary>
    /// The app's SQLite database (DependencyService; implemented by the platform head).
    /// </summary>
    public interface ISQLite
    {
        /// <summary>
        /// MelvariaDb calls this once and keeps the returned connection for its whole lifetime.
        /// </summary>
        SQLiteAsyncConnection GetConnection();
    }
}
