<%@ WebService Language="C#" Class="RenbeRix.Services.svcSpamAdmin" %>
