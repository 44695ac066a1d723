<%@ Page Language="C#" %>
<%@ Register Assembly="BrideLio" Namespace="BrideLio.Picker" TagPrefix="fp" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        // A logged-in back office user, as the stand-in sign-in has it
        Response.Cookies["UserContext"].Value = "example-user";
    }
</script>
<html>
<head runat="server">
    <title>Create media</title>
    <script type="text/javascript" src="scripts/jquery.js"></script>
    <script type="text/javascript" src="umbraco_client/tree.js"></script>
</head>
<body>
    <form runat="server">
        <p>Media type:
            <asp:DropDownList ID="MediaType" runat="server">
                <asp:ListItem Value="1031">Folder</asp:ListItem>
                <asp:ListItem Value="1032">Image</asp:ListItem>
                <asp:ListItem Value="1033">File</asp:ListItem>
            </asp:DropDownList>
        </p>
        <fp:FendelorPickerView ID="Picker" runat="server" IsCreateTree="true" DdlMediaTypeClientID="MediaType" />
    </form>
</body>
</html>
