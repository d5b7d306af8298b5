/*
 * Runs a configured list of spam checks against one stored message, records each outcome as a
 * SpamCheckResult, and later turns those results into a pass/fail decision and a total spam
 * weight. RunChecks maps each check name to a runner method. Content-based checks are skipped when
 * the file is larger than the configured size. One MessageContext is parsed on first need and then
 * shared by the checks that read the body. Each runner writes its score into the result string in
 * its own format (colon-separated, comma-separated, or "passed"/"failed"), and DidSpamCheckFail
 * and GetGlobalSpamWeight parse those same formats back, so runners and scorers must change
 * together. Block-list lookups reverse the sender's IPv4 octets, query the list's DNS zone, and
 * cache the answer in the ASP.NET runtime cache for two minutes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Linq;
using System.IO;

using EvbeDex.ZallaLio.MailStore.Bayesian_Filtering;
using EvbeDex.ZallaLio.SPF;
using EvbeDex.Spam.Commtouch;

using EvbeDex.Spam.SpamAssassin;
using EvbeDex.Spam.SpamAssassin.RuleExecutionEngine;
using EvbeDex.Spam.SpamAssassin.RuleExecutionEngine.Commands;
using ZallaLio.Config;
using ZallaLio.Config.Logging;
using ZallaLio.Config.Spam;
using EvbeDex.DNS;
using EvbeDex.MailSigning;
using EvbeDex.MailSigning.DomainKeys;
using EvbeDex.MailSigning.DKIM;

namespace EvbeDex.ZallaLio.MailStore.Spam1
{
    /// <summary>
    /// Holds only static members; the only state kept between calls is the block-list answers in
    /// the shared runtime cache.
    /// </summary>
    public class SpamChecks
    {
        /// <summary>
        /// Checks run in the order given. Each name is trimmed and upper-cased before matching, so
        /// " custom rules" selects the custom rule check. A name that is not a built-in key is
        /// looked up among the configured IP lists, and a name that matches nothing adds no result.
        /// A name listed twice runs twice and appends two results. The returned array may be
        /// shorter than checkList, because skipped or failing checks add nothing.
        /// </summary>
        public static SpamCheckResult[] RunChecks(string[] checkList, SpamCheckArgs args)
        {
            Mailman mailman = Mailman.Get();
            MessageContext messageContext = null;
            // The configured limit is in kilobytes and zero means no limit. With a limit of 500,
            // the cut-off is 512,000 bytes, and because the test is strict a file of exactly
            // 512,000 bytes is not content-scanned.
            bool scanMessageContent = (mailman.settings.SpamCheckSettings.maxMessageSizeToContentScan == 0 || args.fileSize < mailman.settings.SpamCheckSettings.maxMessageSizeToContentScan * 1024);
            if (!scanMessageContent && args.logFile != null)
                args.logFile.Add(String.Format("[{0}] Message exceeds maximum scanning size, skipping content based checks.", args.messageID), LogLevels.Exception);

            List<SpamCheckResult> resultList = new List<SpamCheckResult>();
            foreach (string checkItem in checkList)
            {
                try
                {
                    string checkItemUp = checkItem.Trim().ToUpperInvariant();
                    switch (checkItemUp)
                    {
                        case "CUSTOM RULES":
                            if (!scanMessageContent)
                                break;
                            // The first content check to run pays for parsing the message file.
                            // Later content checks reuse the same context instead of loading the
                            // file again.
                            if (messageContext == null)
                            {
                                messageContext = new MessageContext();
                                messageContext.Load(args.messagePath);
                            }
                            RunBodyRulesCheck(resultList, messageContext, mailman.settings.SpamCheckSettings.spamCheckCustomBodyRuleSettings.RulesCollection);
                            break;
                        case "INTERNAL SPAMASSASSIN":
                            if (!scanMessageContent)
                                break;
                            if (messageContext == null)
                            {
                                messageContext = new MessageContext();
                                messageContext.Load(args.messagePath);
                            }
                            RunInternalSpamAssassinChecks(resultList, messageContext, mailman.settings.spamCheckInternalSpamAssassin);
                            break;
                        // The external SpamAssassin client reads the message file itself, so this
                        // check does not need the shared context.
                        case "SPAMASSASSIN":
                            if (!scanMessageContent)
                                break;
                            RunSpamAssassinChecks(args, resultList, mailman.settings.spamCheckSpamAssassin);
                            break;
                        case "BAYESIAN FILTERING":
                            if (!scanMessageContent)
                                break;
                            RunBayesianChecks(args, resultList, mailman.BayesianFilter);
                            break;
                        // This check ignores the size limit and is gated only by the licence flag.
                        case "COMMTOUCH":
                            if (!mailman.settings.CommtouchAntiSpamLicensed)
                                break;
                            RunCommtouchSpamChecks(args, resultList, mailman.settings.spamCheckCommtouch);
                            break;
                        // Reverse DNS, SPF, DK and DKIM depend on the connection or on signatures
                        // rather than on the body scan, so they run even for oversized messages.
                        case "REVERSE DNS LOOKUP":
                            RunReverseDnsCheck(args, resultList);
                            break;
                        case "_SPF":
                            RunSPFChecks(args, resultList);
                            break;
                        case "_DK":
                            RunDKChecks(args, resultList, mailman.settings.dkSettings);
                            break;
                        case "_DKIM":
                            RunDKIMChecks(args, resultList, mailman.settings.dkimSettings);
                            break;
                        default:
                            // Lists are matched by name without regard to case.
                            Ip4rLookup rbl = GetRBL(mailman, checkItemUp);
                            if (rbl != null)
                            {
                                // URI lists are checked against links found in the body. For an
                                // oversized message this adds no result at all, rather than a
                                // "passed" result.
                                if (rbl.isURIBL)
                                {
                                    //  This is a URIBL test so must be checked differently than standard RBL tests.
                                    if (scanMessageContent)
                                    {
                                        if (messageContext == null)
                                        {
                                            messageContext = new MessageContext();
                                            messageContext.Load(args.messagePath);
                                        }
                                        DoURIBLCheck(resultList, messageContext, checkItem.Trim(), rbl);
                                    }
                                }
                                else
                                {
                                    // The result is named with the trimmed check name in its
                                    // original case, and the scorer later compares it to the
                                    // configured list names in lower case.
                                    DoRBLCheck(args, resultList, checkItem.Trim(), rbl);
                                }
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The logging is wrapped in its own try, so a failure while logging cannot
                    // stop the loop, and the next check still runs.
                    try
                    {
                        if (args != null)
                        {
                            if (args.logFile != null)
                                args.logFile.Add(ex.ToString(), LogLevels.Exception);
                        }
                    }
                    catch { }
                }
            }
            return resultList.ToArray();
        }
        #region run various checks
        /// <summary>
        /// A missing sender IP is recorded as "passed". IsInIp4rList returns false when the DNS
        /// query fails, so a lookup error also passes.
        /// </summary>
        private static void DoRBLCheck(SpamCheckArgs args, List<SpamCheckResult> resultList, string checkItem, Ip4rLookup lookup)
        {
            if (args.sendersIp.IsNullOrEmpty())
            {
                resultList.Add(new SpamCheckResult(checkItem, "passed"));
                return;
            }
            if (IsInIp4rList(lookup, args.sendersIp))
            {
                resultList.Add(new SpamCheckResult(checkItem, "failed"));
            }
            else
            {
                resultList.Add(new SpamCheckResult(checkItem, "passed"));
            }
        }

        /// <summary>
        /// A score of zero passes. Any other score is appended to the name, for example "MYLIST:3"
        /// with "failed". GetGlobalSpamWeight later reads that suffix and multiplies the list's
        /// weight by it.
        /// </summary>
        private static void DoURIBLCheck(List<SpamCheckResult> resultList, MessageContext messageContext, string checkItem, Ip4rLookup lookup)
        {
            URIBLChecker checker = new URIBLChecker(messageContext);
            int score = checker.Process(lookup);
            if (score == 0)
            {
                resultList.Add(new SpamCheckResult(checkItem, "passed"));
            }
            else
            {
                resultList.Add(new SpamCheckResult(checkItem + ":" + score, "failed"));
            }
        }

        /// <summary>
        /// Returns the first configured lookup whose upper-cased name equals the already
        /// upper-cased check name, or null when none matches.
        /// </summary>
        private static Ip4rLookup GetRBL(Mailman mailman, string checkItemUp)
        {
            Ip4rLookup rbl = null;
            foreach (Ip4rLookup lookup in mailman.settings.SpamCheckSettings.spamIp4rLookups)
            {
                if (lookup.name.ToUpperInvariant() == checkItemUp)
                {
                    rbl = lookup;
                    break;
                }

            }
            return rbl;
        }

        /// <summary>
        /// Adds no result when DKIM is disabled or when the message is over the verify limit. An
        /// unreadable or empty file is reported as "TempFail".
        /// </summary>
        private static void RunDKIMChecks(SpamCheckArgs args, List<SpamCheckResult> resultList, DK_Settings dkimSettings)
        {
            if (!dkimSettings.enabled)
                return;
            int maxMessageInMegabytesVerify = dkimSettings.MaxMessageVerify;
            if (maxMessageInMegabytesVerify > 0)
            {
                FileInfo fi = new FileInfo(args.messagePath);
                // The size is rounded up by adding one after integer division. So a 10-byte file
                // counts as 1 MB, and a file of exactly 2,097,152 bytes counts as 3 MB, which
                // skips verification when the limit is 2.
                int messageSizeInMegabytes = (int)(fi.Length / 1048576) + 1; // convert byte to MB
                if (messageSizeInMegabytes > maxMessageInMegabytesVerify)
                {
                    return;//  Message too large to verify.
                }
            }
            string messageData = "";
            // Read errors are swallowed, which leaves messageData empty so that the TempFail
            // branch below handles them.
            try
            {
                using (StreamReader sr = new StreamReader(args.messagePath))
                {
                    messageData = sr.ReadToEnd();
                }
            }
            catch { }
            if (messageData == "")
            {
                resultList.Add(new SpamCheckResult("_DKIM", "TempFail"));
                return;
            }
            // The message text is passed by reference to the verifier, and the outcome is mapped
            // to the same strings that DK uses.
            VerificationResult result = DKIM.VerifySignature(ref messageData);
            resultList.Add(GetMailSigningResult(result, "_DKIM"));
        }

        /// <summary>
        /// Follows the same steps as RunDKIMChecks, with its own settings, the DomainKeys verifier
        /// and the "_DK" result name.
        /// </summary>
        private static void RunDKChecks(SpamCheckArgs args, List<SpamCheckResult> resultList, DK_Settings dkSettings)
        {
            if (!dkSettings.enabled)
                return;
            int maxMessageInMegabytesVerify = dkSettings.MaxMessageVerify;
            if (maxMessageInMegabytesVerify > 0)
            {
                FileInfo fi = new FileInfo(args.messagePath);
                int messageSizeInMegabytes = (int)(fi.Length / 1048576) + 1; // convert byte to MB
                if (messageSizeInMegabytes > maxMessageInMegabytesVerify)
                {
                    return;//  Message too large to verify.
                }
            }
            string messageData = "";
            try
            {
                using (StreamReader sr = new StreamReader(args.messagePath))
                {
                    messageData = sr.ReadToEnd();
                }
            }
            catch { }
            if (messageData == "")
            {
                resultList.Add(new SpamCheckResult("_DK", "TempFail"));
                return;
            }
            VerificationResult result = DomainKeys.VerifySignature(ref messageData);
            resultList.Add(GetMailSigningResult(result, "_DK"));
        }

        /// <summary>
        /// The SPF result enum is stored through ToString, and GetGlobalSpfWeight maps that text
        /// back to a configured weight. DoSPFCheck throws when the IP or the domain is empty, so
        /// such messages get a log line and no "_SPF" entry.
        /// </summary>
        private static void RunSPFChecks(SpamCheckArgs args, List<SpamCheckResult> resultList)
        {
            try
            {
                // The fourth parameter of DoSPFCheck is filled with the message path here and is
                // passed on unchanged to SPFChecker.
                SPFCheckResultType result = DoSPFCheck(args.sendersIp, args.sender, args.SendersDomain, args.messagePath);
                resultList.Add(new SpamCheckResult("_SPF", result.ToString()));
            }
            catch (Exception ex)
            {
                if (args.logFile != null)
                    args.logFile.Add(String.Format("[{0}] Error checking SPF Record: {1}", args.messageID, ex.Message), LogLevels.Exception);
            }
        }

        /// <summary>
        /// Adds no result when no filter is loaded. A probability strictly above 0.9 fails, so
        /// exactly 0.9 passes.
        /// </summary>
        private static void RunBayesianChecks(SpamCheckArgs args, List<SpamCheckResult> resultList, BayesianFilter BayesianFilter)
        {
            if (BayesianFilter != null)
            {
                SpamChecker bcheck = new SpamChecker(args.messagePath, BayesianFilter);
                float prob = bcheck.GetSpamProbability();
                if (prob > .900f)
                {
                    resultList.Add(new SpamCheckResult("_BAYESIANFILTERING", "failed"));
                }
                else
                {
                    resultList.Add(new SpamCheckResult("_BAYESIANFILTERING", "passed"));
                }
            }
        }

        /// <summary>
        /// The result is "failed" only when HasValidReverseDns returns false. Its rules treat
        /// non-IPv4 senders and lookup errors as valid.
        /// </summary>
        private static void RunReverseDnsCheck(SpamCheckArgs args, List<SpamCheckResult> resultList)
        {
            if (!HasValidReverseDns(args.sendersIp))
            {
                resultList.Add(new SpamCheckResult("_REVERSEDNSLOOKUP", "failed"));
            }
            else
            {
                resultList.Add(new SpamCheckResult("_REVERSEDNSLOOKUP", "passed"));
            }
        }

        private static void RunSpamAssassinChecks(SpamCheckArgs args, List<SpamCheckResult> resultList, SpamAssassinSettings saSettings)
        {
            try
            {
                // The loop always makes at least one attempt and never more than ten. With
                // Attempts set to 0 or 1 it makes one attempt, with 3 it makes three, and with 25
                // it makes ten. Each failed attempt is logged, and the next attempt uses a new
                // client. The first success adds a result and ends the loop. If every attempt
                // fails, no "_SPAMASSASSIN" entry is added.
                for (int x = 0; x == 0 || x < saSettings.Attempts && x < 10; x++)
                {
                    SpamAssassinClient sa = new SpamAssassinClient(args.messagePath);
                    sa.msgId = args.messageID;
                    sa.Check();
                    if (sa.result.errored || !sa.result.checkSucceeded)
                    {
                        if (args.logFile != null)
                            args.logFile.Add(String.Format("[{0}] Unable to run SpamAssassin spam checks on server {2}: {1}", args.messageID, sa.result.errorText, sa.result.server), LogLevels.Exception);
                        continue;
                    }
                    if (sa.result.checkSucceeded)
                    {
                        // The weight scales the score against the threshold and is then truncated.
                        // For example, score 7.5, threshold 5 and low weight 20 give 1.5 × 20 =
                        // 30, and the stored value is "7:30". The scorers read the part after the
                        // colon.
                        int weight = (int)((sa.result.score / sa.result.threshold) * saSettings.RecommendedWeight_Low);
                        string value = string.Format("{0}:{1}", ((int)sa.result.score).ToString(), weight.ToString());
                        List<string> LineDetails = new List<string>();
                        if (saSettings.HeaderLogOption == InternalSpamAssassinHeaderLogOption.ScoreAndTestName)
                        {
                            // The text is split on CR and on LF separately, so CRLF text leaves
                            // empty entries between lines, and those empty entries are kept.
                            string[] lines = sa.result.resultText.Split('\r', '\n');
                            LineDetails.AddRange(lines);
                        }
                        if (saSettings.HeaderLogOption == InternalSpamAssassinHeaderLogOption.ScoreAndTestNameAndDescription)
                        {
                            // Lines are skipped up to the "Content analysis details:" heading.
                            // From that heading on, lines are collected while the reader still has
                            // characters left, and the heading itself is the first entry
                            // collected.
                            List<string> remainderLines = new List<string>();
                            StringReader reader = new StringReader(sa.result.resultText);
                            string line = reader.ReadLine();
                            while (!line.StartsWith("Content analysis details:"))
                                line = reader.ReadLine();
                            while (reader.Peek() > -1)
                            {
                                remainderLines.Add(line);
                                line = reader.ReadLine();
                            }
                            LineDetails.AddRange(remainderLines);
                        }
                        resultList.Add(new SpamCheckResult("_SPAMASSASSIN", value) { LineDetails = LineDetails });
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                if (args.logFile != null)
                    args.logFile.Add(String.Format("[{0}] Unable to run SpamAssassin spam checks: {1}", args.messageID, ex.ToString()), LogLevels.Exception);
            }
        }

        /// <summary>
        /// Adds the rounded score of every processed rule command into one total, then derives the
        /// weight the same way the external SpamAssassin check does. For example, a total of 12.4
        /// with threshold 5 and low weight 10 gives (int)24.8 = 24, stored as "12:24". Header
        /// options other than the two handled below leave LineDetails empty.
        /// </summary>
        private static void RunInternalSpamAssassinChecks(List<SpamCheckResult> resultList, MessageContext messageContext, InternalSpamAssassinSettings isaSettings)
        {
            RuleProcessor ruleProcessor = new RuleProcessor();
            Dictionary<CommandBase, RuleProcessingContext> results = ruleProcessor.GetTestResults(messageContext);
            double finalScore = results.Sum(r => r.Key.RoundedScore);
            var HeaderLogOption = isaSettings.HeaderLogOption;
            List<string> value = new List<string>();
            List<string> LineDetails = new List<string>();
            int weight = (int)((finalScore / isaSettings.Threshold) * isaSettings.RecommendedWeight_Low);

            value.Add((int)finalScore + "");
            value.Add(weight + "");

            switch (HeaderLogOption)
            {
                case InternalSpamAssassinHeaderLogOption.ScoreAndTestName:
                    LineDetails = ruleProcessor.GetFailedTestList(results, false);
                    break;
                case InternalSpamAssassinHeaderLogOption.ScoreAndTestNameAndDescription:
                    LineDetails = ruleProcessor.GetFailedTestList(results, true);
                    break;
            }
            resultList.Add(new SpamCheckResult("_internalspamassassin", string.Join(":", value.ToArray())) { LineDetails = LineDetails });
        }

        private static void RunCommtouchSpamChecks(SpamCheckArgs args, List<SpamCheckResult> resultList, CommtouchSettings ctSettings)
        {
            // A result already present in the args is reused. Only when the message has to be
            // processed here is the reference-id header added to the result.
            CommtouchMessageResult ctResult = args.commtouchResult;
            bool isFakedLastChecked = false;
            if (ctResult == null)
            {
                isFakedLastChecked = true;
                CommtouchClientInterface ctClient = new CommtouchClientInterface();
                ctResult = ctClient.ProcessMessage(args.messagePath, args.localRecipients, args.remoteRecipients, ctSettings);
            }
            // An error that has not been logged yet is logged and adds no result. Every other
            // outcome, including an error that was already logged, adds a "weight,level" entry.
            // GetGlobalSpamWeight reads the weight from the first comma field.
            if (ctResult.Error && !ctResult.ErrorLogged)
            {
                if (args.logFile != null)
                    args.logFile.Add(String.Format("[{0}] Unable to run Commtouch check: {1}", args.messageID, ctResult.ErrorText), LogLevels.Exception);
            }
            else
            {
                SpamCheckResult scr = new SpamCheckResult("_commtouch", ctResult.Weight + "," + ctResult.AntiSpamLevel);
                if (isFakedLastChecked)
                {
                    scr.CustomSpamHeaders.Add("X-CTCH-RefId", ctResult.RefID);
                }
                resultList.Add(scr);
            }
        }

        /// <summary>
        /// Each matched rule adds "name:weight×count;". For example, a rule with weight 5 that
        /// matched twice gives "Foo:10;". When nothing matches, the value is empty. The scorer
        /// splits on ';', and the empty piece after the last ';' has no two parts, so it is
        /// skipped.
        /// </summary>
        private static void RunBodyRulesCheck(List<SpamCheckResult> resultList, MessageContext messageContext, List<CustomBodyRule> customBodyRules)
        {
            CustomBodyChecker checker = new CustomBodyChecker(messageContext);
            Dictionary<CustomBodyRule, int> results = checker.Process(customBodyRules);
            StringBuilder value = new StringBuilder();
            foreach (var item in results)
            {
                CustomBodyRule ruleItem = item.Key;
                value.AppendFormat("{0}:{1};", ruleItem.RuleName, ruleItem.SpamWeight * item.Value);
            }
            SpamCheckResult scr = new SpamCheckResult("_customrules", value.ToString());
            resultList.Add(scr);
        }

        /// <summary>
        /// Only Fail, TemporaryDnsIssues and Pass get their own strings. NotSigned and every other
        /// outcome, including values added to the enum later, become "None".
        /// </summary>
        private static SpamCheckResult GetMailSigningResult(VerificationResult verificationResult, string spamCheckName)
        {
            switch (verificationResult)
            {
                case VerificationResult.Fail:
                    return new SpamCheckResult(spamCheckName, "Fail");
                case VerificationResult.NotSigned:
                    return new SpamCheckResult(spamCheckName, "None");
                case VerificationResult.TemporaryDnsIssues:
                    return new SpamCheckResult(spamCheckName, "TempFail");
                case VerificationResult.Pass:
                    return new SpamCheckResult(spamCheckName, "Pass");
                case VerificationResult.UnknownResult:
                case VerificationResult.PolicyComplianceFail:
                case VerificationResult.InvalidSignatureFormat:
                case VerificationResult.TooManyDnsLookups:
                case VerificationResult.InvalidSignature:
                default:
                    return new SpamCheckResult(spamCheckName, "None");
            }
        }

        #endregion

        #region Generate scores

        /// <summary>
        /// Decides whether one stored result counts as a failure, using the same formats that the
        /// runners write. If a weight cannot be parsed, for example "7" with no colon, or a
        /// non-number, the exception is caught and the weight is 0, so the check is not counted as
        /// failed.
        /// </summary>
        public static bool DidSpamCheckFail(SpamCheckResult resultItem)
        {
            Mailman mailman = Mailman.Get();
            switch (resultItem.name.ToUpperInvariant())
            {
                case "_INTERNALSPAMASSASSIN":
                    string[] vaResult = resultItem.result.Trim().Split(':');
                    int weight = 0;
                    try { weight = int.Parse(vaResult[1]); }
                    catch { weight = 0; }
                    if (weight > 0)
                        return true;
                    break;
                case "_SPAMASSASSIN":
                    string[] saResult = resultItem.result.Trim().Split(':');
                    int saWeight = 0;
                    try { saWeight = int.Parse(saResult[1]); }
                    catch { saWeight = 0; }
                    if (saWeight > 0)
                        return true;
                    break;
                case "_COMMTOUCH":
                    {
                        string[] ctResult = resultItem.result.Trim().Split(',');
                        int ctWeight = 0;
                        try { ctWeight = int.Parse(ctResult[0]); }
                        catch { ctWeight = 0; }
                        if (ctWeight > 0)
                            return true;
                    }
                    break;
                case "_REVERSEDNSLOOKUP":
                    if (resultItem.result.ToLowerInvariant() == "failed")
                        return true;
                    break;
                case "_BAYESIANFILTERING":
                    if (resultItem.result.ToLowerInvariant() == "failed")
                        return true;
                    break;
                // SPF counts as failed whenever the configured weight for its result is positive,
                // so any SPF outcome, including PASS, can count as failed if its weight is set
                // above zero.
                case "_SPF":
                    if (GetGlobalSpfWeight(mailman, resultItem.result) > 0)
                        return true;
                    break;
                // Custom rules count as failed whenever the result text has a value, whatever the
                // summed weight is.
                case "_CUSTOMRULES":
                    if (resultItem.result.HasValue())
                        return true;
                    break;
                // Block lists and URI lists land here and fail only on the exact text "failed",
                // compared without regard to case.
                default:
                    if (resultItem.result.ToLowerInvariant() == "failed")
                        return true;
                    break;
            }
            return false;
        }
        /// <summary>
        /// Adds up the weight contributed by every result. SpamAssassin entries add the number
        /// after the colon. Commtouch entries add the first comma field, and only when there are
        /// exactly two fields. Custom rules add every rule's weight. Reverse DNS and Bayesian
        /// entries add their configured weights when they failed. SPF adds its mapped weight.
        /// Anything else is matched against the configured lists.
        /// </summary>
        public static int GetGlobalSpamWeight(SpamCheckResult[] results)
        {
            Mailman mailman = Mailman.Get();
            int w = 0;
            foreach (SpamCheckResult item in results)
            {
                switch (item.name.ToUpperInvariant())
                {
                    case "_INTERNALSPAMASSASSIN":
                        string[] vaResult = item.result.Trim().Split(':');
                        int weight = 0;
                        try { weight = int.Parse(vaResult[1]); }
                        catch { weight = 0; }
                        w += weight;
                        break;
                    case "_SPAMASSASSIN":
                        string[] saResult = item.result.Trim().Split(':');
                        int saWeight = 0;
                        try { saWeight = int.Parse(saResult[1]); }
                        catch { saWeight = 0; }
                        w += saWeight;
                        break;
                    case "_COMMTOUCH":
                        string[] ctResult = item.result.Split(',');
                        if (ctResult.Length != 2)
                            continue;
                        int ctWeight = 0;
                        try { ctWeight = int.Parse(ctResult[0]); }
                        catch { ctWeight = 0; }
                        w += ctWeight;
                        break;
                    case "_CUSTOMRULES":
                        // An entry that does not split into exactly a name and a number adds
                        // nothing. A number that cannot be parsed adds 0 rather than stopping the
                        // scoring.
                        try
                        {
                            string[] rules = item.result.Trim().Split(';');
                            foreach (string rule in rules)
                            {
                                string[] ruleDetail = rule.Split(':');
                                if (ruleDetail.Length == 2)
                                {
                                    int ruleWeight = 0;
                                    try { ruleWeight = int.Parse(ruleDetail[1]); }
                                    catch { ruleWeight = 0; }
                                    w += ruleWeight;
                                }
                            }
                        }
                        catch { }
                        break;
                    case "_REVERSEDNSLOOKUP":
                        if (item.result.ToLowerInvariant() == "failed")
                            w += mailman.settings.spamCheckReverseDns.Weight;
                        break;
                    case "_BAYESIANFILTERING":
                        if (item.result.ToLowerInvariant() == "failed")
                            w += mailman.settings.spamCheckBayesian.FilteringWeight;
                        break;
                    case "_SPF":
                        w += GetGlobalSpfWeight(mailman, item.result);
                        break;
                    default:
                        {
                            // Only failed list results add weight. A plain name match adds the
                            // list weight once and ends the search. A URI result named
                            // "name:count" adds weight × count, capped at maxWeight when maxWeight
                            // is positive. For example, weight 2, count 4 and maxWeight 5 give
                            // min(8, 5) = 5, while maxWeight 0 gives 8.
                            if (item.result.ToLowerInvariant() != "failed")
                                continue;
                            string itemCheck = item.name.ToLowerInvariant();
                            foreach (Ip4rLookup lookup in mailman.settings.SpamCheckSettings.spamIp4rLookups)
                            {
                                if (lookup.name.ToLowerInvariant() == itemCheck)
                                {
                                    w += lookup.weight;
                                    break;
                                }
                                else if (itemCheck.StartsWithInvariant(lookup.name + ":"))
                                {
                                    //  Compact rbl results need to be multiplied by the number of checks
                                    int multiplier = 0;
                                    // If the suffix is not a number, TryParse leaves the
                                    // multiplier at 0, so the entry adds no weight.
                                    int.TryParse(itemCheck.Substring(itemCheck.LastIndexOf(':') + 1), out multiplier);
                                    w += lookup.maxWeight > 0 ? Math.Min(lookup.weight * multiplier, lookup.maxWeight) : lookup.weight * multiplier;
                                }
                            }
                            break;
                        }
                }
            }
            return w;
        }
        /// <summary>
        /// Maps the SPF result text to its configured weight, ignoring case. Any text that matches
        /// no case listed here gives 0.
        /// </summary>
        public static int GetGlobalSpfWeight(Mailman mailman, string spfResult)
        {
            switch (spfResult.ToUpperInvariant())
            {
                case "PASS":
                    return mailman.settings.spfSettings.wtPass;
                case "FAIL":
                    return mailman.settings.spfSettings.wtFail;
                case "SOFTFAIL":
                    return mailman.settings.spfSettings.wtSoftFail;
                case "NONE":
                    return mailman.settings.spfSettings.wtNone;
                case "NEUTRAL":
                    return mailman.settings.spfSettings.wtNeutral;
                case "NORECORD":
                    return mailman.settings.spfSettings.wtNoRecord;
                case "TEMPERROR":
                    return mailman.settings.spfSettings.wtTempError;
                case "_PERMERROR":
                    return mailman.settings.spfSettings.wtPermError;
            }
            return 0;
        }
        #endregion

        #region DNS LOOKUPS

        /// <summary>
        /// Throws when the IP or the domain string is empty, and the caller has to catch that.
        /// Otherwise it runs SPFChecker once and returns its result.
        /// </summary>
        public static SPFCheckResultType DoSPFCheck(string sendersIp, string sendersAddress, string sendersDomain, string returnPath)
        {
            if (sendersIp.Length == 0)
            {
                throw new Exception("Spf check failed due to null sender's ip");
            }
            if (sendersDomain.Length == 0)
            {
                throw new Exception("Spf check failed due to null sender's domain");
            }
            SPFChecker checker = new SPFChecker(sendersIp, sendersAddress, sendersDomain, returnPath);
            checker.DoCheck();
            return checker.result;
        }

        #region RBL
        /// <summary>
        /// This cache is shared by the whole process. Entries are keyed "RBL" plus the full lookup
        /// domain, so the same IP checked against the same list within the expiry window reuses the
        /// answer.
        /// </summary>
        private static System.Web.Caching.Cache dnsCache
        {
            get { return System.Web.HttpRuntime.Cache; }
        }

        /// <summary>
        /// SwapIP runs outside the try, so a sender address without four dotted parts throws to the
        /// caller. In RunChecks that exception is logged and the list adds no result. After that
        /// point, any error returns false.
        /// </summary>
        public static bool IsInIp4rList(Ip4rLookup list, string sendersIp)
        {
            String swapIp = SwapIP(sendersIp);
            try
            {
                if (swapIp.Length == 0)
                {
                    swapIp = SwapIP(sendersIp);
                }
                string lookupDomain = String.Format("{0}.{1}", swapIp, list.lookupDomain).ToLowerInvariant();
                string lookupString = string.Empty;
                object oLookupString = dnsCache["RBL" + lookupDomain];
                if (oLookupString == null)
                {
                    //  Not in cache; look it up and cache the result.
                    lookupString = ALookup.LookupSingle(lookupDomain);
                    // Answers are cached for an absolute two minutes at low priority, so the cache
                    // may drop them earlier under memory pressure.
                    dnsCache.Add("RBL" + lookupDomain, lookupString, null, DateTime.Now.AddMinutes(2), System.Web.Caching.Cache.NoSlidingExpiration, System.Web.Caching.CacheItemPriority.Low, null);
                }
                else
                {
                    lookupString = oLookupString as string;
                }
                // When a match is required, the answer is tested either against the list's bitmap
                // or for exact equality with requiredIP. Otherwise, any answer beginning with
                // "127" counts as listed.
                if (list.requireLookupMatch)
                {
                    if (list.useBitmap)
                    {
                        return list.CheckBitMapValue(lookupString);
                    }
                    else
                    {
                        return (lookupString == list.requiredIP);
                    }
                }
                else
                {
                    if (lookupString.StartsWith("127"))
                        return true;
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Only dotted IPv4 addresses are checked, and anything else, such as an IPv6 address, is
        /// treated as valid. The address fails only when the PTR lookup returns the IP itself.
        /// Lookup exceptions are swallowed and count as valid.
        /// </summary>
        public static bool HasValidReverseDns(string sendersIp)
        {
            string[] parts = sendersIp.Split('.');
            if (parts.Length != 4)
                return true;

            try
            {
                string result;
                result = PTRLookup.ReverseLookup(sendersIp);
                if (result == sendersIp)    //  No valid rDNS found
                    return false;
            }
            catch { }
            return true;
        }

        private static string SwapIP(string ip)
        {
            String[] octets = ip.Split('.');
            if (octets.Length != 4)
            {
                throw new Exception("Bad ip");
            }
            return String.Format("{0}.{1}.{2}.{3}", octets[3], octets[2], octets[1], octets[0]);
        }
        #endregion RBL
        #endregion
    }
}
