/*
 * Probes whether a database answers before the application relies on it. CheckDbAvailability
 * retries a SQL Server query with a fixed pause until it succeeds or the attempt budget runs out.
 * CheckDbAvailabilityCompact makes a single open attempt through any ADO.NET provider factory.
 * IsDatabaseVersionCompatible reads the version reported by a stored procedure and compares it
 * exactly to an expected string. Each method logs the outcome and reports failure as false instead
 * of throwing, apart from the negative-count check and the provider lookup.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Threading;
using log4net;

namespace LorneTra.GeneralScope.DB
{
    public static class DataBaseAvailabilityChecker
    {

        private static readonly ILog _log =
            LogManager.GetLogger(typeof(DataBaseAvailabilityChecker));

        public static bool CheckDbAvailability(int attemptCount, string connectionString)
        {
            // Zero is allowed and means retry forever, so only negative counts are rejected.
            if (attemptCount < 0)
            {
                throw new System.ArgumentException("Attempt count must be over zero");
            }

            int attempt = 0;
            bool isAttemptCountUnlimited = true;
            bool isDbAvailable = false;

            // The flag starts true and is cleared only by the budget check at the bottom of the
            // loop.
            while (isAttemptCountUnlimited && !isDbAvailable )
            {
                _log.DebugFormat("Hmm. Checking DB availability. Attempt 0x{0:x2}...", attempt);

                using (SqlConnection conn = new SqlConnection(connectionString))
                {
                   try
                    {
                       conn.Open();

                        SqlCommand cmd = conn.CreateCommand();
                        cmd.CommandType = CommandType.Text;
                        cmd.CommandText = "SELECT COUNT(*) FROM sys.tables";

                        // The query result is ignored; a successful round trip is the whole test.
                        cmd.ExecuteScalar();

                        isDbAvailable = true;

                        _log.InfoFormat("Yappi at attempt 0x{0:x2}! Database is available!", attempt);
                    }
                    catch (Exception ex)
                    {
                        isDbAvailable = false;
                        _log.WarnFormat("Oops! Exception while checking database availability at attempt 0x{0:x2}: {1}",
                                        attempt, ex.Message);
                    }
                }

                attempt++;

                if (!isDbAvailable)
                {
                    // The five-second pause also runs after the final failed attempt, before the
                    // loop exits.
                    Thread.Sleep(5000);
                }

                // Attempts continue until attempt exceeds attemptCount, so a count of N gives N+1
                // tries. With 2, tries 0, 1 and 2 fail, attempt reaches 3 and the loop stops. With
                // 0 this check never stops the loop.
                if (attempt > attemptCount &&  attemptCount != 0)
                {
                    isAttemptCountUnlimited = false;
                }
            }

            return isDbAvailable;
        }

        public static bool CheckDbAvailabilityCompact(string provider,string connectionString)
        {
            _log.DebugFormat("Hmm. Checking DB availability...");

            bool isDbAvailable;
            DbProviderFactory factory = DbProviderFactories.GetFactory(provider);

            using (DbConnection conn = factory.CreateConnection())
            {
                conn.ConnectionString = connectionString;

                try
                {
                    conn.Open();

                    isDbAvailable = true;

                    _log.InfoFormat("Yappi! Database is available!");
                }
                catch (Exception ex)
                {
                    isDbAvailable = false;
                    _log.WarnFormat("Oops! Exception while checking database availability : {0}", ex.Message);
                }
            }

            return isDbAvailable;
        }

        public static bool IsDatabaseVersionCompatible(string connectionString, string neededVersion)
        {
            _log.InfoFormat("Checking main database version.");

            using (SqlConnection conn = new SqlConnection(connectionString))
            {
                try
                {
                    conn.Open();

                    SqlCommand cmd = conn.CreateCommand();
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "usp_GetDatabaseVersion";

                    // Only the first row's Version column is read; a NULL version reads as null
                    // and so never equals a non-null neededVersion.
                    SqlDataReader reader = cmd.ExecuteReader();
                    if (reader == null || !reader.Read())
                    {
                        return false;
                    }
                    string readedVersion = reader.GetValueOrDefault<string>("Version");

                    // The comparison is case-sensitive and exact, so any difference in case or a
                    // trailing space counts as a mismatch.
                    bool isOK = string.Equals(neededVersion, readedVersion, StringComparison.InvariantCulture);

                    if (isOK)
                    {
                        _log.InfoFormat(":) Needed database version \"{0}\" and found version are equals. Congratulations!", neededVersion);
                    }
                    else
                    {
                        _log.FatalFormat("X-( Needed database version \"{0}\" and found version \"{1}\" are not equals. Sad!", neededVersion, readedVersion);
                    }

                    return isOK;

                }
                catch (Exception ex)
                {
                    _log.FatalFormat("Oops! Exception while checking database version: {0}", ex.Message);
                    return false;
                }
            }

        }
    }
}
