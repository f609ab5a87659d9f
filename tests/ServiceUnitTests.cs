/*
 * Unit tests that need no database. They cover MitatoId string parsing, the password check, the
 * number and date parsing helpers with their error messages, and enum description lookup in both
 * directions.
 */
using System;
using System.ComponentModel;
using BrinoFen;
using BrinoFen.Check;
using Xunit;

namespace Tests
{
    public class MitatoIdTests
    {
        [Fact]
        public void ParsesCounterAndLpuInAndRejectsOtherForms()
        {
            // "1024-17" splits at the dash into Counter 1024 and LpuIn 17, and ToString rebuilds
            // the same text.
            MitatoId id = MitatoId.Parse("1024-17");
            Assert.Equal(1024L, id.Counter);
            Assert.Equal(17, id.LpuIn);
            Assert.Equal("1024-17", id.ToString());
            // Null input, a missing second part, a leading dash and a non-numeric counter all give
            // null instead of throwing.
            Assert.Null(MitatoId.Parse(null));
            Assert.Null(MitatoId.Parse("1024"));
            Assert.Null(MitatoId.Parse("-5-17"));
            Assert.Null(MitatoId.Parse("a-17"));
        }
    }

    public class ChecksTests
    {
        [Fact]
        public void PasswordComesFromAppSettings()
        {
            // The comparison is case-sensitive, so "Secret" fails, and null is rejected rather
            // than throwing.
            Assert.True(Checks.CheckPass("secret"));
            Assert.False(Checks.CheckPass("Secret"));
            Assert.False(Checks.CheckPass(null));
        }

        [Fact]
        public void ParsingErrorsBecomeTheirMessages()
        {
            Assert.Equal(42, Checks.GetInt("42"));
            // Parse failures surface as a plain Exception whose message says "parameter is not a
            // number", or "is not a date" for dates.
            Assert.Equal("Параметр не является числом", Assert.Throws<Exception>(() => Checks.GetInt("4x")).Message);
            Assert.Equal(new DateTime(2020, 2, 1), Checks.GetDate("2020-02-01"));
            Assert.Equal("Параметр не является датой", Assert.Throws<Exception>(() => Checks.GetDate("soon")).Message);
        }
    }

    public class EnumDescriptionTests
    {
        [Fact]
        public void DescriptionsAreUsedWhereGiven()
        {
            Assert.Equal("Ошибка бронирования талона", TroubleTicketType.AppointmentCreation.ToReadableString());
            // Site has no description, so its enum name is returned unchanged.
            Assert.Equal("Site", LocationType.Site.ToReadableString());
            Assert.Contains("Ошибка бронирования талона", Enum<TroubleTicketType>.ToReadableStrings());
            // The lookup goes from description text back to the enum value.
            Assert.Equal(TroubleTicketType.AppointmentCreation, Enum<TroubleTicketType>.GetValueFromDescription("Ошибка бронирования талона"));
            // Passing a non-enum type argument throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => Enum<DateTime>.ToReadableStrings());
        }
    }
}
