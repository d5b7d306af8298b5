<%@ Page Language="C#" Inherits="RenbeRix.UserControls.ThirdPartyComponents.PluploadReceiver" %>
<form id="form1" runat="server"></form>
