<%@ WebService Language="C#" Class="RenbeRix.Services.svcProductInfo" %>
