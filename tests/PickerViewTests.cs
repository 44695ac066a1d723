/*
 * Renders real ASP.NET pages holding FendelorPickerView in a separate web application domain,
 * whose folder is built from this program's assemblies, TestSite's data and two generated pages.
 * The pages differ only in IsCreateTree. Host runs inside that domain and returns each response's
 * Set-Cookie values followed by its body, so the tests can check the picker cookie, the column
 * markup and the start scripts.
 */
using System;
using System.IO;
using System.Web;
using System.Web.Hosting;
using Xunit;

namespace BrideLio.Tests
{
    /// <summary>
    /// Renders pages that hold FendelorPickerView in an ASP.NET application domain
    /// </summary>
    public class Host : MarshalByRefObject
    {
        /// <summary>
        /// SimpleWorkerRequest writes only the body to the output, so the Set-Cookie headers are
        /// captured separately.
        /// </summary>
        private class Request : SimpleWorkerRequest
        {
            public string Cookies = string.Empty;

            public Request(string page, TextWriter output) : base(page, string.Empty, output)
            {
            }

            public override void SendKnownResponseHeader(int index, string value)
            {
                // Every other known header is dropped; each cookie is stored on its own line.
                if (index == HeaderSetCookie)
                {
                    this.Cookies += value + "\n";
                }
            }
        }

        public string Render(string page)
        {
            StringWriter output = new StringWriter();
            Request request = new Request(page, output);
            HttpRuntime.ProcessRequest(request);
            // Cookies come first, so a test can find the picker's cookie as plain text in the same
            // string as the page.
            return request.Cookies + output;
        }
    }

    public class PickerViewTests
    {
        /// <summary>
        /// Building the site and its application domain is slow, so it happens once for this class
        /// and every test reuses the host.
        /// </summary>
        private static readonly Host m_Host = CreateHost();

        private static Host CreateHost()
        {
            string site = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "site");
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            // The new domain loads its assemblies from the site's bin folder, BrideLio among them,
            // which the pages register; the copy overwrites any earlier run's files.
            foreach (string assembly in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                File.Copy(assembly, Path.Combine(site, "bin", Path.GetFileName(assembly)), true);
            }
            TestSite.Create(site);
            foreach (string mode in new[] { "false", "true" })
            {
                File.WriteAllText(Path.Combine(site, "Create" + mode + ".aspx"),
                    "<%@ Page Language=\"C#\" %><%@ Register Assembly=\"BrideLio\" Namespace=\"BrideLio.Picker\" TagPrefix=\"fp\" %>" +
                    "<html><head runat=\"server\"></head><body><form runat=\"server\"><fp:FendelorPickerView ID=\"Picker\" runat=\"server\" " +
                    "StartNodeId=\"1050\" AllowedExtensions=\"jpg,pdf\" AllowedMediaTypes=\"1032,1033\" DdlMediaTypeClientID=\"MediaType\" IsCreateTree=\"" + mode + "\" />" +
                    "</form></body></html>");
            }
            // The Host type runs inside the new domain; because it derives from
            // MarshalByRefObject, this domain gets a proxy, and Render executes over there.
            return (Host)ApplicationHost.CreateApplicationHost(typeof(Host), "/", site);
        }

        [Fact]
        public void SelectModeRendersTreeColumnsAndStartScript()
        {
            string page = m_Host.Render("Createfalse.aspx");

            // StartNodeId 1050 is saved in the picker cookie under STARTNODE_1000, and the tree's
            // nodeKey is 1000, which is how FendelorMediaTree reads it back.
            Assert.Contains("FendelorPicker=STARTNODE_1000=1050", page);
            Assert.Contains("<div id=\"Picker_TreePicker\" style=\"height:318px;\">", page);
            Assert.Contains("jQuery('#Picker_TreePicker').UmbracoTree('/umbraco/plugins/FendelorAdvancedMediaPicker/FendelorService.asmx/GetInitBrideLioData', "
                + "{\"app\":\"media\",\"treeType\":\"FendelorMediaTree\",\"showContextMenu\":false,\"isDialog\":true,\"dialogMode\":\"locallink\",\"functionToCall\":null,\"nodeKey\":\"1000\"});", page);
            // The messages list the extensions, and the type ids 1032 and 1033 by their text.
            Assert.Contains("Allowed extensions: jpg | pdf<br/>Allowed Media Types: Image | File", page);
            Assert.Contains("id=\"Picker_CenterColumn\" class=\"center propertypane\"", page);
            Assert.Contains("id=\"Picker_RightColumn\" class=\"right propertypane\"", page);
            Assert.Contains("type=\"hidden\" id=\"Picker_PickedValue\" name=\"Picker$PickedValue\"", page);
            Assert.Contains("jQuery(window).load(function() { jQuery('#Picker_TreePicker').FendelorPicker('Picker', '/umbraco', 'media', false, false, 'false', 'jpg,pdf', '1032,1033', 'MediaType'); });", page);
            // The embedded script and stylesheet are requested through WebResource.axd.
            Assert.Contains("WebResource.axd", page);
            Assert.DoesNotContain("CreateColumn", page);
        }

        [Fact]
        public void CreateModeRendersCreateColumnInsteadOfTheOthers()
        {
            string page = m_Host.Render("Createtrue.aspx");

            // In create mode the picker shows a create column in place of the center and message
            // columns, and the start script's fourth argument is true.
            Assert.Contains("id=\"Picker_CreateColumn\" class=\"create propertypane\"", page);
            Assert.Contains(".FendelorPicker('Picker', '/umbraco', 'media', true,", page);
            Assert.DoesNotContain("CenterColumn", page);
            Assert.DoesNotContain("MessageColumn", page);
        }
    }
}
