/*
 * Reads one EWS SOAP request body from an ASP.NET HttpRequest, passes it to EwsXmlTranslator, and
 * reports the outcome through public fields that the caller reads after TryProcessRequest returns.
 * The body flows from the request stream into an XmlTextReader, then into EwsXmlTranslator.TryGet,
 * which produces a translator, and then into GetResponse, which produces the response text. When a
 * step fails, the translator's generic error response for the identified operation is used in
 * place of the normal response. The constructor stores the request and user, and TryProcessRequest
 * must run before resultXml, resultText, isAsync and xmlTranslator hold anything but their initial
 * null or false values. The remaining fields are sample SOAP request strings for exercising the
 * translator without a client.
 */
using System;
using System.IO;
using System.Xml;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.Security;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Net.Sockets;
using EvbeDex;
using ZallaLio;
using ZallaLio.RemoteInterface;
using ZallaLio.RemoteInterface.DataClasses;
using EWS;

namespace RenbeRix.EWS
{
    /// <summary>
    /// Wraps one EWS SOAP request for a single signed-in user. A new instance is made for each
    /// request, because the request body stream is consumed during processing and the result fields
    /// are filled in only once.
    /// </summary>
    public class EwsRequestProcessor
    {
        /// <summary>
        /// The request whose headers and InputStream TryProcessRequest reads. It is set only in the
        /// constructor. If it is null, the first header lookup throws a NullReferenceException
        /// inside the try block. The catch then turns that into a false result with the exception
        /// message in resultText, because no translator exists yet for the fallback to use.
        /// </summary>
        HttpRequest httpRequest = null;

        /// <summary>
        /// Set to the SOAP response body, or to a generic error envelope. It stays null when
        /// TryProcessRequest returns false.
        /// </summary>
        public string resultXml = null;
        /// <summary>
        /// Holds the message of any exception caught while the request was processed. It is null
        /// when nothing threw.
        /// </summary>
        public string resultText = null;

        /// <summary>
        /// The signed-in user the request runs as. It must not be null, because TryProcessRequest
        /// reads its EmailAddress before it parses anything.
        /// </summary>
        public UserData user = null;

        /// <summary>
        /// Copied from the translator's IsAsync as soon as TryGet succeeds and before GetResponse
        /// runs. It can therefore be true even when GetResponse then throws and the method returns
        /// false or a generic error response. It stays false when the content-type check, the parse
        /// or TryGet fails before that assignment.
        /// </summary>
        public bool isAsync = false;

        /// <summary>
        /// The translator of the request; for GetStreamingEvents (isAsync) the handler keeps the
        /// connection open with it.
        /// </summary>
        public EwsXmlTranslator xmlTranslator = null;

        private bool hardCodeRequest = false;

        /// <summary>
        /// Stores both arguments without checking them, so nothing is validated or read from the
        /// request here. A null user or request surfaces later as an exception inside the try block
        /// of TryProcessRequest. That exception becomes a false result with its message in
        /// resultText and does not throw out of the processor.
        /// </summary>
        public EwsRequestProcessor(HttpRequest httpRequest, UserData user)
        {
            // Kept by reference only. The body stream is not touched until TryProcessRequest, so
            // constructing a processor consumes nothing from the request.
            this.httpRequest = httpRequest;
            // The user's EmailAddress is first read in TryProcessRequest, where it chooses between
            // the buffered and streaming ways of reading the body.
            this.user = user;
        }

        /// <summary>
        /// Handles one request from start to finish. It returns true when resultXml holds a
        /// response to send: either the translated response or, for an operation that was
        /// recognised but failed, a generic error response. It returns false when there is nothing
        /// to send, and resultText may then hold the reason.
        /// </summary>
        public bool TryProcessRequest()
        {
            // Declared outside the try so that the fallback after the catch can see how far
            // translation got. Because an out argument is written straight into this variable, a
            // translator that TryGet assigns before returning false, or before throwing, is still
            // visible here afterwards. The fallback relies on this to build an error response for
            // a request whose operation was identified but not completed.
            EwsXmlTranslator xmlTrans = null;
            // Starts false and is set true only after TryGet accepts the request. Every later
            // failure puts it back to false, so the value returned at the end is true only when
            // GetResponse also returned without throwing, or when the fallback returns early with
            // an error envelope.
            bool isSuccess = false;

            // One try covers the content-type test, the choice of reader, the reader settings and
            // both translator calls, so any exception from them lands in the same catch. The
            // header value is replaced by an empty string when the header is absent. A request
            // with no Content-Type therefore fails the text/xml test and throws, and the lookup
            // itself does not fail on null.
            try
            {
                // test to make sure the xml is text/xml
                if ((httpRequest.Headers["Content-Type"] ?? "").IndexOfInvariant("text/xml") == -1)
                    throw new Exception("Error, content-type must be text/xml");

                // Declared before the branch so that the resolver and DTD settings below apply to
                // whichever reader is built. Each branch assigns it, so it is non-null by the time
                // those settings run. If construction throws, control goes to the catch instead.
                XmlTextReader reader = null;

                // Accounts whose address ends in this domain get the whole body buffered into a
                // string before parsing, while every other account streams straight from the
                // request. Both paths end in the same XmlTextReader settings, so parsing rules do
                // not differ between them.
                if(user.EmailAddress.EndsWithInvariant("@debugdomain.example"))
                {
                    // Starts as an empty string so the variable is assigned on every path.
                    // ReadToEnd replaces it with the whole body, and an empty body leaves an empty
                    // string for the parser to read.
                    string xml = "";

                    // Disposing the StreamReader also disposes httpRequest.InputStream, so the
                    // request body cannot be read again after this block. Only the buffered string
                    // in xml holds the body from here on.
                    using (StreamReader sr = new StreamReader(httpRequest.InputStream))
                    {
                        // Reads the entire body into memory in one call, so on this branch memory
                        // grows with the request size, while the other branch reads as it parses.
                        // StreamReader decodes the bytes here, following a byte order mark and
                        // otherwise assuming UTF-8. On this branch the encoding named in the XML
                        // declaration does not drive decoding, whereas on the streaming branch
                        // XmlTextReader decodes the bytes itself.
                        xml = sr.ReadToEnd();
                    }

                    // Wrapping the buffered text in a StringReader gives TryGet the same
                    // XmlTextReader type as the streaming branch, now reading characters rather
                    // than bytes. The text stays held in xml until the method returns.
                    reader = new XmlTextReader(new StringReader(xml));
                }
                else
                {
                    // Streaming reader over the live request body. It is not disposed here, and
                    // the body can be read only once, so this processor must not be asked to parse
                    // the same request twice.
                    reader = new XmlTextReader(httpRequest.InputStream);
                }

                // A null resolver stops the reader from opening any external resource named in the
                // request, such as a schema or entity location. Both settings must be applied
                // before the first Read, which happens inside EwsXmlTranslator.TryGet.
                reader.XmlResolver = null;
                // Prohibit rejects any request body containing a DOCTYPE; the parser throws an
                // XmlException, which the catch below turns into a false result with its message
                // in resultText. Together with the null resolver, no external entity or DTD is
                // ever fetched or expanded while the body is parsed.
                reader.DtdProcessing = DtdProcessing.Prohibit;

                // try to translate the request
                if (EwsXmlTranslator.TryGet(reader, out xmlTrans))
                {
                    // Marks that the parse stage passed. Two traced outcomes follow. If TryGet
                    // returns true and GetResponse returns, the method returns true with resultXml
                    // set and resultText null. If TryGet returns true and GetResponse throws, the
                    // catch flips this back to false, resultText receives the message, and the
                    // fallback decides whether an error envelope is sent.
                    isSuccess = true;
                    // Set before the response is built, so a caller that checks isAsync after a
                    // failed GetResponse still sees the translator's flag. It does not see the
                    // default false in that case.
                    isAsync = xmlTrans.IsAsync;
                    // The public field is assigned only on this branch. When TryGet returns false,
                    // a fresh processor leaves xmlTranslator null even though the local xmlTrans
                    // may hold a translator that the fallback then uses to build a generic error
                    // response. The handler that keeps a streaming connection open reads this same
                    // instance.
                    xmlTranslator = xmlTrans;

                    // GetResponse is called only after TryGet reports success. If it throws,
                    // isSuccess has already been set to true, but the catch below resets it to
                    // false before the fallback check runs.
                    resultXml = xmlTrans.GetResponse();
                }
                else
                {
                    // TryGet returning false leaves resultText unset. The caller gets false with a
                    // null message unless the fallback below supplies an error envelope.
                    isSuccess = false;
                }

            }
            catch (Exception ex)
            {
                // Only the message text is kept. The exception type and stack are dropped, and
                // resultXml keeps whatever value it had before, which is null unless GetResponse
                // had already returned.
                resultText = ex.Message;
                // Putting this back to false is what lets the fallback run after GetResponse
                // throws. Without it, isSuccess would still be true from the accepted parse, the
                // fallback would be skipped, and the method would return true with resultXml still
                // null.
                isSuccess = false;
            }

            // Fallback path. When the translator got far enough to know which operation was asked
            // for, a generic error response for that operation is returned and the method reports
            // true, so the caller sends resultXml instead of treating the request as unhandled.
            if (!isSuccess)
            {
                // The inner try keeps a failure in SpecificFunctionDetermined or
                // GetGenericErrorResponse from escaping TryProcessRequest. Any exception from this
                // block is discarded and not recorded. resultText still describes the first
                // failure, or stays null when TryGet simply returned false. resultXml is still
                // null, because reaching this block means GetResponse never returned, and the
                // method returns false.
                try
                {
                    // xmlTrans stays null if the content-type check throws or TryGet never assigns
                    // it, and in that case the method falls through and returns false.
                    // SpecificFunctionDetermined is read only after the null check.
                    if (xmlTrans != null && xmlTrans.SpecificFunctionDetermined)
                    {
                        // Built from the same translator instance, so the envelope matches the
                        // operation that TryGet identified. Example: a request is parsed, its
                        // operation is determined, and GetResponse then throws. resultText holds
                        // that exception's message, this line fills resultXml, and the caller
                        // receives true. When TryGet instead returned false after determining the
                        // operation, the caller also receives true, but resultText is null.
                        resultXml = xmlTrans.GetGenericErrorResponse();
                        // Returning true here means true does not always mean the operation
                        // succeeded. resultXml may hold an error envelope, and resultText may
                        // still carry the exception message from the first attempt.
                        return true;
                    }
                }
                catch
                {
                    /* if we fail to get a response here, just return false like normal */
                }
            }

            // Reached on two paths. On the success path isSuccess is true and resultXml came from
            // GetResponse. On the other path isSuccess is false, because the fallback did not
            // apply or failed, and there is nothing to send. Returning isSuccess rather than a
            // literal keeps those two cases apart. The early return in the fallback is the only
            // way true comes back without a completed GetResponse.
            return isSuccess;
        }

        /// <summary>
        /// Sample GetFolder request for the message-folder root, with IdOnly shape, for testing the
        /// translator without a client.
        /// </summary>
        string testGetFolderStr = @"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:m=""http://schemas.microsoft.com/exchange/services/2006/messages"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
  <soap:Header>
    <t:RequestServerVersion Version=""Exchange2007_SP1"" />
    <t:TimeZoneContext>
      <t:TimeZoneDefinition Id=""UTC"" />
    </t:TimeZoneContext>
  </soap:Header>
  <soap:Body>
    <m:GetFolder>
      <m:FolderShape>
        <t:BaseShape>IdOnly</t:BaseShape>
      </m:FolderShape>
      <m:FolderIds>
        <t:DistinguishedFolderId Id=""msgfolderroot"">
          <t:Mailbox />
        </t:DistinguishedFolderId>
      </m:FolderIds>
    </m:GetFolder>
  </soap:Body>
</soap:Envelope>";

        /// <summary>
        /// Sample SyncFolderHierarchy request asking for folder class, display name and parent id.
        /// </summary>
        string testSyncFolderHierarchyStr = @"<?xml version=""1.0"" encoding=""utf-8""?>
<soap:Envelope xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:m=""http://schemas.microsoft.com/exchange/services/2006/messages"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types"" xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"">
  <soap:Header>
    <t:RequestServerVersion Version=""Exchange2010_SP1"" />
  </soap:Header>
  <soap:Body>
    <m:SyncFolderHierarchy>
      <m:FolderShape>
        <t:BaseShape>IdOnly</t:BaseShape>
        <t:AdditionalProperties>
          <t:FieldURI FieldURI=""folder:FolderClass"" />
          <t:FieldURI FieldURI=""folder:DisplayName"" />
          <t:FieldURI FieldURI=""folder:ParentFolderId"" />
        </t:AdditionalProperties>
      </m:FolderShape>
    </m:SyncFolderHierarchy>
  </soap:Body>
</soap:Envelope>";

        /// <summary>
        /// Sample contact UpdateItem with many set and delete field changes, for exercising
        /// UpdateItem parsing.
        /// </summary>
        string testUpdateItem = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types"" xmlns:m=""http://schemas.microsoft.com/exchange/services/2006/messages"">
  <soap:Header>
    <t:RequestServerVersion Version=""Exchange2010_SP2"" />
    <t:MailboxCulture>en-US</t:MailboxCulture>
    <t:TimeZoneContext>
      <t:TimeZoneDefinition Id=""US Mountain Standard Time""/>
    </t:TimeZoneContext>
  </soap:Header>
  <soap:Body>
    <UpdateItem xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"" ConflictResolution=""AutoResolve"" MessageDisposition=""SaveOnly"">
      <ItemChanges>
        <t:ItemChange>
          <t:ItemId Id=""WVRnNU56Rm1OREV0TURBM1pTMDBNVFkyTFdFelpHRXRNVEkwTURGaVlqTXlZbVpsfEE0MDA3OTAwLTlFRDUtNDE0OC04NTc3LTY5MUVFMjI0MjcwMA=="" ChangeKey=""Mi8yNS8yMDE2IDk6NTk6NDUgUE0=""/>
          <t:Updates>
            <t:SetItemField>
              <t:FieldURI FieldURI=""item:Sensitivity""/>
              <t:Item>
                <t:Sensitivity>Normal</t:Sensitivity>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:FieldURI FieldURI=""contacts:FileAsMapping""/>
              <t:Contact>
                <t:FileAsMapping>LastCommaFirst</t:FileAsMapping>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:FieldURI FieldURI=""item:Subject""/>
              <t:Item>
                <t:Subject>Test McTest</t:Subject>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:FieldURI FieldURI=""contacts:DisplayName""/>
              <t:Contact>
                <t:DisplayName>Test McTest</t:DisplayName>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:FieldURI FieldURI=""contacts:GivenName""/>
              <t:Contact>
                <t:GivenName>Test</t:GivenName>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:FieldURI FieldURI=""contacts:Surname""/>
              <t:Contact>
                <t:Surname>McTest</t:Surname>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:IndexedFieldURI FieldURI=""contacts:EmailAddress"" FieldIndex=""EmailAddress1""/>
              <t:Contact>
                <t:EmailAddresses>
                  <t:Entry Key=""EmailAddress1"">test@sample.example</t:Entry>
                </t:EmailAddresses>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32900"" PropertyType=""String""/>
              <t:Contact>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32900"" PropertyType=""String""/>
                  <t:Value>test@sample.example</t:Value>
                </t:ExtendedProperty>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32896"" PropertyType=""String""/>
              <t:Contact>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32896"" PropertyType=""String""/>
                  <t:Value>Test McTest (test@sample.example)</t:Value>
                </t:ExtendedProperty>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel1"" PropertyType=""String""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel1"" PropertyType=""String""/>
                  <t:Value>other</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:IndexedFieldURI FieldURI=""contacts:EmailAddress"" FieldIndex=""EmailAddress2""/>
              <t:Contact>
                <t:EmailAddresses>
                  <t:Entry Key=""EmailAddress2"">test2@sample.example</t:Entry>
                </t:EmailAddresses>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32916"" PropertyType=""String""/>
              <t:Contact>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32916"" PropertyType=""String""/>
                  <t:Value>test2@sample.example</t:Value>
                </t:ExtendedProperty>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32912"" PropertyType=""String""/>
              <t:Contact>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32912"" PropertyType=""String""/>
                  <t:Value>Test McTest (test2@sample.example)</t:Value>
                </t:ExtendedProperty>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel2"" PropertyType=""String""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel2"" PropertyType=""String""/>
                  <t:Value>other</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:IndexedFieldURI FieldURI=""contacts:EmailAddress"" FieldIndex=""EmailAddress3""/>
              <t:Contact>
                <t:EmailAddresses>
                  <t:Entry Key=""EmailAddress3"">test3@sample.example</t:Entry>
                </t:EmailAddresses>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32932"" PropertyType=""String""/>
              <t:Contact>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32932"" PropertyType=""String""/>
                  <t:Value>test3@sample.example</t:Value>
                </t:ExtendedProperty>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32928"" PropertyType=""String""/>
              <t:Contact>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32928"" PropertyType=""String""/>
                  <t:Value>Test McTest (test3@sample.example)</t:Value>
                </t:ExtendedProperty>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel3"" PropertyType=""String""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel3"" PropertyType=""String""/>
                  <t:Value>other</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""DefaultEmailAddress"" PropertyType=""String""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""DefaultEmailAddress"" PropertyType=""String""/>
                  <t:Value>test@sample.example</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhoneNumber"" FieldIndex=""BusinessFax""/>
              <t:Contact>
                <t:PhoneNumbers>
                  <t:Entry Key=""BusinessFax"">(666) 666-6666</t:Entry>
                </t:PhoneNumbers>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhoneNumber"" FieldIndex=""BusinessPhone""/>
              <t:Contact>
                <t:PhoneNumbers>
                  <t:Entry Key=""BusinessPhone"">(222) 222-2222</t:Entry>
                </t:PhoneNumbers>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhoneNumber"" FieldIndex=""HomePhone""/>
              <t:Contact>
                <t:PhoneNumbers>
                  <t:Entry Key=""HomePhone"">(444) 444-4444</t:Entry>
                </t:PhoneNumbers>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhoneNumber"" FieldIndex=""MobilePhone""/>
              <t:Contact>
                <t:PhoneNumbers>
                  <t:Entry Key=""MobilePhone"">(111) 111-1111</t:Entry>
                </t:PhoneNumbers>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhoneNumber"" FieldIndex=""Pager""/>
              <t:Contact>
                <t:PhoneNumbers>
                  <t:Entry Key=""Pager"">(888) 888-8888</t:Entry>
                </t:PhoneNumbers>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:FieldURI FieldURI=""contacts:PostalAddressIndex""/>
              <t:Contact>
                <t:PostalAddressIndex>Business</t:PostalAddressIndex>
              </t:Contact>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI PropertyTag=""0x1090"" PropertyType=""Integer""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI PropertyTag=""0x1090"" PropertyType=""Integer""/>
                  <t:Value>0</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI PropertyTag=""3627"" PropertyType=""Integer""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI PropertyTag=""3627"" PropertyType=""Integer""/>
                  <t:Value>0</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34208"" PropertyType=""SystemTime""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34208"" PropertyType=""SystemTime""/>
                  <t:Value>4501-01-01T00:00:00Z</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Task"" PropertyId=""33052"" PropertyType=""Boolean""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Task"" PropertyId=""33052"" PropertyType=""Boolean""/>
                  <t:Value>0</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Task"" PropertyId=""33026"" PropertyType=""Double""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Task"" PropertyId=""33026"" PropertyType=""Double""/>
                  <t:Value>0.0</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Task"" PropertyId=""33025"" PropertyType=""Integer""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Task"" PropertyId=""33025"" PropertyType=""Integer""/>
                  <t:Value>0</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34051"" PropertyType=""Boolean""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34051"" PropertyType=""Boolean""/>
                  <t:Value>false</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:SetItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/japanesecontact"" PropertyType=""String""/>
              <t:Item>
                <t:ExtendedProperty>
                  <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/japanesecontact"" PropertyType=""String""/>
                  <t:Value>0</t:Value>
                </t:ExtendedProperty>
              </t:Item>
            </t:SetItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""item:Categories""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertyTag=""0x3A45"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:MiddleName""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:Generation""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:Initials""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:Nickname""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:CompanyName""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/email4originaldisplayname"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel4"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/email5originaldisplayname"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel5"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/email6originaldisplayname"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel6"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/email7originaldisplayname"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel7"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/email8originaldisplayname"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel8"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/email9originaldisplayname"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel9"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/email10originaldisplayname"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel10"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/email11originaldisplayname"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel11"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/email12originaldisplayname"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel12"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/email13originaldisplayname"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/emaillabel13"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhoneNumber"" FieldIndex=""AssistantPhone""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhoneNumber"" FieldIndex=""BusinessPhone2""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhoneNumber"" FieldIndex=""CompanyMainPhone""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhoneNumber"" FieldIndex=""HomeFax""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhoneNumber"" FieldIndex=""HomePhone2""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhysicalAddress:Street"" FieldIndex=""Business""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhysicalAddress:City"" FieldIndex=""Business""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhysicalAddress:State"" FieldIndex=""Business""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhysicalAddress:CountryOrRegion"" FieldIndex=""Business""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhysicalAddress:PostalCode"" FieldIndex=""Business""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhysicalAddress:Street"" FieldIndex=""Home""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhysicalAddress:City"" FieldIndex=""Home""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhysicalAddress:State"" FieldIndex=""Home""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhysicalAddress:CountryOrRegion"" FieldIndex=""Home""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:PhysicalAddress:PostalCode"" FieldIndex=""Home""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertyTag=""0x3a50"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32812"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32813"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32814"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertyTag=""0x3a43"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertyTag=""0x3a70"" PropertyType=""BinaryArray""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:BusinessHomePage""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:Children""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:JobTitle""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:Department""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:OfficeLocation""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:Birthday""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:WeddingAnniversary""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""contacts:SpouseName""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:FieldURI FieldURI=""item:Body""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:ImAddress"" FieldIndex=""ImAddress1""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:ImAddress"" FieldIndex=""ImAddress2""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:IndexedFieldURI FieldURI=""contacts:ImAddress"" FieldIndex=""ImAddress3""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertyTag=""0x1091"" PropertyType=""SystemTime""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertyTag=""3095"" PropertyType=""Boolean""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertyTag=""99"" PropertyType=""Boolean""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34096"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34240"" PropertyType=""Integer""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34239"" PropertyType=""SystemTime""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34212"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34209"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Task"" PropertyId=""33039"" PropertyType=""SystemTime""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertyTag=""0x1095"" PropertyType=""Integer""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Task"" PropertyId=""33029"" PropertyType=""SystemTime""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34071"" PropertyType=""SystemTime""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Task"" PropertyId=""33028"" PropertyType=""SystemTime""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Common"" PropertyId=""34070"" PropertyType=""SystemTime""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertyTag=""48"" PropertyType=""SystemTime""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/spousefurigana"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""AdditionalIMAddresses"" PropertyType=""StringArray""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""DefaultIMAddress"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/astrologysign"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/bloodtype"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/age"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/customdate1"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/customdate2"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/customphone1"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/customphone2"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/customphone3"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/customphone4"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/custom1"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/custom2"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/custom3"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/custom4"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/custom5"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/custom6"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/custom7"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""PublicStrings"" PropertyName=""http://schemas.microsoft.com/entourage/custom8"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiChild1Name"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiChild2Name"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiChild3Name"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiChild4Name"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiChild5Name"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiChild6Name"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiChild7Name"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiChild8Name"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiChild9Name"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiChild10Name"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI PropertySetId=""745B56BB-B118-4A7E-8020-264E35E87CEB"" PropertyName=""YomiMiddleName"" PropertyType=""String""/>
            </t:DeleteItemField>
            <t:DeleteItemField>
              <t:ExtendedFieldURI DistinguishedPropertySetId=""Address"" PropertyId=""32789"" PropertyType=""Boolean""/>
            </t:DeleteItemField>
          </t:Updates>
        </t:ItemChange>
      </ItemChanges>
    </UpdateItem>
  </soap:Body>
</soap:Envelope>";

        /// <summary>
        /// Sample SyncFolderItems request kept under this name for testing. Unlike the other
        /// samples it is public and static, so it can be reached without an instance.
        /// </summary>
        public static string testBrokenRequest = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<soap:Envelope xmlns:soap=""http://schemas.xmlsoap.org/soap/envelope/"" xmlns:t=""http://schemas.microsoft.com/exchange/services/2006/types"" xmlns:m=""http://schemas.microsoft.com/exchange/services/2006/messages"">
  <soap:Header>
    <t:RequestServerVersion Version=""Exchange2010_SP2"" />
    <t:MailboxCulture>en-US</t:MailboxCulture>
    <t:TimeZoneContext>
      <t:TimeZoneDefinition Id=""US Mountain Standard Time""/>
    </t:TimeZoneContext>
  </soap:Header>
  <soap:Body>
    <SyncFolderItems xmlns=""http://schemas.microsoft.com/exchange/services/2006/messages"">
      <ItemShape>
        <t:BaseShape>IdOnly</t:BaseShape>
        <t:AdditionalProperties>
          <t:FieldURI FieldURI=""item:ItemClass""/>
          <t:FieldURI FieldURI=""item:DateTimeReceived""/>
          <t:FieldURI FieldURI=""item:HasAttachments""/>
          <t:FieldURI FieldURI=""item:Categories""/>
          <t:FieldURI FieldURI=""item:ConversationId""/>
          <t:FieldURI FieldURI=""item:DateTimeSent""/>
          <t:FieldURI FieldURI=""message:From""/>
          <t:FieldURI FieldURI=""item:Importance""/>
          <t:FieldURI FieldURI=""item:Size""/>
          <t:FieldURI FieldURI=""item:Subject""/>
          <t:FieldURI FieldURI=""item:DisplayTo""/>
          <t:FieldURI FieldURI=""message:IsRead""/>
          <t:ExtendedFieldURI PropertyTag=""0x1090"" PropertyType=""Integer""/>
          <t:ExtendedFieldURI PropertyTag=""0x1081"" PropertyType=""Integer""/>
          <t:ExtendedFieldURI PropertyTag=""0x1082"" PropertyType=""SystemTime""/>
          <t:ExtendedFieldURI PropertySetId=""00020386-0000-0000-C000-000000000046"" PropertyName=""content-class"" PropertyType=""String""/>
          <t:FieldURI FieldURI=""message:ConversationIndex""/>
          <t:FieldURI FieldURI=""message:ConversationTopic""/>
          <t:FieldURI FieldURI=""message:InternetMessageId""/>
          <t:FieldURI FieldURI=""message:References""/>
          <t:FieldURI FieldURI=""item:InReplyTo""/>
          <t:ExtendedFieldURI PropertyTag=""0x1213"" PropertyType=""Integer""/>
        </t:AdditionalProperties>
      </ItemShape>
      <SyncFolderId>
        <t:FolderId Id=""NDc5MzgwY2QtMzAyZS00YmQ4LWE4MGEtYzU4MWI2ZDI5ZGMy""/>
      </SyncFolderId>
      <SyncState>NC8xOC8yMDE2IDQ6NTc6MjkgUE18MTUzNw==</SyncState>
      <Ignore></Ignore>
      <MaxChangesReturned>512</MaxChangesReturned>
    </SyncFolderItems>
  </soap:Body>
</soap:Envelope>";
    }
}
