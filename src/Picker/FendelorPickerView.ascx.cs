using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using umbraco.BusinessLogic;
using umbraco.cms.presentation.Trees;
using umbraco.IO;
using BrideLio.Shared.Tree;

namespace BrideLio.Picker
{
    [ClientDependency.Core.ClientDependency(ClientDependency.Core.ClientDependencyType.Javascript, "ui/jqueryui.js", "UmbracoClient")]
    public class FendelorPickerView : System.Web.UI.Control, INamingContainer
    {
        /// <summary>
        /// Static, so one lock covers every instance. It guards the one-time tree registration in
        /// the static constructor.
        /// </summary>
        private static readonly object m_Locker = new object();

        // Start Node ID 
        private int m_StartNodeId = -1;

        // Allowed extensions
        private string m_AllowedExtensions;

        // Allowed media types
        private string m_AllowedMediaTypes;

        // Create mode
        private bool m_IsCreateTree;


        /*/////////////////////////////////////////////////////
        // No need/Currently not tested features. */

        // Same as Umbracos boolean setting property "showstartnode" of the DataType and Tree's "rootnode" properties
        private bool m_SelectStartNode;

        // Allow multi selection of tree nodes
        private bool m_SelectMultipleNodes;

        // Dropdown for Media Types can be allowed. Each DataEditor would generate its own corresponding Dropdown control...so we pass it here
        private string m_DdlMediaTypeClientID;

        private string m_PickerClass;

        /////////////////////////////////////////////////////*/

        /// <summary>
        /// Media type trees WebControl
        /// </summary>
        protected BrideLioControl TreePickerControl;

        /// <summary>
        /// The Hidden Field that will hold the selected value(s) from the Tree
        /// </summary>
        public HiddenField PickedValue;

        /// <summary>
        /// Message abount selection
        /// </summary>
        protected HtmlGenericControl MessageColumn;

        /// <summary>
        /// Html for selecting the image
        /// </summary>
        protected HtmlGenericControl CenterColumn;

        /// <summary>
        /// Html for selecting other resources
        /// </summary>
        protected HtmlGenericControl RightColumn;

        /// <summary>
        /// Html container for creation tree
        /// </summary>
        protected HtmlGenericControl CreateColumn;

        /// <summary>
        /// Gets or sets the start node id.
        /// </summary>
        /// <value>
        /// The start node id.
        /// </value>
        /// <changed>2010-04-16</changed>
        public int StartNodeId
        {
            // Copied to TreePickerControl.StartNodeID only when child controls are created, which
            // OnInit already forces. A later change still reaches the cookie written in
            // OnPreRender, but not the tree control.
            get { return m_StartNodeId; }
            set { m_StartNodeId = value; }
        }

        /// <summary>
        /// Gets or sets the allowed extensions.
        /// </summary>
        /// <value>
        /// The allowed extensions.
        /// </value>
        /// <changed>2010-04-16</changed>
        public string AllowedExtensions
        {
            // Read when the message column is built and again when the client call is written in
            // Render. Set it before OnInit so both places use the same value.
            get { return m_AllowedExtensions; }
            set { m_AllowedExtensions = value; }
        }

        /// <summary>
        /// Gets or sets the allowed media types.
        /// </summary>
        /// <value>
        /// The allowed media types.
        /// </value>
        /// <changed>2010-04-16</changed>
        public string AllowedMediaTypes
        {
            // Read when the message column is built and again in Render, so set it before OnInit.
            get { return m_AllowedMediaTypes; }
            set { m_AllowedMediaTypes = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is a tree create.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is create tree; otherwise, <c>false</c>.
        /// </value>
        /// <changed>2010-04-16</changed>
        public bool IsCreateTree
        {
            // Must be set before OnInit. CreateChildControls builds either CreateColumn or the
            // message, center and right columns. Render touches only the set built for this mode,
            // and the other set stays null.
            get { return m_IsCreateTree; }
            set { m_IsCreateTree = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [select start node].
        /// </summary>
        /// <value>
        /// <c>true</c> if [select start node]; otherwise, <c>false</c>.
        /// </value>
        /// <changed>2010-04-16</changed>
        public bool SelectStartNode
        {
            // Written into the client call as an unquoted lowercase true or false literal.
            get { return m_SelectStartNode; }
            set { m_SelectStartNode = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [select multiple nodes].
        /// </summary>
        /// <value>
        /// <c>true</c> if [select multiple nodes]; otherwise, <c>false</c>.
        /// </value>
        /// <changed>2010-04-16</changed>
        public bool SelectMultipleNodes
        {
            get { return m_SelectMultipleNodes; }
            set { m_SelectMultipleNodes = value; }
        }

        /// <summary>
        /// Gets or sets the ddl media type client ID.
        /// </summary>
        /// <value>
        /// The ddl media type client ID.
        /// </value>
        /// <changed>2010-04-16</changed>
        public string DdlMediaTypeClientID
        {
            // Passed as the last argument of the client call written in Render.
            get { return m_DdlMediaTypeClientID; }
            set { m_DdlMediaTypeClientID = value; }
        }

        /// <summary>
        /// Gets or sets the picker class.
        /// </summary>
        /// <value>
        /// The picker class.
        /// </value>
        /// <changed>2010-04-16</changed>
        public string PickerClass
        {
            // Becomes the class attribute of the outer container div.
            get { return m_PickerClass; }
            set { m_PickerClass = value; }
        }

        /// <summary>
        /// Initializes the <see cref="FendelorPickerView"/> class.
        /// </summary>
        /// <changed>2010-04-16</changed>
        static FendelorPickerView()
        {
            // Check and see if a tree registration already exists
            if (TreeDefinitionCollection.Instance.Where(x => x.TreeType == typeof(FendelorMediaTree)).Count() == 0)
            {
                // The test is repeated inside the lock so that two threads that both passed the
                // outer test add only one FendelorMediaTree definition.
                lock (m_Locker)
                {
                    // Single() below throws unless exactly one tree has the alias "media". An
                    // exception here fails the type initializer, and every later use of this type
                    // then throws TypeInitializationException.
                    if (TreeDefinitionCollection.Instance.Where(x => x.TreeType == typeof(FendelorMediaTree)).Count() == 0)
                    {
                        // Get the current tree definition for the media tree 
                        TreeDefinition currTree = TreeDefinitionCollection.Instance
                                                                            .Where(x => x.Tree.Alias == "media")
                                                                            .Single();

                        // Add the new tree
                        TreeDefinition newTree = new TreeDefinition(
                            typeof(FendelorMediaTree),
                            new ApplicationTree(true, false, 0,
                                currTree.Tree.ApplicationAlias, "FendelorMediaTree", currTree.Tree.Title,
                                currTree.Tree.IconClosed, currTree.Tree.IconOpened,
                                "mediaTree", "Picker.FendelorMediaTree", currTree.Tree.Action),
                            currTree.App);

                        // The new tree copies the media tree's application alias, title, icons and
                        // action, so it appears under the same application as that tree.
                        TreeDefinitionCollection.Instance.Add(newTree);
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FendelorPickerView"/> class.
        /// </summary>
        /// <changed>2010-04-16</changed>
        public FendelorPickerView()
        {
            // Default start node is -1
            this.StartNodeId = -1;
        }

        #region Base Override Methods

        /// <summary>
        /// Ons the init.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        /// <changed>2010-04-16</changed>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Builds the children during Init so the dynamically added PickedValue exists before
            // posted form values are loaded. Every property read in CreateChildControls must
            // already be set by this point.
            this.EnsureChildControls();
        }

        /// <summary>
        /// Ons the load.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            FendelorPickerExtensions.AddAllDAMPClientDependencies(this);

            // Must equal the alias "FendelorMediaTree" given to the tree registered in the static
            // constructor.
            this.TreePickerControl.TreeType = "FendelorMediaTree";
            this.TreePickerControl.App = "media";
        }


        /// <summary>
        /// Creates the child controls.
        /// </summary>
        /// <changed>2010-04-16</changed>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            this.EnsureChildControls();

            this.TreePickerControl = new BrideLioControl();
            this.TreePickerControl.ID = "TreePicker";
            this.TreePickerControl.IsDialog = true;
            this.TreePickerControl.ShowContextMenu = false;
            this.TreePickerControl.DialogMode = TreeDialogModes.locallink;
            this.TreePickerControl.Height = Unit.Pixel(318); // The height should be equal to the height of the Image/CenterColumn div set in the CSS
            this.TreePickerControl.StartNodeID = this.StartNodeId;

            this.PickedValue = new HiddenField();
            this.PickedValue.ID = "PickedValue";

            this.Controls.Add(this.TreePickerControl);
            this.Controls.Add(this.PickedValue);

            // Do not render the contents if is create process
            if (!this.IsCreateTree)
            {

                // Built only outside create mode, matching the branch in Render that renders these
                // columns.
                this.MessageColumn = new HtmlGenericControl("div");
                this.MessageColumn.ID = "MessageColumn";
                this.MessageColumn.Attributes.Add("class", "message propertypane");
                this.MessageColumn.InnerHtml = "Only allowed media items that can be selected are displayed." +
                    "<br/>" + "Allowed extensions: " + FendelorMediaHelper.GetAllowedMessageExtensions(this.AllowedExtensions) +
                    "<br/>" + "Allowed Media Types: " + FendelorMediaHelper.GetAllowedMessageMediaTypes(this.AllowedMediaTypes);

                this.CenterColumn = new HtmlGenericControl("div");
                this.CenterColumn.ID = "CenterColumn";
                this.CenterColumn.Attributes.Add("class", "center propertypane");

                this.RightColumn = new HtmlGenericControl("div");
                this.RightColumn.ID = "RightColumn";
                this.RightColumn.Attributes.Add("class", "right propertypane");


                this.Controls.Add(this.MessageColumn);
                this.Controls.Add(this.CenterColumn);
                this.Controls.Add(this.RightColumn);

            }
            else // Is a create
            {
                this.CreateColumn = new HtmlGenericControl("div");
                this.CreateColumn.ID = "CreateColumn";
                this.CreateColumn.Attributes.Add("class", "create propertypane");

                this.Controls.Add(this.CreateColumn);
            }
        }



        /// <summary>
        /// Ons the pre render.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        /// <changed>2010-04-16</changed>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // DataTypeDefinitions are always stored with NodeKey 1000
            this.TreePickerControl.NodeKey = "1000";

            // Runs after NodeKey is set. The data type key 1000 used for the cookie must stay
            // equal to that NodeKey.
            this.SavePersistentValuesForTree();
        }

        /// <summary>
        /// Renders the specified WRITER.
        /// </summary>
        /// <param name="writer">The WRITER.</param>
        /// <changed>2010-04-16</changed>
        protected override void Render(HtmlTextWriter writer)
        {
            //Start of Container Div
            writer.AddAttribute("class", this.PickerClass);
            // The same ClientID is passed as the second argument of the client call written below.
            writer.AddAttribute("id", this.ClientID);
            writer.RenderBeginTag(HtmlTextWriterTag.Div);

            writer.AddAttribute("class", "left propertypane");
            writer.RenderBeginTag(HtmlTextWriterTag.Div);
            this.TreePickerControl.RenderControl(writer);
            writer.RenderEndTag();

            // Do not render the contents if is create process
            if (!this.IsCreateTree)
            {
                this.MessageColumn.RenderControl(writer);
                this.CenterColumn.RenderControl(writer);
                this.RightColumn.RenderControl(writer);
            }
            else
            {
                this.CreateColumn.RenderControl(writer);
            }

            this.PickedValue.RenderControl(writer);

            writer.RenderEndTag();
            //End of container div

            string js = string.Format("jQuery('#{0}').FendelorPicker('{1}', '{2}', '{3}', {4}, {5}, '{6}', '{7}', '{8}', '{9}');",
                this.TreePickerControl.ClientID,
                this.ClientID,
                IOHelper.ResolveUrl(SystemDirectories.Umbraco),
                "media",
                this.IsCreateTree.ToString().ToLower(),
                this.SelectStartNode.ToString().ToLower(),
                this.SelectMultipleNodes.ToString().ToLower(),
                this.AllowedExtensions,
                this.AllowedMediaTypes,
                this.DdlMediaTypeClientID,
                FendelorConstants.NOACCESSID);

            // The window load event fires after the whole page, including scripts and images, has
            // loaded. The container and tree markup therefore already exist when the plugin call
            // runs.
            string ijs = "jQuery(window).load(function() { " + js + " });";

            writer.WriteLine("<script type='text/javascript'>" + ijs + "</script>");


        }
        #endregion


        /// <summary>
        /// Saves the persistent values for tree.
        /// </summary>
        /// <changed>2010-04-16</changed>
        private void SavePersistentValuesForTree()
        {
            // Get the FendelorPicker cookie from the context
            HttpCookie cookie = HttpContext.Current.Response.Cookies[FendelorConstants.COOKIENAME];
            // In case there is not a cookie yet or the cookie is empty,
            if ( (cookie == null) && (cookie.Values.Count > 0) )
            {
                // a new cookie with the specific cookie name is created
                cookie = new HttpCookie(FendelorConstants.COOKIENAME);
            }

            // The data type key 1000 matches the NodeKey set in OnPreRender.
            cookie.AddStartNodeIdForDataType(1000, this.StartNodeId);
            HttpContext.Current.Response.Cookies.Add(cookie);

            // The cookie must be added to the response and to the request, so it can be 
            // used right away, before the next postback or anything like that
            if (HttpContext.Current.Request.Cookies[FendelorConstants.COOKIENAME] != null && HttpContext.Current.Request.Cookies[FendelorConstants.COOKIENAME].Values.Count > 0)
            {
                // HttpCookieCollection.Add appends even when the name already exists, and the name
                // indexer returns the first match. The old request cookie is removed first so
                // later reads in this request see the new one.
                HttpContext.Current.Request.Cookies.Remove(FendelorConstants.COOKIENAME);
            }
            HttpContext.Current.Request.Cookies.Add(cookie);
        }
    }
}
