/*
 * Extension helpers on DbProviderFactory that return a connection already holding its connection
 * string, or a parameter already holding its name and value.
 */
using System.Data.Common;

namespace LorneTra.GeneralScope.DB
{
    public static class DbProviderFactoryExtender
    {
        public static DbConnection CreateConnectionWithConnectionString(this DbProviderFactory provider, string connectionstring)
        {
            DbConnection conn = provider.CreateConnection();
            conn.ConnectionString = connectionstring;
            return conn;
        }

        public static DbParameter AddParameterWithValue(this DbProviderFactory provider, string parameterName, object parameterValue)
        {
            // The parameter is only created, not added to any command; the caller must attach it.
            DbParameter param = provider.CreateParameter();
            param.ParameterName = parameterName;
            param.Value = parameterValue;

            return param;
        }
    }
}
