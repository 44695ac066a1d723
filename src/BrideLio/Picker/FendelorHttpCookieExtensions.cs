/*
 * Stores and reads start node ids per data type as cookie subkeys named "STARTNODE_" plus the data
 * type id.
 */
using System;
using System.Linq;
using System.Web;

namespace BrideLio.Picker
{
    public static class FendelorHttpCookieExtensions
    {
        internal static void AddStartNodeIdForDataType(this HttpCookie c, int id, int startNodeId){
            c["STARTNODE_" + id] = startNodeId.ToString();
        }
        internal static int GetStartNodeIdForDataType(this HttpCookie c, int id)
        {
            // Returns -1 when that subkey is absent; a non-numeric value makes int.Parse throw.
            if (c.Values.Keys.Cast<string>().Where(x => x == "STARTNODE_" + id).Count() > 0)
            {
                return int.Parse(c.Values["STARTNODE_" + id]);
            }
            return -1;
        }
    }

}
