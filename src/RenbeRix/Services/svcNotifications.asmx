<%@ WebService Language="C#" Class="RenbeRix.Services.svcNotifications" %>
