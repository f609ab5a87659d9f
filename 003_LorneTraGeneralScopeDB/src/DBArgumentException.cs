/*
 * Argument-flavoured data-access exception that carries the name of the offending parameter
 * alongside the error code and localization key, and appends that name to its ToString output.
 */
using System;

namespace LorneTra.GeneralScope.DB
{
    public class DBArgumentException : DataAccessLayerException
    {
        private readonly string _parameter;

        public DBArgumentException(string message, string parameter, Exception innerException, int errorCode,
                                   string localizationKey)
            : base(message, innerException, errorCode, localizationKey)
        {
            _parameter = parameter;
        }

        public DBArgumentException(string message, string parameter, int errorCode, string localizationKey)
            : base(message, errorCode, localizationKey)
        {
            _parameter = parameter;
        }

        public override string ToString()
        {
            // A null parameter name concatenates as empty, giving parameter="".
            return base.ToString() + "; parameter=\"" + _parameter + "\"";
        }
    }
}
