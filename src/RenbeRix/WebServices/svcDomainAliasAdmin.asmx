<%@ WebService Language="C#" Class="RenbeRix.WebServices.svcDomainAliasAdmin" %>
