namespace EvbeDex.IMAPClient
{
    /// <summary>
    /// One line of a server response, with the byte count it took on the wire and the text of
    /// the whole read it came from (literals that follow the line are taken from that text).
    /// </summary>
    public class ImapClientResponseLine
    {
        public string line;
        public int length;
        public string bufferText;

        public ImapClientResponseLine(string line, int length)
            : this(line, length, "")
        {
        }

        public ImapClientResponseLine(string line, int length, string bufferText)
        {
            this.line = line;
            this.length = length;
            this.bufferText = bufferText;
        }
    }
}
