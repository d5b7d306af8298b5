/*
 * Declares an empty class with no members or behavior.
 */
using EvbeDex.Common;
using EvbeDex.HyperControls;
using System.Resources;
using System.Web;

namespace RenbeRix.HelperClasses.LanguageHelper
{
    public class LanguageHelper
    {
    }
}
