<%@ WebService Language="C#" Class="RenbeRix.Services.svcSharePointSync" %>
