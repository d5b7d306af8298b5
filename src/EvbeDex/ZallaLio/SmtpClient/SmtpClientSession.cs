using SmtpAccount = ZallaLio.Config.SmtpAccount;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net; // DNS
using System.Security.Cryptography;
using System.Threading;
using EvbeDex.ZallaLio.Common;

namespace EvbeDex.ZallaLio.SmtpClient
{
    public class SmtpClientSession
    {
        public event LogDelegate logEvent = null;

        // class-level statistics reporting objects
        public SmtpClientStat bandwidthStat = new SmtpClientStat(SmtpClientStatType.Bandwidth);
        public SmtpClientStat newConnectionStat = new SmtpClientStat(SmtpClientStatType.NewConnection);
        public SmtpClientStat failedConnectionStat = new SmtpClientStat(SmtpClientStatType.FailedConnection);
        public SmtpClientStat terminatedConnectionStat = new SmtpClientStat(SmtpClientStatType.Termination);

        public static string hostName = "";
        public static string localIPBindingOld = "";
        public static int timeout = 30000;

        public List<Recipient>      recipientList                    = new List<Recipient>  ();
        public string               domain                           = "";
        public ArrayList            acceptedRecipientList            = new ArrayList        ();
        public MailServerAttributes serverAttr                       = new MailServerAttributes();
        public string               particularHostName               = "";
        public string               authUserName                     = string.Empty;
        public string               authPassword                     = string.Empty;
        public int                  targetPort                       = 25;
        public string               targetHostName                   = "";
        public LookupDelegate       lookupDelegate                   = null;
        public ClientConnectionSync clientConnection                 = null;   // the connection to the server

        public int                  deliveredRecipientCount          = 0;                   // the number of recipients that the message was delivered to
        public int                  rejectedRecipientCount           = 0;                   // the number of recipients that the message was aborted to
        public int                  tryAgainRecipientCount           = 0;                   // the number of recipients that the message was tried for later to
        public bool                 messageAccepted                  = false;               // indicates if the message was accepted by the destination server
        public bool                 isSmtpSessionActive              = false;               // indicates if the smtp session should be running
        public bool                 sessionTimeout                   = false;               // indicates if the client has timeout
        public bool                 smtpSessionSuccess               = false;               // indicates if the smtp transaction was handled successfully
        public bool                 shouldAuthenticate               = false;
        public bool                 useSsl                           = false;
        public bool                 useTlsIfAvailable                = false;
        public bool                 validateAllCerts                 = false;
        public SmtpSessionCompletionStatus completionStatus   = SmtpSessionCompletionStatus.Unknown;
        public int                  completedRecipientCount          = 0;

        private int                 connectionID                     = 0;
        private string              emailText                        = "";
        private string              filePath                         = "";
        private int                 size                             = 0;
        private SmtpCommandType     lastSmtpCommand                  = SmtpCommandType.None;
        private bool                receivingAttributes              = false;
        private string              senderAddress                    = "";        
        private string              destServerIP                     = "";
        private string              localIPToBind                    = "";
        private bool                fallbackToPrimary                = true;
        private bool                authCramMD5Allowed               = false;
        private bool                supportsTls                      = false;
        private bool                sendFromFile                     = false;
        public  string              customHeaderText                 = "";
        public  string              dkSignature                      = "";
        public string dkimSignature = "";
        #region Methods

        public SmtpClientSession()
        {
        }

        /// <summary>
        /// Resets all local variables for a new smtp session loop
        /// </summary>
        private void ResetLocalVariables()
        {
            completionStatus = SmtpSessionCompletionStatus.Unknown;
            completedRecipientCount = 0;
            acceptedRecipientList = new ArrayList();
            deliveredRecipientCount = 0;
            rejectedRecipientCount = 0;
            tryAgainRecipientCount = 0;
            lastSmtpCommand = SmtpCommandType.None;
            messageAccepted = false;
            supportsTls = false;
            smtpSessionSuccess = false;
            isSmtpSessionActive = true;
            sessionTimeout = false;
            serverAttr.Reset();
        }

        /// <summary>
        /// Initializes the smtp session
        /// </summary>
        /// <param name="senderAddress">the sender of the email's address</param>
        /// <param name="recipientList">the recipients to send to</param>
        /// <param name="destServerIP">the ip address of the destination server to connect to</param>
        /// <returns>true if the initialization is successful, false otherwise</returns>
        private bool Initialize(string senderAddress, List<Recipient> recipientList, string destServerIP)
        {
            try
            {
                this.recipientList = recipientList;
                this.senderAddress = senderAddress;
                this.destServerIP = destServerIP;                

                ResetLocalVariables();

                //initiate the connection with the remote host
                if (!Connect(destServerIP))
                {
                    completionStatus = SmtpSessionCompletionStatus.ConnectionFailed;
                    ReportFailedConnection();

                    return false;
                }

                if (!(clientConnection.IsConnected))
                {
                    ReportFailedConnection();

                    if (logEvent != null)
                        logEvent(String.Format("Connection to destination server was lost"));

                    clientConnection = null;
                    return false;
                }

                if (useSsl)
                    clientConnection.InitiateSsl(validateAllCerts);


                if (recipientList.Count == 0)
                {
                    Quit();

                    if (logEvent != null)
                        logEvent(String.Format("No recipients were given for smtp session"));

                    return false;
                }
            }
            catch (Exception ex)
            {
                if (logEvent != null)
                    logEvent(String.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace));
                
                completionStatus = SmtpSessionCompletionStatus.Exception;
                return false;
            }
            ReportNewConnection();
            return true;
        }

        /// <summary>
        /// Sets up the SMTP session to pass the specified text as e-mail data
        /// </summary>
        /// <param name="senderAddress">the address from which the message comes</param>
        /// <param name="recipientList">the recipient list</param>
        /// <param name="destServerIP">the destination ip address for the smtp session</param>
        /// <param name="localIPToBind">the client's ip address to bind the outgoing connection to</param>
        /// <param name="fallbackToPrimary">should the smpt session fallback to the primary ip if the fail to bind to the foreign ip address</param>
        /// <param name="hostName">the connections host name, empty if there is none</param>
        /// <param name="targetHostName">the remote host name connecting to, empty if there is none</param>
        /// <param name="emailText">the body of the email message</param>
        public void SendText(string senderAddress, List<Recipient> recipientList, string destServerIP, string localIPToBind, bool fallbackToPrimary, string hostName, string targetHostName, ref string emailText)
        {
            sendFromFile = false;
            this.emailText = emailText;
            particularHostName = hostName;
            this.fallbackToPrimary = fallbackToPrimary;
            this.localIPToBind = localIPToBind;
            if (targetHostName.HasValue())
                this.targetHostName = targetHostName;
            if (!Initialize(senderAddress, recipientList, destServerIP))
                return;

            StartProcessing();
        }

        /// <summary>
        /// Sets up the SMTP session to pass the specified file as e-mail data
        /// </summary>
        /// <param name="senderAddress">the address from which the message comes</param>
        /// <param name="recipientList">the recipient list</param>
        /// <param name="destServerIP">the destination ip address for the smtp session</param>
        /// <param name="localIPToBind">the client's ip address to bind the outgoing connection to</param>
        /// <param name="fallbackToPrimary">should the smpt session fallback to the primary ip if the fail to bind to the foreign ip address</param>
        /// <param name="hostName">the connections host name, empty if there is none</param>
        /// <param name="targetHostName">the remote host name connecting to, empty if there is none</param>
        /// <param name="filePath">the file path to the email</param>
        /// <param name="fileSize">the size of the file</param>
        public void SendFile(string senderAddress, List<Recipient> recipientList, string destServerIP, string localIPToBind, bool fallbackToPrimary, string hostName, string targetHostName, string filePath, int fileSize)
        {
            sendFromFile = true;
            this.filePath = filePath;
            size = fileSize;
            particularHostName = hostName;
            this.fallbackToPrimary = fallbackToPrimary;
            this.localIPToBind = localIPToBind;
            if (targetHostName.HasValue())
                this.targetHostName = targetHostName;
            if (!Initialize(senderAddress, recipientList, destServerIP))
                return;

            StartProcessing();
        }

        /// <summary>
        /// Tests an smtp session
        /// </summary>
        /// <param name="ipAddressStr">the ip address of the server to test</param>
        /// <param name="result">receives the outcome of the test</param>
        public void Test(string ipAddressStr, SmtpAccount.SmtpAccountTestResult result)
        {
            try
            {
                bool isConnected = false;
                try
                {
                    destServerIP = ipAddressStr;
                    if (Connect(ipAddressStr) && clientConnection.IsConnected)
                        isConnected = true;
                }
                catch {} // we will do our own test

                if (!isConnected)
                {
                    result.result = SmtpAccount.SmtpTestResults.FailedToConnect;
                    return;
                }

                if (useSsl)
                {
                    try
                    {
                        clientConnection.InitiateSsl(false);
                    }
                    catch
                    {
                        result.result = SmtpAccount.SmtpTestResults.SslNegotiationFailed;
                        return;
                    }
                }
                bool ok = HandleGreeting();
                if (!ok)
                {
                    result.result = SmtpAccount.SmtpTestResults.ReceivedBadResponse;
                    return;
                }

                ok = GiveHello();
                if (!ok)
                {
                    result.result = SmtpAccount.SmtpTestResults.ReceivedBadResponse;
                    return;
                }

                if (useTlsIfAvailable && !supportsTls)
                {
                    result.result = SmtpAccount.SmtpTestResults.TlsNotSupported;
                    return;
                }

                if (useTlsIfAvailable)
                {
                    ok = GiveStartTls(validateAllCerts);
                    if (!ok)
                    {
                        result.result = SmtpAccount.SmtpTestResults.TlsNegotiationFailed;
                        return;
                    }

                    ok = GiveHello();
                    if (!ok)
                    {
                        result.result = SmtpAccount.SmtpTestResults.ReceivedBadResponse;
                        return;
                    }
                }

                if (shouldAuthenticate)
                    ok = DoAuthentication();

                if (!ok)
                {
                    result.result = SmtpAccount.SmtpTestResults.AuthenticationFailed;
                    return;
                }

                Quit();

                result.result = SmtpAccount.SmtpTestResults.Success;
            }
            catch (Exception ex)
            {
                result.result = SmtpAccount.SmtpTestResults.UnknownError;
                result.errorMessage = ex.Message;
            }
        }

  
        /// <summary>
        /// Starts the smtp processing session with the remote smtp server
        /// </summary>
        public void StartProcessing()
        {
            try
            {
                //All steps of sending a message occur here
                //if any give steps fail, then further steps
                //are bypassed and the connection is terminated

                // if a step fails, close the connection that has been opened.
                try
                {

                    //get the greeting
                    bool ok = HandleGreeting();
                    if (!ok)
                    {
                        ReportTerminatedConnection();
                        return;
                    }

                    //send HELO command to the remote client
                    ok = GiveHello();
                    if (!ok)
                    {
                        ReportTerminatedConnection();
                        return;
                    }

                    if (useTlsIfAvailable && supportsTls && !useSsl)
                    {
                        ok = GiveStartTls(validateAllCerts);
                        if (!ok)
                        {
                            ReportTerminatedConnection();
                            return;
                        }
                        // re-send the hello
                        ok = GiveHello();
                        if (!ok)
                        {
                            ReportTerminatedConnection();
                            return;
                        }
                    }

                    // authenticate if necessary
                    if (ok && shouldAuthenticate)
                        ok = DoAuthentication();

                    if (!ok)
                    {
                        ReportTerminatedConnection();
                        return;
                    }

                    //send MAIL FROM command to the remote client
                    ok = GiveFrom();
                    if (!ok)
                    {
                        ReportTerminatedConnection();
                        return;
                    }
                    //send the recipients in RCPT commands to the remote client
                    ok = GiveRecipients();
                    if (!ok)
                    {
                        ReportTerminatedConnection();
                        return;
                    }

                    //Send the DATA command to the remote client
                    ok = GiveData();
                    if (!ok)
                    {
                        ReportTerminatedConnection();
                        return;
                    }
                    Quit();

                }
                catch (ThreadInterruptedException)
                {
                    if (!messageAccepted)
                        completionStatus = SmtpSessionCompletionStatus.Exception;
                }
                catch (Exception ex)
                {
                    if (!messageAccepted)
                        completionStatus = SmtpSessionCompletionStatus.Exception;

                    LogException(ex);
                    if (clientConnection.IsConnected)
                        Quit();
                    else 
                        ReportTerminatedConnection();
                }
            }
            finally
            {
                if (clientConnection != null)
                    clientConnection.Close();
                clientConnection = null;
                isSmtpSessionActive = false;

                bandwidthStat.DoFinalReport();
                newConnectionStat.DoFinalReport();
                terminatedConnectionStat.DoFinalReport();
                failedConnectionStat.DoFinalReport();
            }
        }

        /// <summary>
        /// Handles the remote server's greeting
        /// </summary>
        /// <returns>true if good, false otherwise</returns>
        private bool HandleGreeting()
        {
            int replyCode;
            string replyMsg;
            bool ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            if (replyCode != 220)
            {
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives the hello command to the smtp server
        /// </summary>
        /// <returns>true if good, false otherwise</returns>
        private bool GiveHello()
        {
            if (particularHostName == "")
                particularHostName = hostName;

            SendCommand("EHLO " + lookupDelegate(clientConnection.socket.LocalEndPoint.ToString()) + "\r\n", SmtpCommandType.Ehlo);

            int replyCode;
            string replyMsg;
            //receive the response
            bool ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            bool success = (replyCode >= 200 && replyCode < 300);
            if (!success)
            {
                SendCommand("HELO " + lookupDelegate(clientConnection.socket.LocalEndPoint.ToString()) + "\r\n", SmtpCommandType.Helo);

                ok = GetResponse(timeout, out replyCode, out replyMsg);
                if (!ok)
                {
                    SessionTimeout();
                    return false;
                }
            }
            success = (replyCode >= 200 && replyCode < 300);
            if (!success)
            {
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }

            if (serverAttr.maxMessageSize > 0 && size > serverAttr.maxMessageSize)
            {
                HandleErrorCode(552, string.Format("Message size of '{0}' exceeds max message size of '{1}'", size, serverAttr.maxMessageSize));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives the StartTLS command to the smtp server
        /// </summary>
        /// <param name="validateAllCerts">whether we validate all certs or allow self-signed certs</param>
        /// <returns>true if good, false otherwise</returns>
        private bool GiveStartTls(bool validateAllCerts)
        {
            SendCommand("STARTTLS\r\n", SmtpCommandType.StartTls);

            int replyCode;
            string replyMsg;
            //receive the response
            bool ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            bool success = (replyCode >= 200 && replyCode < 300);
            if (!success)
            {
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }

            try
            {
                clientConnection.InitiateSsl(validateAllCerts);
            }
            catch (Exception ex)
            {
                LogException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives the mail-from(sender's address) to the remote smtp server
        /// </summary>
        /// <returns>true if good, false otherwise</returns>
        private bool GiveFrom()
        {
            if (serverAttr.supportsSize)
                SendCommand("MAIL FROM:<" + senderAddress + "> SIZE=" + size + "\r\n", SmtpCommandType.Mail);
            else
                SendCommand("MAIL FROM:<" + senderAddress + ">\r\n", SmtpCommandType.Mail);

            int replyCode;
            string replyMsg;

            // receive the response
            bool ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            bool success = (replyCode >= 200 && replyCode < 300);
            if (!success)
            {
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gives the recipients to the remote smtp server
        /// </summary>
        /// <returns>true if good, false otherwise</returns>
        private bool GiveRecipients()
        {
            int replyCode;
            string replyMsg;

            // send all recipients
            bool success = false;
            foreach (Recipient r in recipientList)
            {
                SendCommand("RCPT TO:<" + r.address + ">\r\n", SmtpCommandType.Rcpt);
                bool ok = GetResponse(timeout, out replyCode, out replyMsg);
                if (!ok)
                {
                    SessionTimeout();
                    return false;
                }

                success = (replyCode >= 200 && replyCode < 300);
                // successful delivery to remote server - add to accepted list
                if (success)
                {
                    acceptedRecipientList.Add(r);
                }
                else if (replyCode == 452 || replyCode == 552)
                {
                    r.result.errorCode = replyCode;
                    r.result.errorText = replyMsg;
                    tryAgainRecipientCount++;
                }
                else
                {
                    r.result.finished = true;
                    r.result.succeeded = false;
                    r.result.errorCode = replyCode;
                    r.result.errorText = replyMsg;
                    rejectedRecipientCount++;
                }
            }


            if (acceptedRecipientList.Count == 0)
            {
                Quit();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Gives the data (email) to the smtp server
        /// </summary>
        /// <returns>true if good, false otherwise</returns>
        private bool GiveData()
        {
            SendCommand("DATA\r\n", SmtpCommandType.Data);

            int replyCode;
            string replyMsg;
            bool ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            bool success = (replyCode == 354);
            if (!success)
            {
                //didn't get the send response for some reason, handle the error.
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }
                        
            //send the data to the remote client
            SendData();

            // get response
            ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            success = (replyCode >= 200 && replyCode < 300);
            if (!success)
            {
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }

            foreach (Recipient r in acceptedRecipientList)
            {
                r.result.finished = true;
                r.result.succeeded = true;
                deliveredRecipientCount++;
            }

            smtpSessionSuccess = messageAccepted = true;

            return true;
        }

        /// <summary>
        /// Gives the quit command to the remote smtp server
        /// </summary>
        /// <returns>always true</returns>
        private bool Quit()
        {
            int replyCode = 0;

            // send the quit command
            SendCommand("QUIT\r\n", SmtpCommandType.Quit);
            smtpSessionSuccess= true;
            //receive a response
            string replyMsg;
            if (GetResponse(5000, out replyCode, out replyMsg))
                return true;

            // if the quit command fails, it was pretty much done anyway
            // this error is not checked because no data has been sent at this point
            // and quitting will clean the connection with the remote client
            return true;
        }

        /// <summary>
        /// Handles the Authentication process of the remote smtp server
        /// </summary>
        /// <returns>true if authentication is successful, false otherwise</returns>
        private bool DoAuthentication()
        {
            if (authCramMD5Allowed)
                return DoCramMD5Authentication(authUserName, authPassword);
            else
                return DoLoginAuthentication(authUserName, authPassword);
        }

        /// <summary>
        /// Does the login authentication with the remote smtp server
        /// </summary>
        /// <param name="userName">the user name</param>
        /// <param name="password">the password</param>
        /// <returns>true if authentication is successful, false otherwise</returns>
        private bool DoLoginAuthentication(string userName, string password)
        {
            SendCommand("AUTH LOGIN\r\n", SmtpCommandType.Auth);

            int replyCode;
            string replyMsg;

            // receive response
            bool ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            bool success = (replyCode == 334);
            if (!success)
            {
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }

            SendLine(ToBase64(userName) + "\r\n");

            ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            success = (replyCode == 334);
            if (!success)
            {
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }

            SendLine(ToBase64(password) + "\r\n");

            ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            success = (replyCode == 235);
            if (!success)
            {
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Encodes a string into a base-64 string
        /// </summary>
        /// <param name="text">the string to encode</param>
        /// <returns>the encoded string</returns>
        public static string ToBase64(string text)
        {
            return Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(text));
        }

        /// <summary>
        /// Decodes a string from a base-64 string
        /// </summary>
        /// <param name="text">the string to decode</param>
        /// <returns>the decoded string</returns>
        public static string FromBase64(string text)
        {
            return System.Text.Encoding.Default.GetString(Convert.FromBase64String(text));
        }

        /// <summary>
        /// Does the CRAM-MD5 authentication process with the remote smtp server
        /// </summary>
        /// <param name="userName">the user name</param>
        /// <param name="password">the password</param>
        /// <returns>true if authentication is successful, false otherwise</returns>
        private bool DoCramMD5Authentication(string userName, string password)
        {
            SendCommand("AUTH CRAM-MD5\r\n", SmtpCommandType.Auth);

            int replyCode;
            string replyMsg;

            // receive response
            bool ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            bool success = (replyCode == 334);
            if (!success)
            {
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }

            string digest = FromBase64(replyMsg);

            string md5Hash = GetMD5Hash(password, digest);

            string response = GetMD5Response(userName, md5Hash);

            SendLine(response);

            ok = GetResponse(timeout, out replyCode, out replyMsg);
            if (!ok)
            {
                SessionTimeout();
                return false;
            }

            success = (replyCode == 235);
            if (!success)
            {
                HandleErrorCode(replyCode, replyMsg);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes the password and digest with MD5 encryption
        /// </summary>
        /// <param name="password">the password used for encryption</param>
        /// <param name="digest">the string to encrypt</param>
        /// <returns>the lower-case hexadecimal hash</returns>
        private string GetMD5Hash(string password, string digest)
        {
            HMACMD5 md5 = new HMACMD5(System.Text.Encoding.Default.GetBytes(password));

            byte[] msgBytes = System.Text.Encoding.Default.GetBytes(digest);

            byte[] hashBytes = md5.ComputeHash(msgBytes);

            string hash = BitConverter.ToString(hashBytes).Replace("-", "").ToLowerInvariant();

            return hash;
        }

        /// <summary>
        /// Builds a string of the User name and MD5 hashed password that is properly 
        /// formatted for authentication
        /// </summary>
        /// <param name="userName">the user name</param>
        /// <param name="md5Hash">the MD5 hashed password</param>
        /// <returns>the authentication string</returns>
        private string GetMD5Response(string userName, string md5Hash)
        {
            string str = userName + " " + md5Hash;
            return ToBase64(str) + "\r\n";
        }

        /// <summary>
        /// Handles the client session timeout
        /// </summary>
        private void SessionTimeout()
        {
            if ( !messageAccepted )
                completionStatus = SmtpSessionCompletionStatus.Timeout;
            if (logEvent != null)
                logEvent("The smtp session has timed out.");
        }

        /// <summary>
        /// Handles the error codes for responses from the smtp server
        /// </summary>
        /// <param name="errorCode">the error code</param>
        /// <param name="errorText">the error text</param>
        private void HandleErrorCode(int errorCode, string errorText)
        {
            switch (lastSmtpCommand)
            {
                case SmtpCommandType.None:
                    FailAllRecipients(errorCode, errorText);
                    break;
                case SmtpCommandType.Ehlo:
                    FailAllRecipients(errorCode, errorText);
                    break;
                case SmtpCommandType.Helo:
                    FailAllRecipients(errorCode, errorText);
                    break;
                case SmtpCommandType.Mail:
                    FailAllRecipients(errorCode, errorText);
                    break;
                case SmtpCommandType.Data:
                    FailAcceptedRecipients(errorCode, errorText);
                    break;
                case SmtpCommandType.Quit:
                    break;
                default:
                    if (!messageAccepted)
                    {
                        if (acceptedRecipientList.Count > 0)
                            FailAcceptedRecipients(errorCode, errorText);
                        else
                            FailAllRecipients(errorCode, errorText);
                    }
                    break;
            }
        }

        /// <summary>
        /// Gets the response from the smtp server
        /// </summary>
        /// <param name="timeout">the overall timeout for receiving the response</param>
        /// <param name="replyCode">the reply code from the response</param>
        /// <param name="replyText">the reply text from the response</param>
        /// <returns>true if response is good, false otherwise</returns>
        public bool GetResponse(int timeout, out int replyCode, out string replyText)
        {
            int startTime = Environment.TickCount;
            replyCode = 0;
            replyText = "";
            int remaining = timeout;

            while (remaining > 0)
            {
                int bwUsage = 0;

                //retrieve the response from the smtp server where client != null and the connection != null
                if (!clientConnection.ReadLineFromSocket(remaining, out string serverLine, out bwUsage))
                {
                    ReportBandwidth(bwUsage);
                    return false;
                }
                else
                {
                    //if the response is not empty and either the connection is closed or
                    //the parsing is done without an error
                    ReportBandwidth(bwUsage);
                    string[] lines = serverLine.Replace("\r\n", "\n").Split('\n');
                    foreach (string line in lines)
                    {
                        ParseResponse(line, out replyCode, out replyText);
                        if (replyCode != -1)
                            return true;
                    }
                    remaining = timeout - (Environment.TickCount - startTime);
                }
            }
            return false;
        }

        /// <summary>
        /// Parses the response giving back the replyCode and replyText
        /// </summary>
        /// <param name="responseLine">the response line</param>
        /// <param name="replyCode">the reply code from the response</param>
        /// <param name="replyText">the reply text from the response</param>
        /// <returns>true if nothing went wrong, false if there was an error</returns>
        private bool ParseResponse(string responseLine, out int replyCode, out string replyText)
        {
            try
            {
                if (logEvent != null)
                    logEvent("RSP: " + responseLine.Replace("\r\n", ""));

                replyCode = GetReplyCode(responseLine);
                replyText = responseLine.Length > 4 ? responseLine.Substring(4).Trim() : "";
                return true;
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            replyText = "";
            replyCode = 0;
            return false;
        }
       
        /// <summary>
        /// Mark all recipients as failures
        /// </summary>
        /// <param name="responseCode">the reply code to record</param>
        /// <param name="responseText">the reply text to record</param>
        private void FailAllRecipients(int responseCode, string responseText)
        {
            foreach (Recipient r in recipientList)
            {
                r.result.finished = true;
                r.result.succeeded = false;
                r.result.errorCode = responseCode;
                r.result.errorText = responseText;
            }
            smtpSessionSuccess = true;
            deliveredRecipientCount = tryAgainRecipientCount = 0;
            rejectedRecipientCount = recipientList.Count;
            Quit();
        }

        /// <summary>
        /// Mark all recipients marked as accepted as failures
        /// </summary>
        /// <param name="responseCode">the reply code to record</param>
        /// <param name="responseText">the reply text to record</param>
        private void FailAcceptedRecipients(int responseCode, string responseText)
        {
            foreach (Recipient r in acceptedRecipientList)
            {
                r.result.finished = true;
                r.result.succeeded = false;
                r.result.errorCode = responseCode;
                r.result.errorText = responseText;
            }
            smtpSessionSuccess = true;
            rejectedRecipientCount = acceptedRecipientList.Count;
            Quit();
        }

        /// <summary>
        /// Parses a capability line of the hello reply into the server attributes
        /// </summary>
        /// <param name="responseLine">the response line holding the capability</param>
        private void ParseServerCapabilities(string responseLine)
        {
            // strip off the needless meta-information
            responseLine = responseLine.Substring(4).ToLowerInvariant();

            if (responseLine.StartsWith("size"))
            {
                serverAttr.supportsSize = true;
                string[] s = responseLine.Split(' ');
                if (s.Length > 1)
                    Int32.TryParse(s[s.Length - 1], out serverAttr.maxMessageSize);
            }
            else if (responseLine.StartsWith("auth"))
            {
                string[] s = responseLine.Split(' ');
                foreach (string t in s)
                {
                    if (t == "cram-md5")
                        authCramMD5Allowed = true;
                }
            }
            else if (responseLine.StartsWith("starttls"))
            {
                supportsTls = true;
            }
        }

        /// <summary>
        /// parses a reply line and outputs the 3 digit reply code
        /// </summary>
        /// <param name="responseLine">the response line to get the reply code from</param>
        /// <returns>the reply code of the line</returns>
        private int GetReplyCode(string responseLine)
        {
            int multiLineIndex = responseLine.IndexOf(" ");
            string codeString = "";
            if (multiLineIndex == 3)
                codeString = responseLine.Substring(0, multiLineIndex);

            try
            {
                if (receivingAttributes && responseLine.StartsWith("250"))
                {
                    ParseServerCapabilities(responseLine);
                    if (codeString.Length == 0)
                        return -1;
                }

                int ret = Convert.ToInt32(codeString.Trim());
                receivingAttributes = (ret == 220);
                return ret;
            }
            catch { }
            return -1;
        }

        /// <summary>
        /// Sends the actual data (email) to the server
        /// </summary>
        private void SendData()
        {
            if (sendFromFile)
            {
                StreamReader sr = null;
                Stream fileStream = null;
                try
                {
                    fileStream = new BufferedStream(File.OpenRead(filePath));
                    sr = new StreamReader(fileStream, System.Text.Encoding.Default);
                    if (dkSignature.Length > 0)
                        SendDkSignature();
                    if (dkimSignature.Length > 0)
                        SendDkimSignature();
                    if (customHeaderText.Length == 0)
                        SkipReturnPath(sr);
                    else
                    {
                        SendCustomHeader();
                        SkipHeader(sr);
                    }

                    SendData(sr);
                }
                finally
                {
                    if (sr != null)
                        sr.Close();
                    else if (fileStream != null)
                        fileStream.Close();
                }
            }
            else
            {
                string data = emailText.Replace("\r\n", "\r").Replace("\n", "\r");
                string[] emailLines = data.Split('\r');
                int index;
                if (dkSignature.Length > 0)
                    SendDkSignature();
                if (dkimSignature.Length > 0)
                    SendDkimSignature();
                if (customHeaderText.Length == 0)
                    index = SkipReturnPath(emailLines);
                else
                {
                    SendCustomHeader();
                    index = SkipHeader(emailLines);
                }

                SendData(emailLines, index);
            }
        }

        /// <summary>
        /// Sends the actual data (email) to the server
        /// </summary>
        /// <param name="sr">the stream reader reader to send the data with</param>
        private void SendData(StreamReader sr)
        {
            while (sr.Peek() != -1)
            {
                string line = sr.ReadLine();
                if (line.StartsWith("."))
                    line = "." + line;
                SendLine(line + "\r\n");
            }

            SendLine("\r\n.\r\n");
        }

        /// <summary>
        /// Sends the actual data (email) to the server
        /// </summary>
        /// <param name="lines">the arrays of lines that make up the email</param>
        /// <param name="index">the index to start reading the lines from</param>
        private void SendData(string[] lines, int index)
        {
            for (; index < lines.Length; index++)
            {
                if (lines[index].StartsWith("."))
                    lines[index] = "." + lines[index];
                SendLine(lines[index] + "\r\n");
            }

            SendLine("\r\n.\r\n");
        }

        /// <summary>
        /// Send the DK header to the smtp server
        /// </summary>
        private void SendDkSignature()
        {
            string[] lines = dkSignature.Trim().Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
                SendLine(lines[i] + "\r\n");
        }

        private void SendDkimSignature()
        {
            string[] lines = dkimSignature.Trim().Replace("\r", "").Split('\n');
            for (int i = 0; i < lines.Length; i++)
                SendLine(lines[i] + "\r\n");
        }

        /// <summary>
        /// Send the Custom header to the smtp server
        /// </summary>
        private void SendCustomHeader()
        {
            // we want to drop the first line because we only use it for the address
            // for the smtp handshake.  Let's make sure it gets thrown out so we have it handled for the return-path
            string headerText = customHeaderText.Trim().Replace("\r", "");
            string[] lines = headerText.Split('\n');
            int index = 0;
            if (lines.Length > 0 && lines[0].Trim().ToLowerInvariant().StartsWith("return-path:"))
            {
                index = 1;
                for (; index < lines.Length; index++)
                {
                    if (!lines[index].StartsWith(" ") && !lines[index].StartsWith("\t"))
                        break;
                }
            }
            string line;
            for (int i = index; i < lines.Length; i++)
            {
                line = lines[i];
                if (line.StartsWith("."))
                    line = "." + line;

                SendLine(line + "\r\n");
            }
            SendLine("\r\n");
        }

        /// <summary>
        /// Send the QUIT command
        /// </summary>
        private void SendQuit()
        {
            SendCommand("QUIT\r\n", SmtpCommandType.Quit);
        }

        /// <summary>
        /// Sends the command to the smtp server and reports the bandwidth usage
        /// </summary>
        /// <param name="commandLine">the command line to send including termination characters: \r\n</param>
        private void SendCommand(string commandLine, SmtpCommandType commandType)
        {
            if (logEvent != null)
                logEvent("CMD: " + commandLine.Replace("\r\n", ""));

            lastSmtpCommand = commandType;
            SendLine(commandLine);
        }

        /// <summary>
        /// Sends the line to the smtp server and reports the bandwidth usage
        /// </summary>
        /// <param name="line">the line to send</param>
        private void SendLine(string line)
        {
            clientConnection.Send(line);
            ReportBandwidth(line.Length);
        }

        /// <summary>
        /// Reports back the bandwidth used by the session
        /// </summary>
        /// <param name="bandwidthUsage">the amount of bytes used</param>
        private void ReportBandwidth(int bandwidthUsage)
        {
            bandwidthStat.UpdateStat(bandwidthUsage);
        }

        /// <summary>
        /// Reports back a new connection to the server
        /// </summary>
        private void ReportNewConnection()
        {
            newConnectionStat.UpdateStat(1);
        }

        /// <summary>
        /// Reports back a terminated connection to the server
        /// </summary>
        private void ReportTerminatedConnection()
        {
            terminatedConnectionStat.UpdateStat(1);
        }

        /// <summary>
        /// Reports back a failed connection to the server
        /// </summary>
        private void ReportFailedConnection()
        {
            failedConnectionStat.UpdateStat(1);
        }

        /// <summary>
        /// Skips the mail header--this is assumed to be the 
        /// destination header--actually, this would be a wise place to check
        /// the destination header if master domains match is turned off.
        /// </summary>
        /// <param name="sr">the stream reader containing the message header</param>
        private void SkipHeader(StreamReader sr)
        {
            string line = sr.ReadLine();
            while (line != null)
            {
                if (line.Trim().Length == 0)
                    break;

                line = sr.ReadLine();
            }
        }

        /// <summary>
        /// Skips the mail header--this is assumed to be the 
        /// destination header--actually, this would be a wise place to check
        /// the destination header if master domains match is turned off.
        /// </summary>
        /// <param name="emailLines">the string array containing the header</param>
        private int SkipHeader(string[] emailLines)
        {
            for (int i = 0; i < emailLines.Length; i++)
            {
                if (emailLines[i].Trim().Length == 0)
                    return i + 1;
            }

            return emailLines.Length - 1;
        }

        /// <summary>
        /// Skips the mail header--this is assumed to be the 
        /// destination header--actually, this would be a wise place to check
        /// the destination header if master domains match is turned off.
        /// </summary>
        /// <param name="sr">the stream reader containing the message header</param>
        private void SkipReturnPath(StreamReader sr)
        {
            if (sr.Peek() != -1)
            {
                string line = sr.ReadLine();
                if (line.ToUpperInvariant().StartsWith("RETURN-PATH:"))
                {
                    while (sr.Peek() != -1)
                    {
                        line = sr.ReadLine();
                        if (!line.StartsWith(" ") && !line.StartsWith("\t"))
                            break;
                    }
                }
                SendLine(line + "\r\n");
            }
        }

        /// <summary>
        /// Skips the mail header--this is assumed to be the 
        /// destination header--actually, this would be a wise place to check
        /// the destination header if master domains match is turned off.
        /// </summary>
        /// <param name="emailLines">the string array containing the header</param>
        private int SkipReturnPath(string[] emailLines)
        {
            int ret = 0;
            if (emailLines.Length > 0 && emailLines[0].ToUpperInvariant().StartsWith("RETURN-PATH:"))
            {
                while ((ret = ret + 1) < emailLines.Length)
                {
                    string line = emailLines[ret];
                    if (!line.StartsWith(" ") && !line.StartsWith("\t"))
                        break;
                }
            }

            return ret;
        }

        /// <summary>
        /// Handler for client connection error codes
        /// </summary>
        /// <param name="connectionID">the id of the connection</param>
        /// <param name="error">the error</param>
        private void clientConnection_errorEvent(int connectionID, string error)
        {
            if(logEvent != null && clientConnection != null && this.connectionID == connectionID)
                logEvent(String.Format("Exception: {0}", error));
        }

        /// <summary>
        /// Connects to an end point specified by an IP Address
        /// </summary>
        /// <param name="ip">the remote ip address</param>
        /// <returns>true if any of the ip addresses connected successfully</returns>
        private bool Connect(string ip)
        {
            try
            {
                if (logEvent != null)
                    logEvent(string.Format("Connecting to {0}", ip));

                //connect to primary ip address
                if (localIPToBind.Length > 0)
                {
                    // we'll try this source ip first
                    clientConnection = new EvbeDex.ZallaLio.SmtpClient.ClientConnectionSync(targetHostName, localIPToBind, ip, targetPort);
                    clientConnection.useSsl = useSsl;
                    bool Connected = clientConnection.Connect(++connectionID);
                    if (!Connected && fallbackToPrimary)
                    {
                        //we'll try the secondary ip, fallback protocol
                        clientConnection = new EvbeDex.ZallaLio.SmtpClient.ClientConnectionSync(targetHostName, ip, targetPort);
                        clientConnection.useSsl = useSsl;
                        clientConnection.Connect(++connectionID);
                        if (logEvent != null)
                            logEvent(string.Format("Binding to local ip '{0}' failed.  Switched binding to primary local ip.", localIPToBind));
                    }
                }
                else
                {
                    clientConnection = new EvbeDex.ZallaLio.SmtpClient.ClientConnectionSync(targetHostName, ip, targetPort);
                    clientConnection.useSsl = useSsl;
                    clientConnection.Connect(++connectionID);
                }

                if (logEvent != null)
                {
                    if (clientConnection.IsConnected)
                        logEvent(string.Format("Connection to {0} from {1} succeeded", ip, clientConnection.socket.LocalEndPoint));
                    else
                        logEvent(string.Format("Connection to {0} failed", ip));
                }

            }
            catch
            {
                if (clientConnection != null)
                {
                    clientConnection.Close();
                    clientConnection = null;
                }

                if (logEvent != null)
                    logEvent(string.Format("Connection to {0} failed", ip));

                return false;
            }

            if (clientConnection != null)
                return clientConnection.IsConnected;

            return false;
        }

        /// <summary>
        /// Logs the exception formatted for logging, and passes it to the log handler.
        /// </summary>
        /// <param name="ex">the exception to log</param>
        private void LogException(Exception ex)
        {
            if (logEvent != null)
                logEvent(String.Format("Exception: {0}\r\n{1}", ex.Message, ex.StackTrace));
        }

        #endregion Methods
    }
}
