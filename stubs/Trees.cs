// Stand-in for Umbraco 4's trees (umbraco.cms.presentation.Trees, umbraco.loadMedia, umbraco.controls.Tree):
// the tree registry holding the host's media tree, the trees' settings, their nodes as JSON, and the
// tree control's settings. The back office's tree UI is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using umbraco.BusinessLogic;
using umbraco.cms.presentation.Trees;
using umbraco.IO;

namespace umbraco.cms.presentation.Trees
{
    public enum TreeDialogModes
    {
        none,
        locallink
    }

    public class TreeDefinition
    {
        public TreeDefinition(Type treeType, ApplicationTree tree, Application app)
        {
            this.TreeType = treeType;
            this.Tree = tree;
            this.App = app;
        }

        public Type TreeType { get; private set; }
        public ApplicationTree Tree { get; private set; }
        public Application App { get; private set; }

        public BaseTree CreateInstance()
        {
            BaseTree tree = (BaseTree)Activator.CreateInstance(this.TreeType);
            tree.TreeAlias = this.Tree.Alias;
            return tree;
        }
    }

    /// <summary>
    /// The registered trees; the host registers its media tree
    /// </summary>
    public class TreeDefinitionCollection : List<TreeDefinition>
    {
        private static readonly TreeDefinitionCollection m_Instance = new TreeDefinitionCollection
        {
            new TreeDefinition(typeof(loadMedia),
                new ApplicationTree(true, true, 0, "media", "media", "Media", "folder.gif", "folder_o.gif", "umbraco", "loadMedia", ""),
                new Application())
        };

        public static TreeDefinitionCollection Instance
        {
            get { return m_Instance; }
        }

        public TreeDefinition FindTree(string alias)
        {
            return this.Find(x => x.Tree.Alias == alias);
        }
    }

    public abstract class BaseTree
    {
        public string TreeAlias { get; set; }
        public bool ShowContextMenu { get; set; }
        public bool IsDialog { get; set; }
        public TreeDialogModes DialogMode { get; set; }
        public string NodeKey { get; set; }
        public string FunctionToCall { get; set; }

        /// <summary>
        /// The node whose children Render adds
        /// </summary>
        public int id { get; set; }

        public virtual int StartNodeID
        {
            get { return -1; }
        }

        public abstract XmlTreeNode RootNode { get; }

        public abstract void Render(ref XmlTree tree);

        /// <summary>
        /// The url that answers a node's children (TreeDataService)
        /// </summary>
        protected string GetTreeServiceUrl(int nodeId)
        {
            return IOHelper.ResolveUrl(SystemDirectories.Umbraco) + "/webservices/TreeDataService.ashx?treeType=" + this.TreeAlias
                + "&nodeKey=" + this.NodeKey + "&id=" + nodeId;
        }
    }

    public class XmlTreeNode
    {
        public string NodeID { get; set; }
        public string Text { get; set; }
        public string Source { get; set; }
    }

    public class XmlTree
    {
        private readonly List<XmlTreeNode> m_Nodes = new List<XmlTreeNode>();

        public void Add(XmlTreeNode node)
        {
            m_Nodes.Add(node);
        }

        /// <summary>
        /// The nodes as a JSON array
        /// </summary>
        public override string ToString()
        {
            return "[" + string.Join(",", m_Nodes.Select(x => string.Format("{{\"id\":\"{0}\",\"text\":\"{1}\",\"source\":\"{2}\"}}",
                HttpUtility.JavaScriptStringEncode(x.NodeID), HttpUtility.JavaScriptStringEncode(x.Text), HttpUtility.JavaScriptStringEncode(x.Source)))) + "]";
        }
    }
}

namespace umbraco
{
    /// <summary>
    /// The host's media tree: rooted at StartNodeID, the children of a node from the media data
    /// </summary>
    public class loadMedia : BaseTree
    {
        public override XmlTreeNode RootNode
        {
            get { return this.CreateNode(MediaData.Find(this.StartNodeID)); }
        }

        public override void Render(ref XmlTree tree)
        {
            foreach (XElement media in MediaData.Children(MediaData.Find(this.id)))
            {
                tree.Add(this.CreateNode(media));
            }
        }

        private XmlTreeNode CreateNode(XElement media)
        {
            int nodeId = (int)media.Attribute("id");
            return new XmlTreeNode
            {
                NodeID = nodeId.ToString(),
                Text = (string)media.Attribute("nodeName"),
                Source = MediaData.Children(media).Any() ? this.GetTreeServiceUrl(nodeId) : string.Empty
            };
        }
    }
}

namespace umbraco.controls.Tree
{
    /// <summary>
    /// The host's tree control: its settings, and the JSON of its app's trees
    /// </summary>
    public class TreeControl : WebControl
    {
        public bool ShowContextMenu { get; set; }
        public bool IsDialog { get; set; }
        public TreeDialogModes DialogMode { get; set; }
        public string App { get; set; }
        public string TreeType { get; set; }
        public string NodeKey { get; set; }
        public string FunctionToCall { get; set; }
        public int StartNodeID { get; set; }

        /// <summary>
        /// The root nodes of the app's trees as JSON
        /// </summary>
        public string GetJSONInitNode()
        {
            XmlTree tree = new XmlTree();
            foreach (TreeDefinition definition in TreeDefinitionCollection.Instance.Where(x => x.Tree.ApplicationAlias == this.App))
            {
                BaseTree instance = definition.CreateInstance();
                instance.NodeKey = this.NodeKey;
                tree.Add(instance.RootNode);
            }
            return tree.ToString();
        }

        /// <summary>
        /// The script that makes the app current in the client
        /// </summary>
        public string JSCurrApp
        {
            get { return "var currentApp = '" + this.App + "';"; }
        }
    }
}
