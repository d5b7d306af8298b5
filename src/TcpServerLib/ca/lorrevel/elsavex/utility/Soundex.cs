/*
 * Computes a four-character phonetic code. The code keeps the input's first character
 * (uppercased), then adds digit codes for the later letters, skipping vowels and merging adjacent
 * equal codes, and is padded or cut to length four.
 */
using System;
using System.Text;

namespace ca.lorrevel.elsavex.utility
{
	internal class Soundex
	{
		private Soundex(){}

		public static string ToSoundexCode(string aString)
		{
			// Null input throws on ToUpperInvariant, and an empty string makes Substring(0,1)
			// throw ArgumentOutOfRangeException.
			string work = aString.ToUpperInvariant();
			StringBuilder output = new StringBuilder();
			int stringLength = work.Length;
			output.Append(work.Substring(0,1));
			// The first letter's code becomes the starting previous value, so in "Pfister" the F
			// (1, like P) is not appended.
			string previous = Transform(work.Substring(0,1));
			for ( int i=1; i<stringLength; i++ )
			{
				string nextChar = Transform(work.Substring(i,1));
				// Vowels ("A") are never appended but do replace previous, so a code repeated
				// after a vowel is written again. For example, "Robert" gives R, then B→1, R→6 and
				// T→3, which is R163.
				if ( !nextChar.Equals(previous) )
				{
					if ( !nextChar.Equals("A") )
					{
						if ( !nextChar.Equals("S") )
						{
							if (!nextChar.Equals(" "))
							{
								output.Append( nextChar );
							}
						}
					}
				}
				// H and W ("S") and other characters (" ") neither append nor reset previous, so
				// equal codes on either side of them merge into one.
				if ( !nextChar.Equals("S") && !nextChar.Equals(" ") )
				{
					previous = nextChar;
				}
			}
			// Padding before the cut means short results fill with zeros, so "Lee" gives L000.
			// Longer ones are cut after four characters.
			output.Append( "0000" );
			return output.ToString().Substring(0,4);
		}

		/// <summary>
		/// Takes one uppercase character and returns a digit "1"–"6", "A" for vowels and Y, "S" for
		/// H and W, or " " for anything else, including digits and non-Latin letters.
		/// </summary>
		private static string Transform( string aString )
		{
			string theReturn = " ";

            switch (aString)
            {
                case "A":
                case "E":
                case "I":
                case "O":
                case "U":
                case "Y":
                    theReturn = "A";
                    break;

                case "H":
                case "W":
                    theReturn = "S";
                    break;

                case "B":
                case "F":
                case "P":
                case "V":
                    theReturn = "1";
                    break;

                case "C":
                case "G":
                case "J":
                case "K":
                case "Q":
                case "S":
                case "X":
                case "Z":
                    theReturn = "2";
                    break;

                case "D":
                case "T":
                    theReturn = "3";
                    break;

                case "L":
                    theReturn = "4";
                    break;

                case "M":
                case "N":
                    theReturn = "5";
                    break;

                case "R":
                    theReturn = "6";
                    break;

                default:
                    theReturn = " ";
                    break;
            }

			return theReturn;
		}
		
	}
}
