<%@ WebService Language="C#" Class="RenbeRix.Services.svcUserAdmin" %>
