/*
 * Base for ActiveSync commands. Subclasses carry out the request in Execute or
 * ExecuteAsyncResponse and write their reply through ToXml(XmlTextWriter). The string helpers wrap
 * those writers in an indented XmlTextWriter over a StringWriter. The Provision output comes from
 * an overridable hook, and the wipe reply is built directly here.
 */
using System.Xml;
using System.IO;

namespace EvbeDex.ActiveSync
{
    public abstract class CommandBase
    {
        public VersionHandlerBase Handler;
        public bool IsAsync;
        
        public abstract void Execute();
        public abstract void ExecuteAsyncResponse(PingResponse pr);
        public abstract void ToXml(XmlTextWriter writer);

        /// <summary>
        /// Defaults to false, and subclasses may override it.
        /// </summary>
        public virtual bool SaveLastRequest()
        {
            return false;
        }

        public string ToXml()
        {
            using (StringWriter sw = new StringWriter())
            {
                // The writer is disposed before the StringWriter is read, so everything it
                // buffered is flushed into the text that gets returned.
                using (XmlTextWriter xt = new XmlTextWriter(sw))
                {
                    xt.Formatting = Formatting.Indented;
                    ToXml(xt);
                }
                return sw.ToString();
            }
        }

        public string ProvisionResponse()
        {
            using (StringWriter sw = new StringWriter())
            {
                using (XmlTextWriter xt = new XmlTextWriter(sw))
                {
                    xt.Formatting = Formatting.Indented;
                    ProvisionResponse(xt);
                }
                return sw.ToString();
            }
        }

        public string RemoteWipe()
        {
            using (var sw = new StringWriter())
            {
                using (var xt = new XmlTextWriter(sw))
                {
                    xt.Formatting = Formatting.Indented;

                    // The element is written with namespace "Provision" and holds only a Status of
                    // 140. No subclass hook is involved.
                    xt.WriteStartElement("Provision", "Provision");
                    xt.WriteElementString("Status", "140");
                    xt.WriteEndElement(); // Provision
                }
                return sw.ToString();
            }
        }

        /// <summary>
        /// By default only a Status of 142 is written. Subclasses can override this to write a
        /// fuller Provision reply.
        /// </summary>
        public virtual void ProvisionResponse(XmlTextWriter writer)
        {
            writer.WriteElementString("Status", "142");
        }
    }
}
