<%@ WebService Language="C#" Class="RenbeRix.Services.svcDomainAdmin" %>
