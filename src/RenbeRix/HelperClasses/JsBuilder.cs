using System;
using System.Text;

namespace RenbeRix.HelperClasses
{
	/// <summary>
	/// Summary description for JsBuilder.
	/// </summary>
	internal class JsBuilder
	{
		private JsBuilder()
		{
		}

		/// <summary>
		/// Wraps the function in a script tag with HTML comment markers. Parameters are joined with
		/// commas, and none gives "name()".
		/// </summary>
		public static string BuildFunction(string content, string name, params string[] parameters)
		{
			StringBuilder result = new StringBuilder();
			result.Append("<script language=\"javascript\">");
			result.Append("<!-- ");
			result.AppendFormat("function {0}", name);
			result.Append("(");
			for(int i = 0; i < parameters.Length; ++i)
			{
				result.Append(parameters[i]);
				if(i < parameters.Length - 1)
					result.Append(",");
			}
			result.Append(")");
			result.Append("{");
			result.Append(content);
			result.Append("}");
			result.Append("// -->");
			result.Append("</script>");

			return result.ToString();
		}

		/// <summary>
		/// Returns only a statement body that reads this.checked, so it belongs in a checkbox's
		/// inline event attribute. Both ids and idSubstring are lowered, so the match ignores case.
		/// </summary>
		public static string BuildScript_DataGridToggleCheckboxes_Inline(string idSubstring, string formID)
		{
			StringBuilder js = new StringBuilder();			

			js.AppendFormat("var elements = document.forms['{0}'].elements;",
				formID);
			js.Append("for(n = 0; n < elements.length; n++)");
			js.Append("{");
			js.AppendFormat("if(elements[n].type.toLowerCase() == 'checkbox' && elements[n].id.toLowerCase().indexOf('{0}') >= 0)",
				idSubstring.ToLower());
			js.Append("elements[n].checked = this.checked;");				
			js.Append("}");			

			return js.ToString();
		}
	}
}
