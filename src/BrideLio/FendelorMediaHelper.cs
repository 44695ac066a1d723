/*
 * Reads Umbraco media XML elements and turns them into what a media picker shows: id, name, type
 * alias, file link, crop URL, icon or thumbnail, a change hash, and allow checks with their user
 * messages. Most helpers take one media element. Those that need the file go through
 * GetFilePathElement, which handles both the current and the legacy XML schema. Extension and
 * media-type filters are comma lists, matched by wrapping both the list and the value in commas.
 * IsFolder, IsChildMediaTypeAllowed and the message builders load Media or MediaType objects by
 * id, and ShowImage opens the image file on disk to size an img tag.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using umbraco;
using umbraco.cms.businesslogic.media;
using umbraco.IO;
using System.Drawing;

namespace BrideLio
{
    /// <summary>
    /// All members are static and keep no state between calls, so they can be called in any order.
    /// </summary>
    public class FendelorMediaHelper
    {
        /// <summary>
        /// Returns -1 when the element has no id attribute; a non-numeric id makes Convert.ToInt32
        /// throw.
        /// </summary>
        public static int GetMediaId(XElement mediaElement)
        {
            XAttribute mediaAttribute = mediaElement.Attribute("id");
            if (mediaAttribute == null)
                return -1;
            return Convert.ToInt32(mediaAttribute.Value);
        }

        /// <summary>
        /// Returns an empty string, never null, when nodeName is missing.
        /// </summary>
        public static string GetMediaName(XElement mediaElement)
        {
            XAttribute mediaAttribute = mediaElement.Attribute("nodeName"); //v4
            if (mediaAttribute == null)
                return String.Empty;
            return mediaAttribute.Value;
        }

        /// <summary>
        /// Never returns null, which GetMediaIcon relies on when it lowercases the result and
        /// GetAllowedMessageStructure relies on when it looks the alias up.
        /// </summary>
        public static string GetMediaType(XElement mediaElement)
        {
            XAttribute mediaAttribute = mediaElement.Attribute("nodeTypeAlias"); //v4
            if (mediaAttribute == null)
                return String.Empty;
            return mediaAttribute.Value;
        }

        /// <summary>
        /// Returns "#" when no file property exists, so the result still works as an href.
        /// </summary>
        public static string GetMediaLink(XElement mediaElement)
        {
            XElement mediaFilePath = GetFilePathElement(mediaElement);
            if (mediaFilePath == null)
                return "#";
            return mediaFilePath.Value;
        }

        /// <summary>
        /// Takes the first descendant named cropPropertyAlias, then its first crops element. It
        /// returns the url of the crop whose name equals cropName, or of the first crop in the set
        /// when none matches. It returns null when the alias is empty or there is no such property
        /// or crops element.
        /// </summary>
        public static string GetMediaCrop(XElement mediaElement, string cropPropertyAlias, string cropName)
        {
            try
            {
                if (!string.IsNullOrEmpty(cropPropertyAlias) &&  
                    mediaElement.Descendants(cropPropertyAlias).Count() > 0)
                {
                    var mediaProperty = mediaElement.Descendants(cropPropertyAlias).FirstOrDefault();
                   
                    if (mediaProperty.Descendants("crops").Count() > 0)
                    {
                        var cropDataSet = mediaProperty.Descendants("crops").FirstOrDefault();

                        // Example: a crops set holding crops named thumb and wide returns the wide
                        // url for cropName "wide", and the thumb url for cropName "square".
                        XElement cropDimension;
                        //if the cropName was selected and we're hitting a masterdata,we'll be using other logic
                        if (cropDataSet.Descendants().Where(x => x.Attribute("name").Value == cropName && x.Name == "crop").Count() > 0)
                        {
                            cropDimension = cropDataSet.Descendants().Where(x => x.Attribute("name").Value == cropName && x.Name == "crop").FirstOrDefault();
                        }
                        else
                        {
                            // Fallback: the first crop element of the set, whatever its name.
                            cropDimension = cropDataSet.Descendants().Where(x => x.Name == "crop").FirstOrDefault();
                        }

                        return cropDimension.Attribute("url").Value;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while walking the XML returns null instead of propagating, for
                // example a descendant without a name attribute, no crop element, or no url
                // attribute.
                return null;  
            }
            return null;
        }

        /// <summary>
        /// Picks the preview URL in this order: fixed icons from the plugin folder for folders, for
        /// types whose alias starts with utube, for media without a file path and for non-image
        /// extensions. Image files get their own thumbnail path.
        /// </summary>
        public static string GetMediaIcon(XElement mediaElement)
        {
            // Resolved Umbraco folder URL, used as the prefix of every icon path below.
            string umbracoPath = IOHelper.ResolveUrl(SystemDirectories.Umbraco);
            // Lowercased so the folder and utube checks ignore case.
            string mediaType = GetMediaType(mediaElement).ToLower();
            
            XElement mediaFilePath = GetFilePathElement(mediaElement);

            if (mediaType == "folder")
            {
                return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/Folder_icon.gif"; //V4
            }

            if (mediaType.StartsWith("utube"))
            {
            	return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/Video_icon.gif"; //V4
            }
            
            if (mediaFilePath == null || string.IsNullOrEmpty(mediaFilePath.Value))
            {
                return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/File_icon.gif"; //V4
            }
            else
            {
                string mediaFile = mediaFilePath.Value;
                // The extension is the text after the last dot, so "/media/12/photo.JPG" gives
                // "JPG". A path with no dot yields the whole path, because LastIndexOf returns -1
                // and adding 1 gives 0.
                string fileExtension = mediaFile.Substring(mediaFile.LastIndexOf(".") + 1);
                string fileExtensionLower = fileExtension.ToLower();

                // The lowercased extension is searched as ",ext," in FendelorConstants.IMAGETYPES.
                // Not found sends it to the typed-icon switch; found skips to the thumbnail path.
                if (FendelorConstants.IMAGETYPES.IndexOf("," + fileExtensionLower + ",") < 0)
                {
                    switch (fileExtensionLower)
                    {
                        case "docx":
                        case "doc":
                            return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/Doc_icon.gif"; //v4
                        case "xlsx":
                        case "xls":
                        case "csv":
                            return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/Excel_icon.gif"; //v4
                        case "pptx":
                        case "ppsx":
                        case "ppt":
                        case "pps":
                            return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/Power_icon.gif"; //v4
                        case "pdf":
                            return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/Pdf_icon.gif"; //v4
                        case "txt":
                            return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/Text_icon.gif"; //v4
                        case "aac":
                        case "aif":
                        case "iff":
                        case "m3u":
                        case "mid":
                        case "mp3":
                        case "mpa":
                        case "ra":
                        case "wav":
                        case "wma":
                            return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/Audio_icon.gif"; //v4
                        case "3g2":
                        case "3gp":
                        case "asf":
                        case "asx":
                        case "avi":
                        case "flv":
                        case "mov":
                        case "mp4":
                        case "mpg":
                        case "rm":
                        case "swf":
                        case "vob":
                        case "wmv":
                            return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/Video_icon.gif"; //v4
                        case "7z":
                        case "deb":
                        case "gz":
                        case "pkg":
                        case "rar":
                        case "sit":
                        case "sitx":
                        case "zip":
                        case "zipx":
                            return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/Zip_icon.gif"; //v4
                        // Any extension not listed above gets the generic file icon.
                        default:
                            return umbracoPath + "/plugins/FendelorAdvancedMediaPicker/File_icon.gif"; //v4                        
                    }
                }
                // Replaces ".ext", in its original case, with "_thumb.jpg": "/media/12/photo.JPG"
                // becomes "/media/12/photo_thumb.jpg".
                return mediaFile.Replace("." + fileExtension, "_thumb.jpg");
            }
        }

        /// <summary>
        /// Tries the property aliases umbracoFile, fileName and file in that order and returns the
        /// first element found, or null. In the current schema, properties are child elements named
        /// by their alias. With UseLegacyXmlSchema they are data elements whose alias attribute
        /// carries the name.
        /// </summary>
        public static XElement GetFilePathElement(XElement mediaElement)
        {
            XElement filePathElement = !UmbracoSettings.UseLegacyXmlSchema
                                               ? mediaElement.Element("umbracoFile")
                                               : mediaElement.Elements("data").Where(x => x.Attribute("alias").Value == "umbracoFile").FirstOrDefault();

            if (filePathElement == null)
            {
                filePathElement = !UmbracoSettings.UseLegacyXmlSchema
                                               ? mediaElement.Element("fileName")
                                               : mediaElement.Elements("data").Where(x => x.Attribute("alias").Value == "fileName").FirstOrDefault();
            }

            if (filePathElement == null)
            {
                filePathElement = !UmbracoSettings.UseLegacyXmlSchema
                                               ? mediaElement.Element("file")
                                               : mediaElement.Elements("data").Where(x => x.Attribute("alias").Value == "file").FirstOrDefault();
            }

            return filePathElement;
        }

        /// <summary>
        /// Builds a change fingerprint from the version, updateDate and path attributes. Their
        /// concatenation is hashed with MD5 and written as 32 uppercase hex digits. A missing
        /// attribute throws NullReferenceException.
        /// </summary>
        public static string GetMediaMd5Sum(XElement mediaElement)
        {

            string sumString = mediaElement.Attribute("version").Value + mediaElement.Attribute("updateDate").Value + mediaElement.Attribute("path").Value;
            var encoder = Encoding.Unicode.GetEncoder();
            // Sized at two bytes per char because Encoding.Unicode writes UTF-16, and flush is
            // true so the whole string is encoded into the buffer.
            var bytes = new byte[sumString.Length * 2];
            encoder.GetBytes(sumString.ToCharArray(), 0, sumString.Length, bytes, 0, true);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] hash = md5.ComputeHash(bytes);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                // X2 gives two uppercase hex digits per byte, so the 16-byte hash becomes 32
                // characters.
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Counts a media item as a folder when its media type allows at least one child type. The
        /// Media object is loaded by the element's id rather than read from the XML.
        /// </summary>
        public static bool IsFolder(XElement mediaElement)
        {
            umbraco.cms.businesslogic.media.Media media = new umbraco.cms.businesslogic.media.Media(Convert.ToInt32(mediaElement.Attribute("id").Value));
            if (media != null && media.ContentType.AllowedChildContentTypeIDs.Count() > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// True only when selectedMediaType is one of the child type ids allowed by this media's
        /// type.
        /// </summary>
        public static bool IsChildMediaTypeAllowed(XElement mediaElement, int selectedMediaType)
        {
            umbraco.cms.businesslogic.media.Media media = new umbraco.cms.businesslogic.media.Media(Convert.ToInt32(mediaElement.Attribute("id").Value));
            if (media != null && media.ContentType.AllowedChildContentTypeIDs.Where(n => n == selectedMediaType).Count() > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// An empty list or FendelorConstants.ALLEXTENSIONS allows everything, and an element with
        /// no file path is rejected. Otherwise "jpg,png" becomes ",jpg,png," and "a/b.PNG" matches
        /// through ",png,". The list is not lowercased here; GetPickerData lowercases it and
        /// removes spaces before passing it on.
        /// </summary>
        public static bool HasAllowedExtension(XElement mediaElement, string allowedExtensions)
        {
            if (string.IsNullOrEmpty(allowedExtensions) || allowedExtensions == FendelorConstants.ALLEXTENSIONS) 
                return true;

            XElement mediaElementPath = GetFilePathElement(mediaElement);

            if (mediaElementPath == null)
                return false;

            if (!allowedExtensions.StartsWith(","))
            {
                allowedExtensions = "," + allowedExtensions;
            }
            if (!allowedExtensions.EndsWith(","))
            {
                allowedExtensions = allowedExtensions + ",";
            }

            string mediaPath = mediaElementPath.Value;
            string mediaExt = mediaPath.Substring(mediaPath.LastIndexOf(".") + 1).ToLower();

            return allowedExtensions.IndexOf("," + mediaExt + ",") >= 0;
        }

        /// <summary>
        /// Matches the element's nodeType attribute against a comma list of media type ids, the
        /// same ids that GetAllowedMessageMediaTypes turns into names. An empty list allows
        /// everything; "5,7" becomes ",5,7," and nodeType 7 matches through ",7,".
        /// </summary>
        public static bool HasAllowedMediaType(XElement mediaElement, string allowedMediaTypes)
        {
            if (string.IsNullOrEmpty(allowedMediaTypes))
                return true;

            string mediaTypeNode = mediaElement.Attribute("nodeType").Value;

            if (mediaTypeNode == null)
                return false;

            if (!allowedMediaTypes.StartsWith(","))
            {
                allowedMediaTypes = "," + allowedMediaTypes;
            }
            if (!allowedMediaTypes.EndsWith(","))
            {
                allowedMediaTypes = allowedMediaTypes + ",";
            }

            return allowedMediaTypes.IndexOf("," + mediaTypeNode + ",") >= 0;
        }

        //****************** ALLOWED MESSAGES
        public static string GetAllowedMessageExtensions(string allowedExtension)
        {
            if (string.IsNullOrWhiteSpace(allowedExtension))
            {
                return "all";
            }
            // Example: " jpg, png ," loses its spaces and outer commas and becomes "jpg | png".
            return allowedExtension.Replace(" ", string.Empty).TrimStart(',').TrimEnd(',').Replace(",", " | ");
        }

        public static string GetAllowedMessageMediaTypes(string allowedMediaTypes)
        {
            if (string.IsNullOrWhiteSpace(allowedMediaTypes))
            {
                return "all";
            }
            string allMediaTypesAllowed = String.Empty;

            // Each entry is parsed as a media type id and replaced by that type's Text, so "5,7"
            // yields the two type texts joined by " | ". A non-numeric entry throws.
            string[] mediaTypes = allowedMediaTypes.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string mediaType in mediaTypes)
            {
                var mt = new MediaType(Convert.ToInt32(mediaType));
                allMediaTypesAllowed += "," + mt.Text;
            }

            return allMediaTypesAllowed.TrimStart(',').Replace(",", " | ");
        }

        public static string GetAllowedMessageFolder()
        {
            return "You can only select a folder.";
        }

        public static string GetAllowedMessageStructure(XElement mediaElement, int selectedMediaType)
        {
            var sel = new umbraco.cms.businesslogic.media.MediaType(selectedMediaType);
            // The type of the target element is found by its alias. It fills {0}, and the type
            // chosen for creation fills {1}.
            var type = MediaType.GetByAlias(FendelorMediaHelper.GetMediaType(mediaElement));
            
            return String.Format("You cannot create a media of the type {1} under a type of {0}.  Please select another Media Type or Location.", type.Text, sel.Text);
        }

        //****IMAGE TAG
        public static string ShowImage(string path, int desiredWidth, int desiredHeight, string cssClass = "", string id = "", string style = "", string nodeId = "")
        {
            // Opens the file under the site root only to read its pixel size, and disposes it
            // before any scaling.
            System.Drawing.Image image = System.Drawing.Image.FromFile(IOHelper.MapPath(SystemDirectories.Root + path));
            int imageWidth = image.Width;
            int imageHeight = image.Height;
            image.Dispose();

            // Scales down only and keeps the aspect ratio: first to fit the width, then to fit the
            // already-scaled height. A desired size of 0 leaves that side unconstrained. Example:
            // 800x600 into 200x200 gives a ratio of 0.25 and 200x150; 150 fits, so the height step
            // is skipped.
            double newImageWidth = imageWidth;
            double newImageHeight = imageHeight;
            double ratio;

            // Check to see if the Image is wider than the desired Width
            if (imageWidth > desiredWidth && desiredWidth != 0)
            {
                // Calculate the ratio of the Image Width to the desired Width
                ratio = desiredWidth / newImageWidth;

                // Set the ImageWidth to the desired Width
                newImageWidth *= ratio;

                // Set the ImageHeight to the current Height * the ratio
                newImageHeight *= ratio;
            }

            // Check to see if the Image is taller than the desired Height
            if (newImageHeight > desiredHeight && desiredHeight != 0)
            {
                // Calcule the ratio of the current ImageHeight to the desired Height
                ratio = desiredHeight / newImageHeight;

                // Set the ImageWidth to the current  ImageWidth * ratio
                newImageWidth *= ratio;

                // Set the ImageHeight to the desired Height
                newImageHeight *= ratio;
            }
            // Sizes are rounded to whole pixels, src is the path exactly as passed, and nodeId is
            // written as a custom attribute.
            return String.Format("<img src=\"{0}\" width=\"{1}\" height=\"{2}\" border=\"0\" class=\"{3}\" id=\"{4}\" style=\"{5}\" nodeId=\"{6}\">",
                path, Math.Round(newImageWidth), Math.Round(newImageHeight), cssClass, id, style, nodeId);
        }
    }
}
