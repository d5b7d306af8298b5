<%@ Control Language="C#" Inherits="RenbeRix.Common.Controls.DeleteConfirmation" %>
<asp:Literal ID="HeaderText" runat="server" />
<ev:ButtonBarIcon ID="SaveButton" runat="server" ResourceIDGlobal="@OK" />
<ev:ButtonBarIcon ID="CancelButton" runat="server" ResourceIDGlobal="@Cancel" />
