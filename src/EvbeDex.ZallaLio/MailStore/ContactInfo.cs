/*
 * Holds one address-book contact as public fields and converts it to and from a Contact XML
 * element. Write first fills in a blank display name from the contact's other fields, then emits
 * one child element per non-empty value plus HideFromLdap and LastModifiedUTC. Read walks the
 * reader forward to the matching end tag, maps each text node by the name of the element before
 * it, and falls back to the owner's username for a blank display name. CompareTo orders contacts
 * by that display name, so both fallbacks affect sort order.
 */
using System;
using System.Collections;
using System.Xml;
using EvbeDex.Common;

namespace EvbeDex.ZallaLio.MailStore
{
    /// <summary>
    /// An individual contact item, contains all the valid contact data SM supports
    /// </summary>
    public class ContactInfo : IComparable
    {
        /// <summary>
        /// Holds the upper-case GUID string set by the constructors; Read replaces it with the
        /// stored ID text as is, with no trimming or case change, and keeps the generated one when
        /// no ID element carries text.
        /// </summary>
        private string m_ObjectID;

        /// <summary>
        /// Gets or sets the hashing identification string for this contact
        /// </summary>
        public string ID
        {
            get { return m_ObjectID; }
            set { m_ObjectID = value; }
        }

        public string Username = string.Empty;

        /// <summary>
        /// Defaults to -1, but Read sets 1 when the stored value cannot be parsed. Write emits
        /// this field only when it differs from -1.
        /// </summary>
        public int FavoriteRating = -1;

        /// <summary>
        /// Determines whether this person shows up in ldap results form the mail server api
        /// </summary>
        public bool HideFromLdap = false;

        /// <summary>
        /// Write and Read call Trim or Length on every part of Name, so each part must be a
        /// non-null string.
        /// </summary>
        public PersonName Name = PersonName.GetPersonName();
        /// <summary>
        /// Write calls Length and Trim on every string field, so none of them may be null; the
        /// empty defaults satisfy that. Values such as BirthDate are kept as raw text and
        /// round-trip unchanged apart from trimming.
        /// </summary>
        public string EmailAddress = string.Empty;
        public string InstantMessenger = string.Empty;
        public string PersonalWebSite = string.Empty;
        public string BirthDate = string.Empty;
        public string HomePhone = string.Empty;
        public string MobilePhone = string.Empty;
        public string HomeAddress = string.Empty;
        public string HomeCity = string.Empty;
        public string HomeState = string.Empty;
        public string HomePostalCode = string.Empty;
        public string HomeCountry = string.Empty;
        public string WorkPhone = string.Empty;
        public string CompanyName = string.Empty;
        public string BusinessTitle = string.Empty;
        public string CompanyAddress = string.Empty;
        public string CompanyCity = string.Empty;
        public string CompanyState = string.Empty;
        public string CompanyPostalCode = string.Empty;
        public string CompanyCountry = string.Empty;
        public string CompanyUrl = string.Empty;
        public string CompanyFax = string.Empty;
        public string CompanyDepartment = string.Empty;
        public string CompanyOffice = string.Empty;
        public string PersonalFax = string.Empty;
        public string BusinessPager = string.Empty;
        public string BusinessIpPhone = string.Empty;
        public string AdditionalInfo = string.Empty;
        /// <summary>
        /// Starts as an empty array rather than null, so Write's Length check and loop work on a
        /// new contact; Read replaces it only when at least one Category element is found.
        /// </summary>
        public string[] Categories = new string[0];
        /// <summary>
        /// Defaults to the construction time, so a contact read without a LastModifiedUTC element
        /// carries the time it was read.
        /// </summary>
        public DateTime LastModifiedUTC = DateTime.UtcNow;

        /// <summary>
        /// Constructor
        /// </summary>
        public ContactInfo()
        {
            // Uses the hyphenated 36-character GUID form in upper case.
            m_ObjectID = Guid.NewGuid().ToString().ToUpperInvariant();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">The id to use for the ID property</param>
        public ContactInfo(Guid id)
        {
            // Same upper-case hyphenated form as the parameterless constructor.
            m_ObjectID = id.ToString().ToUpperInvariant();
        }

        /// <summary>
        /// Writes the contact info out to the passed in XmlTextWriter
        /// </summary>
        /// <param name="writer">XmlTextWriter to write data out to</param>
        public void Write(XmlTextWriter writer)
        {
            // A fallback is chosen only when DisplayAs is blank after trimming, in this order:
            // email address, full name, first name, last name, company name, then a global
            // resource string. For example DisplayAs "  ", EmailAddress "" and FullName "Ann Lee"
            // gives "Ann Lee". The value is assigned untrimmed and changes the contact itself, not
            // just the output.
            if (this.Name.DisplayAs.Trim().Length == 0)
            {
                if (this.EmailAddress.Trim().Length > 0)
                {
                    this.Name.DisplayAs = this.EmailAddress;
                }
                else if (this.Name.FullName.Trim().Length > 0)
                {
                    this.Name.DisplayAs = this.Name.FullName;
                }
                else if (this.Name.FirstName.Trim().Length > 0)
                {
                    this.Name.DisplayAs = this.Name.FirstName;
                }
                else if (this.Name.LastName.Trim().Length > 0)
                {
                    this.Name.DisplayAs = this.Name.LastName;
                }
                else if (this.CompanyName.Trim().Length > 0)
                {
                    this.Name.DisplayAs = this.CompanyName;
                }
                else
                {
                    // Reached only when every candidate above is blank.
                    this.Name.DisplayAs = ResourceManager.GetGlobalResourceString("@NA");
                }
            }
            // Read matches child names case-insensitively and in any order, so the order of
            // elements below only shapes the file; Read stops at the closing Contact tag written
            // by WriteEndElement.
            writer.WriteStartElement("Contact");
            // ID is written unconditionally, so a non-blank ID here replaces the GUID that Read
            // generates for its new contact.
            writer.WriteElementString("ID", this.ID.Trim());
            // Each optional element is tested on the untrimmed Length but written trimmed, so a
            // whitespace-only value produces an element with no text; Read then sees no text node
            // and leaves that field at its empty default.
            if (this.Name.DisplayAs.Length > 0)
            {
                writer.WriteElementString("DisplayAs", this.Name.DisplayAs.Trim());
            }
            if (this.Name.FullName.Length > 0)
            {
                writer.WriteElementString("FullName", this.Name.FullName.Trim());
            }
            if (this.Name.FirstName.Length > 0)
            {
                writer.WriteElementString("FirstName", this.Name.FirstName.Trim());
            }
            if (this.Name.MiddleName.Length > 0)
            {
                writer.WriteElementString("MiddleName", this.Name.MiddleName.Trim());
            }
            if (this.Name.LastName.Length > 0)
            {
                writer.WriteElementString("LastName", this.Name.LastName.Trim());
            }
            if (this.Name.Title.Length > 0)
            {
                writer.WriteElementString("Title", this.Name.Title.Trim());
            }
            if (this.Name.Suffix.Length > 0)
            {
                writer.WriteElementString("Suffix", this.Name.Suffix.Trim());
            }
            if (this.EmailAddress.Length > 0)
            {
                writer.WriteElementString("EmailAddress", this.EmailAddress.Trim());
            }
            if (this.InstantMessenger.Length > 0)
            {
                writer.WriteElementString("InstantMessenger", this.InstantMessenger.Trim());
            }
            if (this.PersonalWebSite.Length > 0)
            {
                writer.WriteElementString("PersonalWebSite", this.PersonalWebSite.Trim());
            }
            if (this.BirthDate.Length > 0)
            {
                writer.WriteElementString("BirthDate", this.BirthDate.Trim());
            }
            if (this.HomePhone.Length > 0)
            {
                writer.WriteElementString("HomePhone", this.HomePhone.Trim());
            }
            if (this.MobilePhone.Length > 0)
            {
                writer.WriteElementString("MobilePhone", this.MobilePhone.Trim());
            }
            if (this.WorkPhone.Length > 0)
            {
                writer.WriteElementString("WorkPhone", this.WorkPhone.Trim());
            }
            if (this.HomeAddress.Length > 0)
            {
                writer.WriteElementString("HomeAddress", this.HomeAddress.Trim());
            }
            if (this.HomeCity.Length > 0)
            {
                writer.WriteElementString("HomeCity", this.HomeCity.Trim());
            }
            if (this.HomeState.Length > 0)
            {
                writer.WriteElementString("HomeState", this.HomeState.Trim());
            }
            if (this.HomePostalCode.Length > 0)
            {
                writer.WriteElementString("HomePostalCode", this.HomePostalCode.Trim());
            }
            if (this.HomeCountry.Length > 0)
            {
                writer.WriteElementString("HomeCountry", this.HomeCountry.Trim());
            }
            if (this.CompanyName.Length > 0)
            {
                writer.WriteElementString("CompanyName", this.CompanyName.Trim());
            }
            if (this.BusinessTitle.Length > 0)
            {
                writer.WriteElementString("BusinessTitle", this.BusinessTitle.Trim());
            }
            if (this.CompanyAddress.Length > 0)
            {
                writer.WriteElementString("CompanyAddress", this.CompanyAddress.Trim());
            }
            if (this.CompanyCity.Length > 0)
            {
                writer.WriteElementString("CompanyCity", this.CompanyCity.Trim());
            }
            if (this.CompanyState.Length > 0)
            {
                writer.WriteElementString("CompanyState", this.CompanyState.Trim());
            }
            if (this.CompanyPostalCode.Length > 0)
            {
                writer.WriteElementString("CompanyPostalCode", this.CompanyPostalCode.Trim());
            }
            if (this.CompanyCountry.Length > 0)
            {
                writer.WriteElementString("CompanyCountry", this.CompanyCountry.Trim());
            }
            if (this.CompanyUrl.Length > 0)
            {
                writer.WriteElementString("CompanyUrl", this.CompanyUrl.Trim());
            }
            if (this.CompanyFax.Length > 0)
            {
                writer.WriteElementString("CompanyFax", this.CompanyFax.Trim());
            }
            if (this.CompanyDepartment.Length > 0)
            {
                writer.WriteElementString("CompanyDepartment", this.CompanyDepartment.Trim());
            }
            if (this.CompanyOffice.Length > 0)
            {
                writer.WriteElementString("CompanyOffice", this.CompanyOffice.Trim());
            }
            if (this.PersonalFax.Length > 0)
            {
                writer.WriteElementString("PersonalFax", this.PersonalFax.Trim());
            }
            if (this.BusinessPager.Length > 0)
            {
                writer.WriteElementString("BusinessPager", this.BusinessPager.Trim());
            }
            if (this.BusinessIpPhone.Length > 0)
            {
                writer.WriteElementString("BusinessIpPhone", this.BusinessIpPhone.Trim());
            }
            if (this.AdditionalInfo.Length > 0)
            {
                writer.WriteElementString("AdditionalInfo", this.AdditionalInfo.Trim());
            }
            // -1 is the unset value and is left out, so Read keeps its -1 default; any other
            // number, including 0, is written.
            if (this.FavoriteRating != -1)
            {
                writer.WriteElementString("FavoriteRating", this.FavoriteRating.ToString());
            }
            // Always written as bool.ToString output, "True" or "False", which Read's
            // Convert.ToBoolean parses back case-insensitively.
            writer.WriteElementString("HideFromLdap", this.HideFromLdap.ToString().Trim());
            if (this.Categories.Length > 0)
            {
                // One Category element per entry; Read collects repeated Category elements in
                // document order. A null entry would throw at Trim.
                foreach (string category in this.Categories)
                {
                    writer.WriteElementString("Category", category.Trim());
                }
            }
            // Stored as raw Ticks; Read turns it back with DateTime.FromBinary, which for a tick
            // count with no Kind bits gives the same instant with Kind Unspecified.
            writer.WriteElementString("LastModifiedUTC", this.LastModifiedUTC.Ticks.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads the contact info from an open XmlTextReader
        /// </summary>
        /// <param name="reader">Open XmlTextReader to use</param>
        /// <param name="ownerUsername">Username of the owner of the contacts</param>
        /// <returns>A new ContactInfo object that has been read from the reader</returns>
        public static ContactInfo Read(XmlTextReader reader, string ownerUsername)
        {
            // The new contact starts with a fresh GUID and all defaults; each field is overwritten
            // only if its element carries text.
            ContactInfo contact = new ContactInfo();
            // Gathered here and turned into an array after the loop, because each Category element
            // adds one entry.
            ArrayList categories = new ArrayList();
            string currentEntry = "";

            // Expects the reader at or just inside a Contact element: reading continues until the
            // first end tag named contact in any case, leaving the reader on that tag so a caller
            // can move on to the next contact. If no such tag appears, the loop runs to the end of
            // the input.
            while (reader.Read())
            {
                if (reader.NodeType == XmlNodeType.EndElement && reader.Name.ToLowerInvariant() == "contact")
                {
                    break;
                }
                else
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // Remembers the latest element name, and the next text node is attributed
                        // to it. Names that match no case below have their text ignored.
                        currentEntry = reader.Name;
                    }
                    else if (reader.NodeType == XmlNodeType.Text)
                    {
                        switch (currentEntry.ToLowerInvariant())
                        {
                            case "id":
                                contact.ID = reader.Value; break;
                            case "displayas":
                                contact.Name.DisplayAs = reader.Value; break;
                            case "fullname":
                                contact.Name.FullName = reader.Value; break;
                            case "firstname":
                                contact.Name.FirstName = reader.Value; break;
                            case "middlename":
                                contact.Name.MiddleName = reader.Value; break;
                            case "lastname":
                                contact.Name.LastName = reader.Value; break;
                            case "title":
                                contact.Name.Title = reader.Value; break;
                            case "suffix":
                                contact.Name.Suffix = reader.Value; break;
                            case "emailaddress":
                                contact.EmailAddress = reader.Value; break;
                            case "instantmessenger":
                                contact.InstantMessenger = reader.Value; break;
                            case "personalwebsite":
                                contact.PersonalWebSite = reader.Value; break;
                            case "birthdate":
                                contact.BirthDate = reader.Value; break;
                            case "homephone":
                                contact.HomePhone = reader.Value; break;
                            case "mobilephone":
                                contact.MobilePhone = reader.Value; break;
                            case "workphone":
                                contact.WorkPhone = reader.Value; break;
                            case "homeaddress":
                                contact.HomeAddress = reader.Value; break;
                            case "homecity":
                                contact.HomeCity = reader.Value; break;
                            case "homestate":
                                contact.HomeState = reader.Value; break;
                            case "homepostalcode":
                                contact.HomePostalCode = reader.Value; break;
                            case "homecountry":
                                contact.HomeCountry = reader.Value; break;
                            case "companyname":
                                contact.CompanyName = reader.Value; break;
                            case "businesstitle":
                                contact.BusinessTitle = reader.Value; break;
                            case "companyaddress":
                                contact.CompanyAddress = reader.Value; break;
                            case "companycity":
                                contact.CompanyCity = reader.Value; break;
                            case "companystate":
                                contact.CompanyState = reader.Value; break;
                            case "companypostalcode":
                                contact.CompanyPostalCode = reader.Value; break;
                            case "companycountry":
                                contact.CompanyCountry = reader.Value; break;
                            case "companyurl":
                                contact.CompanyUrl = reader.Value; break;
                            case "companyfax":
                                contact.CompanyFax = reader.Value; break;
                            case "companydepartment":
                                contact.CompanyDepartment = reader.Value; break;
                            case "companyoffice":
                                contact.CompanyOffice = reader.Value; break;
                            case "personalfax":
                                contact.PersonalFax = reader.Value; break;
                            case "businesspager":
                                contact.BusinessPager = reader.Value; break;
                            case "businessipphone":
                                contact.BusinessIpPhone = reader.Value; break;
                            case "additionalinfo":
                                contact.AdditionalInfo = reader.Value; break;
                            case "favoriterating":
                                try
                                {
                                    // Convert.ToInt32 throws on non-numeric or out-of-range text
                                    // such as "abc" or "99999999999", and the catch then supplies
                                    // the value.
                                    contact.FavoriteRating = Convert.ToInt32(reader.Value);
                                }
                                catch
                                {
                                    contact.FavoriteRating = 1;
                                }
                                break;
                            case "hidefromldap":
                                try
                                {
                                    // Accepts "True" or "False" in any case; anything else leaves
                                    // HideFromLdap false.
                                    contact.HideFromLdap = Convert.ToBoolean(reader.Value);
                                }
                                catch
                                {
                                    contact.HideFromLdap = false;
                                }
                                break;
                            case "category":
                                // Trimmed on read as well as on write.
                                categories.Add(reader.Value.Trim());
                                break;
                            case "lastmodifiedutc":
                                // Unlike the rating and LDAP fields there is no catch here, so
                                // non-numeric text throws out of Read and no contact is returned.
                                contact.LastModifiedUTC = DateTime.FromBinary(long.Parse(reader.Value));
                                break;
                        }
                    }
                }
            }

            // Skipped when no Category was read, so Categories keeps its empty array.
            if (categories.Count > 0) contact.Categories = (string[])categories.ToArray(typeof(string));

            // This fallback differs from Write's: a contact read with no display name takes the
            // owner's username instead of a value built from its own fields. A null ownerUsername
            // would leave DisplayAs null, and later Trim or CompareTo calls on it would throw.
            if (contact.Name.DisplayAs.Trim().Length == 0)
            {
                contact.Name.DisplayAs = ownerUsername;
            }

            return contact;
        }

        /// <summary>
        /// Determines if this contact item is less than (-1), greater than (1), or equal to another
        /// </summary>
        /// <param name="obj">Object to compare this object to</param>
        /// <returns>-1 if this is less than the other object, 1 if this is greater than the other object, and 0 if it is equal to the other object</returns>
        public int CompareTo(object obj)
        {
            // Uses the culture-sensitive string comparison of the two display names. obj must be a
            // non-null ContactInfo, otherwise the cast or member access throws, and this contact's
            // DisplayAs must be non-null.
            return this.Name.DisplayAs.CompareTo(((ContactInfo)obj).Name.DisplayAs);
        }
    }

}
