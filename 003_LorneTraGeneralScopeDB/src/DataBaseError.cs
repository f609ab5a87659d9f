/*
 * Turns a database exception into a classified error when its message follows a
 * semicolon-separated convention: code, parameter name, context name, text and localization key,
 * in that order. The code fixes a severity type, either an exact enum member or a range bucket.
 * That type drives both the log level in WriteToLog and the kind of exception raised by
 * ThrowException. A message that does not start with an integer yields UnknownError carrying the
 * raw message.
 */
using System;
using log4net;

namespace LorneTra.GeneralScope.DB
{
    /// <summary>
    /// Besides the exact members, ranges classify unlisted codes: below 1000 NoError, 1000–1099
    /// Info, 1100–1199 Warn, 1200–1299 Error, 1300 and up Fatal.
    /// </summary>
    public enum DataBaseErrorType
    {
        NoError = 0,
        InfoError = 0x3E8,
        ParameterIsEmpty = 0x3E9,
        ParameterIsInvalid = 1002,
        WarnError = 1100,
        ErrorError = 1200,
        FatalError = 1300,
        UnknownError = 0x7D0
    }

    public class DataBaseError
    {
        private readonly int _errorCode;
        private readonly string _message;
        private readonly Exception _originalException;
        private readonly string _parameterName = string.Empty;
        private readonly DataBaseErrorType _type;

        public DataBaseError(Exception ex)
        {
            try
            {
                _originalException = ex;
                // Example: "1001;email;Register;Email is empty;emptyEmail" gives code 1001
                // (ParameterIsEmpty), parameter email, context Register, that text, and key
                // database_error_emptyEmail. A semicolon inside the text would shift the later
                // fields.
                string[] mess = ex.Message.Split(";".ToCharArray());
                if (mess.Length > 0)
                {
                    _errorCode = int.Parse(mess[0]);
                    // Exact matches win, so 2000 maps to UnknownError and 1002 to
                    // ParameterIsInvalid, while an unlisted 1500 falls through to FatalError.
                    if (Enum.IsDefined(typeof (DataBaseErrorType), _errorCode))
                    {
                        _type = (DataBaseErrorType) _errorCode;
                    }
                    else if (_errorCode < 0x3E8)
                    {
                        _type = DataBaseErrorType.NoError;
                    }
                    else if (_errorCode < 1100)
                    {
                        _type = DataBaseErrorType.InfoError;
                    }
                    else if (_errorCode < 1200)
                    {
                        _type = DataBaseErrorType.WarnError;
                    }
                    else if (_errorCode < 0x514)
                    {
                        _type = DataBaseErrorType.ErrorError;
                    }
                    else
                    {
                        _type = DataBaseErrorType.FatalError;
                    }
                }
                if (mess.Length > 1)
                {
                    _parameterName = mess[1];
                }
                if (mess.Length > 2)
                {
                    ContextName = mess[2];
                }
                if (mess.Length > 3)
                {
                    _message = mess[3];
                }
                if (mess.Length > 4)
                {
                    LocalizationKey = "database_error_" + mess[4];
                }
            }
            catch
            {
                // A non-numeric first field makes int.Parse throw and lands here, leaving code 0,
                // no localization key and the whole message as text.
                _type = DataBaseErrorType.UnknownError;
                _message = ex.Message;
            }
        }

        public DataBaseErrorType Type
        {
            get { return _type; }
        }

        public string Parameter
        {
            get { return _parameterName; }
        }

        public string Message
        {
            get { return _message; }
        }

        public int Code
        {
            get { return _errorCode; }
        }

        public string LocalizationKey { get; private set; }

        public string ContextName { get; private set; }

        public void ThrowException()
        {
            switch (_type)
            {
                case DataBaseErrorType.NoError:
                {
                    // NoError returns without throwing, so callers cannot assume that
                    // ThrowException always throws.
                    return;
                }
                case DataBaseErrorType.UnknownError:
                {
                    throw new DataAccessLayerException("Re thrown by DataBaseError", _originalException, _errorCode,
                                                       LocalizationKey ?? "database_error_unknownError");
                }
                case DataBaseErrorType.ParameterIsEmpty:
                {
                    throw new DBArgumentEmptyException(_message, _parameterName, _originalException, _errorCode);
                }
                case DataBaseErrorType.ParameterIsInvalid:
                {
                    throw new DBArgumentException(_message, _parameterName, _originalException, _errorCode,
                                                  LocalizationKey ?? "database_error_argumentIsInvalid");
                }
            }
            // The severity types Info, Warn, Error and Fatal all end here as a plain
            // DataAccessLayerException without the original exception attached.
            throw new DataAccessLayerException(_message, _errorCode, LocalizationKey ?? "unknownError");
        }

        public void WriteToLog(ILog log)
        {
            // The log level comes from the type, not the raw code. An unlisted 1050 becomes
            // InfoError (1000) and logs at Info, while UnknownError (2000) logs at Fatal.
            int errorCode = (int) _type;
            string message = string.Format("Code: {0}, Type: {1}, ContextName:{2}, Message: {3}", _errorCode, _type,
                                           ContextName, _message);
            if (errorCode < 0x3E8)
            {
                log.Debug(message);
            }
            else if (errorCode < 1100)
            {
                log.Info(message);
            }
            else if (errorCode < 1200)
            {
                log.Warn(message);
            }
            else if (errorCode < 0x514)
            {
                log.Error(message);
            }
            else
            {
                log.Fatal(message);
            }
        }
    }
}
