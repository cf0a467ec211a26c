using DevExpress.Xpo;

namespace AKT3.DB
{
    public static class BD
    {
        /// <summary>
        /// Runs one statement on the database of the connection setting (DB_CONNECTION).
        /// </summary>
        public static int SExNonQuery(string sql)
        {
            return new Session().ExecuteNonQuery(sql);
        }
    }
}
