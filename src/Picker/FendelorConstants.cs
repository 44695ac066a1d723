namespace BrideLio
{
    /// <summary>
    /// (no comment)
    /// </summary>
    public static class FendelorConstants
    {
        // This variable is used by both IsImageEx() and IsThumbnail()
        public const string IMAGETYPES = ",jpeg,jpg,gif,bmp,png,tiff,tif,";

        public const string DEFAULTERROR = "An unknown error occurred. This has been logged.";
        /// <summary>
        /// Repeats the DEFAULTERROR text inside a JavaScript alert call, so change both texts
        /// together.
        /// </summary>
        public const string DEFAULTERRORALERT = "alert('An unknown error occurred. This has been logged.');";
        
        /// <summary>
        /// The picker view reads and writes both the request cookie and the response cookie under
        /// this one name.
        /// </summary>
        public const string COOKIENAME = "FendelorPicker";

        /// <summary>
        /// File Manager specific constants
        /// </summary>
        public const string ALLEXTENSIONS = "all"; // All files should be displayed
        /// <summary>
        /// XPath that selects every Folder element below the document root, at any depth.
        /// </summary>
        public const string DEFAULTSTARTNODEXPATH = "/descendant::Folder"; // Start with Root folder
        public const int NOACCESSID = -123456789; // Ridiculous id so it doesn't clash with real node ids. 

        /// <summary>
        /// Media Preview Width when select an media item...image,document,file etc
        /// </summary>
        public const int IMAGEPREVIEWWIDTH_SELECT = 100;

        /// <summary>
        /// Media Preview Height when select an media item...image,document,file etc
        /// </summary>
        public const int IMAGEPREVIEWHEIGHT_SELECT = 100;
    }
}
