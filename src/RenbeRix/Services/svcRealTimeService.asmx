<%@ WebService Language="C#" Class="RenbeRix.Services.svcRealTimeService" %>
