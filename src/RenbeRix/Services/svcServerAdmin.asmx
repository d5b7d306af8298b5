<%@ WebService Language="C#" Class="RenbeRix.Services.svcServerAdmin" %>
