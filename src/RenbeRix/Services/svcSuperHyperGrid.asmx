<%@ WebService Language="C#" Class="RenbeRix.Services.svcSuperHyperGrid" %>
