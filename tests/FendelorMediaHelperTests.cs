/*
 * Tests the media helper's readers, icons, allowed-type and allowed-extension rules, messages and
 * image tags. The media elements come either from TestSite's media data or from Media, which
 * builds one inline from a type alias and a file element. The static constructor makes TestSite
 * write its files first, because ShowImage reads the image files' own sizes to work out each tag's
 * width and height.
 */
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Xunit;

namespace BrideLio.Tests
{
    public class FendelorMediaHelperTests
    {
        /// <summary>
        /// The test site's images are written before ShowImage reads them, even when no other test has used the site yet
        /// </summary>
        static FendelorMediaHelperTests()
        {
            // RunClassConstructor runs TestSite's static constructor at most once per application
            // domain, so this call does nothing more when another test class has already run it.
            RuntimeHelpers.RunClassConstructor(typeof(TestSite).TypeHandle);
        }

        private static XElement Media(string alias, string file)
        {
            // Builds an element whose name and nodeTypeAlias are both the alias, with the file
            // markup as its content; for example Media("File",
            // "<umbracoFile>/media/1/a.pdf</umbracoFile>") gives a File element holding that
            // umbracoFile, and an empty file gives an element with no children.
            return XElement.Parse("<" + alias + " nodeTypeAlias='" + alias + "'>" + file + "</" + alias + ">");
        }

        [Fact]
        public void ReadsTheMediaNode()
        {
            XElement beach = TestSite.Media(1051);

            // Media 1051 in TestSite's data is the Image "Beach", whose umbracoFile is
            // /media/1051/beach.jpg.
            Assert.Equal(1051, FendelorMediaHelper.GetMediaId(beach));
            Assert.Equal("Beach", FendelorMediaHelper.GetMediaName(beach));
            Assert.Equal("Image", FendelorMediaHelper.GetMediaType(beach));
            Assert.Equal("/media/1051/beach.jpg", FendelorMediaHelper.GetMediaLink(beach));
            Assert.Equal("B612646FCEE22BF9E34738F27AFE8105", FendelorMediaHelper.GetMediaMd5Sum(beach));
            // Folder 1050 has no umbracoFile of its own, only inside its child media, and the
            // expected "#" shows the link is not taken from descendants.
            Assert.Equal("#", FendelorMediaHelper.GetMediaLink(TestSite.Media(1050)));
            // An element with no id attribute gives -1.
            Assert.Equal(-1, FendelorMediaHelper.GetMediaId(new XElement("Folder")));
        }

        /// <summary>
        /// The alias decides first: Folder gives the folder icon, and uTubeVideo gives Video even
        /// for a .doc file. For File, the extension decides, in any case (DOCX gives Doc), read
        /// from umbracoFile, fileName or file; no file or an unknown extension falls back to File.
        /// </summary>
        [Theory]
        [InlineData("Folder", "", "Folder")]
        [InlineData("uTubeVideo", "<umbracoFile>/media/1/a.doc</umbracoFile>", "Video")]
        [InlineData("File", "", "File")]
        [InlineData("File", "<umbracoFile>/media/1/a.DOCX</umbracoFile>", "Doc")]
        [InlineData("File", "<umbracoFile>/media/1/a.csv</umbracoFile>", "Excel")]
        [InlineData("File", "<umbracoFile>/media/1/a.pps</umbracoFile>", "Power")]
        [InlineData("File", "<umbracoFile>/media/1/a.pdf</umbracoFile>", "Pdf")]
        [InlineData("File", "<umbracoFile>/media/1/a.txt</umbracoFile>", "Text")]
        [InlineData("File", "<umbracoFile>/media/1/a.mp3</umbracoFile>", "Audio")]
        [InlineData("File", "<fileName>/media/1/a.avi</fileName>", "Video")]
        [InlineData("File", "<file>/media/1/a.zip</file>", "Zip")]
        [InlineData("File", "<umbracoFile>/media/1/a.xyz</umbracoFile>", "File")]
        public void GetMediaIconByKind(string alias, string file, string icon)
        {
            Assert.Equal("/umbraco/plugins/FendelorAdvancedMediaPicker/" + icon + "_icon.gif", FendelorMediaHelper.GetMediaIcon(Media(alias, file)));
        }

        [Fact]
        public void GetMediaIconOfAnImageIsItsThumbnail()
        {
            // Only the last extension is replaced, so "a.b.PNG" keeps "a.b", and the thumbnail
            // always ends in _thumb.jpg.
            Assert.Equal("/media/1/a.b_thumb.jpg", FendelorMediaHelper.GetMediaIcon(Media("Image", "<umbracoFile>/media/1/a.b.PNG</umbracoFile>")));
        }

        /// <summary>
        /// An empty list or "all" allows any media, even one without a file. Extensions match in
        /// any case (PNG against png), empty entries of ",pdf," match nothing, and a real list
        /// rejects media that has no file.
        /// </summary>
        [Theory]
        [InlineData("", "", true)]
        [InlineData("all", "", true)]
        [InlineData("jpg,png", "<umbracoFile>/media/1/a.PNG</umbracoFile>", true)]
        [InlineData(",pdf,", "<umbracoFile>/media/1/a.jpg</umbracoFile>", false)]
        [InlineData("jpg", "", false)]
        public void HasAllowedExtension(string allowedExtensions, string file, bool allowed)
        {
            Assert.Equal(allowed, FendelorMediaHelper.HasAllowedExtension(Media("Image", file), allowedExtensions));
        }

        [Theory]
        [InlineData("", true)]
        [InlineData("1033,1032", true)]
        [InlineData(",1031,1033,", false)]
        public void HasAllowedMediaType(string allowedMediaTypes, bool allowed)
        {
            // Media 1051 has nodeType 1032, so the type is allowed when the list is empty or holds
            // 1032.
            Assert.Equal(allowed, FendelorMediaHelper.HasAllowedMediaType(TestSite.Media(1051), allowedMediaTypes));
        }

        [Fact]
        public void FoldersAndAllowedChildTypesComeFromTheMediaType()
        {
            // Folder 1060 has no children, yet it counts as a folder, so the test is by media
            // type, not by contents; 1050's type Folder allows 1031,1032,1033, while Image allows
            // none.
            Assert.True(FendelorMediaHelper.IsFolder(TestSite.Media(1060)));
            Assert.False(FendelorMediaHelper.IsFolder(TestSite.Media(1051)));
            Assert.True(FendelorMediaHelper.IsChildMediaTypeAllowed(TestSite.Media(1050), 1032));
            Assert.False(FendelorMediaHelper.IsChildMediaTypeAllowed(TestSite.Media(1051), 1032));
        }

        [Fact]
        public void AllowedMessages()
        {
            // Blank input gives "all"; entries are trimmed, empty ones dropped and the rest joined
            // with " | ". Media type ids are shown by their type's text.
            Assert.Equal("all", FendelorMediaHelper.GetAllowedMessageExtensions(" "));
            Assert.Equal("jpg | png", FendelorMediaHelper.GetAllowedMessageExtensions(", jpg, png,"));
            Assert.Equal("all", FendelorMediaHelper.GetAllowedMessageMediaTypes(null));
            Assert.Equal("Folder | File", FendelorMediaHelper.GetAllowedMessageMediaTypes(",1031,1033,"));
            Assert.Equal("You can only select a folder.", FendelorMediaHelper.GetAllowedMessageFolder());
            Assert.Equal("You cannot create a media of the type Folder under a type of Image.  Please select another Media Type or Location.",
                FendelorMediaHelper.GetAllowedMessageStructure(TestSite.Media(1051), 1031));
        }

        /// <summary>
        /// Images shrink to fit the box with their ratio kept: the 400x200 thumbnail in 100x100
        /// scales by 0.25 to 100x50, and the 100x400 Tall crop to 25x100. The 50x50 Square crop
        /// stays 50x50 and is not enlarged, and a 0x0 box keeps the natural 400x200.
        /// </summary>
        [Theory]
        [InlineData("/media/1051/beach_thumb.jpg", 100, 100, 100, 50)]
        [InlineData("/media/1051/beach_Tall.jpg", 100, 100, 25, 100)]
        [InlineData("/media/1051/beach_Square.jpg", 100, 100, 50, 50)]
        [InlineData("/media/1051/beach_thumb.jpg", 0, 0, 400, 200)]
        public void ShowImageScalesDownIntoTheBox(string path, int desiredWidth, int desiredHeight, int width, int height)
        {
            Assert.Equal("<img src=\"" + path + "\" width=\"" + width + "\" height=\"" + height + "\" border=\"0\" class=\"c\" id=\"i\" style=\"s\" nodeId=\"7\">",
                FendelorMediaHelper.ShowImage(path, desiredWidth, desiredHeight, "c", "i", "s", "7"));
        }
    }
}
