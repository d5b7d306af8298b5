/*
 * Writes an EWS contact item as a "Contact" XML element, with the fields chosen by the request's
 * item shape. The main WriteResponse writes the item id, then any requested unindexed fields,
 * then, unless the base shape is IdOnly, the other fields listed in contactAllProperties. It then
 * writes four indexed-field groups and the extended properties. Each group helper keeps the
 * indexed paths for its own dictionary URIs, falls back to a default key set when showAll is set
 * and nothing was requested, and writes one Entry per key. Every method writes balanced start and
 * end tags, so the writer must sit where a Contact element may be opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using EWS;

namespace RenbeRix.EWS
{
    /// <summary>
    /// Contact response methods
    /// </summary>
    public partial class EwsXmlTranslator
    {
        /// <summary>
        /// Writes one Contact element in a fixed order: id, requested unindexed fields, the
        /// remaining default fields, the indexed groups (email, IM, phone, address), and finally
        /// extended properties.
        /// </summary>
        protected void WriteResponse(XmlWriter xmlWriter, ContactItemType contact, ItemResponseShapeType itemShape)
        {
            xmlWriter.WriteStartElement("Contact", nsTypes);

            // The item id is written before any property so that it is always the first child of
            // Contact.
            WriteResponse(xmlWriter, contact.ItemId);

            // Splits AdditionalProperties by path type. A null list becomes an empty one, so the
            // loops and Any lookups below never meet null. Paths of any other type are ignored by
            // this method.
            var addlPropsUnindexed = itemShape.AdditionalProperties == null ? new List<PathToUnindexedFieldType>() : itemShape.AdditionalProperties.Where(a => a is PathToUnindexedFieldType).Select(a => (PathToUnindexedFieldType)a).ToList();
            var addlPropsIndexed = itemShape.AdditionalProperties == null ? new List<PathToIndexedFieldType>() : itemShape.AdditionalProperties.Where(a => a is PathToIndexedFieldType).Select(a => (PathToIndexedFieldType)a).ToList();

            // Explicitly requested unindexed fields come first, in the order the request lists
            // them, and this happens even for the IdOnly shape.
            foreach (PathToUnindexedFieldType addlProp in addlPropsUnindexed)
                WriteResponse(xmlWriter, contact, addlProp.FieldURI);

            // For any shape other than IdOnly, each field in contactAllProperties is added unless
            // it was already written above. For example, a Default shape that also asks for
            // Surname writes Surname once, ahead of the other fields.
            if (itemShape.BaseShape != DefaultShapeNamesType.IdOnly)
                foreach (UnindexedFieldURIType fieldUri in contactAllProperties)
                    if (!addlPropsUnindexed.Any(u => u.FieldURI == fieldUri))
                        WriteResponse(xmlWriter, contact, fieldUri);

            // showAll only tells the group helpers to use their default keys when the request
            // named no indexed path for that group; requested keys are written whatever its value.
            var showAll = itemShape.BaseShape != DefaultShapeNamesType.IdOnly;

            WriteResponse_ContactEmailAddresses(xmlWriter, contact, showAll, addlPropsIndexed);
            WriteResponse_ContactImAddresses(xmlWriter, contact, showAll, addlPropsIndexed);
            WriteResponse_ContactPhoneNumbers(xmlWriter, contact, showAll, addlPropsIndexed);
            WriteResponse_ContactPhysicalAddresses(xmlWriter, contact, showAll, addlPropsIndexed);

            // Extended properties are written whenever the contact carries any, independent of the
            // base shape or of the additional properties.
            if (contact.ExtendedProperty != null && contact.ExtendedProperty.Length > 0)
                foreach (ExtendedPropertyType prop in contact.ExtendedProperty)
                    WriteResponse(xmlWriter, prop);

            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Writes an EmailAddresses element for the requested email keys, or for all three default
        /// keys when showAll is set and none were requested.
        /// </summary>
        private void WriteResponse_ContactEmailAddresses(XmlWriter xmlWriter, ContactItemType contact, bool showAll, List<PathToIndexedFieldType> indexedFieldList)
        {
            // The requested keys are sorted by their key string. Duplicates are not removed, so a
            // key requested twice produces two Entry elements.
            var fields = indexedFieldList.Where(f => f.FieldURI == DictionaryURIType.contactsEmailAddress).OrderBy(f => f.FieldIndex).ToList();
            // Defaults apply only when no email key was requested. If even one was requested, only
            // the requested keys are written.
            if (showAll && fields.Count == 0)
            {
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "EmailAddress1", FieldURI = DictionaryURIType.contactsEmailAddress });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "EmailAddress2", FieldURI = DictionaryURIType.contactsEmailAddress });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "EmailAddress3", FieldURI = DictionaryURIType.contactsEmailAddress });
            }

            // With IdOnly and no requested email key, the EmailAddresses element is left out
            // entirely rather than written empty.
            if (fields.Count == 0) return; //nothing requested

            xmlWriter.WriteStartElement("EmailAddresses", nsTypes);

            foreach (PathToIndexedFieldType indexedField in fields)
            {
                xmlWriter.WriteStartElement("Entry", nsTypes);
                xmlWriter.WriteAttributeString("Key", indexedField.FieldIndex);
                // MailboxType is written as "Mailbox" for every entry, whatever the stored address
                // holds.
                xmlWriter.WriteAttributeString("MailboxType", "Mailbox");

                // The key is trimmed and matched case-insensitively, then mapped to an array
                // position rather than to each entry's own key. EmailAddress2 reads element [1],
                // for example. A short array, a null array or an unknown key still yields an Entry
                // that carries only its attributes.
                if (contact.EmailAddresses != null)
                switch (indexedField.FieldIndex.Trim().ToLowerInvariant())
                {
                    case "emailaddress1":
                        if (contact.EmailAddresses.Length > 0)
                            xmlWriter.WriteString(contact.EmailAddresses[0].Value);
                        break;
                    case "emailaddress2":
                        if (contact.EmailAddresses.Length > 1)
                            xmlWriter.WriteString(contact.EmailAddresses[1].Value);
                        break;
                    case "emailaddress3":
                        if (contact.EmailAddresses.Length > 2)
                            xmlWriter.WriteString(contact.EmailAddresses[2].Value);
                        break;
                }

                xmlWriter.WriteEndElement(); // Entry
            }

            xmlWriter.WriteEndElement(); // EmailAddresses
        }

        /// <summary>
        /// Same pattern as the email helper, applied to the three IM address keys. IM entries carry
        /// only the Key attribute.
        /// </summary>
        private void WriteResponse_ContactImAddresses(XmlWriter xmlWriter, ContactItemType contact, bool showAll, List<PathToIndexedFieldType> indexedFieldList)
        {
            var fields = indexedFieldList.Where(f => f.FieldURI == DictionaryURIType.contactsImAddress).OrderBy(f => f.FieldIndex).ToList();
            if (showAll && fields.Count == 0)
            {
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "ImAddress1", FieldURI = DictionaryURIType.contactsImAddress });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "ImAddress2", FieldURI = DictionaryURIType.contactsImAddress });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "ImAddress3", FieldURI = DictionaryURIType.contactsImAddress });
            }

            if (fields.Count == 0) return; //nothing requested

            xmlWriter.WriteStartElement("ImAddresses", nsTypes);

            foreach (PathToIndexedFieldType indexedField in fields)
            {
                xmlWriter.WriteStartElement("Entry", nsTypes);
                xmlWriter.WriteAttributeString("Key", indexedField.FieldIndex);

                // As with email, each IM key selects a fixed array position, and a missing value
                // leaves the Entry empty.
                if (contact.ImAddresses != null)
                switch (indexedField.FieldIndex.Trim().ToLowerInvariant())
                {
                    case "imaddress1":
                        if (contact.ImAddresses.Length > 0)
                            xmlWriter.WriteString(contact.ImAddresses[0].Value);
                        break;
                    case "imaddress2":
                        if (contact.ImAddresses.Length > 1)
                            xmlWriter.WriteString(contact.ImAddresses[1].Value);
                        break;
                    case "imaddress3":
                        if (contact.ImAddresses.Length > 2)
                            xmlWriter.WriteString(contact.ImAddresses[2].Value);
                        break;
                }

                xmlWriter.WriteEndElement(); // Entry
            }

            xmlWriter.WriteEndElement(); // ImAddresses
        }

        /// <summary>
        /// Writes PhoneNumbers for the requested phone keys. When showAll is set and none were
        /// requested, it uses eight default keys, which are a subset of the keys the switch
        /// recognises.
        /// </summary>
        private void WriteResponse_ContactPhoneNumbers(XmlWriter xmlWriter, ContactItemType contact, bool showAll, List<PathToIndexedFieldType> indexedFieldList)
        {
            var fields = indexedFieldList.Where(f => f.FieldURI == DictionaryURIType.contactsPhoneNumber).OrderBy(f => f.FieldIndex).ToList();
            if (showAll && fields.Count == 0)
            {
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "HomePhone", FieldURI = DictionaryURIType.contactsPhoneNumber });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "HomePhone2", FieldURI = DictionaryURIType.contactsPhoneNumber });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "BusinessPhone", FieldURI = DictionaryURIType.contactsPhoneNumber });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "BusinessPhone2", FieldURI = DictionaryURIType.contactsPhoneNumber });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "MobilePhone", FieldURI = DictionaryURIType.contactsPhoneNumber });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "BusinessFax", FieldURI = DictionaryURIType.contactsPhoneNumber });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "HomeFax", FieldURI = DictionaryURIType.contactsPhoneNumber });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Pager", FieldURI = DictionaryURIType.contactsPhoneNumber });
            }

            // No requested keys under IdOnly means no PhoneNumbers element at all.
            if (fields.Count == 0) return; //nothing requested

            PhoneNumberDictionaryEntryType ph = null;

            xmlWriter.WriteStartElement("PhoneNumbers", nsTypes);

            foreach (PathToIndexedFieldType indexedField in fields)
            {
                xmlWriter.WriteStartElement("Entry", nsTypes);
                xmlWriter.WriteAttributeString("Key", indexedField.FieldIndex);

                // Reset on each pass so that a match found for the previous key is not written
                // again under this key.
                ph = null;

                // Unlike email and IM, phone entries are found by their own Key value rather than
                // by position. FirstOrDefault means that only the first entry with a given key is
                // used when several share it.
                if (contact.PhoneNumbers != null)
                switch (indexedField.FieldIndex.Trim().ToLowerInvariant())
                {
                    case "assistantphone":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.AssistantPhone);
                        break;
                    case "businessfax":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.BusinessFax);
                        break;
                    case "businessphone":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.BusinessPhone);
                        break;
                    case "businessphone2":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.BusinessPhone2);
                        break;
                    case "callback":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.Callback);
                        break;
                    case "carphone":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.CarPhone);
                        break;
                    case "companymainphone":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.CompanyMainPhone);
                        break;
                    case "homefax":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.HomeFax);
                        break;
                    case "homephone":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.HomePhone);
                        break;
                    case "homephone2":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.HomePhone2);
                        break;
                    case "isdn":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.Isdn);
                        break;
                    case "mobilephone":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.MobilePhone);
                        break;
                    case "otherfax":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.OtherFax);
                        break;
                    case "othertelephone":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.OtherTelephone);
                        break;
                    case "pager":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.Pager);
                        break;
                    case "primaryphone":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.PrimaryPhone);
                        break;
                    case "radiophone":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.RadioPhone);
                        break;
                    case "telex":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.Telex);
                        break;
                    case "ttytddphone":
                        ph = contact.PhoneNumbers.FirstOrDefault(p => p.Key == PhoneNumberKeyType.TtyTddPhone);
                        break;
                }

                // The value is written only when an entry was found and its value passes HasValue;
                // otherwise the Entry contains just the Key attribute.
                if (ph != null && ph.Value.HasValue())
                    xmlWriter.WriteString(ph.Value);

                xmlWriter.WriteEndElement(); // Entry
            }

            xmlWriter.WriteEndElement(); // PhoneNumbers
        }

        /// <summary>
        /// Writes PhysicalAddresses with one Entry per address key (for example Home or Business).
        /// Each Entry holds child elements for the requested subfields of that key.
        /// </summary>
        private void WriteResponse_ContactPhysicalAddresses(XmlWriter xmlWriter, ContactItemType contact, bool showAll, List<PathToIndexedFieldType> indexedFieldList)
        {
            // Any of the five address subfield URIs counts as an address request. Each path pairs
            // one subfield with one key.
            var fields = indexedFieldList.Where(f => f.FieldURI == DictionaryURIType.contactsPhysicalAddressCity ||
                                                     f.FieldURI == DictionaryURIType.contactsPhysicalAddressCountryOrRegion ||
                                                     f.FieldURI == DictionaryURIType.contactsPhysicalAddressPostalCode ||
                                                     f.FieldURI == DictionaryURIType.contactsPhysicalAddressState ||
                                                     f.FieldURI == DictionaryURIType.contactsPhysicalAddressStreet)
                                         .OrderBy(f => f.FieldIndex).ToList();
            // The defaults request all five subfields for Home and for Business, which gives ten
            // paths.
            if (showAll && fields.Count == 0)
            {
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Home", FieldURI = DictionaryURIType.contactsPhysicalAddressStreet });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Home", FieldURI = DictionaryURIType.contactsPhysicalAddressCity });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Home", FieldURI = DictionaryURIType.contactsPhysicalAddressState });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Home", FieldURI = DictionaryURIType.contactsPhysicalAddressCountryOrRegion });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Home", FieldURI = DictionaryURIType.contactsPhysicalAddressPostalCode });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Business", FieldURI = DictionaryURIType.contactsPhysicalAddressStreet });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Business", FieldURI = DictionaryURIType.contactsPhysicalAddressCity });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Business", FieldURI = DictionaryURIType.contactsPhysicalAddressState });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Business", FieldURI = DictionaryURIType.contactsPhysicalAddressCountryOrRegion });
                fields.Add(new PathToIndexedFieldType() { FieldIndex = "Business", FieldURI = DictionaryURIType.contactsPhysicalAddressPostalCode });
            }

            if (fields.Count == 0) return; //nothing requested

            // The sort is needed because the defaults are added Home first and are not in key
            // order. Grouping below only works if paths with equal keys are adjacent. OrderBy is
            // stable, so subfield order within a key is kept. For example, the defaults become
            // five Business paths followed by five Home paths.
            fields = fields.OrderBy(f => f.FieldIndex).ToList();

            xmlWriter.WriteStartElement("PhysicalAddresses", nsTypes);

            // fields has at least one element here because of the empty-list return above. The
            // first key opens the first Entry before the loop starts.
            string curKey = fields[0].FieldIndex;
            PhysicalAddressDictionaryEntryType pa = GetPhysicalAddress(contact, curKey);

            xmlWriter.WriteStartElement("Entry", nsTypes);
            xmlWriter.WriteAttributeString("Key", curKey);

            foreach (PathToIndexedFieldType indexedField in fields)
            {
                // A change of key closes the current Entry and opens the next one. The comparison
                // is exact and case-sensitive, so "home" and "Home" form separate Entries even
                // though GetPhysicalAddress resolves both to the same address.
                if (indexedField.FieldIndex != curKey)
                {
                    xmlWriter.WriteEndElement(); // Entry
                    curKey = indexedField.FieldIndex;
                    pa = GetPhysicalAddress(contact, curKey);

                    xmlWriter.WriteStartElement("Entry", nsTypes);
                    xmlWriter.WriteAttributeString("Key", curKey);
                }

                // When the contact has no address for this key, the Entry keeps only its Key
                // attribute and no subfield elements are written for it.
                if (pa != null)
                {
                    // Each path writes the one subfield it names, so a request for only Home City
                    // produces an Entry with a single City child.
                    switch (indexedField.FieldURI)
                    {
                        case DictionaryURIType.contactsPhysicalAddressStreet:
                            xmlWriter.WriteElementString("Street", nsTypes, pa.Street);
                            break;
                        case DictionaryURIType.contactsPhysicalAddressCity:
                            xmlWriter.WriteElementString("City", nsTypes, pa.City);
                            break;
                        case DictionaryURIType.contactsPhysicalAddressState:
                            xmlWriter.WriteElementString("State", nsTypes, pa.State);
                            break;
                        case DictionaryURIType.contactsPhysicalAddressPostalCode:
                            xmlWriter.WriteElementString("PostalCode", nsTypes, pa.PostalCode);
                            break;
                        case DictionaryURIType.contactsPhysicalAddressCountryOrRegion:
                            xmlWriter.WriteElementString("CountryOrRegion", nsTypes, pa.CountryOrRegion);
                            break;
                    }
                }
            }

            // Closes whichever Entry is still open: the one opened before the loop, or the last
            // one opened inside it.
            xmlWriter.WriteEndElement(); // Entry
            xmlWriter.WriteEndElement(); // PhysicalAddresses
        }

        /// <summary>
        /// Resolves an address key string to the contact's first address entry with that key. It
        /// returns null when the contact has no addresses, when nothing matches, or when the key is
        /// not home, business or other.
        /// </summary>
        private PhysicalAddressDictionaryEntryType GetPhysicalAddress(ContactItemType contact, string keyStr)
        {
            if (contact.PhysicalAddresses == null) return null;
            // The key is trimmed and lowercased before matching, so the key string must not be
            // null.
            switch (keyStr.Trim().ToLowerInvariant())
            {
                case "home":
                    return contact.PhysicalAddresses.FirstOrDefault(a => a.Key == PhysicalAddressKeyType.Home);
                case "business":
                    return contact.PhysicalAddresses.FirstOrDefault(a => a.Key == PhysicalAddressKeyType.Business);
                case "other":
                    return contact.PhysicalAddresses.FirstOrDefault(a => a.Key == PhysicalAddressKeyType.Other);
                default:
                    return null;
            }
        }
    }
}
