namespace EvbeDex.Web.WebControls
{
    public delegate void MenuClickedEventHandler(object sender, MenuClickedEventArgs args);
}
