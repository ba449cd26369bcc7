<%@ Page language="c#" Codebehind="ScanStatus.aspx.cs" AutoEventWireup="false" Inherits="MyTunesCS.ScanStatus" %>
