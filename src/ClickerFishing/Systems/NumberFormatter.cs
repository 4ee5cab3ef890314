/*
 * Turns decimal, float and long amounts into short display strings, and seconds into day, hour,
 * minute and second text. For values of 1000 or more, each FormatNumber overload takes the digits
 * of the whole part and uses GetImportantFigureCount to find how many lead the first group of
 * three. It appends the next two digits after a point, then adds the text Language.Get returns for
 * the key its GetSuffix overload picks from the shared suffixes table. Smaller values use standard
 * numeric formats instead, and FormatTimeLeft builds its text from a TimeSpan.
 */
using System.Text;
using UnityEngine;

namespace ClickerFishing.Systems
{
	public static class NumberFormatter
	{	
		/// <summary>
		/// Keys passed to Language.Get, indexed by thousands group: 0 for values below 1000, 1 for
		/// thousands, 2 for millions, and so on.
		/// </summary>
		private static string[] suffixes = { "Suffix_None", "Suffix_Thousand", "Suffix_Million", "Suffix_Billion", "Suffix_Trillion", "Suffix_Quadrillion", "Suffix_Quintillion", "Suffix_Sextillion", "Suffix_Septillion", "Suffix_Octillion", "Suffix_Nonillion" };
		
		public static string FormatNumber(decimal number)
		{
			string returnString = string.Empty;
			decimal num = decimal.Floor(number);
			// Only the whole part is counted, so 12345.67 gives 5 digits.
			int digits = num.ToString().Length;
			int imporantFigures = 0;

			// At or above 1000 the value is cut, not rounded. For example, 1234567.89 has 7 digits
			// and one leading figure, so firstPart is "1", secondPart is "23", and the million
			// suffix text follows.
			if (number >= 1000)
			{
				imporantFigures = GetImportantFigureCount(digits); // Get the amount of digits before decimal places.

				// With four or more digits, imporantFigures + 2 never passes the digit count, so
				// both parts come from the whole part and never reach the decimal separator.
				string firstPart = number.ToString().Substring(0, imporantFigures);
				string secondPart = number.ToString().Substring(imporantFigures, 2);
				string suffix = Language.Get(GetSuffix(number));

				returnString = firstPart + "." + secondPart + suffix;
			}
			else
			{
				// N0 rounds to a whole number.
				returnString = string.Format(number.ToString("N0"));
			}

			return returnString;
		}

		/// <summary>
		/// Maps a digit count to how many digits lead the first group of three, cycling through 1
		/// to 3: 4 gives 1, 5 gives 2, 6 gives 3 and 7 gives 1 again. A length of 1 gives 0.
		/// </summary>
		private static int GetImportantFigureCount(int length)
		{
			int returnValue = 0;
			int numberToBeReturned = 1;

			for (int i = 1; i < length; i++)
			{
				numberToBeReturned++;

				if (numberToBeReturned > 3)
				{
					numberToBeReturned = 1;
				}

				returnValue = numberToBeReturned;
			}

			return returnValue;
		}

		private static string GetSuffix(decimal number)
		{
			string returnValue = string.Empty;

			int suffixIndex = 0;
			decimal divider = 1000;

			// The largest values take a fixed index from these three checks instead of the loop.
			if (number >= 10000000000000000000000000000m)
			{
				suffixIndex = 9;
			}
			else if (number >= 1000000000000000000000000000m)
			{
				suffixIndex = 9;
			}
			else if (number >= 100000000000000000000000000m)
			{
				suffixIndex = 8;
			}
			else if (number >= divider)
			{
				// Each pass multiplies divider by 1000 and raises the index, so 1234 stops after
				// one pass at index 1 and 2,500,000 after two passes at index 2.
				while ((divider != decimal.MaxValue) && number >= divider) // Keep going until we get to the first number that doesn't satisfy it.
				{
					try
					{
						divider *= 1000;
					}
					catch (System.OverflowException e)
					{
						// On overflow the divider is pinned at decimal.MaxValue, so the loop ends
						// after this pass.
						Debug.LogWarning("NumberFormatter: " + e.Message);
						divider = decimal.MaxValue;
					}
					suffixIndex++;
				}
			}

			returnValue = suffixes[suffixIndex];

			return returnValue;
		}

		/// <summary>
		/// Same layout as the decimal version; the digits are read from the whole part written out
		/// in full, never in exponent form.
		/// </summary>
		public static string FormatNumber(float number)
		{
			string returnString = string.Empty;
			// For 1.5e9 this gives "1500000000", which has 10 digits and one leading figure, so
			// the result is "1.50" followed by the billion suffix text.
			string whole = Mathf.Floor(number).ToString("F0");
			int digits = whole.Length;
			int imporantFigures = 0;

			if (number >= 1000)
			{
				imporantFigures = GetImportantFigureCount(digits); // Get the amount of digits before decimal places.

				string firstPart = whole.Substring(0, imporantFigures);
				string secondPart = whole.Substring(imporantFigures, 2);
				string suffix = Language.Get(GetSuffix(number));

				returnString = firstPart + "." + secondPart + suffix;
			}
			else
			{
				// Below 1000 one decimal place is kept, so 12.34 shows as "12.3".
				returnString = string.Format(number.ToString("N1"));
			}

			return returnString;
		}

		private static string GetSuffix(float number)
		{
			string returnValue = string.Empty;

			int suffixIndex = 0;
			// Counts the same way as the decimal loop, but with no cap and no fixed thresholds.
			float divider = 1000;

			if (number >= divider)
			{
				while (number >= divider)
				{
					divider *= 1000;
					suffixIndex++;
				}
			}
			else
			{
				// Do nothing, suffix index is already set to 0.
			}

			returnValue = suffixes[suffixIndex];

			return returnValue;
		}

		public static string FormatNumber(long number)
		{
			string returnString = string.Empty;
			// A long has no fraction, so the string length is the digit count.
			int digits = number.ToString().Length;
			int imporantFigures = 0;

			if (number >= 1000)
			{
				imporantFigures = GetImportantFigureCount(digits); // Get the amount of digits before decimal places.

				string firstPart = number.ToString().Substring(0, imporantFigures);
				string secondPart = number.ToString().Substring(imporantFigures, 2);
				string suffix = Language.Get(GetSuffix(number));

				returnString = firstPart + "." + secondPart + suffix;
			}
			else
			{
				returnString = string.Format(number.ToString("N0"));
			}

			return returnString;
		}

		private static string GetSuffix(long number)
		{
			string returnValue = string.Empty;

			int suffixIndex = 0;
			// For 10^18 the loop reaches index 6, Suffix_Quintillion, then stops on the capped
			// divider.
			long divider = 1000;
			
			if (number >= divider)
			{
				// Past 10^18 the next divider would overflow, so it stops at long's maximum.
				while (divider != long.MaxValue && number >= divider)
				{
					divider = divider > long.MaxValue / 1000 ? long.MaxValue : divider * 1000;
					suffixIndex++;
				}
			}
			else
			{
				// Do nothing, suffix index is already set to 0.
			}

			returnValue = suffixes[suffixIndex];

			return returnValue;
		}

		public static string FormatTimeLeft(float secondsLeft, int digits = 3)
		{
			// secondsLeft is truncated to whole seconds.
			System.TimeSpan t = new System.TimeSpan(0, 0, (int)secondsLeft);
			int days = t.Days;
			int hours = t.Hours;
			int minutes = t.Minutes;
			int seconds = t.Seconds;

			// Units are written largest first. Each unit written uses up one of digits, and zero
			// units are skipped without using one. With 90061 seconds and digits 3, days, hours
			// and minutes are shown as 1 each and the 1 second is dropped.
			if (days > 0 || hours > 0 || minutes > 0 || seconds > 0)
			{
				StringBuilder sb = new StringBuilder();
				if (days > 0)
				{
					sb.Append(days);
					sb.Append(Language.Get("Suffix_Day") + " ");
					digits--;
				}
				if (hours > 0 && digits > 0)
				{
					sb.Append(hours);
					sb.Append(Language.Get("Suffix_Hour") + " ");
					digits--;
				}
				if (minutes > 0 && digits > 0)
				{
					sb.Append(minutes);
					sb.Append(Language.Get("Suffix_Minute") + " ");
					digits--;
				}
				if (seconds > 0 && digits > 0)
				{
					sb.Append(seconds);
					sb.Append(Language.Get("Suffix_Second") + " ");
				}
				// Removes the space after the last unit.
				sb.Length--;
				return sb.ToString();
			}
			else
			{
				// Times under one second, including negative ones, show as a dash.
				return "-";
			}
		}
	}
}
