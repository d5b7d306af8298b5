/*
 * Debugger-aware helpers. They break into the debugger or else throw when code reaches an
 * unsupported path, and they write console output only while a debugger is attached. Two builders
 * wrap a fixed sample contact into a full LDAP search response through ResponseHelper and
 * ServerMessage. Defining DEBUG here keeps calls to the conditional Break inside this file
 * compiled in every build.
 */
#define DEBUG
using System;
using System.Diagnostics;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.ClientApplications.Common;
using TcpServerLib.LDAP.ClientApplications.SearchUtils;
using TcpServerLib.LDAP.Constants;

namespace TcpServerLib.LDAP.Utilities
{
    /// <summary>
    /// Provides access to handy debugging methods.
    /// </summary>
    internal class Debugging
    {
        /// <summary>
        /// Only static members are used; the private constructor blocks instances.
        /// </summary>
        private Debugging() { }

        /// <summary>
        /// Inidicates whether a managed debugger is currently debugging the running process.
        /// </summary>
        public static bool On
        {
            // Because this reads Debugger.IsAttached on each access, attaching or detaching at run
            // time changes the result.
            get { return Debugger.IsAttached; }
        }

        /// <summary>
        /// Triggers a breakpoint (when debugging), only if debugging.
        /// </summary>
        [Conditional("DEBUG")]
        public static void Break()
        {
            // The banner is written and the break happens only when a debugger is attached;
            // otherwise the call does nothing. Calls to Break from other files are removed at
            // compile time unless DEBUG is defined there.
            if (Debugger.IsAttached)
            {
                ToOutputWindow("\r\n\r\n***************************************************************\r\nRUN-TIME ERROR OCCURRED.\r\n***************************************************************\r\n\r\n");
                Debugger.Break();
            }
        }

        /// <summary>
        /// Automatically displays a breakpoint or throws the exception.
        /// </summary>
        /// <param name="ex">Exception to throw. Can be null as long as debugger is attached.</param>
        public static void BreakOrThrow(Exception ex)
        {
            // With a debugger attached, this breaks and then returns normally, so the caller
            // carries on past the unsupported case.
            if (Debugger.IsAttached)
            {
                Debugging.Break();
            }
            else
            {
                if (ex != null)
                {
                    throw ex;
                }
                else
                {
                    // A null ex is replaced with a plain NotSupportedException, so an exception is
                    // always thrown when no debugger is attached.
                    throw new NotSupportedException();
                }
            }
        }

        public static void ToOutputWindow(byte[] bytes)
        {
        }

        public static void ToOutputWindow(object message)
        {
            // Without a debugger the message is dropped, and its ToString is never called.
            if (Debugger.IsAttached)
            {
                Console.WriteLine(message);
            }
        }

        /// <summary>
        /// Builds one ServerMessage holding two responses. The search entry (object name followed
        /// by the fixed attributes) is wrapped in an envelope with the request's message ID and
        /// responseAppID's tag, and closingResponse is then appended unchanged.
        /// </summary>
        public static ServerMessage BuildHardCodedCompleteResponse(Utf8String ObjectName, ClientMessage message, ApplicationIdentifier responseAppID, byte[] closingResponse)
        {
            byte[] response = Debugging.BuildHardCodedContentResponse();
            // The object name's bytes must come before the attribute list inside the entry's
            // content.
            response = ResponseHelper.BuildResponse(message, responseAppID, Bytes.Join(new byte[][] { ObjectName.AllBytes, response }));
            response = Bytes.Join(new byte[][] { response, closingResponse });
            return new ServerMessage(message.AppID, responseAppID, response);
        }

        /// <summary>
        /// Attribute names keep the mixed case written here, and each value becomes a one-element
        /// set. Values of " " and "" are still sent, unlike in ResultEntry, which drops " ".
        /// </summary>
        public static byte[] BuildHardCodedContentResponse()
        {
            LdapAttributeCollection attributes = new LdapAttributeCollection();
            attributes.Add(new LdapAttribute("cn", "Pat Sample"));
            attributes.Add(new LdapAttribute("displayName", "Pat Sample"));
            attributes.Add(new LdapAttribute("commonName", "Pat Sample"));
            attributes.Add(new LdapAttribute("mail", "pat@sample.example"));
            attributes.Add(new LdapAttribute("otherMailbox", " "));
            attributes.Add(new LdapAttribute("givenName", "Pat"));
            attributes.Add(new LdapAttribute("sn", "Sample"));
            attributes.Add(new LdapAttribute("surname", "Sample"));
            attributes.Add(new LdapAttribute("st", "AZ"));
            attributes.Add(new LdapAttribute("c", "US"));
            attributes.Add(new LdapAttribute("co", "United States"));
            attributes.Add(new LdapAttribute("organizationName", "Example Corp."));
            attributes.Add(new LdapAttribute("o", "Example Corp."));
            attributes.Add(new LdapAttribute("ou", "Development"));
            attributes.Add(new LdapAttribute("organizationalUnitName", "Development"));
            attributes.Add(new LdapAttribute("URL", "http://www.examplecorp.example"));
            attributes.Add(new LdapAttribute("homePhone", "N/A"));
            attributes.Add(new LdapAttribute("facsimileTelephoneNumber", "555-555-0101"));
            attributes.Add(new LdapAttribute("otherFacsimileTelephoneNumber", "000-000-0000"));
            attributes.Add(new LdapAttribute("officeFax", "000-000-0000"));
            attributes.Add(new LdapAttribute("mobile", "555-555-0102"));
            attributes.Add(new LdapAttribute("otherPager", "N/A"));
            attributes.Add(new LdapAttribute("OfficePager", "N/A"));
            attributes.Add(new LdapAttribute("pager", "N/A"));
            attributes.Add(new LdapAttribute("info", "None"));
            attributes.Add(new LdapAttribute("title", "Developer"));
            attributes.Add(new LdapAttribute("telephoneNumber", "555-555-0103"));
            attributes.Add(new LdapAttribute("l", "Sampletown"));
            attributes.Add(new LdapAttribute("homePostalAddress", "100 Example Ave"));
            attributes.Add(new LdapAttribute("postalAddress", "200 Sample Rd.$Ste 10"));
            attributes.Add(new LdapAttribute("streetAddress", "200 Sample Rd."));
            attributes.Add(new LdapAttribute("street", "200 Sample Rd."));
            attributes.Add(new LdapAttribute("department", "Development"));
            attributes.Add(new LdapAttribute("comment", "None"));
            attributes.Add(new LdapAttribute("postalCode", "00000"));
            attributes.Add(new LdapAttribute("physicalDeliveryOfficeName", "Example Corp."));
            attributes.Add(new LdapAttribute("initials", ""));
            attributes.Add(new LdapAttribute("ConferenceInformation", ""));
            attributes.Add(new LdapAttribute("userCertificate;binary", "N/A"));
            attributes.Add(new LdapAttribute("userSMIMECertificate;binary", "N/A"));
            attributes.Add(new LdapAttribute("labeledURI", "http://www.google.com"));
            attributes.Add(new LdapAttribute("Manager", "Chris Example"));
            attributes.Add(new LdapAttribute("Reports", "Dana Example"));
            attributes.Add(new LdapAttribute("IPPhone", "555-555-0104"));
            attributes.Add(new LdapAttribute("location", "smp"));
            attributes.Add(new LdapAttribute("psBirthday", "01/01/1970"));
            attributes.Add(new LdapAttribute("homeDrive", "C:\\Documents and Settings\\psample"));

            // The serialized collection is returned as is; the caller adds the object name and the
            // envelope.
            return attributes.GetBytes();
        }
    }
}
