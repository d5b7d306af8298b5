<%@ WebService Language="C#" Class="RenbeRix.Services.svcDomainAliasAdmin" %>
