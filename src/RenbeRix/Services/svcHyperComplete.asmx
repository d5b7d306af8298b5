<%@ WebService Language="C#" Class="RenbeRix.Services.svcHyperComplete" %>
