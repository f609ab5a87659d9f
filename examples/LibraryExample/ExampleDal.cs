/*
 * Reads and adds dictionary values through two stored procedures, each call handing its work to
 * ExecuteInNewTransaction and returning that call's result.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using LorneTra.GeneralScope.DataAccess;
using LorneTra.GeneralScope.DB;

namespace LibraryExample
{
    /// <summary>
    /// A small data-access object over the stand-in's dictionary procedures.
    /// </summary>
    public class ExampleDal : DataAccessLayerBase
    {
        public ExampleDal(string mainDBConnectionString) : base(mainDBConnectionString)
        {
        }

        public List<DictionaryValue> GetDictionary()
        {
            return ExecuteInNewTransaction(transaction =>
            {
                var values = new List<DictionaryValue>();
                SqlCommand command = CreateCommand(transaction.Connection, "usp_GetDictionaryValues");
                // The command must also be given the transaction, because SqlClient refuses to run
                // a command on a connection with a pending local transaction unless the command
                // carries it.
                command.Transaction = transaction;
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    DictionaryValue value;
                    // The loop ends only when GetDictionaryValue returns null.
                    while ((value = reader.GetDictionaryValue(false)) != null)
                        values.Add(value);
                }
                return values;
            });
        }

        /// <summary>
        /// Adds each value in one transaction; the procedure refuses an empty value with a coded error.
        /// </summary>
        public int AddDictionaryValues(params string[] values)
        {
            return ExecuteInNewTransaction(transaction =>
            {
                foreach (string value in values)
                {
                    SqlCommand command = CreateCommand(transaction.Connection, "usp_AddDictionaryValue");
                    command.Transaction = transaction;
                    command.Parameters.AddWithValue("@value", value);
                    command.ExecuteNonQuery();
                }
                // This is the count of values passed, not of rows the procedure reports, so no
                // values gives 0 and runs no command.
                return values.Length;
            });
        }
    }
}
