/*
 * Keeps the header of one relay spool entry in a small text file and reads it back lazily. The
 * file starts with a status line, the return path and a comma-separated recipient line, followed
 * by "key: value" lines that Load passes to LoadVariableItem. ToString builds the same layout, and
 * Write overwrites the file with it, so each setter that calls Write saves the whole header at
 * once. Getters whose field still holds its starting sentinel (null recipients, -1 retry count,
 * minimum date, writing status) call Load before they answer. File errors in Load and Write are
 * swallowed rather than raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using ZallaLio.Config;
using ZallaLio.Config.Smarthost;
using EvbeDex.Common;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.Spam.Commtouch;

namespace EvbeDex.ZallaLio.RelayServer
{
    /// <summary>
    /// Fields start at sentinel values that mean "not read yet": recipients null, retrys -1,
    /// nextretry DateTime.MinValue and isWriting true. The lazy getters compare against these
    /// values, so changing a starting value changes when the file is read.
    /// </summary>
    [Serializable]
    public class SpoolHeader
    {
        private string returnPath = "";
        /// <summary>
        /// Stays true until a status line other than WRITING or FAILED is read; while it is true,
        /// each IsWriting read reloads the file.
        /// </summary>
        private bool isWriting = true;
        /// <summary>
        /// -1 means unread; Load turns it into 0 when the file has no usable retry line.
        /// </summary>
        private int retrys = -1;
        private DateTime nextretry = DateTime.MinValue;
        /// <summary>
        /// -1 means no declude weight; ToString leaves the line out in that case.
        /// </summary>
        private int decludeWt = -1;
        private static Mailman _mailman;
        /// <summary>
        /// 5 is the default; ToString writes a priority line only for other values.
        /// </summary>
        private int priority = 5;
        private string filePath;
        private string deliverToFolder = string.Empty;
        /// <summary>
        /// Maps a recipient to a smart host name. It is filled only from smarthost lines in
        /// LoadVariableItem and written back by ToString.
        /// </summary>
        private Dictionary<string, string> smartHostForRecipients = new Dictionary<string, string>();
        private string smtpAccountUserAddress = "";
        private string smtpAccountGuid = "";
        private bool failed;
        /// <summary>
        /// Null until Load parses the third line of the file; several getters treat null here as
        /// the signal to load.
        /// </summary>
        private ArrayList recipients;
        private ArrayList spamCheckList = new ArrayList();
        /// <summary>
        /// -1 means no external weight; a loaded addspamweight line also adds a matching entry to
        /// the spam check list.
        /// </summary>
        private int addSpamWeight = -1;
        private string returnPathDomain = "";
        private bool isAuthenticated;
        private string authUser = "";
        private string listAddress = "";
        private string dkSignature = "";
        private string dkimSignature = "";
        private bool priorityDetermined;
        private bool bypassThrottling;
        private SpoolMessageType messageType;
        private CommtouchMessageResult commtouchResult;

        /// <summary>
        /// Gets the smart host assigned to the recipient if one exists
        /// </summary>
        public bool GetSmartHostForRecipient(string recipient, out SmartHost smartHost)
        {
            // Takes the first entry whose key matches the recipient by EqualsInvariant. The map is
            // filled only by Load, and this method does not load first, so it sees entries only
            // after another member has read the file.
            var hostName = (from d in smartHostForRecipients
                    where d.Key.EqualsInvariant(recipient)
                    select d.Value).FirstOrDefault();

            if (hostName.HasValue())
            {
                // The map stores a host name; the SmartHost object is looked up from the settings
                // on each call.
                smartHost = mailman.settings.smartHostManager.Get(hostName);
                return true;
            }
            else
            {
                smartHost = null;
                return false;
            }
        }

        /// <summary>
        /// Resolved once through Mailman.Get and kept in a static field that all headers share.
        /// </summary>
        private static Mailman mailman
        {
            get
            {
                if (_mailman == null)
                {
                    _mailman = Mailman.Get();
                }
                return _mailman;
            }
        }

        /// <summary>
        /// Gets and sets the spam check results.
        /// </summary>
        public SpoolHeaderKeyValuePair[] SpamCheckResults
        {
            get
            {
                // Returns a new array, so changing it does not touch the stored list; assign
                // through the setter to replace the list and save it.
                return (SpoolHeaderKeyValuePair[])spamCheckList.ToArray(typeof(SpoolHeaderKeyValuePair));
            }
            set
            {
                spamCheckList = new ArrayList(value);
                Write();
            }
        }

        /// <summary>
        /// Gets and sets the details the spam checks returned.
        /// </summary>
        public List<string> SpamDetails { get; private set; }

        /// <summary>
        /// Gets and sets the custom headers.
        /// </summary>
        public Dictionary<string, string> CustomHeaders { get; private set; }

        /// <summary>
        /// Gets and sets the deliver to folder.
        /// </summary>
        public string DeliverToFolder
        {
            get { return deliverToFolder; }
            set { deliverToFolder = value; }
        }

        public DateTime NextRetry
        {
            get
            {
                // Loads only while the field still has its unread value. A file without a retry
                // line leaves it there, so the current time is used as the next attempt time.
                if (nextretry == DateTime.MinValue)
                {
                    Load();
                    if (nextretry == DateTime.MinValue)
                    {
                        nextretry = DateTime.Now;
                    }
                }
                return nextretry;
            }
            set { nextretry = value; }
        }

        /// <summary>
        /// Gets and sets whether there are any local deliveries in this spoolfile
        /// </summary>
        public bool ContainsLocalDeliveries { get; set; }

        public int Retrys
        {
            get
            {
                // After one Load the count is at least 0, so later reads do not touch the file.
                if (retrys == -1)
                {
                    Load();
                }
                return retrys;
            }
            set
            {
                retrys = value;
            }
        }

        public bool IsWriting
        {
            get
            {
                // While the status says the file is still being written, every read reloads it, so
                // polling this property picks up the status change once the file is finished.
                if (isWriting)
                {
                    Load();
                }
                return isWriting;
            }
        }

        public bool Failed
        {
            get { return failed; }
        }

        public string ReturnPath
        {
            get
            {
                // Checks recipients rather than returnPath to decide whether to load, because
                // returnPath starts as an empty string, which is also a valid loaded value.
                if (recipients == null)
                {
                    Load();
                }
                return returnPath;
            }
        }

        public string ReturnPathDomain
        {
            get
            {
                // Computed from ReturnPath once and cached; while the return path is empty it
                // stays empty and is computed again on each read.
                if (returnPathDomain.Length == 0 && ReturnPath.Length > 0)
                {
                    returnPathDomain = Parser.StripDomain(ReturnPath);
                }
                return returnPathDomain;
            }
        }

        public string AuthenticatedUser
        {
            get { return authUser; }
        }

        public string ListAddress
        {
            get { return listAddress; }
        }

        public string AuthenticatedUserDomain
        {
            get
            {
                // Uses the domain of the authenticated user; an unauthenticated or blank user
                // falls back to the return path domain.
                if (isAuthenticated && authUser != null && authUser.Length > 0)
                {
                    return Parser.StripDomain(authUser);
                }
                else
                {
                    return ReturnPathDomain;
                }
            }
        }

        public string DkSignature
        {
            get { return dkSignature; }
            set
            {
                dkSignature = value;
                Write();
            }
        }

        public string DkimSignature
        {
            get { return dkimSignature; }
            set
            {
                dkimSignature = value;
                Write();
            }
        }

        /// <summary> <see cref="CommtouchMessageResult" /> object for this spool file </summary>
        public CommtouchMessageResult CommtouchResult
        {
            get { return commtouchResult; }
            set
            {
                commtouchResult = value;
                Write();
            }
        }

        public bool IsAuthenticated
        {
            get { return isAuthenticated; }
        }

        public ArrayList Recipients
        {
            get
            {
                if (recipients == null)
                {
                    Load();
                }
                return recipients;
            }
        }

        public string FilePath
        {
            get { return filePath; }
        }

        public int DecludeWeight
        {
            get { return decludeWt; }
        }

        public string SmtpAccountGuid
        {
            get { return smtpAccountGuid; }
        }

        public string SmtpAccountUserAddress
        {
            get { return smtpAccountUserAddress; }
        }

        public int Priority
        {
            get
            {
                // Outside enterprise mode every header reports 5, whatever was stored or loaded.
                if (mailman.IsEnterprise == false)
                    return 5;
                return priority;
            }
            set
            {
                // Assigning the same value again after the priority is determined skips the file
                // rewrite. The first assignment always writes, even when it equals the default 5,
                // so that priorityDetermined is saved.
                if (priorityDetermined && priority == value)
                    return;

                priorityDetermined = true;
                priority = value;
                Write();
            }
        }

        public bool PriorityDetermined
        {
            get { return priorityDetermined; }
        }

        public SpoolMessageType MessageType
        {
            get { return messageType; }
            set
            {
                // An equal value returns early so the file is not rewritten.
                if (messageType == value)
                {
                    return;
                }
                messageType = value;
                Write();
            }
        }

        public bool BypassThrottling
        {
            get { return bypassThrottling; }
            // This setter does not write the file; the value reaches disk only on the next Write.
            set { bypassThrottling = value; }
        }

        public int AddSpamWeight
        {
            get { return addSpamWeight; }
        }

        /// <summary>
        /// Stores the path only; nothing is read until a lazy getter triggers Load.
        /// </summary>
        public SpoolHeader(string filePath)
        {
            this.filePath = filePath;
            SpamDetails = new List<string>();
            CustomHeaders = new Dictionary<string, string>();
        }

        /// <summary>
        /// Builds the text that Write saves. The first three lines have fixed positions because
        /// Load reads them by position; the remaining key lines can come in any order.
        /// </summary>
        public override string ToString()
        {
            // Loads first so that a header whose recipients were never read is not written back
            // with an empty recipient line.
            if (recipients == null)
            {
                Load();
            }

            StringBuilder sb = new StringBuilder(250);
            sb.AppendFormat("{0}\r\n{1}\r\n{2}\r\nretry: {3};{4}\r\n"
            , isWriting ? "Writing " : "Written "
            , returnPath
            , GetRecipientLine()
            , retrys.ToString()
            , nextretry.ToString(CultureInfo.InvariantCulture));

            // The auth line is written only when the user is authenticated and the name is not
            // empty; Load sets isAuthenticated from the line being present.
            if (this.isAuthenticated && authUser.Length > 0)
            {
                sb.AppendFormat("auth: {0}\r\n", authUser);
            }
            foreach (SpoolHeaderKeyValuePair pair in this.spamCheckList)
            {
                sb.AppendFormat("spamcheck: {0}\r\n", pair.ToString());
            }
            foreach (string pair in this.SpamDetails)
            {
                sb.AppendFormat("spamdetail: {0}\r\n", pair);
            }
            foreach (KeyValuePair<string, string> header in this.CustomHeaders)
            {
                sb.AppendFormat("customheader: {0}={1}\r\n", header.Key, header.Value);
            }
            // Optional lines are skipped when they hold their default, so a default header stays
            // short and Load keeps the field defaults.
            if (priority != 5)
            {
                sb.AppendFormat("priority: {0}\r\n", priority);
            }
            if (priorityDetermined)
            {
                sb.AppendFormat("priorityDetermined: {0}\r\n", priorityDetermined);
            }
            if (bypassThrottling)
            {
                sb.AppendFormat("bypassThrottling: {0}\r\n", bypassThrottling);
            }
            if (messageType != SpoolMessageType.Normal)
            {
                // Written as the numeric enum value, which LoadVariableItem parses back with
                // int.TryParse.
                sb.AppendFormat("messageType: {0}\r\n", (int)messageType);
            }
            if (this.addSpamWeight != -1)
            {
                sb.AppendFormat("addSpamWeight: {0}\r\n", addSpamWeight);
            }
            if (this.decludeWt != -1)
            {
                sb.AppendFormat("decludeWt: {0}\r\n", decludeWt);
            }
            if (this.deliverToFolder.HasValue())
            {
                sb.AppendFormat("deliverToFolder: {0}\r\n", deliverToFolder);
            }
            if (this.listAddress.Length > 0)
            {
                sb.AppendFormat("list: {0}\r\n", listAddress);
            }
            if (this.dkSignature.Length > 0)
            {
                sb.AppendFormat("dkSignature: {0}\r\n", this.dkSignature);
            }
            if (this.dkimSignature.Length > 0)
            {
                sb.AppendFormat("dkimSignature: {0}\r\n", this.dkimSignature);
            }

            foreach (string key in this.smartHostForRecipients.Keys)
            {
                sb.AppendFormat("smarthost: {0}={1}\r\n", key, this.smartHostForRecipients[key]);
            }

            if (this.smtpAccountUserAddress.HasValue())
            {
                sb.AppendFormat("smtpAccountUserAddress: {0}\r\n", smtpAccountUserAddress);
            }

            if (this.smtpAccountGuid.HasValue())
            {
                sb.AppendFormat("smtpAccountGuid: {0}\r\n", smtpAccountGuid);
            }

            // Always written, unlike the optional lines above.
            sb.AppendFormat("containsLocalDeliveries: {0}\r\n", ContainsLocalDeliveries);

            if (commtouchResult != null)
            {
                // The Commtouch result is stored as a single base64 token so it fits on one line.
                sb.AppendFormat("ctchResult: {0}\r\n", commtouchResult.SerializeToBase64());
            }
			
            return sb.ToString();
        }

        public void AddRecipient(string recipient, bool write, bool isForward)
        {
            if (recipients == null)
            {
                Load();
            }
            
            if (isForward)
            {
                recipient = "<fwd>" + recipient;
            }

            string newrec = recipient.ToUpperInvariant();
            // The check and the add run under the list's SyncRoot, so two callers cannot both add
            // the same address.
            lock (recipients.SyncRoot)
            {
                foreach (string a in recipients)
                {
                    if (newrec == a.ToUpperInvariant())
                    {
                        return;
                    }
                }
                // Stored with its original casing; only the comparison uses upper case.
                recipients.Add(recipient);
            }
            if (write)
            {
                Write();
            }
        }

        /// <summary>
        /// Matches the way AddRecipient stores entries: "&lt;FWD&gt;" plus the upper-cased address
        /// equals the upper-cased "&lt;fwd&gt;" form. Only the first match is removed. An address
        /// that is not present leaves the list unchanged, but the file is still written if asked.
        /// </summary>
        public void RemoveRecipient(string recipient, bool write, bool isForward)
        {
            if (recipients == null)
            {
                Load();
            }
            string newrec;
            if (isForward)
            {
                newrec = "<FWD>" + recipient.ToUpperInvariant();
            }
            else
            {
                newrec = recipient.ToUpperInvariant();
            }

            int i;
            lock (recipients.SyncRoot)
            {
                for (i = 0; i < recipients.Count; i++)
                {
                    if (newrec == ((string)recipients[i]).ToUpperInvariant())
                    {
                        recipients.RemoveAt(i);
                        break;
                    }
                }
            }
            if (write)
            {
                Write();
            }
        }

        /// <summary>
        /// Does not load or write; the emptied list reaches disk only on the next Write.
        /// </summary>
        public void ClearRecipients()
        {
            lock (recipients.SyncRoot)
            {
                recipients.Clear();
            }
        }

        /// <summary>
        /// Truncates and rewrites the whole file from ToString using the system default encoding.
        /// Exceptions are caught and dropped, so callers get no signal when the file was not
        /// updated.
        /// </summary>
        public void Write()
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(filePath, false, Encoding.Default))
                {
                    sw.Write(ToString());
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Joins recipients with commas and no spaces, the form that ParseRecipientsLine splits; an
        /// empty list gives an empty line.
        /// </summary>
        private string GetRecipientLine()
        {
            if (recipients.Count == 0)
            {
                return "";
            }

            StringBuilder sb = new StringBuilder();
            sb.Append(recipients[0]);
            for (int i = 1; i < recipients.Count; i++)
            {
                sb.AppendFormat(",{0}", recipients[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Adds the spam check results that are new to the SpoolHeader
        /// </summary>
        /// <param name="resultsToAdd">The new spam check results that need to be added</param>
        public void AddSpamCheckResults(List<SpoolHeaderKeyValuePair> resultsToAdd, List<string> details, Dictionary<string, string> customHeaders)
        {
            // Put result names in hash for easy lookup & comparison
            System.Collections.Hashtable existingResults = new Hashtable();
            // Existing names are compared trimmed and lower-cased, so " SPF " and "spf" count as
            // the same check.
            foreach (SpoolHeaderKeyValuePair pair in spamCheckList)
            {
                existingResults[pair.name.Trim().ToLowerInvariant()] = 0;
            }
            // Only results whose name is not already present are appended; existing entries keep
            // their values.
            foreach (SpoolHeaderKeyValuePair pair in resultsToAdd)
            {
                if (!existingResults.Contains(pair.name.Trim().ToLowerInvariant()))
                {
                    spamCheckList.Add(pair);
                }
            }
            // Details are appended without any duplicate check.
            this.SpamDetails.AddRange(details);
            foreach (KeyValuePair<string, string> header in customHeaders)
            {
                // Dictionary.Add throws on a key that is already present, which stops the method
                // before the final Write.
                this.CustomHeaders.Add(header.Key, header.Value);
            }
            Write();
        }

        /// <summary>
        /// Copies this header file for a forwarded message. It saves the current state, then copies
        /// the file line by line with the second line, the return path, replaced by forwardAddress.
        /// For example, the copy at newPath matches the original except that its second line reads
        /// forwardAddress.
        /// </summary>
        public void CopyForForward(string forwardAddress, string newPath)
        {
            Write();
            string[] lines;

            // Reading is retried every 10 milliseconds, with no limit, until the file can be read.
            while (true)
            {
                try
                {
                    lines = File.ReadAllLines(filePath);
                }
                catch
                {
                    Thread.Sleep(10);
                    continue;
                }
                break;
            }

            // A file with fewer than two lines is copied unchanged.
            if (lines.Length > 1)
            {
                lines[1] = forwardAddress;
            }

            File.WriteAllLines(newPath, lines);
        }

        /// <summary>
        /// Reads the status, return path and recipient line by position, then hands every remaining
        /// line to LoadVariableItem. A file with fewer than three lines returns early and leaves
        /// recipients null, so the next lazy getter tries again.
        /// </summary>
        private void Load()
        {
            Stream fs = null;
            StreamReader sr = null;

            try
            {
                // FileShare.ReadWrite lets the file be read while another handle still has it open
                // for writing.
                fs = new BufferedStream(File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
                sr = new StreamReader(fs);

                string tempLine = sr.ReadLine();
                if (tempLine == null)
                {
                    return;
                }
                UpdateStatus(tempLine);

                tempLine = sr.ReadLine();
                if (tempLine == null)
                {
                    return;
                }
                returnPath = tempLine;

                tempLine = sr.ReadLine();
                if (tempLine == null)
                {
                    return;
                }
                ParseRecipientsLine(tempLine);

                tempLine = sr.ReadLine();
                // Spam checks and details are cleared before reloading, so a second Load does not
                // duplicate them. Custom headers and smart hosts are not cleared; a custom header
                // that is already present makes Dictionary.Add throw, and LoadVariableItem
                // swallows that.
                spamCheckList.Clear();
                SpamDetails.Clear();
                while (tempLine != null)
                {
                    LoadVariableItem(tempLine);
                    tempLine = sr.ReadLine();
                }
            }
            catch
            {
                // On any read error the header goes back to the unread state, so later getters try
                // to load again.
                returnPath = "";
                recipients = null;
                isWriting = true;
            }
            finally
            {
                // Closing the reader also closes the stream under it; the stream is closed
                // directly only when the reader was never created.
                if (sr != null)
                {
                    sr.Close();
                }
                else if (fs != null)
                {
                    fs.Close();
                }

                // Ensures a non-negative count after any load attempt, so Retrys loads only once
                // unless -1 is assigned again.
                if (retrys == -1)
                {
                    retrys = 0;
                }
            }
        }

        private void LoadVariableItem(string headerLine)
        {
            try
            {
                // Splits at the first colon only, so values may contain colons; lines without a
                // colon are ignored, and the key is matched trimmed and lower-cased. Example:
                // "customheader: X-Tag=blue" gives the key "customheader" and the value
                // "X-Tag=blue".
                int pos = headerLine.IndexOf(":");
                if (pos == -1)
                {
                    return;
                }

                string key = headerLine.Substring(0, pos).Trim().ToLowerInvariant();
                string val = headerLine.Substring(pos + 1).Trim();
                switch (key)
                {
                    case "auth":
                        isAuthenticated = true;
                        authUser = val;
                        break;
                    case "addspamweight":
                        // The pair is added before int.Parse runs. A non-numeric weight therefore
                        // still leaves the spam check entry, the outer catch drops the parse
                        // error, and addSpamWeight stays unchanged.
                        this.spamCheckList.Add(new SpoolHeaderKeyValuePair("External Spam Weight: " + val + "=" + val));
                        addSpamWeight = int.Parse(val);
                        break;
                    case "containslocaldeliveries":
                        ContainsLocalDeliveries = bool.Parse(val);
                        break;
                    case "decludewt":
                        // TryParse sets the field to 0 when the value does not parse.
                        int.TryParse(val, out decludeWt);
                        break;
                    case "delivertofolder":
                        deliverToFolder = val;
                        break;
                    case "priority":
                        int.TryParse(val, out priority);
                        break;
                    case "prioritydetermined":
                        bool.TryParse(val, out priorityDetermined);
                        break;
                    case "bypassthrottling":
                        bool.TryParse(val, out bypassThrottling);
                        break;
                    // A value that does not parse gives 0, and that value cast to the enum is
                    // stored as the message type.
                    case "messagetype":
                        int typeInt = 0;
                        int.TryParse(val, out typeInt);
                        try
                        {
                            messageType = (SpoolMessageType)typeInt;
                        }
                        catch { }
                        break;
                    case "list":
                        listAddress = val;
                        break;
                    case "spamcheck":
                        this.spamCheckList.Add(new SpoolHeaderKeyValuePair(val));
                        break;
                    case "spamdetail":
                        this.SpamDetails.Add(val);
                        break;
                    case "dksignature":
                        dkSignature = val;
                        break;
                    case "dkimsignature":
                        dkimSignature = val;
                        break;
                    case "retry":
                        ParseRetry(val);
                        break;
                    case "smarthost":
                        // Values with no '=' or with more than one '=' are dropped.
                        string[] parts = val.Split('=');
                        if (parts.Length == 2)
                            smartHostForRecipients[parts[0]] = parts[1];
                        break;
                    case "customheader":
                        // Same rule as smarthost: the name and the value must both be free of '='.
                        // A key already in CustomHeaders makes Add throw, and the line is ignored.
                        string[] elements = val.Split('=');
                        if (elements.Length == 2)
                        {
                            this.CustomHeaders.Add(elements[0], elements[1]);
                        }
                        break;
                    case "smtpaccountguid":
                        smtpAccountGuid = val;
                        break;
                    case "smtpaccountuseraddress":
                        smtpAccountUserAddress = val;
                        break;
                    case "ctchresult":
                        try
                        {
                            // A token that cannot be read gives an empty result object rather than
                            // null.
                            commtouchResult = val.DeserializeFromBase64<CommtouchMessageResult>();
                        }
                        catch (Exception)
                        {
                            commtouchResult = new CommtouchMessageResult();
                        }
                        break;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// One part sets the count and schedules the next attempt for now. Two or more parts take
        /// the count and an invariant-culture time from the first two. Example: "3" gives 3 retries
        /// due now. A parse failure resets the count to 0; with one part the time is left
        /// unchanged, and with two parts it becomes now.
        /// </summary>
        private void ParseRetry(string retryLine)
        {
            int pos;
            string[] itemArr;
            itemArr = retryLine.Split(';');
            pos = itemArr.Length;
            if (pos == 1)
            {
                try
                {
                    retrys = int.Parse(itemArr[0]);
                    nextretry = DateTime.Now;
                }
                catch
                {
                    retrys = 0;
                }
            }
            else
            {
                try
                {
                    retrys = int.Parse(itemArr[0]);
                    nextretry = DateTime.Parse(itemArr[1], CultureInfo.InvariantCulture);
                }
                catch
                {
                    retrys = 0;
                    nextretry = DateTime.Now;
                }
            }
        }

        private void ParseRecipientsLine(string recipientsLine)
        {
            int pos;
            string[] recip;
            recipientsLine = recipientsLine.Replace("\r\n", "");
            recip = recipientsLine.Split(',');
            pos = recip.Length;
            recipients = new ArrayList();

            lock (recipients.SyncRoot)
            {
                for (int i = 0; i < pos; i++)
                {
                    recip[i] = recip[i].Trim();
                    while (recip[i].EndsWith("."))
                    {
                        recip[i] = recip[i].Substring(0, recip[i].Length - 1);
                    }
                    if (recip[i].Length > 0)
                    {
                        recipients.Add(recip[i]);
                    }
                }
            }
        }

        /// <summary>
        /// WRITING marks the file as still being written, and FAILED sets the failed flag without
        /// changing the writing state. Any other word, such as the "Written " that ToString emits,
        /// marks the file as complete. The status line from ToString is always Writing or Written,
        /// never FAILED.
        /// </summary>
        private void UpdateStatus(string statusLine)
        {
            switch (statusLine.Trim().ToUpperInvariant())
            {
                case "WRITING":
                    isWriting = true;
                    break;
                case "FAILED":
                    failed = true;
                    break;
                default:
                    isWriting = false;
                    break;
            }
        }
    }
}
