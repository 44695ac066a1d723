// Stand-in for Umbraco 4's tree data service (umbraco/webservices/TreeDataService.ashx): answers the children of
// a tree node, for the source urls that the trees give their nodes, as XmlTree's JSON.
using System.Web;
using umbraco.cms.presentation.Trees;

namespace umbraco.presentation.webservices
{
    public class TreeDataService : IHttpHandler
    {
        public bool IsReusable
        {
            get { return true; }
        }

        /// <summary>
        /// Creates the tree by its type with the url's settings and writes the children of the url's node
        /// </summary>
        public void ProcessRequest(HttpContext context)
        {
            BaseTree tree = TreeDefinitionCollection.Instance.FindTree(context.Request.QueryString["treeType"]).CreateInstance();
            tree.NodeKey = context.Request.QueryString["nodeKey"];
            tree.id = int.Parse(context.Request.QueryString["id"]);

            XmlTree xmlTree = new XmlTree();
            tree.Render(ref xmlTree);
            context.Response.ContentType = "application/json";
            context.Response.Write(xmlTree.ToString());
        }
    }
}
