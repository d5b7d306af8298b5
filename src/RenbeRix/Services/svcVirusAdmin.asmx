<%@ WebService Language="C#" Class="RenbeRix.Services.svcVirusAdmin" %>
