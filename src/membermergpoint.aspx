<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="membermergpoint.aspx.cs" Inherits="MemberMergpoint" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>Member Point</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h2><asp:Label ID="lbHeader" runat="server" /></h2>
        <fieldset>
            <legend><asp:Label ID="Label1" runat="server" /></legend>
            <asp:Label ID="Label3" runat="server" />
            <input type="text" id="txtMemberCode" runat="server" readonly="readonly" /><br />
            <asp:Label ID="Label5" runat="server" />
            <asp:DropDownList ID="DdlMemberName" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DdlMemberName_SelectedIndexChanged" /><br />
            <asp:Label ID="Label4" runat="server" />
            <input type="text" id="txtPoint" readonly="readonly" /><br />
            <asp:GridView ID="gvReport" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="10"
                OnPageIndexChanging="gvReport_PageIndexChanging" OnRowDataBound="gvReport_RowDataBound">
                <Columns>
                    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="ckID" runat="server" /></ItemTemplate></asp:TemplateField>
                    <asp:BoundField DataField="MemberID" HeaderText="ID" />
                    <asp:BoundField DataField="MemberCode" />
                    <asp:BoundField DataField="MemberGroupName" />
                    <asp:BoundField DataField="NameMember" />
                    <asp:BoundField DataField="TotalPoint" />
                    <asp:BoundField DataField="ExpireDate" />
                </Columns>
            </asp:GridView>
            <asp:Button ID="bntMergePoint" runat="server" OnClick="bntMergePoint_Click" />
        </fieldset>
        <fieldset>
            <legend><asp:Label ID="Label2" runat="server" /></legend>
            <asp:Label ID="Label6" runat="server" />
            <input type="text" id="txtMemberCode2" runat="server" readonly="readonly" /><br />
            <asp:Label ID="Label7" runat="server" />
            <input type="text" id="txtPoint2" readonly="readonly" /><br />
            <asp:Label ID="Label8" runat="server" />
            <input type="text" id="txtAddpoint" runat="server" /><br />
            <asp:Label ID="lblAddPointReason" runat="server" />
            <input type="text" id="txtAddPointReason" runat="server" /><br />
            <asp:Button ID="bntAddpoint" runat="server" OnClick="bntAddpoint_Click" />
        </fieldset>
    </form>
</body>
</html>
