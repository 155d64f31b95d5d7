<%@ Page Language="C#" Inherits="Example.HomePage" %>
<%@ Register TagPrefix="NewsRotator" Namespace="ExpertNewsRotator2.ExpertNewsRotator2" Assembly="ExpertNewsRotator2" %>
<%@ Register TagPrefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<!DOCTYPE html>
<html>
<head><title>Home</title></head>
<body>
  <p>
    New item: <a href="NewForm.aspx?List=News">News</a> | <a href="NewForm.aspx?List=Company%20Events">Company Events</a> &middot;
    New ImageUploader column: <a href="FieldEdit.aspx?List=News">News</a> | <a href="FieldEdit.aspx?List=Company%20Events">Company Events</a>
  </p>
  <form runat="server">
    <table>
      <tr>
        <td valign="top">
          <NewsRotator:ExpertNewsRotator2 runat="server" ID="Rotator" Title="Expert News Rotator" NumWords="15" CSSField="/_layouts/ExpertNewsRotator2/style_smaller.css" ImageURL="/_layouts/ExpertNewsRotator2/banner1.jpg" ImageThumbURL="/_layouts/ExpertNewsRotator2/banner1_thumb.jpg" />
        </td>
        <td valign="top">
          <WebPartPages:ToolPane runat="server" ID="ToolPane" />
          <asp:Button runat="server" ID="Apply" Text="Apply" OnClick="Apply_Click" />
        </td>
      </tr>
    </table>
  </form>
</body>
</html>
