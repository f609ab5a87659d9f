/*
 * Helpers for a stored procedure's return value: PrepareReturnValue adds an @returnValue parameter
 * before execution, and GetReturnValue reads it afterwards.
 */
using System.Data;
using System.Data.SqlClient;

namespace LorneTra.GeneralScope.DB
{
    public static class SqlCommandExtender
    {
        public static T GetReturnValue<T>(this SqlCommand command)
        {
            Guard.IsNotNull(command, "command");
            // The cast unboxes, so T must match the stored type exactly, for example int for an
            // Int32 return.
            T returnValue = (T) command.Parameters["@returnValue"].Value;
            return returnValue;
        }

        public static void PrepareReturnValue(this SqlCommand command, DbType type)
        {
            Guard.IsNotNull(command, "command");
            var returnValue = new SqlParameter("@returnValue", type)
                                  {Direction = ParameterDirection.ReturnValue};

            command.Parameters.Add(returnValue);
        }
    }
}
