// Stand-in for Umbraco 4's back office sign-in (umbraco.BasePages) and application registry
// (umbraco.BusinessLogic). Sign-in is not rebuilt: a non-empty "UserContext" cookie is a logged-in user.
using System.Web;

namespace umbraco.BasePages
{
    public class BasePage
    {
        /// <summary>
        /// The user context id of the request's "UserContext" cookie
        /// </summary>
        public static string umbracoUserContextID
        {
            get
            {
                HttpCookie cookie = HttpContext.Current.Request.Cookies["UserContext"];
                return cookie == null ? string.Empty : cookie.Value;
            }
        }

        public static bool ValidateUserContextID(string currentUmbracoUserContextID)
        {
            return !string.IsNullOrEmpty(currentUmbracoUserContextID);
        }
    }
}

namespace umbraco.BusinessLogic
{
    public class Application
    {
    }

    public class ApplicationTree
    {
        public ApplicationTree(bool silent, bool initialize, int sortOrder, string applicationAlias, string alias, string title,
            string iconClosed, string iconOpened, string assemblyName, string type, string action)
        {
            this.ApplicationAlias = applicationAlias;
            this.Alias = alias;
            this.Title = title;
            this.IconClosed = iconClosed;
            this.IconOpened = iconOpened;
            this.Action = action;
        }

        public string ApplicationAlias { get; private set; }
        public string Alias { get; private set; }
        public string Title { get; private set; }
        public string IconClosed { get; private set; }
        public string IconOpened { get; private set; }
        public string Action { get; private set; }
    }
}
