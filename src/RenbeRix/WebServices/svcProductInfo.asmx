<%@ WebService Language="C#" Class="RenbeRix.WebServices.svcProductInfo" %>
