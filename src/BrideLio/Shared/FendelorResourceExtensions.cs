using System.Web.UI;
using ClientDependency.Core;

namespace BrideLio.Shared
{
    public static class FendelorResourceExtensions
    {
        /// <summary>
        /// Adds a named resource to client dependency framework
        /// </summary>
        /// <param name="ctl"></param>
        /// <param name="resourceName">Resource name that is registered as an embedded resource</param>
        /// <param name="type">Type of resource</param>
        public static void AddResourceToClientDependency(this Control ctl, string resourceName, ClientDependencyType type)
        {
            // The URL resolves against the control's runtime type, so the resource must be
            // embedded in that type's assembly.
            var url = ctl.Page.ClientScript.GetWebResourceUrl(ctl.GetType(), resourceName);
            // Only Css and Javascript are handled; any other type adds nothing.
            switch (type)
            {
                case ClientDependencyType.Css:
                    ctl.Page.Header.Controls.Add(new LiteralControl("<link type='text/css' rel='stylesheet' href='" + url + "' />"));
                    break;
                case ClientDependencyType.Javascript:
                    // Registration uses this class's type, not the control's type used for the URL
                    // above.
                    ctl.Page.ClientScript.RegisterClientScriptResource(typeof(FendelorResourceExtensions), resourceName);
                    break;
            }

        }
    }
}
