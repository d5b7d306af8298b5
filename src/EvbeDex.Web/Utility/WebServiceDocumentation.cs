using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Services;
using EvbeDex.Common.Attributes;

namespace EvbeDex.Web.Utility
{
	/// <summary>
	/// Writes the HTML of the web services documentation page from the SOAP services of an assembly:
	/// every WebService class (except those marked WebServiceNoDocument), its WebMethods, their
	/// parameters and results, with the WSD / WebServiceDescription texts.
	/// </summary>
	public static class WebServiceDocumentation
	{
		/// <summary>
		/// One tab (a link to the service's .asmx under <paramref name="servicesUrl"/>) a service.
		/// </summary>
		public static string GenerateV2Tabs(Assembly assembly, string servicesUrl)
		{
			StringBuilder sb = new StringBuilder("<ul class=\"wsdTabs\">");
			foreach (Type service in GetServices(assembly))
				sb.AppendFormat("<li><a href=\"#{0}\">{0}</a> (<a href=\"{1}{0}.asmx\">asmx</a>)</li>", Encode(service.Name), Encode(servicesUrl));
			sb.Append("</ul>");
			return sb.ToString();
		}

		/// <summary>
		/// A section a service: its description, then each WebMethod with its parameters and result.
		/// </summary>
		public static string GenerateV2Documentation(Assembly assembly, string servicesUrl)
		{
			StringBuilder sb = new StringBuilder();
			foreach (Type service in GetServices(assembly))
			{
				WebServiceAttribute ws = (WebServiceAttribute)Attribute.GetCustomAttribute(service, typeof(WebServiceAttribute));
				sb.AppendFormat("<div class=\"wsdService\" id=\"{0}\"><h2><a href=\"{1}{0}.asmx\">{0}</a></h2>", Encode(service.Name), Encode(servicesUrl));
				if (ws != null && !string.IsNullOrEmpty(ws.Description))
					sb.AppendFormat("<p>{0}</p>", Encode(ws.Description));

				foreach (MethodInfo method in service.GetMethods(BindingFlags.Public | BindingFlags.Instance).OrderBy(m => m.Name))
				{
					WebMethodAttribute wm = (WebMethodAttribute)Attribute.GetCustomAttribute(method, typeof(WebMethodAttribute));
					if (wm == null)
						continue;
					sb.AppendFormat("<div class=\"wsdMethod\"><h3>{0}</h3>", Encode(method.Name));
					if (!string.IsNullOrEmpty(wm.Description))
						sb.AppendFormat("<p>{0}</p>", Encode(wm.Description));

					sb.Append("<table class=\"wsdInputs\"><tr><th>Input</th><th>Type</th><th>Description</th></tr>");
					foreach (ParameterInfo p in method.GetParameters())
					{
						WSDAttribute wsd = (WSDAttribute)Attribute.GetCustomAttribute(p, typeof(WSDAttribute));
						string description = wsd != null ? DescribeValues(wsd) : "";
						if (wsd is WSDOptionalAttribute)
							description = "(optional) " + description;
						sb.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>", Encode(p.Name), Encode(TypeName(p.ParameterType)), description);
					}
					foreach (WebMethodInputAttribute input in Attribute.GetCustomAttributes(method, typeof(WebMethodInputAttribute)))
						sb.AppendFormat("<tr><td>{0}</td><td></td><td>{1}</td></tr>", Encode(input.Name), Encode(input.Description));
					sb.Append("</table>");

					sb.AppendFormat("<p>Returns {0}</p>", Encode(TypeName(method.ReturnType)));
					AppendFields(sb, method.ReturnType, new HashSet<Type>());
					sb.Append("</div>");
				}
				sb.Append("</div>");
			}
			return sb.ToString();
		}

		private static IEnumerable<Type> GetServices(Assembly assembly)
		{
			return assembly.GetTypes()
				.Where(t => typeof(WebService).IsAssignableFrom(t) && !t.IsAbstract
					&& Attribute.IsDefined(t, typeof(WebServiceAttribute))
					&& !Attribute.IsDefined(t, typeof(WebServiceNoDocumentAttribute)))
				.OrderBy(t => t.Name);
		}

		/// <summary>
		/// The public fields and properties of a result class, and of the classes they hold.
		/// </summary>
		private static void AppendFields(StringBuilder sb, Type type, HashSet<Type> seen)
		{
			type = ElementType(type);
			if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(void) || type.Namespace == "System" || !seen.Add(type))
				return;

			List<MemberInfo> members = type.GetFields(BindingFlags.Public | BindingFlags.Instance).Cast<MemberInfo>()
				.Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance)).ToList();
			if (members.Count == 0)
				return;

			sb.AppendFormat("<table class=\"wsdOutputs\"><tr><th colspan=\"3\">{0}</th></tr>", Encode(type.Name));
			foreach (MemberInfo member in members)
			{
				Type memberType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
				WSDAttribute wsd = (WSDAttribute)Attribute.GetCustomAttribute(member, typeof(WSDAttribute));
				WebServiceDescriptionAttribute wsdesc = (WebServiceDescriptionAttribute)Attribute.GetCustomAttribute(member, typeof(WebServiceDescriptionAttribute));
				string description = wsd != null ? DescribeValues(wsd) : wsdesc != null ? Encode(wsdesc.Description) : "";
				sb.AppendFormat("<tr><td>{0}</td><td>{1}</td><td>{2}</td></tr>", Encode(member.Name), Encode(TypeName(memberType)), description);
			}
			sb.Append("</table>");

			foreach (MemberInfo member in members)
				AppendFields(sb, member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType, seen);
		}

		private static string DescribeValues(WSDAttribute wsd)
		{
			string text = Encode(wsd.Description);
			if (wsd.Values != null && wsd.Values.Length > 0)
				text += "<br/>Values: " + Encode(string.Join(", ", wsd.Values));
			return text;
		}

		private static Type ElementType(Type type)
		{
			if (type.IsArray)
				return type.GetElementType();
			if (type.IsGenericType)
				return type.GetGenericArguments().Last();
			return type;
		}

		private static string TypeName(Type type)
		{
			if (type.IsGenericType)
				return type.Name.Substring(0, type.Name.IndexOf('`')) + "<" + string.Join(", ", type.GetGenericArguments().Select(TypeName)) + ">";
			return type.Name;
		}

		private static string Encode(string text)
		{
			return HttpUtility.HtmlEncode(text ?? "");
		}
	}
}
