/*
 * Unit tests that need no database: DictionaryGuidValue's XML round trip, equality and ordering,
 * and DataBaseError's parsing of an exception message into type, code, parameter, context, message
 * and localization key, plus the exception ThrowException raises for each type. The coded layout
 * these tests rely on is code;parameter;context;message;key, where the numeric code picks the type
 * by range and trailing fields may be absent. A message whose first field is not a number is
 * treated as unknown and kept whole.
 */
using System;
using System.Globalization;
using System.Threading;
using LorneTra.GeneralScope.DataAccess;
using LorneTra.GeneralScope.DB;
using Xunit;

namespace Tests
{
    public class DictionaryGuidValueTests
    {
        [Fact]
        public void ToXmlAndParseXmlRoundTripEscapedText()
        {
            // Code and Value carry a quote, angle brackets and an ampersand, so the round trip
            // passes only if ToXml escapes them and ParseXml restores them.
            var value = new DictionaryGuidValue
            {
                Id = Guid.NewGuid(), ParentId = Guid.NewGuid(), Code = "a\"<b>", Value = "x & y", ChildrenCount = 3
            };
            DictionaryGuidValue back = DictionaryGuidValue.ParseXml(value.ToXml());
            Assert.Equal(value, back);
            Assert.Equal(3, back.ChildrenCount);
            // Whitespace-only input parses to null, not to an empty value.
            Assert.Null(DictionaryGuidValue.ParseXml("  "));
        }

        [Fact]
        public void OrderingPutsNullTextFirstAndEqualityIgnoresChildrenCount()
        {
            var id = Guid.NewGuid();
            var a = new DictionaryGuidValue { Id = id, Value = "a", ChildrenCount = 1 };
            var b = new DictionaryGuidValue { Id = id, Value = "a", ChildrenCount = 2 };
            var none = new DictionaryGuidValue { Id = id };
            // a and b differ only in ChildrenCount, so both Equals and GetHashCode must leave that
            // field out.
            Assert.True(a.Equals(b));
            Assert.Equal(a.GetHashCode(), b.GetHashCode());
            Assert.False(a.Equals(new DictionaryGuidValue { Id = id, Value = "b" }));
            // Ordering is by Value with null text before any text; comparing with a null instance
            // returns 0, and the last check compares instances with different Ids, so a sorts
            // before b on text alone.
            Assert.True(none.CompareTo(a) < 0);
            Assert.True(a.CompareTo(none) > 0);
            Assert.Equal(0, none.CompareTo(null));
            Assert.True(a.CompareTo(new DictionaryGuidValue { Value = "b" }) < 0);
        }
    }

    public class DataBaseErrorTests
    {
        [Fact]
        public void ParsesCodedMessage()
        {
            // Split on semicolons: 1002 is the code, @lpu the parameter, oc_Test the context, bad
            // value the message, and the last field lpu becomes the key after the database_error_
            // prefix.
            var error = new DataBaseError(new Exception("1002;@lpu;oc_Test;bad value;lpu"));
            Assert.Equal(DataBaseErrorType.ParameterIsInvalid, error.Type);
            Assert.Equal(1002, error.Code);
            Assert.Equal("@lpu", error.Parameter);
            Assert.Equal("oc_Test", error.ContextName);
            Assert.Equal("bad value", error.Message);
            Assert.Equal("database_error_lpu", error.LocalizationKey);
        }

        [Fact]
        public void ClassifiesCodesByRange()
        {
            // Sample codes per type: 5 is NoError, 1050 InfoError, 1150 WarnError, 1250 ErrorError
            // and 1400 FatalError.
            Assert.Equal(DataBaseErrorType.NoError, new DataBaseError(new Exception("5;p")).Type);
            Assert.Equal(DataBaseErrorType.InfoError, new DataBaseError(new Exception("1050")).Type);
            Assert.Equal(DataBaseErrorType.WarnError, new DataBaseError(new Exception("1150")).Type);
            Assert.Equal(DataBaseErrorType.ErrorError, new DataBaseError(new Exception("1250")).Type);
            Assert.Equal(DataBaseErrorType.FatalError, new DataBaseError(new Exception("1400")).Type);
            var unknown = new DataBaseError(new Exception("not coded"));
            Assert.Equal(DataBaseErrorType.UnknownError, unknown.Type);
            Assert.Equal("not coded", unknown.Message);
        }

        [Fact]
        public void ThrowsTheExceptionOfItsType()
        {
            // A NoError code throws nothing, so this line passes just by returning.
            new DataBaseError(new Exception("10;p")).ThrowException();
            // Code 1001 maps to DBArgumentEmptyException, which keeps the parsed exception as
            // InnerException.
            var empty = Assert.Throws<DBArgumentEmptyException>(() => new DataBaseError(new Exception("1001;@name;ctx;empty")).ThrowException());
            Assert.Equal(1001, empty.ErrorCode);
            Assert.NotNull(empty.InnerException);
            // Code 1002 maps to DBArgumentException; with no key field its key falls back to
            // database_error_argumentIsInvalid, and ToString includes the parameter name.
            var invalid = Assert.Throws<DBArgumentException>(() => new DataBaseError(new Exception("1002;@name;ctx;bad")).ThrowException());
            Assert.Equal("database_error_argumentIsInvalid", invalid.LocalizationKey);
            Assert.Contains("parameter=\"@name\"", invalid.ToString());
            var unknown = Assert.Throws<DataAccessLayerException>(() => new DataBaseError(new Exception("oops")).ThrowException());
            Assert.Equal("database_error_unknownError", unknown.LocalizationKey);
            // An ErrorError code with no dedicated exception becomes a plain
            // DataAccessLayerException with the parsed message and key, and unlike the 1001 case
            // it carries no inner exception.
            var other = Assert.Throws<DataAccessLayerException>(() => new DataBaseError(new Exception("1250;p;c;failed;k")).ThrowException());
            Assert.Equal("failed", other.Message);
            Assert.Equal("database_error_k", other.LocalizationKey);
            Assert.Null(other.InnerException);
        }
    }
}
