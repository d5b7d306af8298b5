namespace EvbeDex.Web.Controls
{
    /// <summary>
    /// The validated text box of <see cref="EvbeDex.WebControls.ValidatedTextBox"/>, under the name
    /// the pages use.
    /// </summary>
    public class ValidatedTextBox : EvbeDex.WebControls.ValidatedTextBox
    {
    }
}
