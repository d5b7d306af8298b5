// Stand-in for Abderaware.Net.Mime (outside MIME library): one header field of a message or part.
namespace Abderaware.Net.Mime
{
    public class Header
    {
        public string Name = "";
        public string Value = "";

        public Header()
        {
        }

        public Header(string name, string value)
        {
            Name = name;
            Value = value;
        }
    }
}
