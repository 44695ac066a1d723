/*
 * Holds the media library and image files that the tests read. The static constructor writes them
 * into the program folder, which IOHelper.MapPath uses outside a web application, and
 * PickerViewTests writes them again into its site folder. Media hands out independent copies of
 * single media elements. SetRequest replaces HttpContext.Current with a request carrying the
 * sign-in and picker cookies that the service and the tree read.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using System.Xml.Linq;

namespace BrideLio.Tests
{
    /// <summary>
    /// The media data and images that the tests read, written under a site folder
    /// </summary>
    public static class TestSite
    {
        /// <summary>
        /// Three media types, where only Folder allows children: the Photos folder (1050) holds an
        /// Image with two crops, a pdf File and a png Image, and folder 1060 is empty. The ids,
        /// names and type links here are what the tests assert against.
        /// </summary>
        public const string MEDIAXML = @"<media id='-1' nodeName='Media'>
  <mediaType id='1031' alias='Folder' text='Folder' allowed='1031,1032,1033' />
  <mediaType id='1032' alias='Image' text='Image' allowed='' />
  <mediaType id='1033' alias='File' text='File' allowed='' />
  <Folder id='1050' nodeName='Photos' nodeTypeAlias='Folder' nodeType='1031' version='v1' updateDate='2010-04-16T10:00:00' path='-1,1050'>
    <Image id='1051' nodeName='Beach' nodeTypeAlias='Image' nodeType='1032' version='v2' updateDate='2010-04-16T11:00:00' path='-1,1050,1051'>
      <umbracoFile>/media/1051/beach.jpg</umbracoFile>
      <imageCropper><crops><crop name='Square' url='/media/1051/beach_Square.jpg' /><crop name='Tall' url='/media/1051/beach_Tall.jpg' /></crops></imageCropper>
    </Image>
    <File id='1052' nodeName='Report' nodeTypeAlias='File' nodeType='1033' version='v3' updateDate='2010-04-16T12:00:00' path='-1,1050,1052'>
      <umbracoFile>/media/1052/report.pdf</umbracoFile>
    </File>
    <Image id='1053' nodeName='Logo' nodeTypeAlias='Image' nodeType='1032' version='v4' updateDate='2010-04-16T13:00:00' path='-1,1050,1053'>
      <umbracoFile>/media/1053/logo.png</umbracoFile>
    </Image>
  </Folder>
  <Folder id='1060' nodeName='Empty' nodeTypeAlias='Folder' nodeType='1031' version='v5' updateDate='2010-04-16T14:00:00' path='-1,1060' />
</media>";

        static TestSite()
        {
            Create(AppDomain.CurrentDomain.BaseDirectory);
        }

        /// <summary>
        /// The media element of an id, as GetMedia gives it
        /// </summary>
        public static XElement Media(int id)
        {
            // The data is parsed again on each call, so callers can change the element they get
            // without affecting later calls. Descendants skips the root, so -1 or an unknown id
            // throws from First.
            return XDocument.Parse(MEDIAXML).Descendants().Where(x => (string)x.Attribute("id") == id.ToString()).First();
        }

        /// <summary>
        /// Writes App_Data/media.xml and the images (thumbnails and crops) under the root
        /// </summary>
        public static void Create(string root)
        {
            Directory.CreateDirectory(Path.Combine(root, "App_Data"));
            File.WriteAllText(Path.Combine(root, "App_Data", "media.xml"), MEDIAXML);
            // The tests' expected tag sizes come from these pixel sizes: a 2:1 thumbnail, a square
            // crop and a 1:4 tall crop.
            CreateImage(root, "/media/1051/beach_thumb.jpg", 400, 200);
            CreateImage(root, "/media/1051/beach_Square.jpg", 50, 50);
            CreateImage(root, "/media/1051/beach_Tall.jpg", 100, 400);
            CreateImage(root, "/media/1053/logo_thumb.jpg", 80, 40);
        }

        private static void CreateImage(string root, string path, int width, int height)
        {
            // The path starts with '/', and Path.Combine would drop the root for a rooted second
            // part, so the two are joined as strings.
            string file = root + path;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (Bitmap image = new Bitmap(width, height))
            {
                image.Save(file);
            }
        }

        /// <summary>
        /// Sets a current request, with a signed-in user's cookie and the picker's cookie holding the start node
        /// </summary>
        public static void SetRequest(bool loggedIn, int startNodeId = 0)
        {
            // Media.Save only has to produce a file with the right width and height, since that is
            // all ShowImage reads.
            HttpContext.Current = null;
            HttpRequest request = new HttpRequest(string.Empty, "http://localhost/", string.Empty);
            if (loggedIn)
            {
                // A non-empty UserContext value is enough for BasePage.ValidateUserContextID to
                // accept the request.
                request.Cookies.Add(new HttpCookie("UserContext", "editor"));
            }
            // A start node of 0 means no picker cookie at all.
            if (startNodeId != 0)
            {
                HttpCookie picker = new HttpCookie(FendelorConstants.COOKIENAME);
                // FendelorMediaTree reads this entry when its NodeKey is 1000, as
                // FendelorServiceTests shows.
                picker["STARTNODE_1000"] = startNodeId.ToString();
                request.Cookies.Add(picker);
            }
            // The response writes to a StringWriter that is never read.
            HttpContext.Current = new HttpContext(request, new HttpResponse(new StringWriter()));
        }
    }
}
