/*
 * Speaks IMAP over a TCP socket, optionally wrapped in TLS, sending tagged commands and collecting
 * the server's replies. Connect opens the socket and reads the greeting, Authenticate moves the
 * state to Authenticated, and SelectFolder moves it to Selected; the listing and fetch methods
 * send their commands without checking that state themselves. Every command goes through
 * SendCommand, which tags it, writes it with Send and pulls lines from ReadLine until the tagged
 * completion line arrives, handing back the earlier lines as untagged responses. ReadLine keeps a
 * queue of parsed lines and an unfinished tail across calls, so bytes received past one line are
 * kept for later reads. Listing and folder results are stored in the collections exposed by
 * MessageList and FolderList.
 */
#region Namespaces

using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using EvbeDex.DNS;

#endregion Namespaces

namespace EvbeDex.IMAPClient
{
    /// <summary>
    /// Holds one connection and its protocol state; UseSSL must be set before Connect, because
    /// Connect, Send and ReadLine each choose between the TLS stream and the raw socket by reading
    /// it on every call.
    /// </summary>
    public class IMAPClient
    {
        #region Internal Variables

        private readonly int _port;
        private readonly string _ip = string.Empty;
        private Socket _socket;
        private IMAPState _state;
        /// <summary>
        /// Counter behind command tags: each SendCommand uses the current value and increments it,
        /// giving SM0, SM1, SM2 and so on.
        /// </summary>
        private int commandCount;
        /// <summary>
        /// Lines already split out of received data but not yet handed out; ReadLine serves from
        /// here before reading the network again.
        /// </summary>
        private readonly Queue<ImapClientResponseLine> commandLines = new Queue<ImapClientResponseLine>();
        private string currentFolder = string.Empty;
        private readonly List<string> foldersList = new List<string>();
        private readonly Dictionary<int, MetaMessage> messageListing = new Dictionary<int, MetaMessage>();
        private MemoryStream memoryStream = new MemoryStream();
        /// <summary>
        /// Text after the last newline of the previous read, prepended to the next chunk so a line
        /// split across two reads is rebuilt whole.
        /// </summary>
        private string previousUnfinishedLine = "";
        private SslStream sslStream;
        public bool UseSSL;

        #endregion Internal Variables

        #region Constructors

        public IMAPClient(string ip, int port)
        {
            _ip = ip;
            _port = port;
            _state = IMAPState.Disconnected;
        }

        #endregion Constructors

        #region Properties

        public Dictionary<int, MetaMessage> MessageList
        {
            get { return messageListing; }
        }

        public List<string> FolderList
        {
            get { return foldersList; }
        }

        #endregion Properties

        #region Core

        /// <summary>
        /// Wraps the socket in an SslStream when UseSSL is set, authenticating with the configured
        /// address as the target host, then calls ReadLine once to consume the server greeting so
        /// the first command's reply is not confused with it.
        /// </summary>
        public bool Connect()
        {
            _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            if (_socket == null)
            {
                return false;
            }
            _socket.Connect(_ip, _port);

            if (_socket.Connected)
            {
                _state = IMAPState.Connected;
            }

            if (UseSSL)
            {
                sslStream = new SslStream(new NetworkStream(_socket));
                sslStream.AuthenticateAsClient(_ip);
            }
            ReadLine();
            return _socket.Connected;
        }

        /// <summary>
        /// Encodes the text and writes it to whichever transport UseSSL selects; only the plain
        /// socket path checks the byte count, marking the client Disconnected and returning false
        /// when zero bytes went out.
        /// </summary>
        private bool Send(string text)
        {
            if (UseSSL)
            {
                sslStream.Write(Encoding.Default.GetBytes(text));
            }
            else
            {
                int bytesSent = _socket.Send(Encoding.Default.GetBytes(text));
                if (bytesSent == 0)
                {
                    _state = IMAPState.Disconnected;

                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns one response line, reading 4096-byte chunks until at least one complete line is
        /// queued; returns null and sets Disconnected when a read yields zero bytes. Example: data
        /// "A\r\nB" queues "A" (length 3 counting its newline) and keeps "B" as the tail for the
        /// next read.
        /// </summary>
        private ImapClientResponseLine ReadLine()
        {
            if (commandLines.Count > 0)
            {
                return commandLines.Dequeue();
            }

            // Loop until we get some commands
            do
            {
                byte[] bufferBytes = new byte[4096];

                int bytesReceived;
                if (UseSSL)
                {
                    bytesReceived = sslStream.Read(bufferBytes, 0, bufferBytes.Length);
                    if (bytesReceived == 0)
                    {
                        _state = IMAPState.Disconnected;
                        return null;
                    }
                }
                else
                {
                    bytesReceived = _socket.Receive(bufferBytes, bufferBytes.Length, SocketFlags.None);
                    if (bytesReceived == 0)
                    {
                        _state = IMAPState.Disconnected;

                        return null;
                    }
                }
                memoryStream.Write(bufferBytes, 0, bytesReceived);

                // Decoding as ISO-8859-1 maps each byte to one character, so string lengths match
                // byte counts.
                string buffer = previousUnfinishedLine + Encoding.GetEncoding("iso-8859-1").GetString(memoryStream.ToArray());
                string reallyUnbufferedText = buffer;
                previousUnfinishedLine = "";
                memoryStream = new MemoryStream();

                bool lastLineIsUnfinished = false;
                // A trailing newline means every line is complete; dropping it keeps Split from
                // producing an empty final element.
                if (buffer.EndsWith("\n"))
                {
                    buffer = buffer.Substring(0, buffer.Length - 1);
                }
                else
                {
                    lastLineIsUnfinished = true;
                }

                string[] lines = buffer.Split('\n');
                int numLines = lines.Length;

                if (lastLineIsUnfinished)
                {
                    // The last element has no newline yet, so it is excluded here and saved below
                    // instead of being queued.
                    numLines--;
                }

                // Loop through the lines, parse them and add them to the queue
                for (int i = 0; i < numLines; i++)
                {
                    // Each queued line carries its text with CR and LF trimmed, its length plus
                    // one for the removed newline, and the whole decoded chunk it came from.
                    commandLines.Enqueue(new ImapClientResponseLine(lines[i].Trim('\r', '\n'), lines[i].Length + 1,
                                                                    reallyUnbufferedText));
                }

                // Save the little bit of data that we didn't pull into a command
                if (lastLineIsUnfinished)
                {
                    previousUnfinishedLine = lines[lines.Length - 1];
                }
            } while (commandLines.Count <= 0);

            return commandLines.Dequeue();
        }

        private bool SendCommand(string command)
        {
            ImapClientResponseLine[] ignoredLines;
            ImapClientResponseLine ignoredResponse;

            return SendCommand(command, out ignoredLines, out ignoredResponse);
        }

        /// <summary>
        /// Sends a command under a fresh tag and reads lines until one starts with that tag; that
        /// line becomes response and all earlier ones become untaggedResponses. If sending fails
        /// the defaults stay in place, and the empty response line makes ResponseOK return false.
        /// </summary>
        private bool SendCommand(string command, out ImapClientResponseLine[] untaggedResponses,
                                 out ImapClientResponseLine response)
        {
            untaggedResponses = new ImapClientResponseLine[0];
            response = new ImapClientResponseLine("", 0);


            string tag = string.Format("SM{0}", commandCount++);

            // Send the command
            bool sendOk = Send(tag + " " + command + "\r\n");
            if (!sendOk)
            {
                return false;
            }

            // Loop through lines until the response
            List<ImapClientResponseLine> untaggedlines = new List<ImapClientResponseLine>();
            // If the socket stops being connected the loop ends early and the method still returns
            // true with the empty default response.
            while (_socket.Connected)
            {
                ImapClientResponseLine line = ReadLine();
                if (line == null)
                {
                    // The connection has been killed somehow, quick!  Quick!  Run!
                    return false;
                }
                if (line.line.StartsWith(tag))
                {
                    response = line;
                    break;
                }
                else
                {
                    untaggedlines.Add(line);
                }
            }
            untaggedResponses = untaggedlines.ToArray();

            return true;
        }

        /// <summary>
        /// Builds an IMAP quoted string: CR and LF are removed, backslashes and double quotes are
        /// escaped, and null becomes an empty quoted string. Example: a"b becomes "a\"b".
        /// </summary>
        private static string QuoteString(string value)
        {
            if (value == null)
            {
                return "\"\"";
            }
            string cleaned = value.Replace("\r", string.Empty).Replace("\n", string.Empty);
            return "\"" + cleaned.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        /// <summary>
        /// Checks the second space-separated token case-insensitively, so "SM3 OK done" gives true,
        /// while "SM3 NO failed" or a line with fewer than two tokens gives false.
        /// </summary>
        public bool ResponseOK(string response)
        {
            string[] pieces = response.Split(' ');

            if (pieces.Length < 2)
            {
                return false;
            }

            if (pieces[1].ToLowerInvariant() == "ok")
            {
                return true;
            }

            return false;
        }

        #endregion Core

        #region State

        /// <summary>
        /// The state changes only on an OK reply; any other reply or a failed send returns false
        /// and leaves the state as it was.
        /// </summary>
        public bool Authenticate(string username, string password)
        {
            ImapClientResponseLine[] ignoredLines;
            ImapClientResponseLine response;

            SendCommand("LOGIN " + QuoteString(username) + " " + QuoteString(password), out ignoredLines, out response);

            if (ResponseOK(response.line))
            {
                _state = IMAPState.Authenticated;

                return true;
            }
            return false;
        }

        /// <summary>
        /// LOGOUT is sent through SendCommand, so its tagged reply is read before the socket is
        /// shut down.
        /// </summary>
        public bool Disconnect()
        {
            SendCommand("LOGOUT");
            _socket.Disconnect(false);
            _state = IMAPState.Disconnected;

            return true;
        }

        #endregion State

        #region Folders

        /// <summary>
        /// Requires an authenticated or already selected session; currentFolder is updated only
        /// after the server answers OK.
        /// </summary>
        public bool SelectFolder(string folder)
        {
            if (_state != IMAPState.Authenticated && _state != IMAPState.Selected)
            {
                return false;
            }

            ImapClientResponseLine[] ignoredLines;
            ImapClientResponseLine response;

            SendCommand("SELECT " + QuoteString(folder), out ignoredLines, out response);

            if (ResponseOK(response.line))
            {
                _state = IMAPState.Selected;
                currentFolder = folder;

                return true;
            }
            return false;
        }

        #endregion Folders

        #region Messages

        /// <summary>
        /// Fills the listing with keys only: every UID at or above aboveUID maps to null, with no
        /// flags, size or header fetched. Clearing first means a failed FETCH leaves the listing
        /// empty.
        /// </summary>
        public bool RefreshMessageListingQuick(int aboveUID)
        {
            messageListing.Clear();

            ImapClientResponseLine[] lines;
            ImapClientResponseLine reponse;
            List<int> uids = new List<int>();

            SendCommand("FETCH 1:* (UID)", out lines, out reponse);
            if (ResponseOK(reponse.line))
            {
                foreach (ImapClientResponseLine line in lines)
                {
                    Dictionary<string, string> parms = Utility.ExtractParams(line.line);
                    if (parms.ContainsKey("UID"))
                    {
                        try
                        {
                            int currUid = int.Parse(parms["UID"]);
                            // The bound is inclusive, so aboveUID 10 keeps UID 10.
                            if (currUid >= aboveUID)
                            {
                                uids.Add(currUid);

                                // Make sure to add the ID to the messageListing
                                // Otherwise, other routines downstream won't see it
                                // since they assume that the ID is already in the listing
                                messageListing[currUid] = null;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Collects UIDs at or above aboveUID with one FETCH, then requests flags and size, plus
        /// headers when getHeader is set, in batches of 50 and stores each parsed message under its
        /// UID.
        /// </summary>
        public bool RefreshMessageListing(int aboveUID, bool getHeader)
        {
            messageListing.Clear();

            ImapClientResponseLine[] lines;
            ImapClientResponseLine reponse;
            List<int> uids = new List<int>();

            SendCommand("FETCH 1:* (UID)", out lines, out reponse);
            if (ResponseOK(reponse.line))
            {
                foreach (ImapClientResponseLine line in lines)
                {
                    Dictionary<string, string> parms = Utility.ExtractParams(line.line);
                    if (parms.ContainsKey("UID"))
                    {
                        try
                        {
                            int currUid = int.Parse(parms["UID"]);
                            if (currUid >= aboveUID)
                            {
                                uids.Add(currUid);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            else
            {
                return false;
            }

            // Each batch spans from the UID at position i to the one 49 places later, or to the
            // last one. Example: 120 UIDs give batches at positions 0–49, 50–99 and 100–119.
            for (int i = 0; i < uids.Count; i += 50)
            {
                int start = uids[i];
                // The range endpoints are taken from the list in the order the server returned
                // them.
                int end = uids[(i + 49 >= uids.Count ? uids.Count - 1 : i + 49)];
                SendCommand(
                    string.Format("UID FETCH {0}:{1} (UID FLAGS RFC822.SIZE{2})", start, end,getHeader ?
                    " BODY.PEEK[HEADER]" : string.Empty),
                    out lines, out reponse);

                // The batch's replies are not checked with ResponseOK; whatever parses is stored,
                // overwriting any entry with the same UID.
                Dictionary<int, MetaMessage> dict = Utility.ParseFetch(lines);

                foreach (MetaMessage c in dict.Values)
                {
                    messageListing[c.UID] = c;
                }
            }

            return true;
        }

        /// <summary>
        /// Same batching as the aboveUID overload but keeps every UID; a UID value that int.Parse
        /// rejects throws out of this method instead of being skipped.
        /// </summary>
        public bool RefreshMessageListing(bool getHeader)
        {
            messageListing.Clear();

            ImapClientResponseLine[] lines;
            ImapClientResponseLine reponse;
            List<int> uids = new List<int>();

            SendCommand("FETCH 1:* (UID)", out lines, out reponse);
            if (ResponseOK(reponse.line))
            {
                foreach (ImapClientResponseLine line in lines)
                {
                    Dictionary<string, string> parms = Utility.ExtractParams(line.line);
                    if (parms.ContainsKey("UID"))
                    {
                        uids.Add(int.Parse(parms["UID"]));
                    }
                }
            }
            else
            {
                return false;
            }

            for (int i = 0; i < uids.Count; i += 50)
            {
                int start = uids[i];
                int end = uids[(i + 49 >= uids.Count ? uids.Count - 1 : i + 49)];
                SendCommand(

                    string.Format("UID FETCH {0}:{1} (UID FLAGS RFC822.SIZE{2})", start, end,getHeader?
                    " BODY.PEEK[HEADER]" : string.Empty ),
                    out lines, out reponse);

                Dictionary<int, MetaMessage> dict = Utility.ParseFetch(lines);

                foreach (MetaMessage c in dict.Values)
                {
                    messageListing[c.UID] = c;
                }
            }

            return true;
        }

        #endregion Messages

        #region Folders

        /// <summary>
        /// The stored folder list is cleared and refilled only when LIST succeeds, so a failed call
        /// keeps the previous names.
        /// </summary>
        public bool RefreshFolderList()
        {
            ImapClientResponseLine[] lines;
            ImapClientResponseLine reponse;

            SendCommand("LIST \"\" *", out lines, out reponse);
            if (ResponseOK(reponse.line))
            {
                foldersList.Clear();

                foreach (ImapClientResponseLine line in lines)
                {
                    List<string> parms = Utility.IntelligentSplitWithParenth(line.line);
                    // Only untagged lines that split into at least five pieces contribute, and the
                    // fifth piece is taken as the folder name.
                    if (parms.Count >= 5)
                    {
                        foldersList.Add(parms[4]);
                    }
                }

                return true;
            }
            return false;
        }

        #endregion Folders

        /// <summary>
        /// Fetches the full message by UID and returns its Body, or an empty string when parsing
        /// throws or the reply has no entry for that UID.
        /// </summary>
        public string GetMessage(int uid)
        {
            ImapClientResponseLine[] lines;
            ImapClientResponseLine reponse;

            SendCommand("UID FETCH " + uid + " (UID FLAGS RFC822.SIZE BODY[])", out lines, out reponse);

            Dictionary<int, MetaMessage> dict = new Dictionary<int, MetaMessage>();

            try
            {
                dict = Utility.ParseFetch(lines);
            }
            catch
            {
            }

            if (dict.ContainsKey(uid))
            {
                return dict[uid].Body;
            }
            return string.Empty;
        }
    }
}
