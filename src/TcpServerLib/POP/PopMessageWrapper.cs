using System;

using System.IO;
using System.Net.Sockets;
using EvbeDex.ZallaLio.MailStore;
using EvbeDex.ZallaLio.Mime;

namespace TcpServerLib.POP
{
    ///<summary>
    /// This unfortunate wrapper class is used to create a POP3 TOP command line feeder.
    /// The problem with the ZallaLio internal code is that it reads the complete header
    /// and then returns the specified number of body lines. This is just a wrapper that pumps the 
    /// header and then the specified number of message body lines to the client.
    ///</summary>
    public class PopMessageWrapper
    {
        #region Members
        /// <summary>
        /// Called once for each line sent; it takes the line by reference.
        /// </summary>
        private MessageLineFeederDelegate lineFeeder = null;
        private MailMessage message = null;
        #endregion

        #region Constructor
        ///<param name="message">The message that has the header that will be fed to the client</param>
        ///<param name="lineFeeder">The method to call as a delegate for sending a line of text to the client.</param>
        public PopMessageWrapper(MailMessage message, MessageLineFeederDelegate lineFeeder)
        {
            this.message = message;
            this.lineFeeder = lineFeeder;
        }
        #endregion

        #region Implementation
        ///<summary>
        /// Feeds the complete header, warts and all, back to the client along with bodyLinesRequested
        /// number of lines to satisfy the TOP command.
        ///</summary>
        ///<param name="bodyLinesRequested">The number of lines of message body to return with the header.</param>
        public void Top(int bodyLinesRequested)
        {
            // Both are declared outside the try so the finally block can close whichever of them
            // was opened before a failure.
            Stream textReaderObject = null;
            StreamReader reader = null;

            int encounteredLinesSent = 0;
            bool encounteredEndOfHeader = false;

            try
            {
                // read the message out of its group file
                textReaderObject = new MemoryStream();
                message.FeedMessage((byte[] block) => textReaderObject.Write(block, 0, block.Length));
                textReaderObject.Position = 0;
                reader = new StreamReader(textReaderObject);

                // if the message has no headers and no body, you can't retrieve anything, though 
                // it might have one of those crappy headers without an empty CRLF to mark the end of 
                // the header block. You still have to return an empty CRLF to the client. This is 
                // evidence that if you are too meticulous in your programming you give Microsoft a
                // pass on things like this - ZallaLio is compensating for what Outlook does.
                // In this case, if you return the empty CRLF then Outlook is satisfied, but if you
                // just return the non-compliant header, then Outlook asks for it again, and again.
                string line = reader.ReadLine();

                while (line != null)
                {
                    if (encounteredEndOfHeader)
                    {
                        // The counter only advances after the header ends, so a request of zero
                        // sends the header and its blank line, and a negative request behaves the
                        // same way.
                        if (++encounteredLinesSent <= bodyLinesRequested)
                        {
                            // return the line
                        }
                        else
                        {
                            // quit looping, we're done.
                            break;
                        }
                    }
                    else
                    {
                        // A line holding only whitespace also counts as the end of the header;
                        // that line itself is sent as part of the header, not counted against the
                        // body lines.
                        if (line.Trim().Length == 0)
                        {
                            // We just encountered the first empty line; the end of the header,
                            // and begining of the body, and it is piped back with as all 
                            // other lines.
                            encounteredEndOfHeader = true;
                        }
                    }

                    // Lines reach the client in file order, header first, so the caller sees the
                    // header block before any body line.
                    lineFeeder(ref line);
                    line = reader.ReadLine();
                }

                // Reached when the file is empty or never has a blank line; the client still gets
                // the separating empty line so the response has the shape it expects.
                if (!encounteredEndOfHeader)
                {
                    // return an empty string if no complete header is present.
                    // this is caused by a message being empty, or of having a crappy
                    // header that doesn't apply to the rest of the message (sometimes 
                    // people create messages from templates without filling in details.)
                    line = "";
                    lineFeeder(ref line);
                }
            }
            finally
            {
                // Closing the reader also closes the buffered stream and file under it; the stream
                // is closed directly only when the reader was never created.
                if (reader != null)
                {
                    reader.Close();
                }
                else if (textReaderObject != null)
                {
                    textReaderObject.Close();
                }
            }
        }
        #endregion
    }

}
