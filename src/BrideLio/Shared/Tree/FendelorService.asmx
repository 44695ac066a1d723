<%@ WebService Language="C#" Class="BrideLio.Shared.Tree.FendelorService, BrideLio" %>
