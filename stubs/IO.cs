// Stand-in for Umbraco 4's umbraco.IO: paths resolved against the web application, or against the
// program's folder outside one.
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;

namespace umbraco.IO
{
    public static class SystemDirectories
    {
        public const string Umbraco = "~/umbraco";
        public const string Root = "~";
    }

    public static class IOHelper
    {
        /// <summary>
        /// The url of an application path ("~/...")
        /// </summary>
        public static string ResolveUrl(string virtualPath)
        {
            return HostingEnvironment.IsHosted ? VirtualPathUtility.ToAbsolute(virtualPath) : virtualPath.TrimStart('~');
        }

        /// <summary>
        /// The file of an application path ("~/...")
        /// </summary>
        public static string MapPath(string path)
        {
            string root = HostingEnvironment.IsHosted ? HostingEnvironment.ApplicationPhysicalPath : AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(root, path.TrimStart('~', '/').Replace('/', Path.DirectorySeparatorChar));
        }
    }
}
