using System;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Web;
using System.Web.Services;
using ZallaLio.Config.Exceptions;
using ZallaLio.RemoteInterface.DataClasses;
using ZallaLio.Config.MailingLists;
using EvbeDex.Common.Attributes;
using RenbeRix.HelperClasses;

namespace RenbeRix.Services
{
    /// <summary>
    /// This web service handles all functions dealing with mailing lists.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/", Description = "This web service handles all functions dealing with mailing lists.")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class svcMailListAdmin : WebService
    {
        /// <summary>
        /// Builds "ClassName - Method: (args)". For example, AddList with ["a","b"] gives
        /// "svcMailListAdmin - AddList: (a, b, )". It returns "" when method is null, and a null
        /// arguments list throws.
        /// </summary>
        private string CreateLogString(System.Reflection.MethodBase method, List<string> arguments)
        {
            string stringArgs = ListToString(arguments.ToArray());

            if (method != null)
                return (this.GetType().Name) + " - " + (method.Name) + ": " + stringArgs;
            else
                return ""; //Invalid parameters
        }

        /// <summary>
        /// Each item is followed by ", ", so ["a","b"] gives "(a, b, )" with a trailing separator,
        /// and an empty array gives "()". It returns "" for null.
        /// </summary>
        private string ListToString(string[] items)
        {
            if (items != null)
            {
                StringBuilder output = new StringBuilder("(");
                foreach (string s in items)
                    output.Append((s + ", "));

                output.Append(")");

                return output.ToString();
            }
            else
                return ""; //Invalid parameters
        }

        #region Subscriber Field Methods

        #region Default Subscriber Fields

        #region Structs
        /// <summary>
        /// One name and value pair. For default fields Value holds the default, and for a
        /// subscriber it holds that subscriber's value.
        /// </summary>
        public struct SubscriberFieldType
        {
            /// <summary>
            /// Subscriber field name
            /// </summary>
            [WebServiceDescription("Subscriber field name")]
            public string Name;
            /// <summary>
            /// Subscriber field value
            /// </summary>
            [WebServiceDescription("Subscriber field value")]
            public string Value;
        }

        /// <summary>
        /// Count mirrors the length of SubscriberFields on success and is 0 on failure.
        /// </summary>
        public struct SubscriberFieldListResult
        {
            /// <summary>
            /// If success or failure.
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The message associated with the result code.
            /// </summary>
            public string Message;
            /// <summary>
            /// The count of subscriber fields.
            /// </summary>
            [WebServiceDescription("The count of subscriber fields.")]
            public int Count;
            /// <summary>
            /// A list of SubscriberFieldType values.
            /// </summary>
            [WebServiceDescription("A list of SubscriberFieldType values.")]
            public SubscriberFieldType[] SubscriberFields;
        }
        #endregion


        /// <summary>
        /// Gets the default subscriber fields for the specified domain.
        /// </summary>
        /// <param name="AuthUserName">Username to use for authentication.</param>
        /// <param name="AuthPassword">Password for associated username.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <returns>Returns a SubscriberFieldListResult object.</returns>
        [WebMethod(Description = "Gets the default subscriber fields for the specified domain.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        public SubscriberFieldListResult GetDefaultSubscriberFields(string AuthUserName, string AuthPassword, string DomainName)
        {
            // The result starts as success with code 0. Each failure branch below overwrites all
            // three status fields.
            SubscriberFieldListResult returnResult = new SubscriberFieldListResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;
            returnResult.Count = 0;
            // An empty array rather than null is returned on every failure path, with Count 0.
            returnResult.SubscriberFields = new SubscriberFieldType[] { };

            List<SubscriberFieldType> fields = new List<SubscriberFieldType>();

            // Try to Authenticate User
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            // Login returns null when there have been too many recent attempts, and UserData.Empty
            // when the credentials are wrong. The null check comes first so that the throttle
            // message wins.
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Get default subscriber fields
                try
                {
                    // Each definition is mapped to a name and its default value, in the order the
                    // wrapper returns them.
                    RemoteWrapper.GetMailListSubscriberFieldDefinitions(USER, DomainName).Each(p => fields.Add(new SubscriberFieldType { Name = p.Name, Value = p.DefaultValue }));

                    returnResult.Count = fields.Count;
                    returnResult.SubscriberFields = fields.ToArray();
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to get subscriber fields.";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Adds a default subscriber field to the specified domain.
        /// </summary>
        /// <param name="AuthUserName">Username to use for authentication.</param>
        /// <param name="AuthPassword">Password for associated username.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="SubscriberFieldName">The name of the new subscriber field.</param>
        /// <param name="SubscriberFieldValue">The value of the new subscriber field.</param>
        /// <returns>Returns a GenericResult object.</returns>
        [WebMethod(Description = "Adds a default subscriber field to the specified domain.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("SubscriberFieldName", "The name of the new subscriber field.")]
        [WebMethodInput("SubscriberFieldValue", "The value of the new subscriber field.")]
        public GenericResult AddDefaultSubscriberField(string AuthUserName, string AuthPassword, string DomainName, string SubscriberFieldName, string SubscriberFieldValue)
        {
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            // Try to Authenticate User
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Add SubscriberField
                try
                {
                    // An empty name is refused with -4 before anything is read from the server.
                    if (SubscriberFieldName.HasValue())
                    {
                        // Check to see if name var already added
                        if (!RemoteWrapper.GetMailListSubscriberFieldDefinitions(USER, DomainName).Any(p => p.Name.EqualsInvariant(SubscriberFieldName)))
                        {
                            // A new definition is built without an ID, so saving it creates an
                            // entry rather than updating one.
                            var subscriberFieldDefinition = new SubscriberFieldDefinition { Name = SubscriberFieldName, DefaultValue = SubscriberFieldValue };

                            RemoteWrapper.SaveMailListSubscriberFieldDefinition(USER, subscriberFieldDefinition, DomainName);
                        }
                        else
                        {
                            returnResult.ResultCode = -3;
                            returnResult.Message = "A subscriber field with that name already exists.";
                            returnResult.Result = false;
                        }
                    }
                    else
                    {
                        returnResult.ResultCode = -4;
                        returnResult.Message = "The subscriber field name must contain a value.";
                        returnResult.Result = false;
                    }
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to add subscriber field.";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Deletes a subscriber field from the specified domain.
        /// </summary>
        /// <param name="AuthUserName">Username to use for authentication.</param>
        /// <param name="AuthPassword">Password for associated username.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="SubscriberFieldName">The name of the new subscriber field.</param>
        /// <returns>Returns a GenericResult object.</returns>
        [WebMethod(Description = "Deletes a subscriber field from the specified domain.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("SubscriberFieldName", "The name of the new subscriber field.")]
        public GenericResult DeleteDefaultSubscriberField(string AuthUserName, string AuthPassword, string DomainName, string SubscriberFieldName)
        {
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            // Try to Authenticate User
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Delete SubscriberField
                try
                {
                    // The lookup is by name, because the delete call below needs the definition's
                    // ID.
                    SubscriberFieldDefinition subscriberFieldDefinition = RemoteWrapper.GetMailListSubscriberFieldDefinitions(USER, DomainName).FirstOrDefault(p => p.Name.EqualsInvariant(SubscriberFieldName));

                    if (subscriberFieldDefinition != null)
                    {
                        // The delete takes a list of IDs. Here it always holds exactly one.
                        RemoteWrapper.DeleteMailListSubscriberFieldDefinition(USER, DomainName, new List<int> { subscriberFieldDefinition.ID });
                    }
                    else
                    {
                        // Throwing sends an unknown name into the catch below, so a missing field
                        // reports -2 just like a server error.
                        throw new Exception("Failed to delete the subscriber field.");
                    }

                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to delete the subscriber field.";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }


        /// <summary>
        /// Updates a default subscriber field for the specified domain.
        /// </summary>
        /// <param name="AuthUserName">Username to use for authentication.</param>
        /// <param name="AuthPassword">Password for associated username.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="SubscriberFieldName">The name of the new subscriber field.</param>
        /// <param name="SubscriberFieldValue">The value of the new subscriber field.</param>
        /// <returns>Returns a GenericResult object.</returns>
        [WebMethod(Description = "Updates a default subscriber field for the specified domain.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("SubscriberFieldName", "The name of the new subscriber field.")]
        [WebMethodInput("SubscriberFieldValue", "The value of the new subscriber field.")]
        public GenericResult UpdateDefaultSubscriberField(string AuthUserName, string AuthPassword, string DomainName, string SubscriberFieldName, string SubscriberFieldValue)
        {
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            // Try to Authenticate User
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Update SubscriberField
                try
                {
                    if (SubscriberFieldName.HasValue())
                    {
                        // The existing definition is loaded so that its ID is kept and the save
                        // updates it instead of adding a new one.
                        SubscriberFieldDefinition subscriberFieldDefinition = RemoteWrapper.GetMailListSubscriberFieldDefinitions(USER, DomainName).FirstOrDefault(p => p.Name.EqualsInvariant(SubscriberFieldName));

                        if (subscriberFieldDefinition != null)
                        {
                            // Name is set to the value it was matched on, so only DefaultValue
                            // changes in effect.
                            subscriberFieldDefinition.Name = SubscriberFieldName;
                            subscriberFieldDefinition.DefaultValue = SubscriberFieldValue;

                            RemoteWrapper.SaveMailListSubscriberFieldDefinition(USER, subscriberFieldDefinition, DomainName);
                        }
                        else
                        {
                            returnResult.ResultCode = -3;
                            returnResult.Message = "A subscriber field with that name does not exist.";
                            returnResult.Result = false;
                        }

                    }
                    else
                    {
                        returnResult.ResultCode = -4;
                        returnResult.Message = "The subscriber field name must contain a value.";
                        returnResult.Result = false;
                    }
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to add subscriber field.";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        #endregion // Default Subscriber Fields

        #region Subscriber Fields

        /// <summary>
        /// Gets the subscriber fields for the specified user.
        /// </summary>
        /// <param name="AuthUserName">Username to use for authentication.</param>
        /// <param name="AuthPassword">Password for associated username.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="SubscriberEmail">The subscriber's email address.</param>
        /// <returns>Returns a SubscriberFieldListResult object.</returns>
        [WebMethod(Description = "Gets the subscriber fields for the specified user.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("SubscriberEmail", "The subscriber's email address.")]
        public SubscriberFieldListResult GetSubscriberFields(string AuthUserName, string AuthPassword, string DomainName, string SubscriberEmail)
        {
            SubscriberFieldListResult returnResult = new SubscriberFieldListResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;
            returnResult.Count = 0;
            returnResult.SubscriberFields = new SubscriberFieldType[] { };

            // Try to Authenticate User
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Get subscriber fields
                try
                {
                    // An address that is null, empty or only whitespace is refused with -3 before
                    // any lookup.
                    if (SubscriberEmail.HasValueTrimmed())
                    {
                        // This searches every subscriber in the domain and takes the first address
                        // that matches.
                        ListSubscriber subscriber = RemoteWrapper.GetMailListSubscribers(USER, DomainName).FirstOrDefault(p => p.EmailAddress.EqualsInvariant(SubscriberEmail));

                        if (subscriber != null)
                        {
                            // Count always equals the length of SubscriberFields because both come
                            // from the same FieldValues collection.
                            returnResult.Count = subscriber.FieldValues.Count;
                            returnResult.SubscriberFields = subscriber.FieldValues.Select(p => new SubscriberFieldType { Name = p.Name, Value = p.Value }).ToArray();
                        }
                        else
                        {
                            returnResult.ResultCode = -4;
                            returnResult.Message = "Subscriber email address not found.";
                            returnResult.Result = false;
                        }
                    }
                    else
                    {
                        returnResult.ResultCode = -3;
                        returnResult.Message = "SubscriberEmail parameter cannot be blank or null.";
                        returnResult.Result = false;
                    }
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to get subscriber fields.";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Updates the subscriber field for the specified subscriber.
        /// </summary>
        /// <param name="AuthUserName">Username to use for authentication.</param>
        /// <param name="AuthPassword">Password for associated username.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="SubscriberEmail">The subscriber's email address.</param>
        /// <param name="SubscriberFieldName">The name of the new subscriber field.</param>
        /// <param name="SubscriberFieldValue">The value of the new subscriber field.</param>
        /// <param name="SubscriberType">The mailing list subscriber type. Possible values: all, subscriber, or digest.</param>
        /// <returns>Returns a GenericResult object.</returns>
        [WebMethod(Description = "Updates the subscriber field for the specified subscriber.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("SubscriberEmail", "The subscriber's email address.")]
        [WebMethodInput("SubscriberFieldName", "The name of the new subscriber field.")]
        [WebMethodInput("SubscriberFieldValue", "The value of the new subscriber field.")]
        [WebMethodInput("SubscriberType", "The mailing list subscriber type. Possible values: all, subscriber, or digest.")]
        public GenericResult UpdateSubscriberField(string AuthUserName, string AuthPassword, string DomainName, string SubscriberEmail, string SubscriberFieldName, string SubscriberFieldValue, string SubscriberType)
        {
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            // Try to Authenticate User
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                ListSubscriberType listSubscriberType;
                // The parse ignores case, so "Digest" and "digest" both work. Like any
                // Enum.TryParse, it also accepts numeric strings.
                if (Enum.TryParse(SubscriberType, true, out listSubscriberType))
                {
                    // The helper reports through the ref result and writes it only on failure, so
                    // success keeps the defaults set above.
                    UpdateSubscriberField(USER, DomainName, SubscriberEmail, SubscriberFieldName, SubscriberFieldValue, listSubscriberType, ref returnResult);
                }
                else
                {
                    returnResult.ResultCode = -6;
                    returnResult.Message = "Invalid mailing list subscriber type.";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// This runs after authentication and permission checks and assumes both have passed. It
        /// only changes a field the subscriber already has and never adds one.
        /// </summary>
        private void UpdateSubscriberField(UserData USER, string DomainName, string SubscriberEmail, string SubscriberFieldName, string SubscriberFieldValue, ListSubscriberType type, ref GenericResult result)
        {
            try
            {
                if (SubscriberEmail.HasValueTrimmed())
                {
                    ListSubscriber subscriber = RemoteWrapper.GetMailListSubscribers(USER, DomainName).FirstOrDefault(p => p.EmailAddress.EqualsInvariant(SubscriberEmail));

                    if (subscriber != null)
                    {
                        // A field name the subscriber does not carry is refused with -5 instead of
                        // being created.
                        SubscriberField fieldValue = subscriber.FieldValues.FirstOrDefault(p => p.Name.EqualsInvariant(SubscriberFieldName));

                        if (fieldValue != null)
                        {
                            fieldValue.Name = SubscriberFieldName;
                            fieldValue.Value = SubscriberFieldValue;

                            // The whole subscriber is saved, with the chosen type, so the changed
                            // value is stored along with the rest of its details.
                            RemoteWrapper.SaveMailListSubscriberWithDetails(USER, DomainName, subscriber, type);
                        }
                        else
                        {
                            result.ResultCode = -5;
                            result.Message = "The subscriber field name not found.";
                            result.Result = false;
                        }
                    }
                    else
                    {
                        result.ResultCode = -4;
                        result.Message = "Subscriber email address not found.";
                        result.Result = false;
                    }
                }
                else
                {
                    result.ResultCode = -3;
                    result.Message = "SubscriberEmail parameter cannot be blank or null.";
                    result.Result = false;
                }
            }
            catch
            {
                result.ResultCode = -2;
                result.Message = "Failed to get subscriber fields.";
                result.Result = false;
            }
        }

        #endregion // Subscriber Fields

        #endregion // Subscriber Field Methods


        #region Struct Definitions
        /// <summary>
        /// Members appropriate to functions easily described as "Successful" or not.
        /// </summary>
        public struct GenericResult
        {
            /// <summary>
            /// If success or failure.
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The message associated with the result code.
            /// </summary>
            public string Message;
        }

        /// <summary>
        /// An object holding the results to list command settings.
        /// </summary>
        public struct ListCommandResult
        {
            /// <summary>
            /// If success or failure.
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The message associated with the result code.
            /// </summary>
            public string Message;
            /// <summary>
            /// The name of the list command address.
            /// </summary>
            [WebServiceDescription("The name of the list command address.")]
            public string commandAddress;
        }

        /// <summary>
        /// listNames holds the full names as returned by the wrapper.
        /// </summary>
        public struct MailingListResult
        {
            /// <summary>
            /// If success or failure.
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The message associated with the result code.
            /// </summary>
            public string Message;
            /// <summary>
            /// A list of mailing list names.
            /// </summary>
            [WebServiceDescription("A list of mailing list names.")]
            public string[] listNames;
        }

        /// <summary>
        /// Contains the values asked for from the GetRequestedListSettings method.
        /// </summary>
        public struct SettingsRequestResult
        {
            /// <summary>
            /// If success or failure.
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The message associated with the result code.
            /// </summary>
            public string Message;
            /// <summary>
            /// A list of 'key=value' pairs that contain the values of settings.  For a list of possible key names, refer to the GetRequestedListSettings function description.
            /// </summary>
            [WebServiceDescription("A list of 'key=value' pairs that contain the values of settings.  For a list of possible key names, refer to the GetRequestedListSettings function description.")]
            public string[] settingValues;
        }

        /// <summary>
        /// Returns the result of the method and the list of subscribers from that method
        /// </summary>
        public struct SubscriberListResult
        {
            /// <summary>
            /// If success or failure.
            /// </summary>
            public bool Result;
            /// <summary>
            /// The result code.
            /// </summary>
            public int ResultCode;
            /// <summary>
            /// The message associated with the result code.
            /// </summary>
            public string Message;
            /// <summary>
            /// A list of email addresses.
            /// </summary>
            [WebServiceDescription("A list of email addresses.")]
            public string[] Subscribers;
        }
        #endregion // Struct Definitions

        #region Web Methods

        /// <summary>
        /// Sets specific settings for the specified list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for setting list settings.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The name of the domain.</param>
        /// <param name="ListName">The name of the list to modify.</param>
        /// <param name="newSettings">A list of 'key=value' pairs that define which settings to modify. 
        ///     Possible key names can be found in the GetRequestedListSettings function description.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Sets specific settings for the specified list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("newSettings", "A list of 'key=value' pairs that define which settings to modify.  " +
         "Possible key names can be found in the GetRequestedListSettings function description.")]
        public GenericResult SetRequestedListSettings(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] newSettings)
        {
            GenericResult returnResult = new GenericResult();

            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Parse the arrays into actual settings to modify
                try
                {
                    // Make sure the ListName includes the domain
                    string FullListName = ListName.Split(new char[] { '@' })[0] + "@" + DomainName;

                    // Get settings already saved about the list
                    MailingList settings = RemoteWrapper.GetMailListMainSettings(USER, DomainName, FullListName);

                    // The settings are loaded first so that keys missing from the request keep
                    // their stored values when the whole object is written back.
                    string lowerKey;
                    // A null newSettings array makes the foreach throw. The outer catch then
                    // reports -2 and nothing is saved.
                    foreach (string cur in newSettings)
                    {
                        // Parse the key=value pair
                        string[] keyValuePair = cur.Split(new char[] { '=' }, 2);
                        // Split with a count of 2 keeps any later '=' in the value, so
                        // "subject=[a=b]" gives the key "subject" and the value "[a=b]". An entry
                        // with no '=' at all is skipped without any error.
                        if (keyValuePair.Length == 2)
                        {
                            // Each setting is converted in its own try. A bad value such as
                            // "disabled=yes" or "maxmessagesize=abc" throws in Convert, and only
                            // that entry is dropped. The other entries are still applied and the
                            // call still reports success.
                            try
                            {
                                // Only the key is trimmed and lowercased, so "  Disabled=true"
                                // still matches. The value is passed on exactly as sent.
                                lowerKey = keyValuePair[0].Trim().ToLowerInvariant();

                                // Keys that match no case are ignored without an error, so a
                                // misspelled key leaves that setting unchanged. When a key appears
                                // twice, the later entry wins because each one overwrites the same
                                // field.
                                switch (lowerKey)
                                {
                                    case "description":

                                        settings.Description = keyValuePair[1];

                                        break;

                                    case "disabled":

                                        settings.Disabled = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "moderator":
                                        // Append the domain when only a user name was given
                                        if (!keyValuePair[1].ContainsInvariant("@"))
                                        {
                                            settings.ModeratorAddress = keyValuePair[1] + "@" + DomainName;
                                        }
                                        else
                                        {
                                            settings.ModeratorAddress = keyValuePair[1];
                                        }

                                        break;

                                    case "password":

                                        settings.Password = keyValuePair[1];

                                        break;

                                    case "requirepassword":

                                        settings.RequirePassword = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "whocanpost":
                                        // The value is lowercased before matching, so "Anyone" and
                                        // "ANYONE" both select Anyone.
                                        switch (keyValuePair[1].ToLowerInvariant())
                                        {
                                            case "subscribersonly":
                                                settings.PostingPermissions = MailingListPostingPermissions.Subscribers;
                                                break;

                                            case "anyone":
                                                settings.PostingPermissions = MailingListPostingPermissions.Anyone;
                                                break;

                                            // The default shares a body with "moderatoronly". Any
                                            // value that is not recognized, such as "everyone",
                                            // sets ModeratorsOnly rather than leaving the
                                            // permission as it was.
                                            default:
                                            case "moderatoronly":
                                                settings.PostingPermissions = MailingListPostingPermissions.Moderator;
                                                break;
                                        }

                                        break;

                                    case "subject":

                                        settings.Subject = keyValuePair[1];

                                        break;

                                    case "prependsubject":

                                        settings.PrependSubject = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "maxmessagesize":

                                        // Convert.ToInt32 throws on text and on values outside the
                                        // Int32 range. The inner catch then drops just this entry
                                        // and the old size stays.
                                        settings.MaxMessageSize = Convert.ToInt32(keyValuePair[1]);

                                        break;

                                    case "digestmode":

                                        settings.EnableDigest = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "sendsubscribe":

                                        settings.SendSubscribeEmail = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "sendunsubscribe":

                                        settings.SendUnsubscribeEmail = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "allowunsubscribe":

                                        settings.AllowUnsubscribeViaSubject = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "disablelistcommand":

                                        settings.DisableListCommand = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "disablesubscribecommand":

                                        settings.DisableSubscriptions = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "listtoaddress":

                                        settings.ListToAddress = keyValuePair[1];

                                        break;

                                    case "listfromaddress":

                                        settings.ListFromAddress = keyValuePair[1];

                                        break;

                                    case "listreplytoaddress":

                                        settings.ListReplyToAddress = keyValuePair[1];

                                        break;

                                    case "enableheader":

                                        settings.UseHeader = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "enablefooter":

                                        settings.UseTrailer = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "enableposterwhitelist":

                                        settings.EnablePosterList = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "enabledoubleoptin":

                                        settings.DoubleOptIn = Convert.ToBoolean(keyValuePair[1]);

                                        break;

                                    case "disablelisterrorreplies":

                                        settings.DisableListErrorReplies = Convert.ToBoolean(keyValuePair[1]);

                                        break;
                                }
                            }
                            catch { }
                        }
                    }

                    // Set the list with the new settings
                    RemoteWrapper.SetMailListMainSettings(USER, FullListName, settings);
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to set settings";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }

            return returnResult;
        }

        /// <summary>
        /// Gets specific settings for the specified list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for retrieving list settings.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The name of the domain.</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="requestedSettings">A list of settings to retrieve for the list. Possible values are:
        ///     <ul>
        ///         <li>description</li>
        ///         <li>disabled</li>
        ///         <li>moderator</li>
        ///         <li>password</li>
        ///         <li>whocanpost (anyone, subscribersonly, moderatoronly)</li>
        ///         <li>subject (text tadd tsubject)</li>
        ///         <li>prependsubject (true/false)</li>
        ///         <li>maxmessagesize (in KB)</li>
        ///         <li>[DEPRECATED] replytolist (true/false) - Use listreplytoaddress setting instead</li>
        ///         <li>digestmode (true/false)</li>
        ///         <li>sendsubscribe (true/false)</li>
        ///         <li>sendunsubscribe (true/false)</li>
        ///         <li>allowunsubscribe (true/false)</li>
        ///         <li>disablelistcommand (true/false)</li>
        ///         <li>disablesubscribecommand (true/false)</li>
        ///         <li>enableheader (true/false)</li>
        ///         <li>enablefooter (true/false)</li>
        ///         <li>enableposterwhitelist (true/false)</li>
        ///         <li>enabledoubleoptin (true/false)</li>
        ///         <li>disablelisterrorreplies (true/false)</li>
        ///         <li>listtoaddress</li>
        ///         <li>listfromaddress</li>
        ///         <li>listreplytoaddress</li>
        ///     </ul></param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.
        ///
        /// <p>Additionally, settingValues will contain a list of requested settings formatted as 'setting=value'.</p></returns>
        [WebMethod(Description = "Gets specific settings for the specified list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("requestedSettings", "A list of settings to retrieve for the list.  " +
         "Possible values are:" +
         "<ul><li>description</li>" +
         "<li>disabled</li>" +
         "<li>moderator</li>" +
         "<li>password</li>" +
         "<li>whocanpost (anyone, subscribersonly, moderatoronly)</li>" +
         "<li>subject (text tadd tsubject)</li>" +
         "<li>prependsubject (true/false)</li>" +
         "<li>maxmessagesize (in KB)</li>" +
         "<li>[DEPRECATED] replytolist (true/false) - Use listreplytoaddress setting instead</li>" +
         "<li>digestmode (true/false)</li>" +
         "<li>sendsubscribe (true/false)</li>" +
         "<li>sendunsubscribe (true/false)</li>" +
         "<li>allowunsubscribe (true/false)</li>" +
         "<li>disablelistcommand (true/false)</li>" +
         "<li>disablesubscribecommand (true/false)</li>" +
         "<li>enableheader (true/false)</li>" +
         "<li>enablefooter (true/false)</li>" +
         "<li>enableposterwhitelist (true/false)</li>" +
         "<li>enabledoubleoptin (true/false)</li>" +
         "<li>disablelisterrorreplies (true/false)</li>" +
         "<li>listtoaddress</li>" +
         "<li>listfromaddress</li>" +
         "<li>listreplytoaddress</li></ul>")]
        public SettingsRequestResult GetRequestedListSettings(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] requestedSettings)
        {
            SettingsRequestResult returnResult = new SettingsRequestResult();

            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            List<string> returnedValues = new List<string>();

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Get the list settings and return the specified values
                try
                {
                    // Make sure the ListName includes the domain
                    string FullListName = ListName.Split(new char[] { '@' })[0] + "@" + DomainName;
                    MailingList settings = RemoteWrapper.GetMailListMainSettings(USER, DomainName, FullListName);

                    // The output follows the order of the request. A key asked for twice is listed
                    // twice, and an unknown key is left out with no error. A null array throws and
                    // is reported as -2.
                    foreach (string curSetting in requestedSettings)
                    {
                        // A failure while reading one setting drops only that entry. The remaining
                        // requested keys are still returned.
                        try
                        {
                            string lowerKey = curSetting.Trim().ToLowerInvariant();
                            switch (lowerKey)
                            {
                                case "description":
                                    returnedValues.Add("description=" + settings.Description);
                                    break;

                                case "disabled":
                                    returnedValues.Add("disabled=" + settings.Disabled.ToString());
                                    break;

                                case "moderator":
                                    returnedValues.Add("moderator=" + settings.ModeratorAddress);
                                    break;

                                case "password":
                                    returnedValues.Add("password=" + settings.Password);
                                    break;

                                case "requirepassword":
                                    returnedValues.Add("requirepassword=" + settings.RequirePassword.ToString());
                                    break;

                                case "whocanpost":
                                    // This returns the enum name, such as "SubscribersOnly" or
                                    // "ModeratorsOnly". The setter matches those names only after
                                    // lowercasing.
                                    returnedValues.Add("whocanpost=" + settings.PostingPermissions.ToString());
                                    break;

                                case "subject":
                                    returnedValues.Add("subject=" + settings.Subject);
                                    break;

                                case "prependsubject":
                                    returnedValues.Add("prependsubject=" + settings.PrependSubject.ToString());
                                    break;

                                case "maxmessagesize":
                                    // The number is formatted with its default ToString through
                                    // string concatenation, for example "maxmessagesize=1024".
                                    returnedValues.Add("maxmessagesize=" + settings.MaxMessageSize);
                                    break;

                                case "digestmode":
                                    returnedValues.Add("digestmode=" + settings.EnableDigest.ToString());
                                    break;

                                case "sendsubscribe":
                                    returnedValues.Add("sendsubscribe=" + settings.SendSubscribeEmail.ToString());
                                    break;

                                case "sendunsubscribe":
                                    returnedValues.Add("sendunsubscribe=" + settings.SendUnsubscribeEmail.ToString());
                                    break;

                                case "allowunsubscribe":
                                    returnedValues.Add("allowunsubscribe=" + settings.AllowUnsubscribeViaSubject.ToString());
                                    break;

                                case "disablelistcommand":
                                    returnedValues.Add("disablelistcommand=" + settings.DisableListCommand.ToString());
                                    break;

                                case "disablesubscribecommand":
                                    returnedValues.Add("disablesubscribecommand=" + settings.DisableSubscriptions.ToString());
                                    break;

                                case "listtoaddress":
                                    returnedValues.Add("listtoaddress=" + settings.ListToAddress);
                                    break;

                                case "listfromaddress":
                                    returnedValues.Add("listfromaddress=" + settings.ListFromAddress);
                                    break;

                                case "listreplytoaddress":
                                    returnedValues.Add("listreplytoaddress=" + settings.ListReplyToAddress);
                                    break;

                                case "enableheader":
                                    returnedValues.Add("enableheader=" + settings.UseHeader.ToString());
                                    break;

                                case "enablefooter":
                                    returnedValues.Add("enablefooter=" + settings.UseTrailer.ToString());
                                    break;

                                case "enableposterwhitelist":
                                    returnedValues.Add("enableposterwhitelist=" + settings.EnablePosterList.ToString());
                                    break;

                                case "enabledoubleoptin":
                                    returnedValues.Add("enabledoubleoptin=" + settings.DoubleOptIn.ToString());
                                    break;

                                case "disablelisterrorreplies":
                                    returnedValues.Add("disablelisterrorreplies=" + settings.DisableListErrorReplies.ToString());
                                    break;
                            }
                        }
                        catch { }
                    }
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to get settings";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }

            // settingValues is filled on every path. It is empty after a login or permission
            // failure, and it keeps any values gathered before an exception in the outer try.
            returnResult.settingValues = returnedValues.ToArray();

            return returnResult;
        }

        /// <summary>
        /// Returns all mailing lists for the specified domain.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for retrieving mailing lists.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The name of the domain.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned.
        /// Also, the listNames node will contain the mailing lists that belong to the domain.
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Returns all mailing lists for the specified domain.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        public MailingListResult GetMailingListsByDomain(string AuthUserName, string AuthPassword, string DomainName)
        {
            MailingListResult returnResult = new MailingListResult();

            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;
            // The empty array is set up front so that the failure paths return an empty list, not
            // null.
            returnResult.listNames = new string[] { };

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Get the mail list names
                try
                {
                    MailListListingItem[] listItems = RemoteWrapper.GetMailListNames(USER, DomainName);
                    // The array is sized to the listing, and names are copied in the same order. A
                    // domain with no lists returns an empty array with success.
                    returnResult.listNames = new string[listItems.Length];

                    for (int i = 0; i < listItems.Length; i++)
                        returnResult.listNames[i] = listItems[i].Name;
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    // The domain name is put into the message so that a caller working on several
                    // domains can tell which one failed.
                    returnResult.Message = string.Format("Failed to retrieve the lists for '{0}'", DomainName);
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Deletes all mailing lists that belong to the specified domain.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for deleting all mailing lists of a domain.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The name of the domain to modify.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Deletes all mailing lists that belong to the specified domain.")]
        [WebMethodInput("DomainName", "The name of the domain to modify.")]
        public GenericResult DeleteAllLists(string AuthUserName, string AuthPassword, string DomainName)
        {
            GenericResult returnResult = new GenericResult();

            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Delete the lists
                try
                {
                    // This reads the global settings before the list names are loaded.
                    RemoteWrapper.GetGlobalMailSettings(USER);
                    MailListListingItem[] listData = RemoteWrapper.GetMailListNames(USER, DomainName);

                    foreach (MailListListingItem item in listData)
                    {
                        // Only the local part before '@' is passed, because the domain goes in as
                        // a separate argument. If one delete throws, the loop stops there: lists
                        // already deleted stay deleted and the call reports -2.
                        RemoteWrapper.DeleteMailListByName(USER, DomainName, item.Name.Split(new char[] { '@' })[0]);
                    }
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to delete the lists";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;

        }

        /// <summary>
        /// Deletes a specific mailing list that belongs to a domain.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for deleting a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list to delete.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Deletes a specific mailing list that belongs to a domain.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list to delete.")]
        public GenericResult DeleteList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            GenericResult returnResult = new GenericResult();

            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Delete the list
                string PureListName = ListName.Split(new char[] { '@' })[0];
                try
                {
                    RemoteWrapper.DeleteMailListByName(USER, DomainName, PureListName);
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to delete the list";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Gets the command list address for the specified domain.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for getting the list command address.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The name of the domain.</param>
        /// <returns>If successful, ListCommandResult.Result will be true and ListCommandResult.ResultCode will equal '0'. Also, the 
        /// member ListCommandResult.commandAddress will contain the variable username of the list address.
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Gets the command list address for the specified domain.")]
        [WebMethodInput("DomainName", "The name of the domain.")]
        public ListCommandResult GetListCommandAddress(string AuthUserName, string AuthPassword, string DomainName)
        {
            ListCommandResult returnResult = new ListCommandResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Get the domain settings
                try
                {
                    DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(USER, DomainName);

                    // commandAddress stays null on every failure path.
                    returnResult.commandAddress = domainSettings.ListCommandAddress;
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to get the list address";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Sets the command list address for the specified domain.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for setting the list command address.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The name of the domain to modify.</param>
        /// <param name="commandAddress">The username for the command list address.  This is typically stserv or listserv.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Sets the command list address for the specified domain.")]
        [WebMethodInput("DomainName", "The name of the domain to modify.")]
        [WebMethodInput("commandAddress", "The username for the command list address.  " +
         "This is typically stserv or listserv.")]
        public GenericResult SetListCommandAddress(string AuthUserName, string AuthPassword, string DomainName, string commandAddress)
        {
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if (USER.SecurityFlags.IsSystemAdmin)
            {
                // Get the domain settings
                try
                {
                    // The domain settings are loaded, changed in one field and written back whole,
                    // so all other domain settings keep their stored values.
                    DomainSettingsData domainSettings = RemoteWrapper.GetDomainSettings(USER, DomainName);
                    // The value is stored as sent, with no check for an empty name or a '@'.
                    domainSettings.ListCommandAddress = commandAddress;

                    RemoteWrapper.SetDomainSettings(USER, DomainName, domainSettings);
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to set the list address";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Adds a mailing list to the specified domain.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for adding a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <param name="Moderator">The domain user that is the moderator of the list.</param>
        /// <param name="Description">A textual description for the list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Adds a mailing list to the specified domain.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Moderator", "The domain user that is the moderator of the list.")]
        [WebMethodInput("Description", "A textual description for the list.")]
        public GenericResult AddList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Moderator, string Description)
        {
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                string fullModeratorAddress = Moderator.Split(new char[] { '@' })[0] + "@" + DomainName;
                Moderator = fullModeratorAddress.Substring(0, fullModeratorAddress.IndexOf('@'));

                // Add the list
                try
                {
                    MailingList newList = new MailingList();
                    newList.ListAddress = ListName;
                    newList.ModeratorAddress = Moderator;
                    newList.Description = Description;
                    // New lists start with the list command and subscribe commands turned off.
                    // These can be changed later through SetRequestedListSettings.
                    newList.DisableListCommand = true;
                    newList.DisableSubscriptions = true;
                    // These literal words are passed to the server as they are, not as real
                    // addresses.
                    newList.ListToAddress = "DEFAULT";
                    newList.ListFromAddress = "LISTADDRESS";
                    newList.ListReplyToAddress = "LISTADDRESS";

                    // The list returned by AddMailList is assigned but not read further. Success
                    // only means that no exception was thrown.
                    newList = RemoteWrapper.AddMailList(USER, DomainName, newList);
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to add the list";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Adds a subscriber to the specified list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for adding a subscriber to a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="Subscriber">The email address of the subscriber to add.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Adds a subscriber to the specified list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Subscriber", "The email address of the subscriber to add.")]
        public GenericResult AddSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
        {
            // This is a thin wrapper. Login, permission checks and error codes all live in
            // AddSubscriberToList.
            return this.AddSubscriberToList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, ListTypes.ListSubscribers);
        }

        /// <summary>
        /// This exposes the array overload, which sends the whole array in one call.
        /// </summary>
        [WebMethod(Description = "Adds subscribers for the given list.")]
        public GenericResult AddSubscriber2(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            return this.AddSubscriberToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, ListTypes.ListSubscribers);
        }

        /// <summary>
        /// Adds a digest subscriber to the specified list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for adding a subscriber to a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the list.</param>
        /// <param name="Subscriber">The email address of the digest subscriber to add.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Adds a digest subscriber to the specified list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Subscriber", "The email address of the digest subscriber to add.")]
        public GenericResult AddDigestSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
        {
            return AddSubscriberToList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, ListTypes.DigestSubscribers);

        }

        /// <summary>
        /// Being public without [WebMethod], this is not exposed as a SOAP operation. The
        /// AddSubscriber and AddDigestSubscriber wrappers reach it with a fixed listType.
        /// </summary>
        public GenericResult AddSubscriberToList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber, ListTypes listType)
        {
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Add the subscriber
                string fullListName = ListName.Split(new char[] { '@' })[0] + "@" + DomainName;
                try
                {
                    // A single address is wrapped in an array because the wrapper takes a batch.
                    RemoteWrapper.AddMailListSubscribers(USER, fullListName, new string[] { Subscriber }, listType);
                    // "Success" is set only on this path, so a caller can tell a completed add
                    // from an untouched default.
                    returnResult.Message = "Success";
                }
                catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
                {
                    returnResult.ResultCode = -3;
                    returnResult.Message = "Subscriber already exists";
                    returnResult.Result = false;

                    return returnResult;
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to add the subscriber";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = 20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        public GenericResult AddSubscriberToList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscriber, ListTypes listType)
        {
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Add the subscriber
                string fullListName = ListName.Split(new char[] { '@' })[0] + "@" + DomainName;
                try
                {
                    // The whole array is passed to AddMailListSubscribers in one call, so any
                    // failure reports one code for the whole batch.
                    RemoteWrapper.AddMailListSubscribers(USER, fullListName, Subscriber, listType);
                    returnResult.Message = "Success";
                }
                catch (EvbeDex.ZallaLio.MailStore.NameInUseException)
                {
                    returnResult.ResultCode = -3;
                    returnResult.Message = "Subscriber already exists";
                    returnResult.Result = false;

                    return returnResult;
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to add the subscriber";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = 20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Removes a subscriber to the specified list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for removing a subscriber from a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <param name="Subscriber">The email address of the subscriber to remove.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Removes a subscriber to the specified list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Subscriber", "The email address of the subscriber to remove.")]
        public GenericResult RemoveSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
        {
            return RemoveSubscriberFromList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, ListTypes.ListSubscribers);
        }

        /// <summary>
        /// Removes a digest subscriber to the specified list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for removing a subscriber from a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <param name="Subscriber">The email address of the digest subscriber to remove.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Removes a digest subscriber to the specified list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Subscriber", "The email address of the digest subscriber to remove.")]
        public GenericResult RemoveDigestSubscriber(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber)
        {
            return RemoveSubscriberFromList(AuthUserName, AuthPassword, DomainName, ListName, Subscriber, ListTypes.DigestSubscribers);
        }

        /// <summary>
        /// This is shared by RemoveSubscriber and RemoveDigestSubscriber, and only the listType
        /// differs.
        /// </summary>
        public GenericResult RemoveSubscriberFromList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string Subscriber, ListTypes listType)
        {

            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Remove the subscriber
                string fullListName = ListName.Split(new char[] { '@' })[0] + "@" + DomainName;
                try
                {
                    // The single address is wrapped in an array for the batch call. The listType
                    // decides whether a normal or a digest subscriber is removed.
                    RemoteWrapper.RemoveMailListSubscribers(USER, fullListName, new string[] { Subscriber }, listType);
                    returnResult.Message = "Success";
                }
                catch (SubscriberNotFoundException)
                {
                    returnResult.ResultCode = -3;
                    returnResult.Message = "Subscriber is not in this list";
                    returnResult.Result = false;

                    return returnResult;
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to remove the subscriber";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = 20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Returns the subscribers for the given list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for getting subscribers from a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// The SubscriberListResult struct will have a Subscribers member that will
        /// contain all of the member subscribers.
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Returns the subscribers for the given list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        public SubscriberListResult GetSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            return GetSubscriberListFromList(AuthUserName, AuthPassword, DomainName, ListName, ListTypes.ListSubscribers);
        }

        /// <summary>
        /// Returns the poster whitelist for the given list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for getting subscribers from a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// The SubscriberListResult struct will have a Subscribers member that will
        /// contain all of the whitelist posters.
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Returns the poster whitelist for the given list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        public SubscriberListResult GetPosterWhiteList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            return GetSubscriberListFromList(AuthUserName, AuthPassword, DomainName, ListName, ListTypes.PosterList);
        }

        /// <summary>
        /// Returns the kill list (blocked posters) the given list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for getting subscribers from a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// The SubscriberListResult struct will have a Subscribers member that will
        /// contain all of the kill list posters.
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Returns the kill list (blocked posters) the given list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        public SubscriberListResult GetPosterKillList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            return GetSubscriberListFromList(AuthUserName, AuthPassword, DomainName, ListName, ListTypes.KillList);
        }

        /// <summary>
        /// Returns the digest subscribers for the given list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for getting subscribers from a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// The SubscriberListResult struct will have a Subscribers member that will
        /// contain all of the digest subscribers.
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Returns the digest subscribers for the given list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        public SubscriberListResult GetDigestSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName)
        {
            return GetSubscriberListFromList(AuthUserName, AuthPassword, DomainName, ListName, ListTypes.DigestSubscribers);
        }

        /// <summary>
        /// This is shared by the four list getters, which differ only in listType: subscribers,
        /// digest, poster list and kill list.
        /// </summary>
        public SubscriberListResult GetSubscriberListFromList(string AuthUserName, string AuthPassword, string DomainName, string ListName, ListTypes listType)
        {
            SubscriberListResult returnResult = new SubscriberListResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Get the subscribers
                try
                {
                    // Make sure the ListName includes the domain
                    string FullListName = ListName.Split(new char[] { '@' })[0] + "@" + DomainName;

                    // The array is returned as the wrapper gives it. Subscribers stays null on
                    // every failure path because it has no default.
                    string[] subscribers = RemoteWrapper.GetMailListSubscribers(USER, DomainName, FullListName, listType);

                    returnResult.Subscribers = subscribers;
                    returnResult.Message = "Success";
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to get the subscriber list";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = 20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// Sets the subscribers for the given list. * NOTE: This method has been deprecated. Please use SetSubscriberList2 instead.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for adding subscribers to a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <param name="Subscribers">A list of email addresses that will become the new subscriber 
        ///     list for the mailing list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Sets the subscribers for the given list. *NOTE: This method has been deprecated. Please use SetSubscriberList2 instead.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Subscribers", "A list of email addresses that will become the new subscriber " +
         "list for the mailing list.")]
        public GenericResult SetSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            return this.SetSubscriberListToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, ListTypes.ListSubscribers);
        }

        /// <summary>
        /// Sets the subscribers for the given list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for adding subscribers to a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <param name="Subscribers">A list of email addresses that will become the new subscriber 
        ///     list for the mailing list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Sets the subscribers for the given list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Subscribers", "A list of email addresses that will become the new subscriber " +
         "list for the mailing list.")]
        public GenericResult SetSubscriberList2(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            return this.SetSubscriberListToList2(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, ListTypes.ListSubscribers);
        }

        /// <summary>
        /// Sets the digest subscribers for the given list. * NOTE: This method has been deprecated. Please use SetDigestSubscriberList2 instead.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for adding subscribers to a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <param name="Subscribers">A list of email addresses that will become the new digest subscriber 
        ///     list for the mailing list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Sets the digest subscribers for the given list. * NOTE: This method has been deprecated. Please use SetDigestSubscriberList2 instead.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Subscribers", "A list of email addresses that will become the new digest subscriber " +
         "list for the mailing list.")]
        public GenericResult SetDigestSubscriberList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            return this.SetSubscriberListToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, ListTypes.DigestSubscribers);
        }

        /// <summary>
        /// Sets the digest subscribers for the given list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for adding subscribers to a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <param name="Subscribers">A list of email addresses that will become the new digest subscriber 
        ///     list for the mailing list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Sets the digest subscribers for the given list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Subscribers", "A list of email addresses that will become the new digest subscriber " +
         "list for the mailing list.")]
        public GenericResult SetDigestSubscriberList2(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            return this.SetSubscriberListToList2(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, ListTypes.DigestSubscribers);
        }

        /// <summary>
        /// Sets the poster whitelist for the given list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for adding subscribers to a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <param name="Subscribers">A list of email addresses that will become the new poster whitelist 
        ///     for the mailing list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Sets the poster whitelist for the given list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Subscribers", "A list of email addresses that will become the new poster whitelist " +
         "for the mailing list.")]
        public GenericResult SetPosterWhiteList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            return this.SetSubscriberListToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, ListTypes.PosterList);
        }


        /// <summary>
        /// Sets the kill list (blocked posters) for the given list.
        /// </summary>
        /// <param name="AuthUserName">A valid user account that has adequate permissions for adding subscribers to a mailing list.</param>
        /// <param name="AuthPassword">The password for the user account.</param>
        /// <param name="DomainName">The domain that contains the list.</param>
        /// <param name="ListName">The name of the mailing list.</param>
        /// <param name="Subscribers">A list of email addresses that will become the new kill list 
        ///     for the mailing list.</param>
        /// <returns>If successful, result will be true and resultcode 0 will be returned. 
        /// If there was a failure, an error message and number will be returned.</returns>
        [WebMethod(Description = "Sets the kill list (blocked posters) for the given list.")]
        [WebMethodInput("DomainName", "The domain that contains the list.")]
        [WebMethodInput("ListName", "The name of the mailing list.")]
        [WebMethodInput("Subscribers", "A list of email addresses that will become the new kill list " +
         "for the mailing list.")]
        public GenericResult SetPosterKillList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers)
        {
            return this.SetSubscriberListToList(AuthUserName, AuthPassword, DomainName, ListName, Subscribers, ListTypes.KillList);
        }

        /// <summary>
        /// This is used by the original setters and by the poster and kill list setters.
        /// </summary>
        public GenericResult SetSubscriberListToList(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers, ListTypes listType)
        {
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Set the subscribers
                string fullListName = ListName.Split(new char[] { '@' })[0] + "@" + DomainName;
                try
                {
                    // The XML docs describe the array as the new list, so the stored list for this
                    // listType is replaced by the array, not added to.
                    RemoteWrapper.SetMailListSubscribers(USER, fullListName, Subscribers, listType);
                    returnResult.Message = "Success";
                }
                catch
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to set the subscriber list";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = 20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        /// <summary>
        /// This is used by the "2" setters and differs from SetSubscriberListToList only in the
        /// wrapper call.
        /// </summary>
        public GenericResult SetSubscriberListToList2(string AuthUserName, string AuthPassword, string DomainName, string ListName, string[] Subscribers, ListTypes listType)
        {
            GenericResult returnResult = new GenericResult();
            returnResult.Message = "";
            returnResult.ResultCode = 0;
            returnResult.Result = true;

            //********** Authenticate and get necessary objects *****************
            UserData USER = RemoteWrapper.Login(AuthUserName, AuthPassword, Context);
            if (USER == null)
            {
                returnResult.ResultCode = -20;
                returnResult.Message = "You have already attempted to log in too many times within a short period. You must wait a set amount of time before trying again. If you require assistance, please contact your email administrator.";
                returnResult.Result = false;
            }
            else if (USER == UserData.Empty)
            {
                returnResult.ResultCode = -1;
                returnResult.Message = "Failed to log in.";
                returnResult.Result = false;
            }
            else if ((USER.SecurityFlags.IsSystemAdmin)
                || (USER.SecurityFlags.IsDomainAdmin && USER.Domain.EqualsInvariant(DomainName)))
            {
                // Set the subscribers
                string fullListName = ListName.Split(new char[] { '@' })[0] + "@" + DomainName;
                try
                {
                    // This is the same flow as SetSubscriberListToList, but it goes through
                    // SetMailListSubscribers2. Its result codes and messages are the same.
                    RemoteWrapper.SetMailListSubscribers2(USER, fullListName, Subscribers, listType);
                    returnResult.Message = "Success";
                }
                catch (Exception)
                {
                    returnResult.ResultCode = -2;
                    returnResult.Message = "Failed to set the subscriber list";
                    returnResult.Result = false;
                }
            }
            else
            {
                returnResult.ResultCode = 20;
                returnResult.Message = "Invalid Permissions.";
                returnResult.Result = false;
            }
            return returnResult;
        }

        #endregion // Web Methods
    }
}
