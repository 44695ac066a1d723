<%@ Page Language="C#" %>
<%@ Register Assembly="BrideLio" Namespace="BrideLio.Picker" TagPrefix="fp" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        // A logged-in back office user, as the stand-in sign-in has it
        Response.Cookies["UserContext"].Value = "example-user";
        Picked.Text = IsPostBack ? "Picked: " + Picker.PickedValue.Value : string.Empty;
    }
</script>
<html>
<head runat="server">
    <title>Pick media</title>
    <script type="text/javascript" src="scripts/jquery.js"></script>
    <script type="text/javascript" src="umbraco_client/tree.js"></script>
</head>
<body>
    <form runat="server">
        <fp:FendelorPickerView ID="Picker" runat="server" StartNodeId="1040" AllowedExtensions="jpg,png,pdf" AllowedMediaTypes="1032,1033" />
        <p style="clear: both"><asp:Button runat="server" Text="Submit" /> <asp:Label ID="Picked" runat="server" /></p>
    </form>
</body>
</html>
