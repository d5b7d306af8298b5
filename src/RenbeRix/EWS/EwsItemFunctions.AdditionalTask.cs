using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using ZallaLio.Config.Calendaring;
using EvbeDex.Standards.Calendaring;
using EvbeDex.Common;
using ZallaLio.Common;
using RenbeRix.HelperClasses;
using ZallaLio.RemoteInterface.DataClasses;

using CalendarEvent = EvbeDex.Standards.Calendaring.Event;
using EWS;

namespace RenbeRix.EWS
{
    public partial class EwsItemFunctions
    {
        /// <summary>
        /// Will set additional task items in to the provided TaskType reference
        /// that have been specified in the AdditionalProperties field of the 
        /// request.
        /// </summary>
        private void HandleAdditionalTaskProperties(BasePathToElementType[] additionalProperties, Todo taskData, ref TaskType taskType, UserData owner)
        {
            // Collects extended properties across the whole loop so they can be assigned as one
            // array at the end; the TaskType itself exposes them only as an array.
            List<ExtendedPropertyType> extendedTypeProps = new List<ExtendedPropertyType>();
            // Paths are handled in request order. A path whose data is missing adds nothing, so
            // the output can hold fewer entries than were requested.
            foreach (BasePathToElementType path in additionalProperties)
            {
                // The comparison is on the exact runtime type, not on "is", so a subclass of any
                // of these path types matches no branch and is ignored.
                if (path.GetType() == typeof(PathToExtendedFieldType))
                {
                    PathToExtendedFieldType pathElement = (PathToExtendedFieldType)path;

                    // A path is treated as named whenever PropertyName is set, even if it also
                    // carries an id or tag. A tag is only examined when there is neither a name
                    // nor a specified id.
                    if (pathElement.PropertyName != null)
                    {
                        // Named properties are skipped to keep the output clean.
                    }
                    else if (pathElement.PropertyIdSpecified)
                    {
                        // Ids not listed here reach the default case and produce no entry, so the
                        // client gets no value for them.
                        switch (pathElement.PropertyId)
                        {
                            // This is a timestamp of the last clientside
                            // sync and there is no associated data for this
                            // in the SM object
                            case 33031:
                                // Matched only so that it produces nothing, the same as the
                                // default case.
                                break;
                            // Written only when the task has at least one alarm; only the first
                            // alarm is used. An absolute trigger is formatted directly. A relative
                            // trigger is subtracted from the due date.
                            case 34050:
                                // Without this check, AlarmList[0] below would throw for a task
                                // with no alarms.
                                if (taskData.AlarmList.Count > 0)
                                {
                                    extendedTypeProps.Add(new ExtendedPropertyType()
                                        {
                                            ExtendedFieldURI = new PathToExtendedFieldType()
                                            {
                                                DistinguishedPropertySetId = DistinguishedPropertySetType.Common,
                                                DistinguishedPropertySetIdSpecified = true,
                                                PropertyId = 34050,
                                                PropertyIdSpecified = true,
                                                PropertyType = MapiPropertyTypeType.SystemTime,
                                            },
                                            Item = taskData.AlarmList[0].Trigger.UseAbsolute ? taskData.AlarmList[0].Trigger.Absolute.Value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'") : ((taskData.Due.Date - taskData.AlarmList[0].Trigger.Relative).ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'"))
                                        });
                                }
                                // The time is formatted as it stands, with a literal 'Z' appended;
                                // no time-zone conversion takes place here.
                                break;
                            // Unlike its neighbours, this id is always written: "True" when at
                            // least one alarm exists, otherwise "False", from bool.ToString().
                            case 34051:
                                extendedTypeProps.Add(new ExtendedPropertyType()
                                {
                                    ExtendedFieldURI = new PathToExtendedFieldType()
                                    {
                                        DistinguishedPropertySetId = DistinguishedPropertySetType.Common,
                                        DistinguishedPropertySetIdSpecified = true,
                                        PropertyId = 34051,
                                        PropertyIdSpecified = true,
                                        PropertyType = MapiPropertyTypeType.Boolean,
                                    },
                                    Item = (taskData.AlarmList.Count > 0).ToString()
                                });
                                // A single alarm is enough to make the value true. Any further
                                // alarms are not looked at.
                                break;
                            // Filled with the same value as id 34050: the first alarm's absolute
                            // time, or the due date minus its relative offset. Nothing is written
                            // when there is no alarm.
                            case 34144:
                                if (taskData.AlarmList.Count > 0)
                                {
                                    extendedTypeProps.Add(new ExtendedPropertyType()
                                        {
                                            ExtendedFieldURI = new PathToExtendedFieldType()
                                            {
                                                DistinguishedPropertySetId = DistinguishedPropertySetType.Common,
                                                DistinguishedPropertySetIdSpecified = true,
                                                PropertyId = 34144,
                                                PropertyIdSpecified = true,
                                                PropertyType = MapiPropertyTypeType.SystemTime,
                                            },
                                            Item = taskData.AlarmList[0].Trigger.UseAbsolute ? taskData.AlarmList[0].Trigger.Absolute.Value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'") : ((taskData.Due.Date - taskData.AlarmList[0].Trigger.Relative).ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'Z'"))
                                        });
                                }
                                // These two ids share identical logic. Any change to how the
                                // reminder time is derived has to be made in both places.
                                break;
                            // Unknown ids are ignored rather than rejected, so a request for them
                            // still succeeds.
                            default:
                                break;
                        }

                    }
                    else 
                    {
                        // The tag is read as hex when it starts with "0x" and as decimal
                        // otherwise. For example "0x0E17" becomes "0E17", which parses to 0xE17,
                        // and the decimal tag "3607" reaches the same case.
                        int code;
                        bool hasCode = false;
                        // Substring(2) strips only the prefix. HexNumber does not accept a "0x" of
                        // its own, so parsing the full string would fail.
                        if (pathElement.PropertyTag.StartsWithInvariant("0x"))
                            hasCode = int.TryParse(pathElement.PropertyTag.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out code);
                        else
                            hasCode = int.TryParse(pathElement.PropertyTag, out code);

                        // A tag that fails to parse skips the rest of this path's handling. There
                        // is no error and no entry.
                        if (!hasCode)
                            continue;

                        // The cases compare against the parsed number, but each entry echoes the
                        // client's original PropertyTag string, so the response keeps whatever
                        // spelling was requested.
                        switch (code)
                        {
                            // Matched only to produce nothing, the same as an unknown tag.
                            case 4340: break;
                            // A fixed integer value "0" is returned no matter what the task holds.
                            case 0xE17:
                                extendedTypeProps.Add(new ExtendedPropertyType()
                                {
                                    ExtendedFieldURI = new PathToExtendedFieldType()
                                    {
                                        PropertyTag = pathElement.PropertyTag,
                                        PropertyType = MapiPropertyTypeType.Integer,
                                    },
                                    Item = "0"
                                });
                                break;
                            // A fixed integer value "1025" is returned no matter what the task
                            // holds.
                            case 0xE07:
                                extendedTypeProps.Add(new ExtendedPropertyType()
                                {
                                    ExtendedFieldURI = new PathToExtendedFieldType()
                                    {
                                        PropertyTag = pathElement.PropertyTag,
                                        PropertyType = MapiPropertyTypeType.Integer,
                                    },
                                    Item = "1025"
                                });
                                break;
                            // A fixed Boolean "false" is returned no matter what the task holds.
                            case 0xE1B:
                                extendedTypeProps.Add(new ExtendedPropertyType()
                                {
                                    ExtendedFieldURI = new PathToExtendedFieldType()
                                    {
                                        PropertyTag = pathElement.PropertyTag,
                                        PropertyType = MapiPropertyTypeType.Boolean,
                                    },
                                    Item = "false"
                                });
                                break;
                            // Unlisted tags produce no entry.
                            default:
                                break;
                        }
                    }
                }
                else if (path.GetType() == typeof(PathToExceptionFieldType))
                {
                    // We do not support recurring events so we are skipping all event exceptions
                    continue;
                }
                else if (path.GetType() == typeof(PathToIndexedFieldType))
                {
                    // Indexed fields are not returned for tasks.
                }
                else if (path.GetType() == typeof(PathToUnindexedFieldType))
                {
                    // Each unindexed field below sets one TaskType member. Its matching *Specified
                    // flag is set alongside it, because value-typed members may not be serialized
                    // unless that flag is true.
                    PathToUnindexedFieldType pathElement = (PathToUnindexedFieldType)path;

                    // Field URIs with no case here, including all indexed-style item fields not
                    // listed, leave the TaskType unchanged.
                    switch (pathElement.FieldURI)
                    {
                        // These URIs are matched only to send nothing. Removing one has no effect,
                        // since an unmatched URI also sends nothing.
                        case UnindexedFieldURIType.itemMimeContent:
                        case UnindexedFieldURIType.itemAttachments:
                        case UnindexedFieldURIType.itemHasAttachments:
                        case UnindexedFieldURIType.itemResponseObjects:
                        case UnindexedFieldURIType.itemReminderNextTime:
                        case UnindexedFieldURIType.itemDisplayTo:
                        case UnindexedFieldURIType.itemDisplayCc:
                        case UnindexedFieldURIType.itemCulture:
                        case UnindexedFieldURIType.taskActualWork:
                        case UnindexedFieldURIType.taskAssignedTime:
                        case UnindexedFieldURIType.taskBillingInformation:
                        case UnindexedFieldURIType.taskChangeCount:
                        case UnindexedFieldURIType.taskCompanies:
                        case UnindexedFieldURIType.taskContacts:
                        case UnindexedFieldURIType.taskDelegationState:
                        case UnindexedFieldURIType.taskDelegator:
                        case UnindexedFieldURIType.taskIsAssignmentEditable:
                        case UnindexedFieldURIType.taskIsTeamTask:
                        case UnindexedFieldURIType.taskMileage:
                        case UnindexedFieldURIType.taskOwner:
                        case UnindexedFieldURIType.taskRecurrence:
                        case UnindexedFieldURIType.taskStatusDescription:
                        case UnindexedFieldURIType.taskTotalWork:
                            // We do not have data for these currently. No need to send them to the client
                            break;

                        // With no owner, the caller is treated as working on its own tasks and
                        // gets read, modify and delete. With an owner, the rights come from the
                        // first Tasks share that owner offers to _currentUser.
                        case UnindexedFieldURIType.itemEffectiveRights:
                            // A null owner skips the share lookup entirely.
                            if (owner == null)
                            {
                                // The create flags are false in every branch of this case.
                                taskType.EffectiveRights = new EffectiveRightsType
                                {
                                    CreateAssociated = false,
                                    CreateContents = false,
                                    CreateHierarchy = false,
                                    Delete = true,
                                    Modify = true,
                                    Read = true
                                };
                            }
                            else
                            {
                                // Find the task share from this owner
                                var shares = RemoteWrapper.GetSharesAvailableToUser(_currentUser).Where(s => s.OwnerUsername.EqualsInvariant(owner.UserName) && (s.ShareType == ZallaLio.RemoteInterface.Sharing.SharingItem.Tasks)).FirstOrDefault();
                                // FirstOrDefault yields null when the owner shares no tasks with
                                // the current user, which leads to the read-only branch below.
                                if (shares != null)
                                {
                                    // Modify and Delete are granted only for Full
                                    // access. Read depends on how the
                                    // ShareAccess values are ordered, so reordering that enum
                                    // changes the rights reported here.
                                    taskType.EffectiveRights = new EffectiveRightsType
                                    {
                                        CreateAssociated = false,
                                        CreateContents = false,
                                        CreateHierarchy = false,
                                        Delete = shares.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full,
                                        Modify = shares.Access == ZallaLio.RemoteInterface.Sharing.ShareAccess.Full,
                                        Read = shares.Access >= ZallaLio.RemoteInterface.Sharing.ShareAccess.Read
                                    };
                                }
                                else
                                {
                                    // An owner is given but no matching task share exists, so only
                                    // Read is granted.
                                    taskType.EffectiveRights = new EffectiveRightsType
                                    {
                                        CreateAssociated = false,
                                        CreateContents = false,
                                        CreateHierarchy = false,
                                        Delete = false,
                                        Modify = false,
                                        Read = true
                                    };
                                }
                            }
                            // The share list is fetched again each time this field appears in the
                            // path list.
                            break;
                        // The sent time is not tracked, so the creation date is used
                        case UnindexedFieldURIType.itemDateTimeSent:
                            // Only the Date of the Created value is copied, here and for
                            // DateTimeReceived, so both report the same moment.
                            taskType.DateTimeSent = taskData.Created.Date;
                            taskType.DateTimeSentSpecified = true;
                            break;
                        case UnindexedFieldURIType.itemDateTimeReceived:
                            taskType.DateTimeReceived = taskData.Created.Date;
                            taskType.DateTimeReceivedSpecified = true;
                            break;
                        case UnindexedFieldURIType.itemItemClass:
                            // The item class is a constant and is set for every task, whatever its
                            // data.
                            taskType.ItemClass = "IPM.Task";
                            break;
                        // A fixed size is reported
                        case UnindexedFieldURIType.itemSize:
                            // The same size of 1003 is reported for every task, regardless of its
                            // content.
                            taskType.Size = 1003;
                            taskType.SizeSpecified = true;
                            break;
                        // It is always normal
                        case UnindexedFieldURIType.itemSensitivity:
                            taskType.Sensitivity = SensitivityChoicesType.Normal;
                            taskType.SensitivitySpecified = true;
                            break;
                        // Subject
                        case UnindexedFieldURIType.itemSubject:
                            // Summary is copied as is. A null summary leaves Subject null.
                            taskType.Subject = taskData.Summary;
                            break;
                        // Categories
                        case UnindexedFieldURIType.itemCategories:
                            // Categories are split on commas with no trimming, so "Work, Home"
                            // yields "Work" and " Home".
                            if (taskData.Categories.HasValue())
                                taskType.Categories = taskData.Categories.Split(',');
                            break;
                        // The body of the task
                        case UnindexedFieldURIType.itemBody:
                            // Only a HtmlBody of true selects HTML; otherwise the Description is
                            // labelled as text. The body value is the same in both branches.
                            if (taskData.HtmlBody == true)
                                taskType.Body = new BodyType()
                                {
                                    BodyType1 = BodyTypeType.HTML,
                                    Value = taskData.Description
                                };
                            else
                                taskType.Body = new BodyType()
                                {
                                    BodyType1 = BodyTypeType.Text,
                                    Value = taskData.Description
                                };
                            break;
                        // Uses only the first alarm's relative offset, negated so that a trigger
                        // 15 minutes before gives "15". An absolute trigger is not considered
                        // here.
                        case UnindexedFieldURIType.itemReminderMinutesBeforeStart:
                            if (taskData.AlarmList.Count > 0)
                                taskType.ReminderMinutesBeforeStart = taskData.AlarmList[0].Trigger.Relative.Negate().TotalMinutes.ToString();
                            break;
                        case UnindexedFieldURIType.itemReminderIsSet:
                            // Set for every task, alarm or not, so the client always receives an
                            // explicit true or false.
                            taskType.ReminderIsSet = taskData.AlarmList.Count > 0;
                            taskType.ReminderIsSetSpecified = true;
                            break;
                        // Start date plus the first alarm's relative offset. For example, a start
                        // of 09:00 and an offset of -15 minutes gives a reminder at 08:45.
                        case UnindexedFieldURIType.itemReminderDueBy:
                            if (taskData.AlarmList.Count > 0)
                            {
                                // The start date is used here, whereas the extended reminder ids
                                // above use the due date.
                                taskType.ReminderDueBy = taskData.DateStart.Date + taskData.AlarmList[0].Trigger.Relative;
                                taskType.ReminderDueBySpecified = true;
                            }
                            break;
                        // Always normal
                        case UnindexedFieldURIType.itemImportance:
                            // Importance is not read from the task. Normal is always reported.
                            taskType.Importance = ImportanceChoicesType.Normal;
                            taskType.ImportanceSpecified = true;
                            break;
                        case UnindexedFieldURIType.itemDateTimeCreated:
                            // Rebuilt from its components with Kind set to Utc. This drops any
                            // sub-second part and labels the time as UTC without converting it.
                            taskType.DateTimeCreated = new DateTime(taskData.TimeStamp.Date.Year, taskData.TimeStamp.Date.Month, taskData.TimeStamp.Date.Day, taskData.TimeStamp.Date.Hour, taskData.TimeStamp.Date.Minute, taskData.TimeStamp.Date.Second, DateTimeKind.Utc);
                            taskType.DateTimeCreatedSpecified = true;
                            break;
                        // The complete date is sent only for completed tasks. For any other status
                        // the field is left unset and unspecified.
                        case UnindexedFieldURIType.taskCompleteDate:
                            if (taskData.Status == EventStatus.Completed)
                            {
                                taskType.CompleteDate = taskData.Completed.Date;
                                taskType.CompleteDateSpecified = true;
                            }
                            break;
                        case UnindexedFieldURIType.taskDueDate:
                            // ContainsDueDate keeps a task without a due date from reporting
                            // whatever default Due holds.
                            if (taskData.ContainsDueDate)
                            {
                                taskType.DueDate = taskData.Due.Date;
                                taskType.DueDateSpecified = true;
                            }
                            break;
                        case UnindexedFieldURIType.taskIsComplete:
                            // Follows the same Completed test as taskCompleteDate, so the two
                            // fields stay consistent.
                            taskType.IsComplete = taskData.Status == EventStatus.Completed;
                            taskType.IsCompleteSpecified = true;
                            break;
                        case UnindexedFieldURIType.taskIsRecurring:
                            // Recurrence is never reported, matching the skipped taskRecurrence
                            // field and the ignored exception paths.
                            taskType.IsRecurring = false;
                            taskType.IsRecurringSpecified = true;
                            break;
                        case UnindexedFieldURIType.taskPercentComplete:
                            // PercentComplete is copied without range checking.
                            taskType.PercentComplete = taskData.PercentComplete;
                            taskType.PercentCompleteSpecified = true;
                            break;
                        case UnindexedFieldURIType.taskStartDate:
                            taskType.StartDate = taskData.DateStart.Date;
                            taskType.StartDateSpecified = true;
                            break;
                        case UnindexedFieldURIType.taskStatus:
                            // None and Cancelled both map to Deferred. A status not listed here
                            // leaves Status at its previous value, yet StatusSpecified is still
                            // set.
                            switch (taskData.Status)
                            {
                                case EventStatus.None:
                                case EventStatus.Cancelled:
                                    taskType.Status = TaskStatusType.Deferred;
                                    break;

                                case EventStatus.NotStarted:
                                    taskType.Status = TaskStatusType.NotStarted;
                                    break;

                                case EventStatus.Waiting:
                                    taskType.Status = TaskStatusType.WaitingOnOthers;
                                    break;

                                case EventStatus.Completed:
                                    taskType.Status = TaskStatusType.Completed;
                                    break;

                                case EventStatus.InProgress:
                                    taskType.Status = TaskStatusType.InProgress;
                                    break;
                            }
                            // Set outside the inner switch, so it is true even when no status case
                            // matched.
                            taskType.StatusSpecified = true;
                            break;
                    }
                }
                

            }
            // Always assigned, even as an empty array when no extended path produced a value, so
            // any earlier ExtendedProperty on the TaskType is replaced.
            taskType.ExtendedProperty = extendedTypeProps.ToArray();

        }
    }
}
