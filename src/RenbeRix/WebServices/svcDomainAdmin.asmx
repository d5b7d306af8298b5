<%@ WebService Language="C#" Class="RenbeRix.WebServices.svcDomainAdmin" %>
