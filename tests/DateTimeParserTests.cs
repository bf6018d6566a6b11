/*
 * Checks the date picker's text parser, which is reached only through reflection on the UI
 * assembly, including its non-public constructors. Parse wraps a DateTimeFormatInfo in the
 * parser's FormatInfo, parses the text, then evaluates the result against the fixed Now, so any
 * field the text leaves out comes from Now. The two format infos differ in slot order, month first
 * or day first, and in whether the time separator equals the date separator. Every rejected text
 * must surface as the parser's own DateParseException.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Xunit;

namespace Controls.Tests
{
    public class DateTimeParserTests
    {
        // A Saturday; the invariant names below start the week on Sunday.
        private static readonly DateTime Now = new DateTime(2009, 1, 31, 10, 20, 30);

        // English names, "/" and ":" separators, AM/PM designators.
        private static readonly DateTimeFormatInfo Us = new DateTimeFormatInfo { ShortDatePattern = "M/d/yyyy" };

        // As in fi-FI, the time separator equals the date separator.
        private static readonly DateTimeFormatInfo Fi = new DateTimeFormatInfo { ShortDatePattern = "d.M.yyyy", DateSeparator = ".", TimeSeparator = "." };

        // Mono aborts when test code touches the UI part's internals (it cannot load the WPF
        // assembly attribute that part carries), so the parser is reached by reflection.
        private static readonly Assembly Ui = Assembly.Load("Telerik.Windows.Controls.UI");

        /// <summary>
        /// The lookup is by full type name; a wrong name returns null, and the Activator call that
        /// receives it then throws.
        /// </summary>
        private static Type Parsing(string name)
        {
            return Ui.GetType("Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing." + name);
        }

        /// <summary>
        /// GetMethod searches public members by name alone, so an overloaded method name would make
        /// it throw AmbiguousMatchException.
        /// </summary>
        private static object Call(object target, string method, params object[] args)
        {
            try
            {
                return target.GetType().GetMethod(method).Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Invoke wraps whatever the called method throws, so the inner exception is
                // rethrown with its own stack, letting Assert.Throws match the exact type; the
                // bare throw below it is never reached and only closes that path.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        // As RadDatePicker does: new DateTimeParser(false, formatInfo).Parse(text).Evaluate(now, formatInfo).
        private static DateTime Parse(string text, DateTimeFormatInfo info)
        {
            BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            // The flags let non-public constructors be found; FormatInfo receives the culture data
            // and 2029, and DateTimeParser receives false and that FormatInfo.
            object formatInfo = Activator.CreateInstance(Parsing("FormatInfo"), flags, null, new object[] { info, 2029 }, null);
            object parser = Activator.CreateInstance(Parsing("DateTimeParser"), flags, null, new object[] { false, formatInfo }, null);
            // Evaluate receives Now and the same FormatInfo used for parsing.
            return (DateTime)Call(Call(parser, "Parse", text), "Evaluate", Now, formatInfo);
        }

        [Fact]
        public void FullDateFollowsTheCultureSlotOrder()
        {
            // Full dates fill every date field, leaving only the time from Now; the last two cases
            // expect 29 to be read as 2029 and 30 as 1930.
            Assert.Equal(new DateTime(2009, 3, 12, 10, 20, 30), Parse("3/12/2009", Us));
            Assert.Equal(new DateTime(2009, 3, 12, 10, 20, 30), Parse("12.3.2009", Fi));
            Assert.Equal(new DateTime(2029, 3, 12, 10, 20, 30), Parse("3/12/29", Us));
            Assert.Equal(new DateTime(1930, 3, 12, 10, 20, 30), Parse("3/12/30", Us));
        }

        [Fact]
        public void MonthNameGivesTheMonthWhereverItStands()
        {
            Assert.Equal(new DateTime(2009, 3, 12, 10, 20, 30), Parse("Tue 12 March 2009", Us));
        }

        [Fact]
        public void PairFillsTwoFieldsAndKeepsTheThird()
        {
            // Two fields keep the third from Now: 3/12 takes Now's year, 45 cannot be a day so it
            // becomes the year 1945 with Now's day 31, and feb 2010 keeps Now's day 31, which is
            // cut to February's last day, 28.
            Assert.Equal(new DateTime(2009, 3, 12, 10, 20, 30), Parse("3/12", Us));
            Assert.Equal(new DateTime(1945, 3, 31, 10, 20, 30), Parse("3/45", Us));
            Assert.Equal(new DateTime(2010, 2, 28, 10, 20, 30), Parse("feb 2010", Us));
        }

        [Fact]
        public void SingleTokenIsDayYearMonthOrWeekday()
        {
            // A lone 15 is a day, four digits are a year, april keeps Now's day 31 cut to 30, and
            // mon picks the Monday of the Sunday-based week holding Now, five days earlier.
            Assert.Equal(new DateTime(2009, 1, 15, 10, 20, 30), Parse("15", Us));
            Assert.Equal(new DateTime(2010, 1, 31, 10, 20, 30), Parse("2010", Us));
            Assert.Equal(new DateTime(2009, 4, 30, 10, 20, 30), Parse("april", Us));
            Assert.Equal(new DateTime(2009, 1, 26, 10, 20, 30), Parse("mon", Us));
        }

        [Fact]
        public void NoSeparatorDateIsSplitBySlots()
        {
            // Digits without separators split by slot order: 03 12 2009 as month, day, year for
            // Us, and 12 03 09 as day, month, two-digit year for Fi.
            Assert.Equal(new DateTime(2009, 3, 12, 10, 20, 30), Parse("03122009", Us));
            Assert.Equal(new DateTime(2009, 3, 12, 10, 20, 30), Parse("120309", Fi));
        }

        [Fact]
        public void TimeSetsTheTimeOfDay()
        {
            // A time replaces Now's time and zeroes the unstated seconds: pm adds 12 to the hour
            // 9, Fi reads 9.30 as a time although it shares the date separator, a time alone keeps
            // Now's date, and 930pm splits into 9 and 30.
            Assert.Equal(new DateTime(2009, 3, 12, 21, 30, 0), Parse("3/12/2009 9:30 pm", Us));
            Assert.Equal(new DateTime(2009, 3, 12, 9, 30, 0), Parse("12.3.2009 9.30", Fi));
            Assert.Equal(new DateTime(2009, 1, 31, 14, 20, 0), Parse("14:20", Us));
            Assert.Equal(new DateTime(2009, 1, 31, 21, 30, 0), Parse("930pm", Us));
        }

        [Fact]
        public void TextThatIsNoDateThrowsDateParseException()
        {
            // Rejected in turn: four date fields, a day past February's end, a lone designator, an
            // hour of 25, empty text and a word that is no name.
            Assert.Throws(Parsing("DateParseException"), () => Parse("1/2/3/4", Us));
            Assert.Throws(Parsing("DateParseException"), () => Parse("2/30/2009", Us));
            Assert.Throws(Parsing("DateParseException"), () => Parse("pm", Us));
            Assert.Throws(Parsing("DateParseException"), () => Parse("25:00", Us));
            Assert.Throws(Parsing("DateParseException"), () => Parse("", Us));
            Assert.Throws(Parsing("DateParseException"), () => Parse("abc", Us));
        }
    }
}
