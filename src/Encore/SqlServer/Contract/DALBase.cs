namespace Encore.SqlServer.Contract
{
    /// <summary>
    /// Base of the data access classes: gives them the database.
    /// </summary>
    public abstract class DALBase
    {
        private readonly SqlDatabase _dbEncore = new SqlDatabase();

        protected SqlDatabase DBEncore
        {
            get { return _dbEncore; }
        }
    }
}
