/*
 * Data-access exception that forwards message, optional inner exception, error code, localization
 * key and extra string parameters unchanged to LorneTraException; this library's database errors
 * derive from it.
 */
using System;

namespace LorneTra.GeneralScope.DB
{
    public class DataAccessLayerException : LorneTraException
    {
        public DataAccessLayerException(string message, int errorCode, string localizationKey, params string[] parameters)
            : base(message, errorCode, localizationKey, parameters)
        {
        }

        public DataAccessLayerException(string message, Exception innerException, int errorCode,
                                        string localizationKey, params string[] parameters)
            : base(message, innerException, errorCode, localizationKey, parameters)
        {
        }
    }
}
