<%@ Control Language="C#" Inherits="ExpertNewsRotator2.ImageUploaderEditor" %>
<table>
  <tr>
    <td><asp:Label ID="LabelLookupFieldTargetListTitle" runat="server" AssociatedControlID="DdlLookupFieldTargetList" Text="Picture or document library:" /></td>
    <td><asp:DropDownList ID="DdlLookupFieldTargetList" runat="server" /></td>
  </tr>
  <tr>
    <td><asp:Label ID="lblWidth" runat="server" AssociatedControlID="txtWidth" Text="Thumbnail width:" /></td>
    <td>
      <asp:TextBox ID="txtWidth" runat="server" />
      <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtWidth" Display="Dynamic" ErrorMessage="Please enter a width." />
      <asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtWidth" Display="Dynamic" ValidationExpression="^\d+$" ErrorMessage="The width must be digits only." />
    </td>
  </tr>
</table>
