<%-- Stand-in for the login of the member-administration program that opens membermergpoint.aspx:
     where that program's login sets LangID and Staffid, this only puts the values it is given (login.aspx?LangID=1&Staffid=7)
     into the session. ./run.sh copies it beside the page. --%>
<%@ Page Language="C#" %>
<% foreach (string key in Request.QueryString) Session[key] = Request.QueryString[key]; %>
