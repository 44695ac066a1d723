using System.Web.UI;
using BrideLio.Shared;
using ClientDependency.Core;

[assembly: WebResource(BrideLio.Picker.FendelorPickerExtensions.PICKERSCRIPT, "application/x-javascript")]
[assembly: WebResource(BrideLio.Picker.FendelorPickerExtensions.PICKERSTYLE, "text/css")]

namespace BrideLio.Picker
{
    public static class FendelorPickerExtensions
    {
        public const string PICKERSCRIPT = "BrideLio.Picker.FendelorPicker.js";
        public const string PICKERSTYLE = "BrideLio.Picker.FendelorPicker.css";

        /// <summary>
        /// Adds the picker's script and stylesheet, embedded in this assembly, to the page
        /// </summary>
        /// <param name="ctl">The picker</param>
        public static void AddAllDAMPClientDependencies(this Control ctl)
        {
            ctl.AddResourceToClientDependency(PICKERSCRIPT, ClientDependencyType.Javascript);
            ctl.AddResourceToClientDependency(PICKERSTYLE, ClientDependencyType.Css);
        }
    }
}
