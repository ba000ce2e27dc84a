<%-- Stand-in for the login of the member-administration program that opens membermergpoint.aspx:
     it only sets the session values that program sets (login.aspx?LangID=1&Staffid=7). ./run.sh copies it beside the page. --%>
<%@ Page Language="C#" %>
<% Session["LangID"] = Request.QueryString["LangID"]; Session["Staffid"] = Request.QueryString["Staffid"]; %>
