/*
 * Base for data access classes. It holds the main connection string, builds stored-procedure
 * commands with a fixed timeout, and runs caller code inside a freshly opened connection and
 * transaction. ExecuteInNewTransaction commits when the delegate returns and rolls back on
 * DataAccessLayerException. It turns SqlException into typed errors through DataBaseError, and
 * wraps any other failure in a DataAccessLayerException with code 1020.
 */
using System;
using System.Data.SqlClient;
using log4net;

namespace LorneTra.GeneralScope.DB
{
    public abstract class DataAccessLayerBase
    {
        /// <summary>
        /// Seconds, as SqlCommand.CommandTimeout expects, so each stored-procedure call gets five
        /// minutes.
        /// </summary>
        protected const int _commandTimeout = 300;

        private static readonly ILog _log =
            LogManager.GetLogger(typeof(DataAccessLayerBase));

        string _mainDBConnectionString;

        public virtual bool IsConsistentState
        {
            get
            {
                // Dal checks this before reusing a cached instance; a connection string that
                // Gang.IsEmptyWithTrim reports as empty makes the instance inconsistent.
                return !Gang.IsEmptyWithTrim(_mainDBConnectionString);
            }
        }

        protected DataAccessLayerBase(string mainDBConnectionString)
        {
            _mainDBConnectionString = mainDBConnectionString;
        }

        protected static SqlCommand CreateCommand(SqlConnection connection, string storageProcedureName)
        {
            Guard.IsNotNull(connection, "connection");
            Guard.IsNotNull(storageProcedureName, "storageProcedureName");

            SqlCommand command = connection.CreateCommand();
            command.CommandType = System.Data.CommandType.StoredProcedure;
            command.CommandText = storageProcedureName;

            command.CommandTimeout = _commandTimeout;

            return command;
        }

        protected string GetMainDBConnectionString()
        {
            return _mainDBConnectionString;
        }

        protected T ExecuteInNewTransaction<T>(TransactionDelegate<T> @delegate)
        {
            Guard.IsNotNull(@delegate, "@delegate");

            SqlTransaction tranzaction = null;

            try
            {
                using (SqlConnection connection = new SqlConnection(GetMainDBConnectionString()))
                {
                    connection.Open();

                    tranzaction = connection.BeginTransaction();

                    // The delegate receives the open transaction; commands it runs on this
                    // connection must carry that transaction for commit and rollback to cover
                    // them.
                    T returnValue = @delegate(tranzaction);

                    tranzaction.Commit();

                    return returnValue;
                }
            }
            catch (DataAccessLayerException)
            {
                if (tranzaction != null && tranzaction.Connection != null &&
                    tranzaction.Connection.State == System.Data.ConnectionState.Open)
                {
                    tranzaction.Rollback();
                }

                throw;
            }
            catch (SqlException ex)
            {
                // Parses the server message into code and type, logs at a level chosen by the
                // type, then throws the matching exception.
                DataBaseError dbError = new DataBaseError(ex);
                dbError.WriteToLog(_log);
                dbError.ThrowException();
            }
            catch (Exception ex)
            {
                _log.Fatal("Caught exception while execution delegate into sql-transaction.", ex);
                throw new DataAccessLayerException("Exception while execution delegate into sql transaction", ex,
                                                   1020,
                                                   "DalBase_DelegateInvocationException");
            }

            // Reached only when ThrowException returns, which it does for the NoError type, so the
            // caller then gets default(T).
            return default(T);
        }

        protected delegate T TransactionDelegate<T>(SqlTransaction transaction);
    }
}
