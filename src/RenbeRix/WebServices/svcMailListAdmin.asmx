<%@ WebService Language="C#" Class="RenbeRix.WebServices.svcMailListAdmin" %>
