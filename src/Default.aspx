<%@ Page language="c#" %>
<% Response.Redirect("Songs.aspx"); %>
