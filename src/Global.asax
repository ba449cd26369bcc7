<%@ Application Codebehind="Global.asax.cs" Inherits="MyTunesCS.Global" %>
