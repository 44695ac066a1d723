/*
 * Renders the tree as an empty div and an inline script that, once the page is ready, calls the
 * UmbracoTree jQuery function on that div with the service URL and this control's settings as
 * JSON. Both the div's id and the script's selector come from ClientID, so they always match.
 */
using System.Collections.Generic;
using System.Web.Script.Serialization;
using System.Web.UI;
using umbraco.controls.Tree;
using umbraco.IO;

namespace BrideLio.Shared.Tree
{
    /// <summary>
    /// The picker's tree: the host's client tree, started against FendelorService.GetInitBrideLioData
    /// </summary>
    public class BrideLioControl : TreeControl
    {
        /// <summary>
        /// Renders the tree container and the script that starts the tree with this control's settings.
        /// </summary>
        /// <param name="writer">The writer.</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // The script's '#{0}' selector looks up the div by this id.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, this.ClientID);
            writer.AddStyleAttribute(HtmlTextWriterStyle.Height, this.Height.ToString());
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            writer.RenderEndTag();

            // DialogMode is sent by its enum name, not by its number.
            Dictionary<string, object> settings = new Dictionary<string, object>
            {
                { "app", this.App },
                { "treeType", this.TreeType },
                { "showContextMenu", this.ShowContextMenu },
                { "isDialog", this.IsDialog },
                { "dialogMode", this.DialogMode.ToString() },
                { "functionToCall", this.FunctionToCall },
                { "nodeKey", this.NodeKey }
            };
            string serviceUrl = IOHelper.ResolveUrl(SystemDirectories.Umbraco) + "/plugins/FendelorAdvancedMediaPicker/FendelorService.asmx/GetInitBrideLioData";

            // The braces around the function body are doubled so that string.Format writes them as
            // literal braces.
            writer.WriteLine("<script type='text/javascript'>jQuery(function() {{ jQuery('#{0}').UmbracoTree('{1}', {2}); }});</script>",
                this.ClientID, serviceUrl, new JavaScriptSerializer().Serialize(settings));
        }
    }
}
