/*
 * A SharePoint form field control shows a file picker in New and Edit modes. On save it uploads
 * the chosen JPEG or GIF to a list named by the parent field, stores both the full image and a
 * resized thumbnail, and sets the field value to the thumbnail's URL. UpdateFieldValueInItem first
 * calls EnsureChildControls, so that CreateChildControls has built the FileUpload and validator.
 * It then passes a matching upload to _uploadDocument, which uses Url for the folder path and
 * ImageResize for the thumbnail bytes.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;

using Microsoft.SharePoint;
using SPWC = Microsoft.SharePoint.WebControls;

using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;  

using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace ExpertNewsRotator2
    {
    public class ImageUploaderControl : SPWC.TextField 
        {
        /// <summary>
        /// Supplies the target list title (MyCustomProperty) and the thumbnail size (PAWidth) that
        /// _uploadDocument reads.
        /// </summary>
        private ImageUploader field;
        /// <summary>
        /// Created only in New and Edit modes by CreateChildControls.
        /// </summary>
        private FileUpload fileUpload;
        private RegularExpressionValidator oPictureValidator;
        private HtmlTable table;
        private Literal lblDispForm;

        public ImageUploaderControl(ImageUploader parentField) 
            {
            this.field = parentField;
            }

        /// <summary>
        /// Reads the posted file fully into memory, writes a "_main" copy and a "_thumb_" copy into
        /// the list's root folder, and returns the thumbnail's URL.
        /// </summary>
        private string _uploadDocument(string theFile)
            {
            string imgUrl;

            // The token comes from the current site, so the inner SPSite opens the same web under
            // that user's identity.
            SPUserToken userToken = SPContext.Current.Site.UserToken;
            DisableAttachments();
            using (SPSite site = new SPSite(SPContext.Current.Web.Url))
            using (SPWeb web = site.OpenWeb())
            using (SPSite oSite = new SPSite(web.Url, userToken))
                {
                using (SPWeb oWebsite = oSite.OpenWeb()) {
                    // Lets the Files.Add calls below write during this request without a form
                    // digest check.
                    oWebsite.AllowUnsafeUpdates = true;

                    // The list is looked up by title; a missing title throws, and
                    // UpdateFieldValueInItem wraps that in an SPException.
                    SPList oList = oWebsite.Lists[field.MyCustomProperty];

                    //For thumbnail
                    string thumbnailurl = Url(oList);
                    Stream fs = fileUpload.PostedFile.InputStream; //Get the file
                    byte[] content_main = new byte[fs.Length];
                    fs.Read(content_main, 0, (int)fs.Length);  //read the file stream
                    fs.Close();
                    string fileExtension = Path.GetExtension(fileUpload.FileName);
                    string fileNameWoExtension = Path.GetFileNameWithoutExtension(fileUpload.FileName);

                    byte[] content;
                    // PAWidth is text, and an empty value falls back to a 100 px target. For
                    // "cat.jpg" with PAWidth "150", the files are cat_main.jpg and
                    // cat_thumb_150.jpg; with an empty PAWidth the thumbnail is cat_thumb_.jpg.
                    if (field.PAWidth != string.Empty)
                        {
                        content = ImageResize(content_main, Convert.ToInt32(field.PAWidth)); //Resize the Image
                        }
                    else {
                        content = ImageResize(content_main, 100); //Resize the Image
                        }

                    // The final true overwrites any existing file with the same name.
                    oList.RootFolder.Files.Add(fileNameWoExtension + "_main" + fileExtension, content_main,true);

                    oList.RootFolder.Files.Add(fileNameWoExtension + "_thumb_" + field.PAWidth + fileExtension, content, true); //Create File Version = thumb

                    // Continuing the Url example, "/sites/a/Shared Documents/Forms" becomes
                    // "/sites/a/Shared%20Documents/", and the thumbnail file name is appended to
                    // that.
                    thumbnailurl = thumbnailurl.Replace("Forms", "").Replace(" ", "%20");
                    imgUrl = thumbnailurl + fileNameWoExtension + "_thumb_" + field.PAWidth + fileExtension; //Concat URL
                    }
                }
            return imgUrl; //Return Concat URL
            }
           
        protected override void CreateChildControls()
            {
            base.CreateChildControls();
            table = new HtmlTable();
            HtmlTableRow pictureRow = new HtmlTableRow();
            table.Rows.Add(pictureRow);
            HtmlTableRow descriptionRow = new HtmlTableRow();
            table.Rows.Add(descriptionRow);
            HtmlTableCell pictureDescription;
            
            string currentValue;
            // The picker and validator are added only when an item is being created or edited.
            if ((this.ControlMode == Microsoft.SharePoint.WebControls.SPControlMode.New) || (this.ControlMode == Microsoft.SharePoint.WebControls.SPControlMode.Edit)) 
                {
                pictureDescription = new HtmlTableCell();
                pictureDescription.ColSpan = 2;
                pictureDescription.Attributes["class"] = "ms-formdescription";
                pictureDescription.InnerText = "Please pick your image:";
                pictureRow.Cells.Add(pictureDescription);
                pictureRow = new HtmlTableRow();
                pictureDescription = new HtmlTableCell();
                fileUpload = new FileUpload();
                fileUpload.ID = "fileUpload";
                oPictureValidator = new RegularExpressionValidator();
                oPictureValidator.ErrorMessage = "Only picture files are allowed!";
                // Accepts names ending in .jpg, .jpeg or .gif in any letter case;
                // UpdateFieldValueInItem checks the same expression again on the server.
                oPictureValidator.ValidationExpression = @"^.+\.(([jJ][pP][eE]?[gG])|([gG][iI][fF]))$";
                oPictureValidator.ControlToValidate = "fileUpload";

                currentValue = (string)this.ItemFieldValue;
                pictureDescription.Controls.Add(fileUpload);
                pictureDescription.Controls.Add(oPictureValidator);               
                pictureRow.Cells.Add(pictureDescription);
                table.Rows.Add(pictureRow);
                }
            pictureDescription = new HtmlTableCell();
            LiteralControl preview = new LiteralControl();
            string txtPreview = "";
            object value = new object();
            if (this.ItemFieldValue != null) 
                {
                value = this.ItemFieldValue;
                }
            if (value != null)
                { 
                txtPreview = Convert.ToString(value);
                }
            // The table is added in every mode; outside New and Edit its two rows are empty.
            base.Controls.Add(table);
            
            }
           
        public void DisableAttachments()
            {
            base.List.EnableAttachments = false;

            }

        /// <summary>
        /// Scales the image so its longer side equals targetSize and keeps the aspect ratio. An
        /// 800x600 image with target 100 gives width 100 and height (int)(600*0.125)=75; a square
        /// image takes the else branch.
        /// </summary>
        private byte[] ImageResize(byte[] byteArray, int targetSize)
            { //From FileByte Convert to Image
            int oWidth;
            int oHeight;
            System.Drawing.Image image = System.Drawing.Image.FromStream(new MemoryStream(byteArray));
            if (image.Height > image.Width) //Logics for Resizing Image
                {
                oHeight = targetSize;
                oWidth = (int)(image.Width * ((float)targetSize / image.Height));
                }
            else {
                oWidth = targetSize;
                oHeight = (int)(image.Height * ((float)targetSize / image.Width));
                }
            System.Drawing.Image originalImage = System.Drawing.Image.FromStream(new MemoryStream(byteArray));
            Bitmap oBitmap = new Bitmap(oWidth, oHeight, PixelFormat.Format24bppRgb);
            // The thumbnail is stored at 72 dpi in 24-bit RGB.
            oBitmap.SetResolution(72, 72);
            Graphics oGraphic = Graphics.FromImage(oBitmap);
            oGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            oGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            oGraphic.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            oGraphic.DrawImage(originalImage, new Rectangle(0, 0, oWidth, oHeight), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel);
            MemoryStream m = new System.IO.MemoryStream();
            // Encodes in the source's own format, so a JPEG stays a JPEG and a GIF stays a GIF.
            oBitmap.Save(m, image.RawFormat);
            image.Dispose();
            originalImage.Dispose();
            oBitmap.Dispose();
            oGraphic.Dispose();
            return m.ToArray();
            }

        protected override void OnInit(EventArgs e)
            {
            base.OnInit(e);
            }

        protected override void Render(HtmlTextWriter output)
            {
            base.Render(output);
            }

        public override void UpdateFieldValueInItem()
            {
            // After a postback, fileUpload and oPictureValidator exist only once child controls
            // have been created.
            this.EnsureChildControls();
            try 
                {
                // With no file, an empty name or a non-matching name, the field value is left
                // unchanged.
                if ((fileUpload.PostedFile != null) && (fileUpload.PostedFile.FileName != string.Empty)
                    && Regex.IsMatch(fileUpload.FileName, oPictureValidator.ValidationExpression))
                    {
                    this.Value = _uploadDocument(fileUpload.PostedFile.FileName);
                    // Both the control value and the stored item value become the thumbnail URL.
                    this.ItemFieldValue = this.Value;
                    }
                }
            catch (Exception ex)
                {
                // Any failure during the upload or resize reaches the user as one SPException that
                // keeps the inner exception.
                throw new SPException("The picture could not be uploaded: " + ex.Message, ex);
                }

            }

        /// <summary>
        /// Returns the folder part of the list's default view URL.
        /// </summary>
        public string Url(SPList list)
            {
            string fullPath = list.DefaultViewUrl; //Get Path of where the File Resides
            if (list is SPDocumentLibrary)
                {
                //Cut off the Forms section
                int formsLocation = fullPath.IndexOf("Forms") + 6;
                // IndexOf("Forms")+6 cuts just after "Forms/". For "/sites/a/Shared
                // Documents/Forms/AllItems.aspx" this leaves "/sites/a/Shared Documents/Forms/",
                // and the trailing slash is then removed.
                fullPath = fullPath.Remove(formsLocation);

                if (fullPath.EndsWith("/"))
                    {
                    fullPath = fullPath.Remove(fullPath.LastIndexOf("/"));
                    }
                return fullPath;
                }
            else
                {
                // For a plain list such as "/sites/a/Lists/Pics/AllItems.aspx", everything up to
                // and including the last slash is kept: "/sites/a/Lists/Pics/".
                int slashIndex = fullPath.LastIndexOf("/");
                return fullPath.Remove(slashIndex + 1);
                }
            }

        }
    }
