namespace Bralerio.Shared.VMGold
{
    /// <summary>
    /// Names of the databases and of their object owner. A database set has an application
    /// database, named as the set itself, and a common database, the set's name with "Common".
    /// </summary>
    public static class DBSettings
    {
        /// <summary>
        /// The owner of every procedure and table.
        /// </summary>
        public const string DBObjectOwner = "dbo";

        /// <summary>
        /// The application database of the database set in use.
        /// </summary>
        public static string AppDBName(string dbInUse)
        {
            return dbInUse;
        }

        /// <summary>
        /// The common database of the database set in use.
        /// </summary>
        public static string CommonDBName(string dbInUse)
        {
            return dbInUse + "Common";
        }
    }
}
