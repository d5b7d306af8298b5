<%@ WebService Language="C#" Class="RenbeRix.Services.Syncronize" %>
