<%@ WebService Language="C#" Class="RenbeRix.Services.svcToolTipBlock" %>
