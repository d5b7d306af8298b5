<%@ WebService Language="C#" Class="RenbeRix.Services.svcMailListAdmin" %>
