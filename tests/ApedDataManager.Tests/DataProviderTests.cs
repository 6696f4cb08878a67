/*
 * Tests the data provider directly, without the snap-in's nodes or forms. Each test creates
 * uniquely named databases and drops any that still exist in a finally block, so a failing
 * assertion leaves nothing behind. Together the tests cover creating a database and reconnecting
 * to it, the reasons carried by GatewayException when a connect fails, a configuration-file round
 * trip through memory streams, and deleting a database from the server.
 */
using System;
using System.IO;
using BelneLia.APED;
using BelneLia.APED.ApedDataProvider;
using BelneLia.APED.Gateway.Sql;
using SqlServerStandIn;
using Xunit;

// Forms crash libgdiplus when tests run in parallel (once in the project).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ApedDataManager.Tests
{
    /// <summary>
    /// The data provider's rules that the jobs rest on, against the local PostgreSQL. "(local)"
    /// with no user is Windows authentication (the OS user's own login); each test makes and drops
    /// its own databases.
    /// </summary>
    public class DataProviderTests
    {
        private const string Server = "(local)";

        /// <summary>
        /// Yields "h2test_" plus the first 12 of the 32 hex digits a GUID has in "N" format, so
        /// repeated runs get fresh names.
        /// </summary>
        private static string UniqueName()
        {
            return "h2test_" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        private static SqlServerDatabase CreateDatabase(string name)
        {
            SqlServerDatabase database = new SqlServerDatabase();
            // The name is used as alias and catalog, with null user and password on the server
            // given by Server.
            database.CreateNew(name, Server, null, null, name, "", "", "CREATORPWD");
            return database;
        }

        private static void DropIfExists(string name)
        {
            // Checks before dropping, so the finally blocks work whether creation failed or Delete
            // already removed the database.
            if (SqlServer.DatabaseExists(Server, null, null, name))
                SqlServer.DropDatabase(Server, null, null, name, true);
        }

        [Fact]
        public void CreatedDatabaseConnectsWithVersion39()
        {
            string name = UniqueName();
            try
            {
                CreateDatabase(name);

                SqlServerDatabase database = new SqlServerDatabase();
                // A fresh object is used to reconnect, so Version and Alias come from the stored
                // database, not the creating object.
                Assert.True(database.Connect(name, Server, null, null, name));
                Assert.Equal(39, database.Version);
                Assert.Equal(name, database.Alias);

                // Creating it again gives the message the code matches on.
                GatewayException ex = Assert.Throws<GatewayException>(() => CreateDatabase(name));
                Assert.Contains(name + ".mdf", ex.Message);
                Assert.Contains("because it already exists", ex.Message);
            }
            finally
            {
                DropIfExists(name);
            }
        }

        [Fact]
        public void WrongDatabaseOrLoginGivesGatewayExceptionWithTheReason()
        {
            string name = UniqueName();

            // A database that was never created fails with "does not exist".
            GatewayException noDatabase = Assert.Throws<GatewayException>(() => new SqlServerDatabase().Connect(name, Server, null, null, name));
            Assert.Contains("does not exist", noDatabase.Message);

            // A bad password fails on login, before any database is opened; the catalog passed
            // here is "postgres".
            GatewayException badLogin = Assert.Throws<GatewayException>(() => new SqlServerDatabase().Connect(name, Server, "aped_admin", "wrong password", "postgres"));
            Assert.Contains("password authentication failed", badLogin.Message);

            // For an unresolvable host only a non-empty reason is required, not particular
            // wording.
            GatewayException badServer = Assert.Throws<GatewayException>(() => new SqlServerDatabase().Connect(name, "no-such-server.invalid", null, null, name));
            Assert.NotEqual("", badServer.Message);
        }

        [Fact]
        public void ConfigurationFileReadBackGivesTheSameDatabasesInOrder()
        {
            string first = UniqueName();
            string second = UniqueName();
            try
            {
                DatabaseCollection databases = new DatabaseCollection();
                // Added second then first, so the order checked later is insertion order, not name
                // order.
                databases.Add(CreateDatabase(second));
                databases.Add(CreateDatabase(first));
                // A database that cannot be reached stays registered, with version 0.
                SqlServerDatabase unreachable = new SqlServerDatabase();
                // The failing connect is expected; the object is still added to show an
                // unreachable entry survives the round trip.
                Assert.Throws<GatewayException>(() => unreachable.Connect("Missing", Server, "aped_admin", "wrong password", "missing_db"));
                databases.Add(unreachable);

                MemoryStream stream = new MemoryStream();
                databases.ExportConfigurationFile(stream);

                DatabaseCollection readBack = new DatabaseCollection();
                // Reads from a new stream over the exported bytes, so nothing depends on the first
                // stream's position.
                readBack.InitializeFromConfigurationFile(new MemoryStream(stream.ToArray()), "<application-password>");

                // All three entries come back, including the unreachable one.
                Assert.Equal(3, readBack.Count);
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal(databases[i].Alias, readBack[i].Alias);
                    Assert.Equal(databases[i].DataSource, readBack[i].DataSource);
                    Assert.Equal(databases[i].InitialCatalog, readBack[i].InitialCatalog);
                    Assert.Equal(databases[i].UserNameByReg, readBack[i].UserNameByReg);
                    Assert.Equal(databases[i].PasswordByReg, readBack[i].PasswordByReg);
                }
                // Index 0 is the database created first, which reconnects at version 39 with Data
                // Manager access.
                Assert.Equal(39, readBack[0].Version);
                Assert.True(readBack[0].DataManagerAccess);
                // Index 2 is the unreachable entry, which reads back with version 0.
                Assert.Equal(0, readBack[2].Version);
                // IndexOf looks up by name: "first" was added second, so it sits at index 1.
                Assert.Equal(1, readBack.IndexOf(first));
            }
            finally
            {
                DropIfExists(first);
                DropIfExists(second);
            }
        }

        [Fact]
        public void DeleteRemovesTheDatabaseFromTheServer()
        {
            string name = UniqueName();
            try
            {
                SqlServerDatabase database = CreateDatabase(name);
                Assert.True(SqlServer.DatabaseExists(Server, null, null, name));

                // Delete drops the server database itself, which the next check confirms through
                // SqlServer.DatabaseExists.
                database.Delete();

                Assert.False(SqlServer.DatabaseExists(Server, null, null, name));
            }
            finally
            {
                DropIfExists(name);
            }
        }
    }
}
