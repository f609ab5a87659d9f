using System;

namespace LorneTra.GeneralScope
{
    /// <summary>
    /// Base exception of the LorneTra libraries: keeps a numeric error code, a localization key
    /// and the parameters for the localized message.
    /// </summary>
    public class LorneTraException : Exception
    {
        public LorneTraException(string message, int errorCode, string localizationKey, params string[] parameters)
            : base(message)
        {
            ErrorCode = errorCode;
            LocalizationKey = localizationKey;
            Parameters = parameters;
        }

        public LorneTraException(string message, Exception innerException, int errorCode,
                                 string localizationKey, params string[] parameters)
            : base(message, innerException)
        {
            ErrorCode = errorCode;
            LocalizationKey = localizationKey;
            Parameters = parameters;
        }

        public int ErrorCode { get; private set; }

        public string LocalizationKey { get; private set; }

        public string[] Parameters { get; private set; }
    }
}
