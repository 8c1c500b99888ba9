/*
 * Turns file names into comparison keys and spells out runs of digits as English words. Normalized
 * lowercases the text, maps accented Latin letters to plain ones through two parallel tables,
 * keeps only ASCII letters and digits, and cuts the result to 200 characters.
 * ConvertNumbersToWords finds each digit run and passes it to ConvertNumberToWord. That method
 * splits the run into groups of three from the right and has ConvertThreeNumbers and
 * NumberToTextWord word each group before adding billion, million or thousand. IsAlphabetic and
 * IsNumeric decide what counts as a letter or a digit on both paths.
 */
using System;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace DupeTrooper
{
	public static class StringHelpers
	{
		/// <summary>
		/// The two tables are parallel and 55 characters each: a character found in accentedChars
		/// is replaced by the one at the same index in nonAccentedChars, so an entry added to one
		/// must go at the same place in the other.
		/// </summary>
		const string accentedChars	= "ÀÁÂÃÄÅàáâãäåÇçÈÉÊËèéêëÌÍÎÏìíîïÒÓÔÕÖØòóôõöøÑñÙÚÛÜùúûüÝÿý";
		const string nonAccentedChars	= "AAAAAAaaaaaaCcEEEEeeeeIIIIiiiiOOOOOOooooooNnUUUUuuuuYyy";

		public static string RemoveAccents( this string original )
		{
			string temp = "";
			foreach( char ch in original )
			{
				if( accentedChars.Contains( ch ) )
				{
					temp += nonAccentedChars[ accentedChars.IndexOf( ch ) ];
				}
				else
				{
					temp += ch;
				}
			}
			return temp;
		}

		public static string ConvertNumbersToWords( this string original )
		{
			var target = new StringBuilder();
			var isNumber = false;
			var workingNumber = String.Empty;

			// Digits are gathered into workingNumber while isNumber is true and worded when the
			// first non-digit, non-comma character arrives, so "a12b" sends "12" to
			// ConvertNumberToWord and keeps the a and b around its words.
			foreach( char c in original )
			{
				if( isNumber == false )
				{
					if( c.IsNumeric() )
					{
						workingNumber = c.ToString();
						isNumber = true;
					}
					else
					{
						target.Append( c );
					}
				}
				else
				{
					if( c.IsNumeric() )
					{
						workingNumber += c.ToString();
					}
					else
					{
						// A comma inside a digit run is dropped and the run continues, so "1,000"
						// is worded as 1000; a comma outside a run is copied like any other
						// character.
						if( c == ',' )
						{
							continue;
						}
						isNumber = false;
						target.Append( ConvertNumberToWord( workingNumber ) );
						target.Append( c );
						workingNumber = String.Empty;
					}
				}
			}

			// A run that reaches the end of the text has no following character to flush it, so it
			// is worded here.
			if( isNumber )
			{
				target.Append( ConvertNumberToWord( workingNumber ) );
			}

			return target.ToString();
		}

		/// <summary>
		/// Converts a number into its word representation.
		/// </summary>
		/// <param name="number">The number to convert to a word.</param>
		/// <returns>The number as a word.</returns>
		public static string ConvertNumberToWord( string number )
		{
			var returnNumber = new StringBuilder();

			// If our number starts with a 0, we need to be able to say the zeros
			for( var i = 0; i < number.Length; i++ )
			{
				if( number[ i ] == '0' )
				{
					returnNumber.Append( number[ i ].NumberToTextWord() );
				}
				else
				{
					number = number.Substring( i, number.Length - i );
					break;
				}
			}

			// If we're working with a number greater than 999,999,999,999 we need to do some clever things
			if( number.Length > 12 )
			{
				foreach( var character in number )
				{
					returnNumber.Append( ConvertNumberToWord( character.ToString() ) );
				}
			}
			else
			{
				// Each group is cut from the right end: for length n the billions group starts at
				// max(n-12,0) and takes min(3,n-9) characters, and the lower groups follow the
				// same pattern. For "1234567" this gives "1" with million, "234" with thousand and
				// "567" alone.
				if( number.Length > 9 )
				{
					var numberWord = ConvertThreeNumbers( number.Substring( number.Length - 12 > 0 ? number.Length - 12 : 0, Math.Min( 3, number.Length - 9 ) ), number.Length );

					// A group of all zeros words as empty, so "1000000" gets no thousand suffix.
					if( numberWord != String.Empty )
					{
						returnNumber.Append( numberWord + " billion" );
					}
				}
				if( number.Length > 6 )
				{
					var numberWord = ConvertThreeNumbers( number.Substring( number.Length > 9 ? number.Length - 9 : 0, Math.Min( 3, number.Length - 6 ) ), number.Length );

					if( numberWord != String.Empty )
					{
						returnNumber.Append( numberWord + " million" );
					}
				}
				if( number.Length > 3 )
				{
					var numberWord = ConvertThreeNumbers( number.Substring( number.Length - 6 > 0 ? number.Length - 6 : 0, Math.Min( 3, number.Length - 3 ) ), number.Length );

					if( numberWord != String.Empty )
					{
						returnNumber.Append( numberWord + " thousand" );
					}
				}

				if( number.Length > 0 )
				{
					var numberWord = ConvertThreeNumbers( number.Substring( number.Length > 3 ? number.Length - 3 : 0, Math.Min( 3, number.Length ) ), number.Length );

					if( numberWord != String.Empty )
					{
						returnNumber.Append( numberWord );
					}
				}
			}

			return returnNumber.ToString();
		}

		/// <summary>
		/// Converts a 3 number group into its word representation.
		/// </summary>
		/// <param name="number">The number to convert to a word.</param>
		/// <returns>The number as a word.</returns>
		private static string ConvertThreeNumbers( string number, int length )
		{
			// First thing's first, if we're dealing with a three digit number, we need to
			// return a hundred
			var returnNumber = new StringBuilder();
			if( number.Length == 3 )
			{
				if( number[ 0 ] != '0' )
				{
					returnNumber.Append( number[ 0 ].NumberToTextWord() + " hundred" );
				}
			}

			// A one-digit group has no tens digit, so tensNumber stays '0' and only the ones digit
			// is worded; for two or three digits it is the second-to-last character.
			var tensNumber = '0';
			if( number.Length >= 2 )
			{
				tensNumber = number.Substring( number.Length - 2 > 0 ? number.Length - 2 : 0, 1 )[ 0 ];
			}
			var onesNumber = number[ number.Length - 1 ];

			switch( tensNumber )
			{
				case '1': // 1 prefix on the second number means our final number is between 10-19
					switch( onesNumber )
					{
						case '0': // 10
							returnNumber.Append( " ten" );
							break;
						case '1': // 11
							returnNumber.Append( " eleven" );
							break;
						case '2': // 12
							returnNumber.Append( " twelve" );
							break;
						case '3': // 13
							returnNumber.Append( " thirteen" );
							break;
						case '4': // 14
							returnNumber.Append( " fourteen" );
							break;
						case '5': // 15
							returnNumber.Append( " fifteen" );
							break;
						case '6': // 16
							returnNumber.Append( " sixteen" );
							break;
						case '7': // 17
							returnNumber.Append( " seventeen" );
							break;
						case '8': // 18
							returnNumber.Append( " eighteen" );
							break;
						case '9': // 19
							returnNumber.Append( " nineteen" );
							break;
						default:
							throw new Exception( "Number not one value between 0 and 9" );
					}
					break;
				case '2': // 2 prefix on the second number means our final number is between 20-29
					returnNumber.Append( " twenty" );
					break;
				case '3': // 3 prefix on the second number means our final number is between 30-39
					returnNumber.Append( " thirty" );
					break;
				case '4': // 4 prefix on the second number means our final number is between 40-49
					returnNumber.Append( " forty" );
					break;
				case '5': // 5 prefix on the second number means our final number is between 50-59
					returnNumber.Append( " fifty" );
					break;
				case '6': // 6 prefix on the second number means our final number is between 60-69
					returnNumber.Append( " sixty" );
					break;
				case '7': // 7 prefix on the second number means our final number is between 70-79
					returnNumber.Append( " seventy" );
					break;
				case '8': // 8 prefix on the second number means our final number is between 80-89
					returnNumber.Append( " eighty" );
					break;
				case '9': // 9 prefix on the second number means our final number is between 90-99
					returnNumber.Append( " ninety" );
					break;
				case '0': // 0 prefix on the second number means our final number is between 0-9
					break;
				default:
					throw new Exception( "Number not one value between 0 and 9" );
			}

			// Teens are already worded whole in the '1' case, and a zero ones digit adds nothing,
			// so the ones word is appended only otherwise; "45" gives forty, then five.
			if( tensNumber != '1' && onesNumber != '0' )
			{
				returnNumber.Append( onesNumber.NumberToTextWord() );
			}

			return returnNumber.ToString();
		}

		/// <summary>
		/// Converts a char value for 0-9 to their equivalent textual word.
		/// </summary>
		/// <param name="digit">The single digit to convert from 0-9.</param>
		/// <returns>The textual word for that number.</returns>
		private static string NumberToTextWord( this char digit )
		{
			switch( digit )
			{
				case '0':
					return "";
				case '1':
					return "one";
				case '2':
					return "two";
				case '3':
					return "three";
				case '4':
					return "four";
				case '5':
					return "five";
				case '6':
					return "six";
				case '7':
					return "seven";
				case '8':
					return "eight";
				case '9':
					return "nine";
				default:
					throw new Exception( "Number not one value between 0 and 9" );
			}
		}

		public static string Normalized( this string original )
		{
			var cleanName = "";
			var lastWasWhitespace = false;
			// Lowercasing and accent removal run before the filter, so É becomes e and is kept
			// instead of being dropped as non-ASCII.
			foreach( char ch in original.ToLower().RemoveAccents() )
			{
				// Spaces, punctuation and letters missing from the accent table are all removed,
				// so "Café Noir!" becomes "cafenoir".
				if( !ch.IsAlphaNumeric() )
				{
					if( lastWasWhitespace )
					{
						lastWasWhitespace = false;
					}
					continue;
				}

				cleanName += ch;
				lastWasWhitespace = true;
			}

			cleanName = cleanName.Trim();
			// Names that share their first 200 kept characters end up with the same key.
			if( cleanName.Length > 200 )
			{
				cleanName = cleanName.Substring( 0, 200 );
			}
			return cleanName;
		}

		public static bool IsAlphabetic( this char charToCheck )
		{
			// The pattern matches any character outside ASCII a-z and A-Z, so the negated result
			// is true only for those letters; a new Regex is built on every call.
			var regex = new Regex( "[^a-zA-Z]" );
			return !regex.IsMatch( charToCheck.ToString() );
		}

		public static bool IsNumeric( this char charToCheck )
		{
			// Only ASCII 0-9 count as digits, so every character reaching the word converters
			// falls within the cases their switches handle.
			var regex = new Regex( "[^0-9]" );
			return !regex.IsMatch( charToCheck.ToString() );
		}

		public static bool IsAlphaNumeric( this char charToCheck )
		{
			if( charToCheck.IsAlphabetic() || charToCheck.IsNumeric() )
			{
				return true;
			}

			return false;
		}
	}
}
