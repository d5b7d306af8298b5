using System;
using System.Collections;

namespace TcpServerLib.SMTP
{
  /// <summary>
  /// Parameter class
  /// Specifies a parameter name and a value
  /// </summary>
  public class Parameter
  {
    #region Private member variables
    
    string		name		= "";	// Name of parameter
    string		valueStr	= "";	// Value of parameter
    
    #endregion
    #region Constructors
    
    /// <summary>
    /// Create a new parameter
    /// </summary>
    /// <param name="name">Parameter name</param>
    /// <param name="valueStr">Parameter value</param>
    public Parameter(string name, string valueStr)
    {
      this.name		= name;
      this.valueStr	= valueStr;
    }

    #endregion
    #region Properties

    /// <summary>
    /// Parameter name
    /// </summary>
    public string Name
    {
      get { return name; }
    }

    /// <summary>
    /// Parameter value
    /// </summary>
    public string ValueStr
    {
      get { return valueStr; }
    }
    #endregion
  }
    
  /// <summary>
  /// Parses arguments to SMTP commands (MAIL, RCPT)
  /// into a series of Parameter structs
  /// </summary>
  public class ParameterParser
  {
    #region Public methods

    /// <summary>
    /// Parses a string with SMTP command arguments into a Parameter array
    /// </summary>
    /// <param name="argsText">Arguments text</param>
    /// <param name="parameterNamesArr">Allowed parameter names</param>
    /// <param name="parameterValueSeparatorsArr">Possible separators between parametername and value</param>
    /// <returns>Parameter struct array with created Parameters</returns>
    public static Parameter[] Parse(string argsText, string[] parameterNamesArr, string[] parameterValueSeparatorsArr)
    {
      int					charIdx;
      ArrayList		list = new ArrayList();
      string[]		partsArr = null;

      
      // Remove all double spaces
      while (argsText.IndexOf("  ") != -1)
        argsText = argsText.Replace("  ", " ");
      
      
      // Remove parameter value separators if there are parameter value separators specified
      //  so the parser can process the next part of this function
      foreach (string separator in parameterValueSeparatorsArr)
      {
        // For each separator occurrence, one space before and one after are removed. Example:
        // "SIZE = 100" becomes "SIZE=100" and stays one token when split on spaces. Double spaces
        // were collapsed first, so one removal per side is enough.
        for (charIdx = 0; argsText.IndexOf(separator, charIdx) > -1; charIdx++)
        {
          charIdx = argsText.IndexOf(separator, charIdx);
          if (charIdx > 1 && argsText.Substring(charIdx-1, 1) == " ")
          {
            argsText = argsText.Remove(charIdx-1, 1);
            // Step back so charIdx still points at the separator. The loop increment then moves
            // past it.
            charIdx--;
          }
          if (charIdx < argsText.Length - 1 && argsText.Substring(charIdx+1, 1) == " ")
            argsText = argsText.Remove(charIdx+1, 1);
        }
      }


      // Split the arguments text into parameter name/value pairs
      partsArr = argsText.Split(' ');

      // For each parameter name/value pair, find the actual name/value pair
      foreach (string part in partsArr)
      {
        // An unrecognised token becomes a parameter whose name is the whole token and whose value
        // is empty.
        string       paramName = part;
        string       paramValue = "";

        // Check to see if any known parameter names are at the start of this name/value pair
        foreach (string name in parameterNamesArr)
        {
          // If a recognized parameter name found..
          if (part.ToUpperInvariant().StartsWith(name))
          {
            // Names are matched against the upper-cased token, so entries in parameterNamesArr
            // must be upper case. The first match wins, so a name listed before a longer name it
            // prefixes hides that longer name. Example: name "SIZE" on "size=100" gives name
            // "SIZE" and value "=100".
            paramName = name;

            // If an extra parameter value is defined after the parameter name.
            // EXTRA NOTE: Checks if the length of the string is greater than the length of the parameter
            if (part.Length > name.Length)
              paramValue = part.Substring(name.Length);
            
            break;
          }
        }
  			
        // A leading or trailing space leaves an empty token, which is added as a parameter with an
        // empty name.
        list.Add(new Parameter(paramName, paramValue));
      }

      // Copy the created Parameter list into an array
      Parameter[] paramArr = new Parameter[list.Count];
      list.CopyTo(paramArr);
      
      return paramArr;
    }

		/// <summary>
		/// The whole line is lower-cased, so the address and parameter names come back lower case.
		/// The method returns false with an empty array when there is no "to:" or no address.
		/// </summary>
		public static bool ParseRecipientArguments(string argsLine, out Parameter[] args)
		{
			ArrayList		list = new ArrayList();
			string[]		literalParts, literalArgs;
			string			address;
			int				anglepos, rangepos;
			bool			gotTo = false;

			argsLine = argsLine.ToLowerInvariant();

			anglepos  = argsLine.IndexOf("to:");
			if (anglepos == -1)
			{
				args = new Parameter[0];
				return false;
			}
			// Everything up to and including the first "to:" is dropped.
			argsLine = argsLine.Substring(anglepos + 3);

			anglepos  = argsLine.IndexOf("<");
			rangepos  = argsLine.IndexOf(">");
			if (anglepos != -1)
			{
				if (rangepos > anglepos)
				{
					address = argsLine.Substring(anglepos + 1, rangepos - anglepos - 1).Trim();
					literalParts  = address.Split(' ');
					for (int i = 0; i < literalParts.Length; i++)
					{
						if (literalParts[i].IndexOf('@') > 0 || literalParts[i] == "postmaster")
						{
							list.Add(new Parameter("to", literalParts[i].Trim()));
							gotTo = true;
							break;
						}
					}
					argsLine = argsLine.Substring(rangepos + 1);
				}
				else
					argsLine = argsLine.Substring(anglepos + 1);
			}

			literalParts = argsLine.Split(' ');
			for(int i = 0; i < literalParts.Length; i++)
			{
				// Without a bracketed address, the first word containing '@' anywhere becomes the
				// address.
				if (! gotTo && literalParts[i].IndexOf('@') != -1)
				{
					list.Add(new Parameter("to", literalParts[i].Trim()));
					gotTo = true;
				}
				else if(literalParts[i].IndexOf('=') != -1)
				{
					literalArgs = literalParts[i].Split('=');
					// Only the text before the first and second separator is kept: "a=b=c" gives
					// name a, value b. Words with neither '=' nor ':' are dropped.
					list.Add(new Parameter(literalArgs[0].Trim(), literalArgs[1].Trim()));
				}
				else if(literalParts[i].IndexOf(':') != -1)
				{
					literalArgs = literalParts[i].Split(':');
					list.Add(new Parameter(literalArgs[0].Trim(), literalArgs[1].Trim()));
				}
			}

			if (! gotTo)
			{
				args = new Parameter[0];
				return false;
			}
			else
			{
				args = (Parameter[])list.ToArray(typeof(Parameter));
			}

			return true;
		}

    #endregion
  }
}
