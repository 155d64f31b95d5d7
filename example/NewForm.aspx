<%@ Page Language="C#" Inherits="Example.NewForm" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><title>New Item</title></head>
<body>
  <form runat="server" enctype="multipart/form-data">
    <h3>Title</h3><asp:TextBox runat="server" ID="TitleBox" />
    <h3>Body</h3><asp:TextBox runat="server" ID="BodyBox" TextMode="MultiLine" Rows="5" />
    <h3>Image URL</h3><asp:TextBox runat="server" ID="ImageUrlBox" />
    <asp:PlaceHolder runat="server" ID="FieldControls" />
    <p><asp:Button runat="server" ID="Save" Text="Save" OnClick="Save_Click" /> <a href="./">Cancel</a></p>
  </form>
</body>
</html>
