using AKT3.DB;
using AKT3.Example;
using DevExpress.Xpo;
using MySqlConnector;
using System;
using Xunit;

// The test classes share the process's DB_CONNECTION, so they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AKT3.Tests
{
    /// <summary>
    /// Each test class gets a database of its own, made anew for each test by the example's create.
    /// </summary>
    public abstract class DatabaseTest
    {
        static readonly string server = Environment.GetEnvironmentVariable("DB_CONNECTION");
        protected readonly Session Session;

        protected DatabaseTest()
        {
            Environment.SetEnvironmentVariable("DB_CONNECTION", server);
            string name = "akt3_" + GetType().Name.ToLowerInvariant();
            BD.SExNonQuery("DROP DATABASE IF EXISTS " + name);
            BD.SExNonQuery("CREATE DATABASE " + name);
            Environment.SetEnvironmentVariable("DB_CONNECTION", new MySqlConnectionStringBuilder(server) { Database = name }.ConnectionString);
            Program.Main(new[] { "create" });
            Session = new Session();
        }
    }
}
