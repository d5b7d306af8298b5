<%@ WebService Language="C#" Class="RenbeRix.WebServices.svcAliasAdmin" %>
