/*
 * Calls the picker's web service as a back office client would, with a fake HttpContext that
 * TestSite sets for each test, and checks the JSON tree roots, picker items, create checks and
 * editor data it returns. The start node comes from the picker cookie through
 * FendelorMediaTree.StartNodeID, keyed by the tree's nodeKey, and every call needs the UserContext
 * cookie of a signed-in user.
 */
using System;
using System.Collections.Generic;
using BrideLio.Picker;
using BrideLio.Shared.Tree;
using umbraco.cms.presentation.Trees;
using Xunit;

namespace BrideLio.Tests
{
    public class FendelorServiceTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own service and the
        /// constructor's fresh request.
        /// </summary>
        private readonly FendelorService m_Service = new FendelorService();

        static FendelorServiceTests()
        {
            // The picker registers FendelorMediaTree when it is first used
            new FendelorPickerView();
        }

        /// <summary>
        /// Each call comes from a signed-in user unless the test sets another request
        /// </summary>
        public FendelorServiceTests()
        {
            // No start node is given here, so the request carries no picker cookie until a test
            // sets one.
            TestSite.SetRequest(true);
        }

        private static string GetInitNodes(string treeType, string nodeKey)
        {
            // Asks for the media app with no context menu, as a dialog in locallink mode and
            // without a function to call. The app and the script that makes it current are echoed
            // back, and only the tree JSON varies between tests.
            Dictionary<string, string> data = new FendelorService().GetInitBrideLioData("media", treeType, false, true, TreeDialogModes.locallink, null, nodeKey);
            Assert.Equal("media", data["app"]);
            Assert.Equal("var currentApp = 'media';", data["js"]);
            return data["json"];
        }

        [Fact]
        public void GetInitBrideLioDataRootsTheTreeAtTheCookiesStartNode()
        {
            TestSite.SetRequest(true, 1050);

            // The cookie's STARTNODE_1000=1050 roots the tree at Photos (1050). That node has
            // children, so its source is a TreeDataService url carrying the tree alias and the
            // nodeKey.
            Assert.Equal("[{\"id\":\"1050\",\"text\":\"Photos\",\"source\":\"/umbraco/webservices/TreeDataService.ashx?treeType=FendelorMediaTree&nodeKey=1000&id=1050\"}]",
                GetInitNodes("FendelorMediaTree", "1000"));
        }

        [Fact]
        public void GetInitBrideLioDataGivesTheWholeLibraryWithoutAStartNodeAndTheAppsTreesWithoutATreeType()
        {
            TestSite.SetRequest(true, 1050);
            // The cookie has no entry for nodeKey 2000, so the tree falls back to the whole
            // library, -1.
            Assert.StartsWith("[{\"id\":\"-1\",\"text\":\"Media\",", GetInitNodes("FendelorMediaTree", "2000"));

            TestSite.SetRequest(true);
            Assert.StartsWith("[{\"id\":\"-1\",\"text\":\"Media\",", GetInitNodes("FendelorMediaTree", "1000"));

            // With no tree type, every tree of the media app is given, each rooted at -1: first
            // the host's "media" tree, then FendelorMediaTree, in the order they were registered.
            Assert.Matches("^\\[{\"id\":\"-1\",\"text\":\"Media\",.*treeType=media.*},{\"id\":\"-1\",.*treeType=FendelorMediaTree.*}\\]$", GetInitNodes(null, null));
        }

        [Fact]
        public void ServiceIsRefusedWithoutUser()
        {
            // Without the UserContext cookie the user context id is empty and fails validation, so
            // each service method throws.
            TestSite.SetRequest(false, 1050);

            Exception error = Assert.Throws<Exception>(() => GetInitNodes("FendelorMediaTree", "1000"));
            Assert.Contains("Client authorization failed", error.Message);
            Assert.Throws<Exception>(() => m_Service.GetPickerData(1050, "jpg", ""));
            Assert.Throws<Exception>(() => m_Service.CheckCreateData(1051, 1031));
            Assert.Throws<Exception>(() => m_Service.GetEditorData(1051, "", "", 80, 80));
        }

        [Fact]
        public void GetPickerDataListsAllowedItemsWithIconsAndImageTags()
        {
            // Only media of type 1032 with a jpg or pdf extension qualifies, with the case and
            // spaces in "JPG, pdf" ignored. Under 1050 that leaves Beach: Logo is a png, and
            // Report is a File.
            List<Dictionary<string, object>> items = (List<Dictionary<string, object>>)m_Service.GetPickerData(1050, "JPG, pdf", "1032")["mediaItems"];

            Dictionary<string, object> item = Assert.Single(items);
            Assert.Equal(1051, item["mediaId"]);
            Assert.Equal("Beach", item["mediaName"]);
            Assert.Equal("/media/1051/beach_thumb.jpg", item["mediaIcon"]);
            Assert.Equal("/media/1051/beach.jpg", item["mediaLink"]);
            // The 400x200 thumbnail fits 100x100 as 100x50; the tag gets the mediaItem class and
            // an empty id and style.
            Assert.Equal("<img src=\"/media/1051/beach_thumb.jpg\" width=\"100\" height=\"50\" border=\"0\" class=\"mediaItem\" id=\"\" style=\"\" nodeId=\"1051\">", item["mediaImageTag"]);

            items = (List<Dictionary<string, object>>)m_Service.GetPickerData(1050, "jpg,pdf", "")["mediaItems"];
            // With no type filter, Beach and Report qualify, in document order. The pdf has no
            // image, so it gets the Pdf icon in a 32x32 tag.
            Assert.Equal(new object[] { 1051, 1052 }, items.ConvertAll(x => x["mediaId"]));
            Assert.Equal("/umbraco/plugins/FendelorAdvancedMediaPicker/Pdf_icon.gif", items[1]["mediaIcon"]);
            Assert.Contains("width=\"32\" height=\"32\"", (string)items[1]["mediaImageTag"]);

            // For -1 the result holds no entries at all, not even an empty mediaItems list.
            Assert.Empty(m_Service.GetPickerData(-1, "jpg", ""));
        }

        /// <summary>
        /// Photos (1050) is a Folder, which allows Image (1032), and the library root -1 also gives
        /// no message. Beach (1051) is an Image, which allows no child types, so a Folder is
        /// refused with a message naming both type texts.
        /// </summary>
        [Theory]
        [InlineData(1050, 1032, "")]
        [InlineData(-1, 1032, "")]
        [InlineData(1051, 1031, "- The selected parent is of Media Type \"Image\" and does not allow the Media Type \"Folder\".")]
        public void CheckCreateDataTellsWhetherTheTypeIsAllowedUnderTheNode(int nodeId, int mediaTypeId, string message)
        {
            Assert.Equal(message, m_Service.CheckCreateData(nodeId, mediaTypeId)["message"]);
        }

        /// <summary>
        /// The box is 80x80. The Tall crop, 100x400, scales by 0.2 to 20x80. A crop name the node
        /// lacks gives Square, the first crop in the node's list, which at 50x50 already fits. With
        /// no crop alias there is no crop, and the 400x200 thumbnail becomes 80x40.
        /// </summary>
        [Theory]
        [InlineData("imageCropper", "Tall", "/media/1051/beach_Tall.jpg", "width=\"20\" height=\"80\"")]
        [InlineData("imageCropper", "Missing", "/media/1051/beach_Square.jpg", "width=\"50\" height=\"50\"")]
        [InlineData("", "Tall", null, "src=\"/media/1051/beach_thumb.jpg\" width=\"80\" height=\"40\"")]
        public void GetEditorDataGivesTheMediaWithItsCrop(string cropPropertyAlias, string cropName, string crop, string imageTag)
        {
            Dictionary<string, string> data = m_Service.GetEditorData(1051, cropPropertyAlias, cropName, 80, 80);

            Assert.Equal("Beach", data["mediaName"]);
            Assert.Equal("/media/1051/beach.jpg", data["mediaLink"]);
            Assert.Equal("/media/1051/beach_thumb.jpg", data["mediaIcon"]);
            Assert.Equal("Image", data["mediaType"]);
            Assert.Equal(crop, data["mediaCrop"]);
            Assert.Contains(imageTag, data["mediaImageTag"]);
        }
    }
}
