/*
 * Typed reading helpers for data readers. GetValueOrDefault finds a column by name or index,
 * returns a default for DBNull, and requires the stored value to already be of the requested type.
 * GetDictionaryValue and GetDictionaryGuidValue can move to the next result set and row, then
 * build an entry from the Code, Id, ParentId and Value columns under an optional prefix. They
 * return null when a step finds nothing or the Id marks no entry. HasField looks for a column in
 * the reader's schema table.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using LorneTra.GeneralScope.DataAccess;

namespace LorneTra.GeneralScope.DB
{
    public static class SqlDataReaderExtender
    {
        public static T GetValueOrDefault<T>(this IDataReader reader, string fieldName)
        {
            // default(T) is null for reference types and 0 for int, so the name-only overloads
            // cannot tell a NULL column from a real zero.
            return reader.GetValueOrDefault(fieldName, default(T));
        }

        public static T GetValueOrDefault<T>(this IDataReader reader, int fieldIndex)
        {
            return reader.GetValueOrDefault(fieldIndex, default(T));
        }

        public static T GetValueOrDefault<T>(this IDataReader reader, int fieldIndex, T defaultValue)
        {
            Guard.IsNotNull(reader, "reader");

            if (reader.IsDBNull(fieldIndex))
            {
                return defaultValue;
            }

            object fieldValue = reader.GetValue(fieldIndex);
            // This is a type test, not a conversion: reading an int column as long, or a decimal
            // as double, throws InvalidDataException even though the value would fit.
            if (!(fieldValue is T))
            {
                string fieldName = reader.GetName(fieldIndex);
                throw new System.IO.InvalidDataException((string.Format("Value of field \"{0}\" has type {1} but read as {2}",
                                                        fieldName,
                                                        fieldValue.GetType(),
                                                        typeof(T))));
            }
            return (T)fieldValue;
        }

        public static T GetValueOrDefault<T>(this IDataReader reader, string fieldName, T defaultValue)
        {
            Guard.IsNotNull(reader, "reader");
            try
            {
                // GetOrdinal signals an unknown name with IndexOutOfRangeException, which is
                // rethrown as an ArgumentException naming the field.
                int fieldOrdinal = reader.GetOrdinal(fieldName);
                return reader.GetValueOrDefault(fieldOrdinal, defaultValue);
            }
            catch (IndexOutOfRangeException)
            {
                throw new ArgumentException(string.Format("Field with name \"{0}\" does not exists in reader.",
                                                        fieldName));
            }
        }

        public static DictionaryValue GetDictionaryValue(this SqlDataReader reader, string fieldsPrefix,
            bool isNextResultRequred, bool isReadRequred)
        {
            Guard.IsNotNull(reader, "reader");
            // The short overloads pass true here, so they skip past the current result set first;
            // callers already on the wanted set must pass false.
            if (isNextResultRequred && !reader.NextResult())
            {
                return null;
            }

            if (isReadRequred && !reader.Read())
            {
                return null;
            }

            // All four prefixed columns must exist, or an ArgumentException is thrown; ParentId is
            // read as int? so that NULL stays null instead of becoming 0.
            var result = new DictionaryValue
                    {
                        Code = reader.GetValueOrDefault<string>(fieldsPrefix + "Code"),
                        Id = reader.GetValueOrDefault<int>(fieldsPrefix + "Id"),
                        ParentId = reader.GetValueOrDefault<int?>(fieldsPrefix + "ParentId", null),
                        Value = reader.GetValueOrDefault<string>(fieldsPrefix + "Value")
                    };

            // An Id of -1 yields null, like a missing result set or row; a NULL Id reads as 0 and
            // is returned as a normal entry.
            if (result.Id == -1)
            {
                return null;
            }

            return result;
        }

        public static DictionaryValue GetDictionaryValue(this SqlDataReader reader)
        {
            // The shorthand overloads all pass an empty prefix, true for each advance flag, or
            // both, to the four-argument form.
            return reader.GetDictionaryValue(string.Empty, true, true);
        }

        public static DictionaryValue GetDictionaryValue(this SqlDataReader reader, bool isNextResultRequred)
        {
            return GetDictionaryValue(reader, string.Empty, isNextResultRequred, true);
        }

        public static DictionaryValue GetDictionaryValue(this SqlDataReader reader, string fieldsPrefix)
        {
            return GetDictionaryValue(reader, fieldsPrefix, true, true);
        }

        public static DictionaryValue GetDictionaryValue(this SqlDataReader reader, bool isNextResultRequred, bool isReadRequred)
        {
            return reader.GetDictionaryValue(string.Empty, isNextResultRequred, isReadRequred);
        }

        public static DictionaryValue GetDictionaryValue(this SqlDataReader reader, string fieldsPrefix, bool isNextResultRequred)
        {
            return GetDictionaryValue(reader, fieldsPrefix, isNextResultRequred, true);
        }

        public static DictionaryGuidValue GetDictionaryGuidValue(this SqlDataReader reader, string fieldsPrefix,
            bool isNextResultRequred, bool isReadRequred)
        {
            Guard.IsNotNull(reader, "reader");
            if (isNextResultRequred && !reader.NextResult())
            {
                return null;
            }

            if (isReadRequred && !reader.Read())
            {
                return null;
            }

            var result = new DictionaryGuidValue
            {
                Code = reader.GetValueOrDefault<string>(fieldsPrefix + "Code"),
                Id = reader.GetValueOrDefault<Guid>(fieldsPrefix + "Id"),
                ParentId = reader.GetValueOrDefault<Guid>(fieldsPrefix + "ParentId", Guid.Empty),
                Value = reader.GetValueOrDefault<string>(fieldsPrefix + "Value")
            };

            if (result.Id == Guid.Empty)
            {
                return null;
            }

            return result;
        }

        public static DictionaryGuidValue GetDictionaryGuidValue(this SqlDataReader reader)
        {
            return reader.GetDictionaryGuidValue(string.Empty, true, true);
        }

        public static DictionaryGuidValue GetDictionaryGuidValue(this SqlDataReader reader, bool isNextResultRequred)
        {
            return GetDictionaryGuidValue(reader, string.Empty, isNextResultRequred, true);
        }

        public static DictionaryGuidValue GetDictionaryGuidValue(this SqlDataReader reader, string fieldsPrefix)
        {
            return GetDictionaryGuidValue(reader, fieldsPrefix, true, true);
        }

        public static DictionaryGuidValue GetDictionaryGuidValue(this SqlDataReader reader, bool isNextResultRequred, bool isReadRequred)
        {
            return reader.GetDictionaryGuidValue(string.Empty, isNextResultRequred, isReadRequred);
        }

        public static DictionaryGuidValue GetDictionaryGuidValue(this SqlDataReader reader, string fieldsPrefix, bool isNextResultRequred)
        {
            return GetDictionaryGuidValue(reader, fieldsPrefix, isNextResultRequred, true);
        }

        public static bool HasField(this SqlDataReader reader,string fieldName)
        {
            DataTable schema = reader.GetSchemaTable();
            if (schema != null)
            {
                // Single quotes are doubled so that a name containing one stays inside the
                // filter's string literal; a null name is searched as empty.
                schema.DefaultView.RowFilter = string.Format("ColumnName = '{0}'",
                                                             (fieldName ?? string.Empty).Replace("'", "''"));
                return (schema.DefaultView.Count > 0);
            }
            // A reader with no schema table, such as one without a result set, reports that no
            // field exists.
            return false;
        }
    }
}
