/*
 * Static helpers that map a string to a boolean operator and fold a list of bools with it.
 */
using System;
using System.Security;

namespace TcpServerLib.LDAP.Utilities
{
	internal class Boolean
	{
		private Boolean()
		{
		}

		public enum Operator : int { And = 0, Or, Not }

		public static Operator ToBooleanOperator(string operatorValue, Operator defaultValue)
		{
			// IsDefined is case-sensitive, so "and" falls back to defaultValue even though Parse
			// ignores case.
			if (Enum.IsDefined(typeof(Operator), operatorValue))
				return (Operator)Enum.Parse(typeof(Operator), operatorValue, true);

			return defaultValue;
		}

		public static bool Evaluate(Operator operation, params bool[] values)
		{
			bool evaluation = false;
			bool first = true;
			foreach(bool value in values)
			{
				if (first)
				{
					first = false;
					evaluation = value;
				}
				else
				{
					switch (operation)
					{
						case Operator.And:
							evaluation &= value;
							break;
						case Operator.Or:
							evaluation |= value;
							break;
						// Not keeps the first value and ANDs the negation of each later one: (Not,
						// true, false) gives true. No values gives false.
						case Operator.Not:
							evaluation &= (!value);
							break;
					}
				}
			}
			return evaluation;
		}
	}
}
