/*
 * Exception type that carries only a message, for rejected user input.
 */
using System;

namespace RenbeRix.UserControls
{
	public class InvalidInputException : Exception
	{
		public InvalidInputException(string message) : base(message)
		{
		}
	}
}
