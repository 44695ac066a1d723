/*
 * JSON script web service behind the tree and the media picker; each web method first calls
 * Authorize, which throws unless the request has a valid logged-in user context.
 * GetInitBrideLioData builds a tree's initial node JSON. GetPickerData loads a media node and
 * passes its id to GetAllMediaItems, which selects the child media by XPath and turns each one
 * with an allowed extension into a dictionary through FendelorMediaHelper. CheckCreateData checks
 * the parent and child media type rules before creation, and GetEditorData returns one media
 * item's display data with a preview img tag.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Web.Script.Services;
using System.Xml.XPath;
using System.Linq;
using umbraco.BasePages;
using BrideLio;
using umbraco.cms.presentation.Trees;
using umbraco.controls.Tree;

namespace BrideLio.Shared.Tree
{
    [WebService]
    [System.Web.Script.Services.ScriptService]
    public class FendelorService : System.Web.Services.WebService
    {
        //************* TREE ASMX ***************
        [WebMethod]
        [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public Dictionary<string, string> GetInitBrideLioData(string app,
                                                        string treeType,
                                                        bool showContextMenu,
                                                        bool isDialog,
                                                        TreeDialogModes dialogMode,
                                                        string functionToCall,
                                                        string nodeKey
            )
        {
            //this ensures only logged in users can call this
            Authorize();

            // Built on every call: it supplies the init node JSON when no tree type is given and
            // JSCurrApp for the "js" key in every case. Null strings become empty.
            var treeCtl = new TreeControl()
            {
                ShowContextMenu = showContextMenu,
                IsDialog = isDialog,
                DialogMode = dialogMode,
                App = app,
                TreeType = string.IsNullOrEmpty(treeType) ? "" : treeType,
                NodeKey = string.IsNullOrEmpty(nodeKey) ? "" : nodeKey,
                FunctionToCall = string.IsNullOrEmpty(functionToCall) ? "" : functionToCall,
            };

            var result = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(treeType))
            {
                result.Add("json", treeCtl.GetJSONInitNode());
            }
            else
            {
                // The tree type alias selects a registered tree definition, and the new instance
                // gets the same flags. Its root node, wrapped in a fresh XmlTree, is serialized as
                // the json value.
                var instance = TreeDefinitionCollection.Instance.FindTree(treeType).CreateInstance();
                instance.ShowContextMenu = showContextMenu;
                instance.IsDialog = isDialog;
                instance.DialogMode = dialogMode;
                instance.NodeKey = string.IsNullOrEmpty(nodeKey) ? "" : nodeKey;
                instance.FunctionToCall = string.IsNullOrEmpty(functionToCall) ? "" : functionToCall;

                XmlTree rootNode = new XmlTree();
                XmlTreeNode xRoot = instance.RootNode;
                rootNode.Add(xRoot);
                result.Add("json", rootNode.ToString());
            }

            // Added on both paths, so the result always holds the json, app and js keys.
            result.Add("app", app);
            result.Add("js", treeCtl.JSCurrApp);

            return result;
        }

        /// <summary>
        /// Throws a plain Exception when umbracoUserContextID does not validate; each web method
        /// calls it before any other work.
        /// </summary>
        internal static void Authorize()
        {
            if (!BasePage.ValidateUserContextID(BasePage.umbracoUserContextID))
            {
                throw new Exception("Client authorization failed. User is not logged in");
            }
        }

        //****************** PICKER ASMX
        [WebMethod]
         [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public Dictionary<string, object> GetPickerData(int nodeId, string allowedExtensions,string allowedMediaTypes)
        {
            Authorize();
            Dictionary<string, object> allData = new Dictionary<string,object>();
            // For -1, returns an empty dictionary with no mediaItems key.
            if (nodeId == -1)
                return allData;

            XPathNodeIterator mediaIt = umbraco.library.GetMedia(nodeId, false);

            // GetMedia with false reads only this node. Its XML is reparsed so the helpers can
            // work with an XElement.
            XDocument doc = XDocument.Parse(mediaIt.Current.OuterXml);
            XElement media = doc.Root;

            // Lowercased and stripped of spaces here because HasAllowedExtension compares the list
            // as given against a lowercased file extension.
            allowedExtensions = allowedExtensions.Replace(" ", string.Empty).ToLower();

            allData.Add("mediaItems", GetAllMediaItems(FendelorMediaHelper.GetMediaId(media), allowedExtensions, allowedMediaTypes));

            return allData;
        }

        public List<Dictionary<string,object>> GetAllMediaItems(int mediaId, string allowedExtensions, string allowedMediaTypes)
        {
            // Loaded deep so that the children and grandchildren are present for the XPath below.
            XPathNodeIterator mediaIt = umbraco.library.GetMedia(mediaId, true);
            XDocument doc = XDocument.Parse(mediaIt.Current.OuterXml);
            List<Dictionary<string, object>> mediaList = new List<Dictionary<string, object>>();

            // A non-empty list is wrapped in commas, so "5,7" becomes ",5,7,". An empty list stays
            // empty and selects the unfiltered expression.
            if (!allowedMediaTypes.StartsWith(",") && !String.IsNullOrEmpty(allowedMediaTypes))
            {
                allowedMediaTypes = "," + allowedMediaTypes;
            }
            if (!allowedMediaTypes.EndsWith(",") && !String.IsNullOrEmpty(allowedMediaTypes))
            {
                allowedMediaTypes = allowedMediaTypes + ",";
            }

            // Apostrophes are removed because the list is placed inside a single-quoted XPath
            // string literal.
            string safeMediaTypes = allowedMediaTypes.Replace("'", string.Empty);

            XPathNavigator nav = doc.CreateNavigator();

            if (nav != null)
            {
                // Selects children and grandchildren of the root that carry nodeTypeAlias. With a
                // filter, only those whose nodeType wrapped in commas occurs in the list are kept:
                // nodeType 7 gives ",7,", which ",5,7," contains.
                XPathExpression expr = !String.IsNullOrEmpty(allowedMediaTypes)
                    ? nav.Compile("*[@nodeTypeAlias and contains('" + safeMediaTypes + "',concat(',',@nodeType,','))] | */*[@nodeTypeAlias and contains('" + safeMediaTypes + "',concat(',',@nodeType,','))]")
                    : nav.Compile("*[@nodeTypeAlias] | */*[@nodeTypeAlias]");

                // Any exception while iterating or building an item ends the loop silently and
                // returns the items collected so far.
                try
                {
                    XPathNodeIterator it = nav.Select(expr);

                    while (it.MoveNext())
                    {
                        //watch out for nested media for in v4,we don't need the to detect this anymore since we're using the node Type filter

                        XDocument tempDoc = XDocument.Parse(it.Current.OuterXml);
                        XElement tempMedia = tempDoc.Root;

                        bool hasAllowedExtension = FendelorMediaHelper.HasAllowedExtension(tempMedia, allowedExtensions);

                        // Items whose file fails the extension check are left out completely.
                        if (hasAllowedExtension)
                        {
                            Dictionary<string, object> mediaItems = new Dictionary<string, object>();

                            allowedExtensions = allowedExtensions.Replace(" ", string.Empty).ToLower();

                            mediaItems.Add("mediaId", FendelorMediaHelper.GetMediaId(tempMedia));
                            mediaItems.Add("mediaName", FendelorMediaHelper.GetMediaName(tempMedia));
                            mediaItems.Add("mediaIcon", FendelorMediaHelper.GetMediaIcon(tempMedia));
                            mediaItems.Add("mediaLink", FendelorMediaHelper.GetMediaLink(tempMedia));

                            // The preview tag is built from the icon or thumbnail URL, so
                            // ShowImage opens that file to fit it within the preview constants,
                            // with the media id written to nodeId.
                            mediaItems.Add("mediaImageTag", FendelorMediaHelper.ShowImage(mediaItems["mediaIcon"].ToString(), FendelorConstants.IMAGEPREVIEWWIDTH_SELECT, FendelorConstants.IMAGEPREVIEWHEIGHT_SELECT, "mediaItem", "", "", mediaItems["mediaId"].ToString()));

                            mediaList.Add(mediaItems);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }


            return mediaList;
        }

        [WebMethod]
         [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
         public Dictionary<string, object> CheckCreateData(int nodeId, int mediaTypeId)
         {
             Authorize();
             //v4 - this check has to be done by hand because v4 keeps the state of the versionDate for the new media so that in Umbraco's Create Media wizzard
             //there is a check and based on the setting that has been made (in this case the selected media type) it will either show a grid 
             //with allowed medias - if the selected one is not allowed or direct create the new media.
             //
             //If we will rely on  native v4,because of cache it will check for old allowed content,
             //that's why we've done this check by hand: using the fresh new media type

             string message = string.Empty;
             // -1 skips the check, so the message stays empty.
             if (nodeId != -1)
             {
                 var parentMedia = new umbraco.cms.businesslogic.media.Media(nodeId);
                 var parentMediaType = parentMedia.ContentType;
                 if (!parentMediaType.AllowedChildContentTypeIDs.Contains(mediaTypeId))
                 {
                     //this is an error,because it's a bug+not documented limitation - in V7 this scenario wouldn't happen
                     var childMediaType = new umbraco.cms.businesslogic.media.MediaType(mediaTypeId);
                     // A non-empty message tells the caller that the parent's current type does
                     // not allow this child type.
                     message = "- The selected parent is of Media Type \"" + parentMediaType.Text + "\" and does not allow the Media Type \"" + childMediaType.Text + "\".";
                 }                 
             }
             var allData = new Dictionary<string, object>();
             allData.Add("message", message);

             return allData;
         }

        [WebMethod]
         [ScriptMethod(ResponseFormat = ResponseFormat.Json)]
        public Dictionary<string, string> GetEditorData(int nodeId, string cropPropertyAlias, string cropName, int thumbWidth, int thumbHeight)
        {
            Authorize();
            XPathNodeIterator mediaIt = umbraco.library.GetMedia(nodeId, false);

            XDocument doc = XDocument.Parse(mediaIt.Current.OuterXml);
            XElement media = doc.Root;

            Dictionary<string, string> mediaItems = new Dictionary<string, string>();

            mediaItems.Add("mediaName", FendelorMediaHelper.GetMediaName(media));
            mediaItems.Add("mediaLink", FendelorMediaHelper.GetMediaLink(media));
            mediaItems.Add("mediaIcon", FendelorMediaHelper.GetMediaIcon(media));
            mediaItems.Add("mediaType", FendelorMediaHelper.GetMediaType(media));
            // Null when no matching crop data exists or reading it fails.
            mediaItems.Add("mediaCrop", FendelorMediaHelper.GetMediaCrop(media, cropPropertyAlias, cropName));

            // Uses the crop URL when there is one, otherwise the icon or thumbnail. A thumbWidth
            // or thumbHeight of 0 leaves that side unscaled.
            mediaItems.Add("mediaImageTag", FendelorMediaHelper.ShowImage(!String.IsNullOrEmpty(mediaItems["mediaCrop"]) ? mediaItems["mediaCrop"] : mediaItems["mediaIcon"], thumbWidth, thumbHeight));
            return mediaItems;
        }
    }
}
