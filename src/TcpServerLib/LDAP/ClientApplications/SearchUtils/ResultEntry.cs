/*
 * Turns one contact into an LDAP search result entry. Each requested attribute name is matched
 * case-insensitively against a fixed alias table that picks a contact field. Each match becomes an
 * LdapAttribute in a collection, and the serialized collection becomes this BasicType's content.
 * The full address and its domain part are also kept for callers.
 */
using System;
using System.Text;
using TcpServerLib.LDAP.BER;
using TcpServerLib.LDAP.Utilities;

using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;

namespace TcpServerLib.LDAP.ClientApplications.SearchUtils
{
    internal class ResultEntry : BasicType
    {
        /// <summary>
        /// _domain holds whatever Parser.StripDomain returns for the address and is exposed through
        /// Domain.
        /// </summary>
        private string _email;
        private string _domain;

        public ResultEntry(ContactInfo contactInfo, AttributeList attributes)
        {
            // The user part of the address serves as the value for cn, commonname and uid.
            string userName = Parser.StripUserName(contactInfo.EmailAddress);
            _domain = Parser.StripDomain(contactInfo.EmailAddress);
            _email = contactInfo.EmailAddress;

            LdapAttributeCollection ldapAttributes = new LdapAttributeCollection();

            string reply;
            foreach (Utf8String att in attributes)
            {
                // A single space marks "no value": any attribute whose reply is still " " after
                // the switch is left out of the entry.
                reply = " ";

                // The name is lowercased with the invariant culture, so "Mail", "MAIL" and "mail"
                // all reach the same case, and a label only matches if it is written in lowercase.
                switch (att.Value.ToLowerInvariant())
                {
                    // Several aliases share one field. For example, "sn", "surname", "lastname"
                    // and "familyname" all return LastName, and "mobile", "mobilephone", "cell"
                    // and "cellphone" all return MobilePhone.
                    case "mail": reply = contactInfo.EmailAddress;
                        break;
                    case "othermailbox": reply = contactInfo.EmailAddress;
                        break;
                    case "cn": reply = userName;
                        break;
                    case "commonname": reply = userName;
                        break;
                    case "displayname": reply = contactInfo.Name.DisplayAs;
                        break;
                    case "display-name": reply = contactInfo.Name.DisplayAs;
                        break;
                    case "dn": reply = contactInfo.Name.DisplayAs;
                        break;
                    case "sn": reply = contactInfo.Name.LastName;
                        break;
                    case "surname": reply = contactInfo.Name.LastName;
                        break;
                    case "lastname": reply = contactInfo.Name.LastName;
                        break;
                    case "familyname": reply = contactInfo.Name.LastName;
                        break;
                    case "givenname": reply = contactInfo.Name.FirstName;
                        break;
                    case "firstname": reply = contactInfo.Name.FirstName;
                        break;
                    case "initials": reply = contactInfo.Name.MiddleName;
                        break;
                    case "middlename": reply = contactInfo.Name.MiddleName;
                        break;
                    case "middleinitials": reply = contactInfo.Name.MiddleName;
                        break;
                    case "homephone": reply = contactInfo.HomePhone;
                        break;
                    case "mobile": reply = contactInfo.MobilePhone;
                        break;
                    case "mobilephone": reply = contactInfo.MobilePhone;
                        break;
                    case "cell": reply = contactInfo.MobilePhone;
                        break;
                    case "cellphone": reply = contactInfo.MobilePhone;
                        break;
                    case "businessphone": reply=contactInfo.WorkPhone;
                        break;
                    case "telephonenumber": reply=contactInfo.WorkPhone;
                        break;
                    case "pager": reply=contactInfo.BusinessPager;
                        break;
                    case "officepager": reply=contactInfo.BusinessPager;
                        break;
                    case "otherpager": reply=contactInfo.BusinessPager;
                        break;
                    case "url": reply=contactInfo.CompanyUrl;
                        break;
                    case "homepage": reply=contactInfo.PersonalWebSite;
                        break;
                    case "homeurl": reply=contactInfo.PersonalWebSite;
                        break;
                    case "wwwhomepage": reply=contactInfo.PersonalWebSite;
                        break;
                    case "title": reply=contactInfo.BusinessTitle;
                        break;
                    case "organizationname": reply=contactInfo.CompanyName;
                        break;
                    case "o": reply=contactInfo.CompanyName;
                        break;
                    case "company": reply=contactInfo.CompanyName;
                        break;
                    case "physicaldeliveryofficename": reply = contactInfo.CompanyOffice;
                        break;
                    case "ou": reply=contactInfo.CompanyDepartment;
                        break;
                    case "organizationalunitname": reply=contactInfo.CompanyDepartment;
                        break;
                    case "department": reply=contactInfo.CompanyDepartment;
                        break;
                    case "homepostaladdress":
                        // CRLF pairs become "$", so "1 Main St\r\nTown" is sent as "1 Main
                        // St$Town". A lone "\n" is not replaced.
                        reply=contactInfo.HomeAddress.Replace("\r\n","$");
                        break;
                    case "streetaddress": reply="streetaddress";
                        break;
                    case "street": reply = "street";
                        break;
                    case "postaladdress":
                        // The business address uses the same CRLF-to-"$" conversion as the home
                        // address.
                        reply=contactInfo.CompanyAddress.Replace("\r\n","$");
                        break;
                    case "st": reply=contactInfo.CompanyState;
                        break;
                    case "co": reply=contactInfo.CompanyCountry;
                        break;
                    case "c": reply=contactInfo.CompanyCountry;
                        break;
                    case "labeleduri": reply=contactInfo.PersonalWebSite;
                        break;
                    case "l": reply=contactInfo.CompanyCity;
                        break;
                    case "postalcode": reply=contactInfo.CompanyPostalCode;
                        break;
                    case "facsimiletelephonenumber": reply=contactInfo.CompanyFax;
                        break;
                    case "otherfacsimiletelephonenumber": reply = contactInfo.PersonalFax;
                        break;
                    case "officefax": reply=contactInfo.CompanyFax;
                        break;
                    case "info": reply=contactInfo.AdditionalInfo;
                        break;
                    case "ipphone": reply = contactInfo.BusinessIpPhone;
                        break;   /* IP Phone */
                    case "uid": reply = userName;
                        break;
                    // Names from here down to the default are recognised but have no source field.
                    // Their reply stays " ", so they are dropped without the debug output that the
                    // default case writes.
                    case "objectclass":
                        break;
                    case "defaultnamingcontext":
                        break;
                    case "manager":
                        break;
                    case "reports":
                        break;
                    case "directReports":
                        break;
                    case "comment":
                        break;
                    case "description":
                        break;
                    case "locality":
                        break;
                    case "conferenceinformation":
                        break;
                    case "usercertificate;binary":
                        break;
                    case "usersmimecertificate;binary":
                        break;
                    case "roleoccupant":
                        break;
                    case "legacyexchangedn":
                        break;
                    case "mailnickname":
                        break;
                    case "secretary":
                        break;
                    case "telephone-office2":
                        break;
                    case "telephone-assistant":
                        break;
                    case "textencodedoraddress":
                        break;
                    case "proxyaddresses":
                        break;
                    case "msexchhomeservername":
                        break;
                    case "user-cert;binary":
                        break;    /* public key */


                    // An unrecognised name is written to the console when a debugger is attached,
                    // and its reply stays " ", so it is omitted.
                    default: Debugging.ToOutputWindow("LDAP Attribute received: " + att.Value);
                        break;

                }

                // An exception while building one attribute is swallowed, so only that attribute
                // is lost and the rest of the entry is still built.
                try
                {
                    // A field whose value is exactly " " looks like the marker and is omitted. An
                    // empty string differs from " ", so it is kept and sent as an empty value.
                    if (reply!=" " || reply.Length == 0) { ldapAttributes.Add(new LdapAttribute(att.Value, reply)); }
                }
                catch (Exception)
                {
                }

            }

            // The one-argument BuildBasicType overload is used here, so no type or encoding is
            // passed for the entry's content.
            BuildBasicType(ldapAttributes.GetBytes());
        }

        public string Email { get { return _email; } }
        public string Domain { get { return _domain; } }
    }
}
