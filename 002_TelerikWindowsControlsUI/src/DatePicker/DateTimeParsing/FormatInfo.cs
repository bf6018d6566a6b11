/*
 * Works out where day, month and year sit in a culture's short date pattern, so a parser can map
 * the pieces of typed text to date fields. The constructor first splits the pattern on any run of
 * characters other than d, M and y. If that does not give exactly three parts covering all three
 * fields, it splits on the culture's date separator instead. DateSlots then maps Day, Month and
 * Year to positions 0 to 2, or is null when neither split works.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace Telerik.Windows.Controls.UI.DatePicker.DateTimeParsing
{
	internal class FormatInfo
	{
		DateTimeFormatInfo dateTimeFormatInfo;
		int shortYearCenturyEnd;
		string dateFormat;
		Dictionary<string, int> dateSlots;
		string[] dateParts;

		public FormatInfo(DateTimeFormatInfo dateTimeFormatInfo, int shortYearCenturyEnd)
		{
		    this.shortYearCenturyEnd = shortYearCenturyEnd;
			this.dateTimeFormatInfo = dateTimeFormatInfo;
			// For the pattern M/d/yyyy, the escaped pattern splits into M, d and yyyy, giving
			// Month 0, Day 1 and Year 2.
			this.dateFormat = WhitespacePreservingEscape(this.dateTimeFormatInfo.ShortDatePattern);
			this.dateParts = Regex.Split(this.dateFormat, "[^dMy]+");
			if (this.dateParts.Length == 3)
			{
				this.dateSlots = GetDateSlots(this.dateParts);
			}
			if (this.dateSlots == null)
			{
				string dateFormat = WhitespacePreservingEscape(dateTimeFormatInfo.ShortDatePattern);
				string dateSeparator = WhitespacePreservingEscape(dateTimeFormatInfo.DateSeparator);
				this.dateParts = Regex.Split(dateFormat, dateSeparator);
				this.dateSlots = GetDateSlots(this.dateParts);
			}
		}


		public Dictionary<string, int> DateSlots
		{
			get { return this.dateSlots; }
		}
		public void ReplaceDateSlots(Dictionary<string, int> newDateSlots)
		{
			this.dateSlots = newDateSlots;
		}

		static string WhitespacePreservingEscape(string input)
		{
			// Backslashes are doubled first so that the backslashes added for '/' and '.' are not
			// doubled again.
			input = input.Replace("\\", "\\\\");
			input = input.Replace("/", "\\/");
			input = input.Replace(".", "\\.");
			return input;
		}

		static Dictionary<string, int> GetDateSlots(string[] dateParts)
		{
			Dictionary<string, int> dateSlots = new Dictionary<string, int>();

			int position = 0;
			foreach (string item in dateParts)
			{
				// Month is tested before day and year, so a part holding several of the letters
				// counts once, as Month. A part holding none of them, such as an empty part, does
				// not advance position.
				if (item.IndexOf("M", StringComparison.CurrentCulture) != -1)
				{
					dateSlots["Month"] = position;
					position++;
					continue;
				}
				if (item.IndexOf("d", StringComparison.CurrentCulture) != -1)
				{
					dateSlots["Day"] = position;
					position++;
					continue;
				}
				if (item.IndexOf("y", StringComparison.CurrentCulture) != -1)
				{
					dateSlots["Year"] = position;
					position++;
					continue;
				}
			}
			// A repeated field overwrites its key, so fewer than three keys marks the pattern as
			// unusable.
			if (dateSlots.Keys.Count != 3)
			{
				return null;
			}
			return dateSlots;
		}

		public int ShortYearCenturyEnd
		{
			get { return this.shortYearCenturyEnd; }
		}
		public DateTimeFormatInfo DateTimeFormatInfo
		{
			get { return this.dateTimeFormatInfo; }
		}
	}
}
