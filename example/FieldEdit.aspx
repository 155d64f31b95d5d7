<%@ Page Language="C#" Inherits="Example.FieldEdit" %>
<!DOCTYPE html>
<html>
<head><title>Column Settings</title></head>
<body>
  <form runat="server">
    <asp:PlaceHolder runat="server" ID="NewColumn">
      Column name: <asp:TextBox runat="server" ID="NameBox" />
      <asp:RequiredFieldValidator runat="server" ControlToValidate="NameBox" ErrorMessage="Please enter a name." />
    </asp:PlaceHolder>
    <asp:PlaceHolder runat="server" ID="EditorHolder" />
    <p><asp:Button runat="server" ID="OK" Text="OK" OnClick="OK_Click" /> <a href="./">Home</a></p>
  </form>
</body>
</html>
