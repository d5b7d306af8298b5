/*
 * Describes one mail content filter rule and turns it to and from a pipe-separated string. GetHash
 * writes six fields, URL-encoding the free text so that a pipe inside it cannot split the string,
 * and FromHash reads them back through the Set methods, which pick enum values by keyword.
 * ToString builds a readable sentence from the enum names via GetFriendlyString.
 */
using System;
using System.Web;
using EvbeDex.ZallaLio.Remoting;

namespace ZallaLio.RemoteInterface.DataClasses
{
    /// <summary>
    /// This class specifies a filter for the contents of an email, and the action to take if it meets
    /// the def.
    /// </summary>
    [Serializable]
    public class ContentFilterRule
    {
        public ContentFilterField Field;
        public ContentFilterType Type;
        public ContentFilterAction Action;

        public string SearchString = "";
        public string ActionArgument = "";
        /// <summary>
        /// Defaults to -1; ToString prints it only when Field is SpamWeight.
        /// </summary>
        public int SpamWeight = -1;

        /// <summary>
        /// Creates a new ContentFilterRule.
        /// </summary>
        public ContentFilterRule()
        {
        }

        public string GetHash()
        {
            // The argument is written only for MoveToFolder and ForwardMessage, so other actions
            // leave the fifth field empty. Example: a delete rule on subject "a b" with type
            // Contains gives "a+b|Subject|Contains|DeleteMessage||-1".
            return HttpUtility.UrlEncode(SearchString) + "|" +
                Field.ToString() + "|" +
                Type.ToString() + "|" +
                Action.ToString() + "|" +
                ((Action == ContentFilterAction.MoveToFolder || Action == ContentFilterAction.ForwardMessage) ? HttpUtility.UrlEncode(ActionArgument) : "")
                + "|" + SpamWeight;
        }

        public static ContentFilterRule FromHash(string hash)
        {
            string[] hashVals = hash.Split('|');
            // UrlEncode turns each pipe into %7c, so a string from GetHash always splits into
            // exactly six parts.
            if (hashVals.Length != 6)
                throw new Exception("Invalid ContentFilterRule Hash: '" + hash + "'");

            ContentFilterRule rule = new ContentFilterRule();
            rule.SearchString = HttpUtility.UrlDecode(hashVals[0]);
            // The enum names are matched again by keyword search, not by Enum.Parse.
            rule.SetField(hashVals[1]);
            rule.SetType(hashVals[2]);
            rule.SetAction(hashVals[3]);
            rule.ActionArgument = HttpUtility.UrlDecode(hashVals[4]);
            rule.SpamWeight = Convert.ToInt32(hashVals[5]);

            return rule;
        }

        public override string ToString()
        {
            if (Field == ContentFilterField.SpamWeight)
                return "If spam weight is greater than or equal to " + SpamWeight + " then " + GetFriendlyString(Action.ToString(), true);

            return "If " + GetFriendlyString(Field.ToString(), true) + " " + GetFriendlyString(Type.ToString(), true) + " \"" + SearchString + "\" then " + GetFriendlyString(Action.ToString(), true);
        }

        protected string GetFriendlyString(string s, bool ToLower)
        {
            string lowString = s.ToLower();
            // Any name holding both "doesnt" and "contain" gets fixed text, because splitting at
            // capitals would give "Doesnt Contain" without the apostrophe.
            if (lowString.IndexOf("doesnt") > -1 && lowString.IndexOf("contain") > -1)
            {
                lowString = "Doesn't Contain";
                if (ToLower)
                    lowString = lowString.ToLower();
                return lowString;
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder(s.Length * 2);
            // Puts a space before each capital except the first character: "MoveToFolder" becomes
            // "Move To Folder".
            foreach (char c in s)
            {
                if (char.IsUpper(c) && sb.Length > 0)
                    sb.Append(' ');
                sb.Append(c);
            }

            bool addArg = false;
            if (sb.ToString().ToLower().EndsWith("to folder"))
            {
                // Cuts "Folder" and leaves the trailing space, so with argument "Inbox" the result
                // is "move to Inbox".
                sb.Length -= 6;
                addArg = true;
            }
            else if (sb.ToString().ToLower().EndsWith("forward message"))
            {
                // "Forward Message" becomes "forward message to " followed by the argument.
                sb.Append(" to ");
                addArg = true;
            }

            string result = sb.ToString();
            // Lowercasing happens before the argument is appended, so the folder or address keeps
            // its case.
            if (ToLower)
                result = result.ToLower();
            if (addArg)
                result += ActionArgument;

            return result;
        }

        public void SetField(string val)
        {
            // Spaces are removed and case is folded, so "From Address" and "FromAddress" both
            // match.
            string check = val.ToLower().Replace(" ", "");
            if (check.IndexOf("subject") > -1)
                Field = ContentFilterField.Subject;
            else if (check.IndexOf("fromaddress") > -1)
                Field = ContentFilterField.FromAddress;
            else if (check.IndexOf("body") > -1)
                Field = ContentFilterField.BodyText;
            else if (check.IndexOf("toaddress") > -1)
                Field = ContentFilterField.ToAddress;
            else if (check.IndexOf("sender") > -1)
                Field = ContentFilterField.Sender;
            else if (check.IndexOf("header") > -1)
                Field = ContentFilterField.HeaderText;
            else if (check.IndexOf("sending") > -1 && check.IndexOf("server") > -1)
                Field = ContentFilterField.SendingServerIP;
            else if (check.IndexOf("spam") > -1)
                Field = ContentFilterField.SpamWeight;
            else
                throw new Exception("Invalid Content Filter Field: '" + val + "'");
        }

        public void SetType(string val)
        {
            string check = val.ToLower().Replace(" ", "");
            // The first hit wins, so "doesntcontain" must be tested before "contain", which it
            // also holds; "doesntequal" lacks "equals" and reaches its own test.
            if (check.IndexOf("equals") > -1)
                Type = ContentFilterType.Equals;
            else if (check.IndexOf("doesntequal") > -1)
                Type = ContentFilterType.DoesntEqual;
            else if (check.IndexOf("begin") > -1)
                Type = ContentFilterType.BeginsWith;
            else if (check.IndexOf("end") > -1)
                Type = ContentFilterType.EndsWith;
            else if (check.IndexOf("doesntcontain") > -1)
                Type = ContentFilterType.DoesntContain;
            else if (check.IndexOf("contain") > -1)
                Type = ContentFilterType.Contains;
            else
                throw new Exception("Invalid Content Filter Field: '" + val + "'");
        }

        public void SetAction(string val)
        {
            string check = val.ToLower().Replace(" ", "");
            // The first keyword found wins; a string with none of delete, forward, bounce or move
            // throws.
            if (check.IndexOf("delete") > -1)
                Action = ContentFilterAction.DeleteMessage;
            else if (check.IndexOf("forward") > -1)
                Action = ContentFilterAction.ForwardMessage;
            else if (check.IndexOf("bounce") > -1)
                Action = ContentFilterAction.BounceMessageToSender;
            else if (check.IndexOf("move") > -1)
                Action = ContentFilterAction.MoveToFolder;
            else
                throw new Exception("Invalid Content Filter Field: '" + val + "'");
        }
    }
}
