<%@ WebService Language="C#" Class="RenbeRix.WebServices.svcUserAdmin" %>
