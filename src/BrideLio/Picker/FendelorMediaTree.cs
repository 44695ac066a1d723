using System.Web;
using umbraco;

namespace BrideLio.Picker
{
    /// <summary>
    /// The media tree of the picker, registered as "FendelorMediaTree"
    /// </summary>
    public class FendelorMediaTree : loadMedia
    {
        /// <summary>
        /// Gets the start node id that the picker saved in the FendelorPicker cookie for this NodeKey;
        /// the whole library (-1) without one.
        /// </summary>
        public override int StartNodeID
        {
            get
            {
                HttpCookie cookie = HttpContext.Current.Request.Cookies[FendelorConstants.COOKIENAME];
                int dataTypeId;
                if (cookie == null || !int.TryParse(this.NodeKey, out dataTypeId))
                {
                    return -1;
                }
                return cookie.GetStartNodeIdForDataType(dataTypeId);
            }
        }
    }
}
