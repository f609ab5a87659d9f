/*
 * Integration tests for AdapterERService.Test run against a live database server, checking that
 * the "secret" password reports OK when every database is reachable and NO with a cause when one
 * is not. One test takes the OMS database offline by renaming it and renames it back in a finally
 * block. The shared "database" collection keeps these tests from running in parallel with each
 * other while that rename is in effect.
 */
using System.Configuration;
using System.Data.SqlClient;
using BrinoFen;
using Xunit;

namespace Tests
{
    [Collection("database")]
    public class ServiceTestFunctionTests
    {
        [Fact]
        public void TestOpensAllThreeDatabases()
        {
            AdapterERServiceResponseTestResult result = new AdapterERService().Test("secret");
            Assert.Null(result.StatusCause);
            Assert.Equal(StatusQuery.OK, result.Status);
        }

        [Fact]
        public void TestSaysNoWithTheCauseWhenADatabaseIsMissing()
        {
            // Removes any "OMS_away" left behind by an earlier interrupted run, since the rename
            // below would otherwise collide with it.
            Execute("DROP DATABASE IF EXISTS \"OMS_away\"");
            // Ends other sessions on OMS, because the server refuses to rename a database that
            // still has connections.
            Execute("SELECT pg_terminate_backend(pid) FROM pg_stat_activity WHERE datname = 'OMS'");
            Execute("ALTER DATABASE \"OMS\" RENAME TO \"OMS_away\"");
            try
            {
                AdapterERServiceResponseTestResult result = new AdapterERService().Test("secret");
                Assert.Equal(StatusQuery.NO, result.Status);
                Assert.Contains("OMS", result.StatusCause);
            }
            finally
            {
                // Restores the name even when an assertion fails, so later tests find OMS again.
                Execute("ALTER DATABASE \"OMS_away\" RENAME TO \"OMS\"");
            }
        }

        [Fact]
        public void WrongPassIsDeniedWithoutTheDatabase()
        {
            // A wrong password gives AccessDeniedByLogin on both Test and GetLpuList.
            Assert.Equal(StatusQuery.AccessDeniedByLogin, new AdapterERService().Test("wrong").Status);
            Assert.Equal(StatusQuery.AccessDeniedByLogin, new AdapterERService().GetLpuList("wrong").Status);
        }

        /// <summary>
        /// Opens a fresh MainDB connection for each statement and disposes it afterwards, so no
        /// session stays attached to a database being renamed.
        /// </summary>
        static void Execute(string sql)
        {
            using (var conn = new SqlConnection(ConfigurationManager.ConnectionStrings["MainDB"].ConnectionString))
            {
                conn.Open();
                new SqlCommand(sql, conn).ExecuteNonQuery();
            }
        }
    }
}
