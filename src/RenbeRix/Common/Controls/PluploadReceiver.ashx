<%@ WebHandler Language="C#" Class="RenbeRix.Common.Controls.PluploadReceiver" %>
