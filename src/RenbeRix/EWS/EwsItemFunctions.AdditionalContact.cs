/*
 * Fills an EWS ContactItemType with the contact fields a GetItem caller asked for as additional
 * properties, taking each value from a ZallaLio ContactData. HandleAdditionalContactsProperties
 * walks the requested paths once and dispatches on each path's exact runtime type: extended,
 * indexed or unindexed field. Most paths write straight onto contactItem, which is only changed
 * and never reassigned. Extended properties, indexed phone numbers and physical addresses are
 * first gathered in local collections and written after the loop, so those writes come after, and
 * can replace, anything set inside it. Item access rights come from the shares visible to the
 * current user.
 */
using System.Web.Services.Description;
using Newtonsoft.Json;
using ZallaLio;
using ZallaLio.Common;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.RemoteInterface.Sharing;
using RenbeRix.HelperClasses;
using RenbeRix.HelperClasses.Misc;
using RenbeRix.HelperClasses.Security;
using SmarterNotify.Connector;
using EvbeDex.Common.IO;
using EvbeDex.Common.Logging;
using EvbeDex.Web;
using EvbeDex.Web.Graphics;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System.Web.Script.Serialization;
using ZallaLio.RemoteInterface;
using EvbeDex.Web.Controls;
using EWS;

namespace RenbeRix.EWS
{
    // RenbeRix.HelperClasses and .Misc both hold a Utility; the EWS log is .Misc's (as EwsFolderFunctions names it).
    using Utility = RenbeRix.HelperClasses.Misc.Utility;

    public partial class EwsItemFunctions
    {
        //handle additionalProperties for Contacts GetItem()
        private void HandleAdditionalContactsProperties(
            BasePathToElementType[] additionalProperties,
            ContactData contactData, ref ContactItemType contactItem, string folderPath, UserData owner)
        {
            // Gathers one entry per recognised extended property id, in request order, for the
            // single assignment after the loop.
            List<ExtendedPropertyType> extendedProps = new List<ExtendedPropertyType>();

            // Two fixed slots that indexed address paths fill one field at a time. The address
            // cases below depend on Business being at index 0 and Home at index 1.
            var physicalAddr = new[] {
							    new PhysicalAddressDictionaryEntryType
							    {
								    // The key is set from the start, so the Business entry is
								    // still labelled even when only Home fields are requested.
								    Key = PhysicalAddressKeyType.Business
							    },
							    new PhysicalAddressDictionaryEntryType
							    {
								    Key = PhysicalAddressKeyType.Home
							    }
						    };
            // Set by any address path, indexed or full. While it stays false,
            // contactItem.PhysicalAddresses is left as it was.
            bool setPhysicalAddr = false;

            // Indexed phone requests append here in request order, so asking for the same key
            // twice gives two entries with that key.
            var phoneNumbers = new List<PhoneNumberDictionaryEntryType>();
            // Both indexed and full phone requests raise this flag, but the write after the loop
            // also needs a non-empty phoneNumbers list.
            bool setPhoneNumbers = false;

            //go through each sync include path and set the relevant fields!
            foreach (BasePathToElementType path in additionalProperties)
            {
                // Uses an exact type comparison, not is or as, so an object of a type derived from
                // one of these path classes matches no branch and is skipped without notice.
                if (path.GetType() == typeof(PathToExtendedFieldType))
                {
                    var extPath = (PathToExtendedFieldType)path;
                    // A named extended property wins. PropertyId is looked at only when
                    // PropertyName is null.
                    if (extPath.PropertyName != null)
                    {
                        // Lowercased with the invariant culture, so the match ignores case. Names
                        // other than the two below add nothing.
                        switch (extPath.PropertyName.ToLowerInvariant())
                        {
                            case "defaultemailaddress":
                                // Replaces any EmailAddresses set earlier in the loop. The indexed
                                // and unindexed email paths do the same, so whichever comes last
                                // in the request decides the result.
                                contactItem.EmailAddresses = new EmailAddressDictionaryEntryType[]
													{
                                        new EmailAddressDictionaryEntryType
                                        {
                                            // Only the first stored address is returned here. If
                                            // the list is empty, Value and Name become empty
                                            // strings rather than null.
                                            Key = EmailAddressKeyType.EmailAddress1,
                                            Value = contactData.EmailAddressList.FirstOrDefault() ?? string.Empty,
                                            MailboxType = MailboxTypeType.Mailbox,
                                            MailboxTypeSpecified = true,
                                            Name = contactData.EmailAddressList.FirstOrDefault() ?? string.Empty

                                        }

													};
                                break;
                            case "defaultimaddress":
                                // Gives the same single ImAddress1 entry as the indexed and
                                // unindexed IM paths, so running more than one of them has no
                                // further effect.
                                contactItem.ImAddresses = new ImAddressDictionaryEntryType[]
													{
                                        new ImAddressDictionaryEntryType
                                        {
                                            Key = ImAddressKeyType.ImAddress1,
                                            Value = contactData.IM
                                        }
													};
                                break;
                        }
                    }
                    else if (extPath.PropertyIdSpecified)
                    {
                        // Each of the three ids is paired with one position in EmailAddressList:
                        // 0, 1 and 2 in case order. Any other id adds nothing to extendedProps.
                        switch (extPath.PropertyId)
                        {
                            // The requested id is copied back into a new field URI under the
                            // Address property set, typed String, so the caller can match the
                            // value to its request. With one stored address, this id gets that
                            // address.
                            case 32900:
                                extendedProps.Add(
                                    new ExtendedPropertyType
                                    {
                                        ExtendedFieldURI = new PathToExtendedFieldType
                                        {
                                            DistinguishedPropertySetId = DistinguishedPropertySetType.Address,
                                            DistinguishedPropertySetIdSpecified = true,
                                            PropertyId = extPath.PropertyId,
                                            PropertyIdSpecified = true,
                                            PropertyType = MapiPropertyTypeType.String,
                                        },
                                        Item =
                                            (contactData.EmailAddressList.Count > 0
                                                ? contactData.EmailAddressList[0]
                                                : string.Empty)
                                    });
                                break;
                            // Second list position. The Count > 1 check guards the index, so a
                            // contact with a single address gets an empty string here, not an
                            // exception.
                            case 32916:
                                extendedProps.Add(
                                    new ExtendedPropertyType
                                    {
                                        ExtendedFieldURI = new PathToExtendedFieldType
                                        {
                                            DistinguishedPropertySetId = DistinguishedPropertySetType.Address,
                                            DistinguishedPropertySetIdSpecified = true,
                                            PropertyId = extPath.PropertyId,
                                            PropertyIdSpecified = true,
                                            PropertyType = MapiPropertyTypeType.String,
                                        },
                                        Item =
                                            (contactData.EmailAddressList.Count > 1
                                                ? contactData.EmailAddressList[1]
                                                : string.Empty)
                                    });
                                break;
                            // Third list position, guarded the same way by Count > 2. A fourth
                            // stored address is never exposed through these ids.
                            case 32932:
                                extendedProps.Add(
                                    new ExtendedPropertyType
                                    {
                                        ExtendedFieldURI = new PathToExtendedFieldType
                                        {
                                            DistinguishedPropertySetId = DistinguishedPropertySetType.Address,
                                            DistinguishedPropertySetIdSpecified = true,
                                            PropertyId = extPath.PropertyId,
                                            PropertyIdSpecified = true,
                                            PropertyType = MapiPropertyTypeType.String,
                                        },
                                        Item =
                                            (contactData.EmailAddressList.Count > 2
                                                ? contactData.EmailAddressList[2]
                                                : string.Empty)
                                    });
                                break;
                        }
                    }
                }
                else if (path.GetType() == typeof(PathToExceptionFieldType))
                {

                }
                else if (path.GetType() == typeof(PathToIndexedFieldType))
                {
                    // The exact type check above means this cast always succeeds.
                    var indexField = (PathToIndexedFieldType)path;
                    // Indexed paths carry a FieldIndex string naming a dictionary key. The address
                    // and phone cases parse it into their own enum.
                    switch (indexField.FieldURI)
                    {
                        // FieldIndex is ignored here: whichever IM key was asked for, only
                        // ImAddress1 comes back.
                        case DictionaryURIType.contactsImAddress:
                            contactItem.ImAddresses = new ImAddressDictionaryEntryType[]
								{
									new ImAddressDictionaryEntryType
									{
										Key = ImAddressKeyType.ImAddress1,
										Value = contactData.IM
									}
								};
                            break;
                        case DictionaryURIType.contactsPhysicalAddressStreet:
                            // The flag is raised before parsing, but if the parse below throws,
                            // the exception leaves the method and nothing is written.
                            setPhysicalAddr = true;
                            // Enum.Parse, called this way, is case-sensitive. It throws for a null
                            // FieldIndex or for a name that is not a PhysicalAddressKeyType
                            // member, and this method does not catch it.
                            var streetKey = (PhysicalAddressKeyType)Enum.Parse(typeof(PhysicalAddressKeyType), indexField.FieldIndex);
                            // A valid key other than Business or Home matches no case below. It
                            // still raises setPhysicalAddr but fills no field.
                            switch (streetKey)
                            {
                                case PhysicalAddressKeyType.Business:
                                    // Slot 0 is the Business entry. If a full physicalAddresses
                                    // path ran earlier, that slot already holds a filled entry,
                                    // and this line writes the same street again.
                                    physicalAddr[0].Street = contactData.BusStreet;
                                    break;
                                case PhysicalAddressKeyType.Home:
                                    // Slot 1 is the Home entry.
                                    physicalAddr[1].Street = contactData.HomeStreet;
                                    break;
                            }
                            break;
                        // City requests follow the street pattern: parse the index, then fill slot
                        // 0 from a Bus field or slot 1 from a Home field.
                        case DictionaryURIType.contactsPhysicalAddressCity:
                            setPhysicalAddr = true;
                            var cityKey = (PhysicalAddressKeyType)Enum.Parse(typeof(PhysicalAddressKeyType), indexField.FieldIndex);
                            switch (cityKey)
                            {
                                case PhysicalAddressKeyType.Business:
                                    physicalAddr[0].City = contactData.BusCity;
                                    break;
                                case PhysicalAddressKeyType.Home:
                                    physicalAddr[1].City = contactData.HomeCity;
                                    break;
                            }
                            break;
                        // State follows the same parse-and-slot pattern as street and city.
                        case DictionaryURIType.contactsPhysicalAddressState:
                            setPhysicalAddr = true;
                            var stateKey = (PhysicalAddressKeyType)Enum.Parse(typeof(PhysicalAddressKeyType), indexField.FieldIndex);
                            switch (stateKey)
                            {
                                case PhysicalAddressKeyType.Business:
                                    physicalAddr[0].State = contactData.BusState;
                                    break;
                                case PhysicalAddressKeyType.Home:
                                    physicalAddr[1].State = contactData.HomeState;
                                    break;
                            }
                            break;
                        // Country or region follows the same pattern, from BusCountry or
                        // HomeCountry.
                        case DictionaryURIType.contactsPhysicalAddressCountryOrRegion:
                            setPhysicalAddr = true;
                            var conKey = (PhysicalAddressKeyType)Enum.Parse(typeof(PhysicalAddressKeyType), indexField.FieldIndex);
                            switch (conKey)
                            {
                                case PhysicalAddressKeyType.Business:
                                    physicalAddr[0].CountryOrRegion = contactData.BusCountry;
                                    break;
                                case PhysicalAddressKeyType.Home:
                                    physicalAddr[1].CountryOrRegion = contactData.HomeCountry;
                                    break;
                            }
                            break;
                        // Postal code follows the same pattern, from BusZip or HomeZip.
                        case DictionaryURIType.contactsPhysicalAddressPostalCode:
                            setPhysicalAddr = true;
                            var zipKey = (PhysicalAddressKeyType)Enum.Parse(typeof(PhysicalAddressKeyType), indexField.FieldIndex);
                            switch (zipKey)
                            {
                                case PhysicalAddressKeyType.Business:
                                    physicalAddr[0].PostalCode = contactData.BusZip;
                                    break;
                                case PhysicalAddressKeyType.Home:
                                    physicalAddr[1].PostalCode = contactData.HomeZip;
                                    break;
                            }
                            break;
                        case DictionaryURIType.contactsPhoneNumber:
                            setPhoneNumbers = true;
                            // Parsed the same way as the address keys, so an unknown phone key
                            // name throws out of the method.
                            var phoneKey = (PhoneNumberKeyType)Enum.Parse(typeof(PhoneNumberKeyType), indexField.FieldIndex);

                            // Each recognised key appends one entry. A valid PhoneNumberKeyType
                            // member not listed here still raises setPhoneNumbers but adds
                            // nothing.
                            switch (phoneKey)
                            {
                                // The fax keys read their own phone types, BusinessFax and
                                // HomeFax, not Business or Home.
                                case PhoneNumberKeyType.BusinessFax:
                                    phoneNumbers.Add(new PhoneNumberDictionaryEntryType
                                    {
                                        Key = PhoneNumberKeyType.BusinessFax,
                                        Value = contactData.GetPhoneNumber(PhoneNumberType.BusinessFax, 0)
                                    });
                                    break;
                                // BusinessPhone and BusinessPhone2 both read the Business type,
                                // with GetPhoneNumber's second argument 0 and 1. HomePhone and
                                // HomePhone2 follow the same scheme for Home.
                                case PhoneNumberKeyType.BusinessPhone:
                                    phoneNumbers.Add(new PhoneNumberDictionaryEntryType
                                    {
                                        Key = PhoneNumberKeyType.BusinessPhone,
                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Business, 0)
                                    });
                                    break;
                                case PhoneNumberKeyType.BusinessPhone2:
                                    phoneNumbers.Add(new PhoneNumberDictionaryEntryType
                                    {
                                        Key = PhoneNumberKeyType.BusinessPhone2,
                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Business, 1)
                                    });
                                    break;
                                case PhoneNumberKeyType.HomeFax:
                                    phoneNumbers.Add(new PhoneNumberDictionaryEntryType
                                    {
                                        Key = PhoneNumberKeyType.HomeFax,
                                        Value = contactData.GetPhoneNumber(PhoneNumberType.HomeFax, 0)
                                    });
                                    break;
                                case PhoneNumberKeyType.HomePhone:
                                    phoneNumbers.Add(new PhoneNumberDictionaryEntryType
                                    {
                                        Key = PhoneNumberKeyType.HomePhone,
                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Home, 0)
                                    });
                                    break;
                                case PhoneNumberKeyType.HomePhone2:
                                    phoneNumbers.Add(new PhoneNumberDictionaryEntryType
                                    {
                                        Key = PhoneNumberKeyType.HomePhone2,
                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Home, 1)
                                    });
                                    break;
                                // Mobile and pager each have one key here, both read with second
                                // argument 0.
                                case PhoneNumberKeyType.MobilePhone:
                                    phoneNumbers.Add(new PhoneNumberDictionaryEntryType
                                    {
                                        Key = PhoneNumberKeyType.MobilePhone,
                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Mobile, 0)
                                    });
                                    break;
                                case PhoneNumberKeyType.Pager:
                                    phoneNumbers.Add(new PhoneNumberDictionaryEntryType
                                    {
                                        Key = PhoneNumberKeyType.Pager,
                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Pager, 0)
                                    });
                                    break;
                            }
                            break;
                        // An indexed email request ignores FieldIndex and always returns only
                        // EmailAddress1. Unlike the other email paths it sets no Name, and it
                        // replaces any EmailAddresses set earlier.
                        case DictionaryURIType.contactsEmailAddress:
                            contactItem.EmailAddresses = new EmailAddressDictionaryEntryType[]
                                                    {
                                                        new EmailAddressDictionaryEntryType
                                                            {
                                                                Key = EmailAddressKeyType.EmailAddress1,
                                                                MailboxType = MailboxTypeType.Mailbox,
                                                                MailboxTypeSpecified = true,
                                                                Value = contactData.EmailAddressList.FirstOrDefault() ?? string.Empty
                                                            }
                                                    };
                            break;
                    }
                }
                else if (path.GetType() == typeof(PathToUnindexedFieldType))
                {
                    // An unindexed path names a whole property. Cases below with an empty body are
                    // recognised but leave the item unchanged. Fields not listed at all are
                    // ignored the same way.
                    var unindexField = (PathToUnindexedFieldType)path;
                    switch (unindexField.FieldURI)
                    {
                        case UnindexedFieldURIType.itemCategories:
                            // ToArray copies the category list, so later changes to
                            // contactData.categories do not reach the item.
                            contactItem.Categories = contactData.categories.ToArray();
                            break;
                        // Attachments and the contact fields below with empty bodies are accepted
                        // but return nothing.
                        case UnindexedFieldURIType.itemAttachments:

                            break;
                        case UnindexedFieldURIType.itemBody:
                            // _txtBodyType picks the body format. When it is false, AdditionalInfo
                            // is converted from plain text to HTML. When it is true,
                            // AdditionalInfo is sent unchanged with type Text.
                            if (!_txtBodyType)
                                contactItem.Body = new BodyType
                                {
                                    BodyType1 = BodyTypeType.HTML,
                                    Value = EvbeDex.ZallaLio.MailStore.HtmlConverter.PlainTextToHtml(contactData.AdditionalInfo)
                                };
                            else
                                contactItem.Body = new BodyType
                                {
                                    BodyType1 = BodyTypeType.Text,
                                    Value = contactData.AdditionalInfo
                                };
                            break;
                        case UnindexedFieldURIType.contactsChildren:

                            break;
                        case UnindexedFieldURIType.contactsContactSource:

                            break;
                        case UnindexedFieldURIType.contactsCulture:

                            break;
                        case UnindexedFieldURIType.contactsDirectoryId:

                            break;
                        case UnindexedFieldURIType.contactsDirectReports:

                            break;
                        case UnindexedFieldURIType.contactsAbchEmailAddresses:

                            break;
                        case UnindexedFieldURIType.contactsFileAs:

                            break;
                        case UnindexedFieldURIType.contactsGeneration:

                            break;
                        case UnindexedFieldURIType.contactsInitials:

                            break;
                        case UnindexedFieldURIType.contactsManager:

                            break;
                        case UnindexedFieldURIType.contactsManagerMailbox:

                            break;
                        case UnindexedFieldURIType.contactsMileage:

                            break;
                        case UnindexedFieldURIType.contactsMSExchangeCertificate:

                            break;
                        case UnindexedFieldURIType.contactsNotes:

                            break;
                        case UnindexedFieldURIType.contactsOfficeLocation:

                            break;
                        case UnindexedFieldURIType.contactsPostalAddressIndex:

                            break;
                        case UnindexedFieldURIType.contactsSpouseName:

                            break;
                        case UnindexedFieldURIType.contactsBirthday:
                            // A null or empty BirthDate leaves Birthday unset and
                            // BirthdaySpecified false.
                            if (String.IsNullOrEmpty(contactData.BirthDate)) break;
                            try
                            {
                                // DateTime.Parse uses the current culture. A value without zone
                                // information is treated as local time by ToUniversalTime. For
                                // example, "1980-05-17" on a server at UTC+2 becomes 1980-05-16
                                // 22:00 UTC.
                                contactItem.Birthday = DateTime.Parse(contactData.BirthDate).ToUniversalTime();
                                // Set only after a successful parse, so a failed parse never
                                // reports a default date as the birthday.
                                contactItem.BirthdaySpecified = true;
                            }
                            catch (Exception e)
                            {
                                // A parse failure is written to the EWS log with the method name
                                // and stack trace and then swallowed, so one bad date does not
                                // fail the whole item.
                                Utility.AddEWSLog(String.Format("Exception [{0}]: {1}\r\n{2}", MethodBase.GetCurrentMethod().Name, e.Message, e.StackTrace));
                            }
                            break;
                        case UnindexedFieldURIType.contactsBusinessHomePage:
                            contactItem.BusinessHomePage = contactData.CompanyUrl;
                            break;
                        case UnindexedFieldURIType.contactsCompanies:
                            // Always a one-element array, even when Company is null or empty.
                            contactItem.Companies = new[] { contactData.Company };
                            break;
                        case UnindexedFieldURIType.contactsCompanyName:
                            contactItem.CompanyName = contactData.Company;
                            break;
                        case UnindexedFieldURIType.contactsCompleteName:
                            // When FullName.HasValue() is false, the first email address is used
                            // instead, and an empty string if there is none. The other name parts
                            // are copied without any fallback.
                            contactItem.CompleteName = new CompleteNameType
                            {
                                FullName = contactData.FullName.HasValue() ? contactData.FullName : contactData.EmailAddressList.FirstOrDefault() ?? string.Empty,
                                FirstName = contactData.FirstName,
                                LastName = contactData.LastName,
                                MiddleName = contactData.MiddleName,
                                Suffix = contactData.Suffix,
                                Title = contactData.Title
                            };
                            break;
                        case UnindexedFieldURIType.contactsDepartment:
                            contactItem.Department = contactData.CompanyDepartment;
                            break;
                        case UnindexedFieldURIType.contactsDisplayName:
                            // Same fallback chain as FullName: DisplayAs, then the first email
                            // address, then an empty string.
                            contactItem.DisplayName = contactData.DisplayAs.HasValue() ? contactData.DisplayAs : contactData.EmailAddressList.FirstOrDefault() ?? string.Empty;
                            break;
                        case UnindexedFieldURIType.contactsEmailAddresses:
                            // Always three entries, EmailAddress1 to EmailAddress3, with Name
                            // repeating Value. Missing positions get empty strings, so a contact
                            // with two addresses sends "" as the third. A fourth address is
                            // dropped.
                            List<EmailAddressDictionaryEntryType>
                                emails =
                                    new List<EmailAddressDictionaryEntryType>
                                                {
                                                    new EmailAddressDictionaryEntryType
                                                    {
                                                        Key = EmailAddressKeyType.EmailAddress1,
                                                        Name = contactData.EmailAddressList.FirstOrDefault() ?? String.Empty,
                                                        Value = contactData.EmailAddressList.FirstOrDefault() ?? string.Empty
                                                    },
                                                    new EmailAddressDictionaryEntryType
                                                    {
                                                        Key = EmailAddressKeyType.EmailAddress2,
                                                        Name = contactData.EmailAddressList.Count > 1 ? contactData.EmailAddressList[1] : String.Empty,
                                                        Value = contactData.EmailAddressList.Count > 1 ? contactData.EmailAddressList[1] : String.Empty
                                                    },
                                                    new EmailAddressDictionaryEntryType
                                                    {
                                                        Key = EmailAddressKeyType.EmailAddress3,
                                                        Name = contactData.EmailAddressList.Count > 2 ? contactData.EmailAddressList[2] : String.Empty,
                                                        Value = contactData.EmailAddressList.Count > 2 ? contactData.EmailAddressList[2] : String.Empty
                                                    }
                                                };

                            // Replaces any EmailAddresses set by earlier email paths in the same
                            // request.
                            contactItem.EmailAddresses = emails.ToArray();
                            break;
                        case UnindexedFieldURIType.contactsGivenName:
                            contactItem.GivenName = contactData.FirstName;
                            break;
                        case UnindexedFieldURIType.contactsImAddresses:
                            contactItem.ImAddresses = new ImAddressDictionaryEntryType[]
								{
									new ImAddressDictionaryEntryType
									{
										Key = ImAddressKeyType.ImAddress1,
										Value = contactData.IM
									}
								};
                            break;
                        case UnindexedFieldURIType.contactsJobTitle:
                            contactItem.JobTitle = contactData.JobTitle;
                            break;
                        case UnindexedFieldURIType.contactsMiddleName:
                            contactItem.MiddleName = contactData.MiddleName;
                            break;
                        case UnindexedFieldURIType.contactsNickname:
                            // Nickname also comes from DisplayAs, but without the email fallback
                            // used for DisplayName, so it can be null or empty.
                            contactItem.Nickname = contactData.DisplayAs;
                            break;
                        case UnindexedFieldURIType.contactsFileAsMapping:
                            // Always LastCommaFirst, whatever the contact holds, and always marked
                            // as specified.
                            contactItem.FileAsMapping = FileAsMappingType.LastCommaFirst;
                            contactItem.FileAsMappingSpecified = true;
                            break;
                        case UnindexedFieldURIType.contactsPhoneNumbers:
                            // Raising the flag here means that if any indexed phone path also
                            // matches in this request, the write after the loop replaces this full
                            // list with only the indexed entries.
                            setPhoneNumbers = true;
                            // Eight fixed entries in this order, each read through GetPhoneNumber
                            // whether or not the contact has that number.
                            List<PhoneNumberDictionaryEntryType>
                                numbers =
                                    new List<PhoneNumberDictionaryEntryType>
                                                {
                                                    new PhoneNumberDictionaryEntryType
                                                    {
                                                        Key = PhoneNumberKeyType.HomePhone,
                                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Home, 0)
                                                    },
                                                    new PhoneNumberDictionaryEntryType
                                                    {
                                                        Key = PhoneNumberKeyType.HomePhone2,
                                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Home, 1)
                                                    },
                                                    new PhoneNumberDictionaryEntryType
                                                    {
                                                        Key = PhoneNumberKeyType.BusinessPhone,
                                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Business, 0)
                                                    },
                                                    new PhoneNumberDictionaryEntryType
                                                    {
                                                        Key = PhoneNumberKeyType.BusinessPhone2,
                                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Business, 1)
                                                    },
                                                    new PhoneNumberDictionaryEntryType
                                                    {
                                                        Key = PhoneNumberKeyType.MobilePhone,
                                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Mobile, 0)
                                                    },
                                                    new PhoneNumberDictionaryEntryType
                                                    {
                                                        Key = PhoneNumberKeyType.Pager,
                                                        Value = contactData.GetPhoneNumber(PhoneNumberType.Pager, 0)
                                                    },
                                                    new PhoneNumberDictionaryEntryType
                                                    {
                                                        Key = PhoneNumberKeyType.HomeFax,
                                                        Value = contactData.GetPhoneNumber(PhoneNumberType.HomeFax, 0)
                                                    },
                                                    new PhoneNumberDictionaryEntryType
                                                    {
                                                        Key = PhoneNumberKeyType.BusinessFax,
                                                        Value = contactData.GetPhoneNumber(PhoneNumberType.BusinessFax, 0)
                                                    }
                                                };

                            // Written at once, unlike indexed phone entries. It survives only if
                            // phoneNumbers stays empty.
                            contactItem.PhoneNumbers = numbers.ToArray();
                            break;
                        case UnindexedFieldURIType.contactsPhysicalAddresses:
                            setPhysicalAddr = true;
                            // Built Home first and Business second. The two assignments below swap
                            // them into physicalAddr's Business-then-Home order.
                            List<PhysicalAddressDictionaryEntryType>
                                paAddrs =
                                    new List<PhysicalAddressDictionaryEntryType>
                                                {
                                                    new PhysicalAddressDictionaryEntryType
                                                    {
                                                        City = contactData.HomeCity,
                                                        CountryOrRegion = contactData.HomeCountry,
                                                        PostalCode = contactData.HomeZip,
                                                        State = contactData.HomeState,
                                                        Street = contactData.HomeStreet,
                                                        Key = PhysicalAddressKeyType.Home
                                                    },
                                                    new PhysicalAddressDictionaryEntryType
                                                    {
                                                        City = contactData.BusCity,
                                                        CountryOrRegion = contactData.BusCountry,
                                                        PostalCode = contactData.BusZip,
                                                        State = contactData.BusState,
                                                        Street = contactData.BusStreet,
                                                        Key = PhysicalAddressKeyType.Business
                                                    }
                                                };

                            // Replaces both slot objects instead of copying fields into them.
                            // Street, city and other values set by earlier indexed paths are
                            // therefore discarded, and indexed paths that come later write into
                            // these new entries.
                            physicalAddr[0] = paAddrs[1];
                            physicalAddr[1] = paAddrs[0];
                            break;
                        case UnindexedFieldURIType.contactsProfession:
                            // Profession reuses JobTitle, so both properties carry the same value.
                            contactItem.Profession = contactData.JobTitle;
                            break;
                        case UnindexedFieldURIType.contactsSurname:
                            contactItem.Surname = contactData.LastName;
                            break;
                        case UnindexedFieldURIType.itemEffectiveRights:
                            // For a folder path that EqualsInvariant matches against
                            // "globaladdresslist*", rights are read-only and no share lookup is
                            // made.
                            if (folderPath.EqualsInvariant("globaladdresslist*")) //cannot edit gal
                            {
                                contactItem.EffectiveRights = new EffectiveRightsType() { Delete = false, Modify = false, Read = true };
                            }
                            else
                            {
                                // Created empty first so the branches below can set each flag on
                                // their own.
                                contactItem.EffectiveRights = new EffectiveRightsType();
                                // Picks the first AddressBook share visible to _currentUser whose
                                // owner username matches owner.UserName. The share list is fetched
                                // again every time this path is processed.
                                var share =
                                RenbeRix.HelperClasses.RemoteWrapper.GetSharesAvailableToUser(_currentUser).Where(
                                        s => s.OwnerUsername.EqualsInvariant(owner.UserName) && s.ShareType == SharingItem.AddressBook).FirstOrDefault();
                                if (share != null)
                                {
                                    // Delete and Modify need exactly Full access. Any other access
                                    // level leaves both false.
                                    contactItem.EffectiveRights.Delete = (share.Access == ShareAccess.Full);
                                    contactItem.EffectiveRights.Modify = (share.Access == ShareAccess.Full);
                                    // Read depends on the numeric order of ShareAccess values,
                                    // needing at least Full. Delete and Modify depend only on an
                                    // exact Full match. Renumbering the enum changes who may read.
                                    contactItem.EffectiveRights.Read = (share.Access >= ShareAccess.Full);
                                }
                                else
                                {
                                    // With no matching share, the item is reported readable but
                                    // not editable, the same as in the global address list case.
                                    contactItem.EffectiveRights.Delete = false;
                                    contactItem.EffectiveRights.Modify = false;
                                    contactItem.EffectiveRights.Read = true;
                                }
                            }

                            break;
                    }
                }
            }


            // Indexed phone entries replace the full list from contactsPhoneNumbers, whatever the
            // request order. For example, the paths [PhoneNumbers, indexed MobilePhone] leave only
            // the MobilePhone entry. With no indexed phone path, phoneNumbers is empty and the
            // full list stays.
            if (setPhoneNumbers && phoneNumbers.Count > 0)
                contactItem.PhoneNumbers = phoneNumbers.ToArray();

            // Once any address path was seen, both fixed Business and Home entries are written,
            // including fields nobody asked for, which stay null. A full physicalAddresses request
            // fills both entries in place, so its result is sent here as Business then Home.
            if (setPhysicalAddr)
                contactItem.PhysicalAddresses = physicalAddr;

            // Assigned every time, so a request with no recognised extended property still sets
            // ExtendedProperty to an empty array, replacing any earlier value.
            contactItem.ExtendedProperty = extendedProps.ToArray();
        }
    }
}
