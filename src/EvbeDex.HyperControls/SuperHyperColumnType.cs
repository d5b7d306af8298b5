/*
 * Declares an enumeration whose single member, Text, names a column kind.
 */
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace EvbeDex.HyperControls
{
    public enum SuperHyperColumnType
    {
        Text
    }

}
