/*
 * Builds outgoing LDAP bytes. BuildBasicResponse makes a small result body, BuildResponse wraps
 * any body in the envelope that carries the request's message ID, and BuildServerMessage pairs the
 * request and response identifiers into a ServerMessage.
 */
using System;
using System.Collections;
using TcpServerLib.LDAP.BER;

namespace TcpServerLib.LDAP.ClientApplications.Common
{
	internal class ResponseHelper
    {
        /// <summary>
        /// Only static members are used; the private constructor blocks instances.
        /// </summary>
        private ResponseHelper() { }

        public static ServerMessage BuildServerMessage(ClientMessage message, LdapApplication application, byte[] response)
        {
            // The class and encoding are copied from the request's identifier, and only the
            // application number is swapped for the response's.
            ApplicationIdentifier responseID = new ApplicationIdentifier(message.AppID.BerClass, message.AppID.BerEncoding, application);
            return new ServerMessage(message.AppID, responseID, response);
        }

        public static byte[] BuildBasicResponse(ClientMessage message, ApplicationIdentifier responseApplication, ResultCode code)
        {
            // This is the basic response used for operation completion
            ArrayList arrayList = new ArrayList();
            // The body is seven bytes: the ENUMERATED tag, length 1 and the result code, then two
            // OCTET STRING tags that each have length 0.
            arrayList.Add(Convert.ToByte(DataType.Enumerated));
            arrayList.Add(Convert.ToByte(1));
            // The code must fit in 0–255, or Convert.ToByte throws OverflowException.
            arrayList.Add(Convert.ToByte(code));
            arrayList.Add(Convert.ToByte(DataType.OctetString));
            arrayList.Add(Convert.ToByte(0));
            arrayList.Add(Convert.ToByte(DataType.OctetString));
            arrayList.Add(Convert.ToByte(0));

            byte[] response = arrayList.ToArray(typeof(byte)) as byte[];

            // With no message, the bare seven-byte body is returned so that a caller can wrap it
            // later.
            if (message == null)
            {
                return response;
            }

            return BuildResponse(message, responseApplication, response);
        }

        public static byte[] BuildResponse(ClientMessage message, ApplicationIdentifier responseApplication, byte[] applicationResponse)
        {
            DataLength length1 = new DataLength(applicationResponse.Length);
            // The outer length covers the inner length bytes, the message ID bytes, the one
            // response tag byte and the body. For a 7-byte body with a one-byte length and a
            // 3-byte message ID, that is 1+3+1+7 = 12.
            DataLength length2 = new DataLength(length1.Bytes.Length + message.MessageID.AllBytes.Length + 1 + length1.Value);

            ArrayList arrayList = new ArrayList();
            // The order is the outer tag, the outer length, the message ID, the response tag, the
            // inner length and the body.
            arrayList.Add(message.BerIdentifier.Byte);
            arrayList.AddRange(length2.Bytes);
            arrayList.AddRange(message.MessageID.AllBytes);
            arrayList.Add(responseApplication.Byte);
            arrayList.AddRange(length1.Bytes);
            arrayList.AddRange(applicationResponse);

            return arrayList.ToArray(typeof(byte)) as byte[];
        }
    }
}
