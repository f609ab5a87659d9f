using System;

namespace LorneTra.GeneralScope.DB
{
    /// <summary>
    /// Argument error for an empty parameter; both constructors pass the empty-argument
    /// localization key.
    /// </summary>
    public class DBArgumentEmptyException : DBArgumentException
    {
        public DBArgumentEmptyException(string message, string parameter, Exception innerException, int errorCode)
            : base(message, parameter, innerException, errorCode, "database_error_emptyArgument")
        {
        }

        public DBArgumentEmptyException(string message, string parameter, int errorCode)
            : base(message, parameter, errorCode, "database_error_emptyArgument")
        {
        }
    }
}
