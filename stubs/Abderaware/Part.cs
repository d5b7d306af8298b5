// Stand-in for Abderaware.Net.Mime (outside MIME library): a MIME part, written out by GetMimeText.
using System;
using System.Collections.Generic;
using System.Text;

namespace Abderaware.Net.Mime
{
    public class Part : IDisposable
    {
        public string ContentType;
        public string ContentSubtype;
        public string Body = "";
        public ParameterCollection ContentSubtypeParameters = new ParameterCollection();
        public HeaderCollection Headers = new HeaderCollection();
        public List<Part> Parts = new List<Part>();

        public Part(string contentType, string contentSubtype)
        {
            ContentType = contentType;
            ContentSubtype = contentSubtype;
        }

        /// <summary>
        /// The part as MIME text: its header fields, Content-Type last, a blank line, then the
        /// body, or for a multipart part its sub-parts between boundaries.
        /// </summary>
        public string GetMimeText()
        {
            StringBuilder sb = new StringBuilder();
            string boundary = null;
            if (Parts.Count > 0)
            {
                boundary = "----=_Part_" + Guid.NewGuid().ToString("N");
                ContentSubtypeParameters.Remove("boundary");
                ContentSubtypeParameters.Add("boundary", "\"" + boundary + "\"");
            }

            foreach (Header header in Headers)
            {
                if (!string.Equals(header.Name, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    sb.AppendFormat("{0}: {1}\r\n", header.Name, header.Value);
            }
            sb.AppendFormat("Content-Type: {0}/{1}", ContentType, ContentSubtype);
            foreach (KeyValuePair<string, string> parameter in ContentSubtypeParameters)
                sb.AppendFormat(";\r\n\t{0}={1}", parameter.Key, parameter.Value);
            sb.Append("\r\n\r\n");

            if (boundary == null)
            {
                sb.Append(Body);
                if (!Body.EndsWith("\r\n"))
                    sb.Append("\r\n");
            }
            else
            {
                foreach (Part part in Parts)
                    sb.AppendFormat("--{0}\r\n{1}", boundary, part.GetMimeText());
                sb.AppendFormat("--{0}--\r\n", boundary);
            }
            return sb.ToString();
        }

        public void Dispose()
        {
            foreach (Part part in Parts)
                part.Dispose();
            Parts.Clear();
        }
    }
}
