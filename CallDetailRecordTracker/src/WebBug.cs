/*
 * Fetches an XML manifest from a web service, using an MD5 of the machine and user names as an
 * identifier, and turns it into keyed tab, action, share and image entries held in static
 * dictionaries. Initialize must succeed before LoadManifestData, which reads the downloaded
 * document. After that, callers read copies of the dictionaries, fetch images by key and trigger
 * actions by key. Actions launch only http, https or mailto targets through the shell, and share
 * actions count their uses until SendShareCounts reports and resets the totals. Network and parse
 * failures are swallowed and show up only as a false manifest flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Xml;
using System.Text;
using System.Security.Cryptography;

namespace CallDetailRecordTracker
{
    public static class WebBug
    {

        #region Static Variables


        /// <summary>
        /// Set only by GetManifestFile after a document parses. Once it is true, Initialize returns
        /// immediately without downloading again.
        /// </summary>
        private static bool _hasManifest = false;

        /// <summary>
        /// Filled from the callbackurl attribute of the manifest's share element, with any query
        /// string removed. SendShareCounts appends its own query to it.
        /// </summary>
        private static string _shareUrl = string.Empty;
        /// <summary>
        /// The userhash= marker is completed with the hash when Initialize first computes a
        /// non-empty hash.
        /// </summary>
        private static string _urlManifest = "http://www.freetools.example/embedded_in_products/cdr_tracker/getManifest.aspx?userhash=";
        /// <summary>
        /// Lowercase hex MD5 from CreateUserHash. It is empty until Initialize runs, and it is
        /// passed to each manifest entry for that entry's own userhash= substitution.
        /// </summary>
        private static string _hash = string.Empty;

        /// <summary>
        /// Keyed maps filled by LoadManifestData; a later entry with the same key replaces an
        /// earlier one.
        /// </summary>
        private static Dictionary<string, TabInfo> _tabs = new Dictionary<string, TabInfo>();
        private static Dictionary<string, ShareAction> _shareActions = new Dictionary<string, ShareAction>();
        private static Dictionary<string, WebImage> _webImages = new Dictionary<string, WebImage>();
        private static Dictionary<string, WebAction> _webActions = new Dictionary<string, WebAction>();
        /// <summary>
        /// Null until GetManifestFile parses a response. LoadManifestData dereferences it, so it
        /// needs a successful Initialize first.
        /// </summary>
        private static XmlDocument _manifestDocument = null;

        /// <summary>
        /// Lock taken by Initialize, the key lookups and SendShareCounts. The dictionary copies and
        /// LoadManifestData do not take it.
        /// </summary>
        private static object _sync = new object();

        /// <summary>
        /// Set to the current time at the end of each SendShareCounts call.
        /// </summary>
        private static DateTime _lastShareSync = DateTime.MinValue;
        private static TimeSpan _shareSyncThreshold = TimeSpan.FromHours( 12.0 );

        #endregion

        #region Public Interface


        /// <summary>
        /// Downloads the manifest under the lock, so a second caller waiting on the lock finds the
        /// flag set and returns true without fetching again. A false result means the request
        /// failed, returned a status other than OK, or had a body that was not XML. A later call
        /// then retries.
        /// </summary>
        public static bool Initialize()
        {

            lock ( _sync )
            {
                if ( _hasManifest == true )
                {
                    return true;
                }

                // The hash is inserted only while it is empty. Replacing "userhash=" a second time
                // would append the hash again after the first copy.
                if ( _hash == string.Empty )
                {
                    _hash = CreateUserHash();
                    _urlManifest = _urlManifest.Replace( "userhash=", "userhash=" + _hash );
                }

                GetManifestFile();
                return _hasManifest;
            }
        }


        public static bool HasManifest
        {
            get
            {
                return _hasManifest;
            }
        }


        /// <summary>
        /// Returns a new dictionary with the same entries, so callers can add or remove keys
        /// without touching the internal map. The entry objects themselves are shared.
        /// </summary>
        public static Dictionary<string, WebAction> ActionItems
        {
            get
            {
                return new Dictionary<string, WebAction>( _webActions );
            }
        }


        /// <summary>
        /// Returns a copy in the same way as ActionItems, for the tab entries.
        /// </summary>
        public static Dictionary<string, TabInfo> TabItems
        {
            get
            {
                return new Dictionary<string, TabInfo>( _tabs );
            }
        }


        /// <summary>
        /// Returns a copy in the same way as ActionItems, for the share entries.
        /// </summary>
        public static Dictionary<string, ShareAction> ShareItems
        {
            get
            {
                return new Dictionary<string, ShareAction>( _shareActions );
            }
        }


        /// <summary>
        /// Returns null for a key the manifest did not define. Keys use the dictionary's default
        /// comparer, so the match is exact and case-sensitive.
        /// </summary>
        public static WebImage GetImage( string key )
        {
            lock ( _sync )
            {
                if ( _webImages.ContainsKey( key ) == true )
                {
                    return _webImages[ key ];
                }

                return null;
            }
        }


        /// <summary>
        /// Unknown keys are ignored. A known key launches its URL through PerformSystemAction while
        /// the lock is held.
        /// </summary>
        public static void PerformWebAction( string key )
        {
            lock ( _sync )
            {
                if ( _webActions.ContainsKey( key ) == true )
                {
                    _webActions[ key ].PerformAction();
                }
            }
        }


        /// <summary>
        /// Unlike a web action, each call also increments the share's count, which SendShareCounts
        /// later reports.
        /// </summary>
        public static void PerformShareAction( string key )
        {
            lock ( _sync )
            {
                if ( _shareActions.ContainsKey( key ) == true )
                {
                    _shareActions[ key ].PerformAction();
                }
            }
        }


        /// <summary>
        /// Builds one GET request carrying every share's count and resets each count as it is
        /// added, so a use is reported at most once. For shares keyed a and b with counts 2 and 0,
        /// the query ends with "&amp;acount=2&amp;bcount=0".
        /// </summary>
        public static void SendShareCounts()
        {
            lock ( _sync )
            {
                string countQueryArgs = "?ftool=snmp_enabler" + "&userhash=" + _hash;
                foreach ( KeyValuePair<string, ShareAction> share in _shareActions )
                {
                    countQueryArgs += "&" + share.Value.CountString;
                    share.Value.ResetCount();
                }

                string shareRequestUri = _shareUrl + countQueryArgs;

                // The response body is not read; the response is closed only to release the
                // connection.
                HttpWebResponse response = SendWebRequest( shareRequestUri );
                if ( response != null )
                {
                    response.Close();
                }

                _lastShareSync = DateTime.Now;

            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Returns null instead of throwing on any failure, including a bad URL, a network error or
        /// an HTTP error status, which GetResponse raises as a WebException. Each call also sets
        /// the process-wide default proxy to the system proxy. The caller owns a non-null response
        /// and must close it.
        /// </summary>
        private static HttpWebResponse SendWebRequest( string url )
        {
            HttpWebResponse response = null;
            try
            {
                WebRequest.DefaultWebProxy = WebRequest.GetSystemWebProxy();
                HttpWebRequest httpRequest = (HttpWebRequest) WebRequest.Create( url );
                response = (HttpWebResponse) httpRequest.GetResponse();

                return response;
            }
            catch ( Exception )
            {
            }

            return response;
        }


        /// <summary>
        /// Copies the whole response body into memory in reads of up to 1024 bytes and parses it as
        /// XML. _hasManifest becomes true only after Load succeeds, so a malformed body or any
        /// exception leaves the flag unchanged.
        /// </summary>
        private static void GetManifestFile()
        {
            try
            {
                HttpWebResponse response = SendWebRequest( _urlManifest );

                // A null response means SendWebRequest caught an error.
                if ( response == null || response.StatusCode != HttpStatusCode.OK )
                {
                    _hasManifest = false;
                    return;
                }


                using ( MemoryStream ms = new MemoryStream() )
                {
                    using ( Stream stream = response.GetResponseStream() )
                    {
                        byte[] buffer = new byte[ 1024 ];
                        int n = stream.Read( buffer, 0, buffer.Length );
                        while ( n > 0 )
                        {
                            ms.Write( buffer, 0, n );
                            n = stream.Read( buffer, 0, buffer.Length );
                        }
                    }

                    // Rewinds the stream so XmlDocument.Load reads from the first byte written
                    // instead of from the end.
                    ms.Seek( 0, SeekOrigin.Begin );
                    _manifestDocument = new XmlDocument();
                    _manifestDocument.Load( ms );

                    _hasManifest = true;

                }


            }
            catch ( Exception )
            {

            }

        }


        /// <summary>
        /// Public entry point that parses the manifest downloaded by Initialize. Call it only after
        /// Initialize returned true, because it reads _manifestDocument without a null check.
        /// </summary>
        public static void LoadManifestData()
        {
            LoadManifestData( _manifestDocument );
        }

        /// <summary>
        /// Reads four manifest sections by absolute XPath: tabs, action items, share items together
        /// with the share callback URL, and images. Each element becomes an entry whose constructor
        /// receives the user hash. Only entries reporting IsValid are stored, keyed by their own
        /// Key. The maps are added to and never cleared, so a second run keeps keys from the first.
        /// The method runs without the lock.
        /// </summary>
        private static void LoadManifestData( XmlDocument doc )
        {
            XmlNodeList nodeSet = doc.SelectNodes( "/freetool/tabs/tab" );

            TabInfo tabInfo;
            foreach ( XmlNode node in nodeSet )
            {
                // The "as XmlElement" cast yields null for a node that is not an element, and each
                // constructor treats a null element as empty, giving an invalid entry.
                tabInfo = new TabInfo( node as XmlElement, _hash );
                if ( tabInfo.IsValid == true )
                {
                    _tabs[ tabInfo.Key ] = tabInfo;
                }
            }

            nodeSet = doc.SelectNodes( "/freetool/actions/actionitem" );

            WebAction webAction;
            foreach ( XmlNode node in nodeSet )
            {
                webAction = new WebAction( node as XmlElement, _hash );
                if ( webAction.IsValid == true )
                {
                    _webActions[ webAction.Key ] = webAction;
                }
            }

            nodeSet = doc.SelectNodes( "/freetool/share/shareItem" );

            ShareAction shareAction;
            foreach ( XmlNode node in nodeSet )
            {
                shareAction = new ShareAction( node as XmlElement, _hash );
                if ( shareAction != null && shareAction.IsValid == true )
                {
                    _shareActions[ shareAction.Key ] = shareAction;
                }
            }

            XmlNode shareNode = doc.SelectSingleNode( "/freetool/share" );
            if ( shareNode != null && shareNode.Attributes != null )
            {
                foreach ( XmlAttribute attribute in shareNode.Attributes )
                {
                    // The attribute name is matched case-insensitively; if several attributes
                    // match, the last one wins.
                    if ( attribute.Name.ToLowerInvariant() == "callbackurl" )
                    {
                        _shareUrl = attribute.Value.Trim();
                    }
                }

                // Only the part before the first '?' is kept, so "host/path?a=1" becomes
                // "host/path" and SendShareCounts can start its own query.
                string[] urlParts = _shareUrl.Split( '?' );
                if ( urlParts.Length > 0 )
                {
                    _shareUrl = urlParts[ 0 ].Trim();
                }
            }

            nodeSet = doc.SelectNodes( "/freetool/images/image" );

            WebImage webImage;
            foreach ( XmlNode node in nodeSet )
            {
                webImage = new WebImage( node as XmlElement, _hash );
                if ( webImage != null && webImage.IsValid == true )
                {
                    _webImages[ webImage.Key ] = webImage;
                }
            }

        }

        /// <summary>
        /// Launches the target with Process.Start, which hands it to the shell's default handler.
        /// This happens only when the target is non-blank and IsWebOrMailLink accepts it. Launch
        /// errors are swallowed, so a failing launch does not reach the caller.
        /// </summary>
        private static void PerformSystemAction( string action )
        {
            try
            {
                if ( action != null && action.Trim().Length > 0 && IsWebOrMailLink( action ) )
                {
                    Process.Start( action );
                }
            }
            catch ( Exception )
            {
            }

        }

        private static bool IsWebOrMailLink( string action )
        {
            string trimmed = action.Trim();
            if ( trimmed.StartsWith( "mailto:", StringComparison.OrdinalIgnoreCase ) )
            {
                return true;
            }

            Uri uri;
            return Uri.TryCreate( trimmed, UriKind.Absolute, out uri ) &&
                   ( uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps );
        }


        #region Map 'Machine Name' to MD5 hash

        /// <summary>
        /// Joins the machine name, user domain and user name, encodes them as ASCII and hashes them
        /// with MD5. The 16 hash bytes become 32 lowercase hex characters. The same machine and
        /// account always give the same string, which is then placed in the manifest and entry
        /// URLs. ASCII encoding turns each non-ASCII character into '?', so names that differ only
        /// in such characters hash alike.
        /// </summary>
        private static string CreateUserHash()
        {
            string machineUserId = Environment.MachineName + Environment.UserDomainName + Environment.UserName;
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] sourceDataBytes = ascii.GetBytes( machineUserId );

            MD5 hashAlgo = MD5.Create();

            byte[] hash = null;
            // If no MD5 instance is returned, the hash stays null and the method returns an empty
            // string.
            if ( hashAlgo != null )
            {
                hash = hashAlgo.ComputeHash( sourceDataBytes );
                hashAlgo.Clear();
            }

            StringBuilder sb = new StringBuilder( 32 );

            if ( hash != null )
            {
                foreach ( byte element in hash )
                {
                    // The "x2" format writes each byte as two lowercase hex digits with zero
                    // padding, so byte 10 becomes "0a".
                    sb.Append( element.ToString( "x2" ) );
                }
            }

            return sb.ToString().Trim();

        }


        #endregion

        #endregion

        #region Inner Classes (TabInfo, WebAction, Image and ShareAction)


        /// <summary>
        /// Base for manifest entries that show a downloaded picture. Subclasses fill _key and
        /// _imageUrl in their constructors and then call BuildImage. The download outcome is
        /// tracked through bitmap events: either outcome sets ImageLoadComplete, and a failure can
        /// substitute a packaged image for certain keys.
        /// </summary>
        public abstract class ActionWithImage
        {
            /// <summary>
            /// Guards the fields below. Monitor locks are reentrant, so ImageFailed can call Unwire
            /// while already holding this lock.
            /// </summary>
            protected object _lockObj = new object();
            protected string _key = string.Empty;
            protected string _imageUrl = string.Empty;
            protected BitmapImage _image;
            protected bool _imageLoadComplete = false;

            protected ActionWithImage()
            {
            }

            /// <summary>
            /// Does nothing when the URL is blank, which leaves Image null. An invalid or relative
            /// URL makes the Uri constructor throw out of the subclass constructor. The handlers
            /// are attached between BeginInit and EndInit, so they are in place before EndInit
            /// starts the download. OnLoad caching makes the bitmap read all its data when it
            /// loads.
            /// </summary>
            protected void BuildImage()
            {
                if ( this._imageUrl.Trim().Length > 0 )
                {
                    Uri imageUrl = new Uri( _imageUrl );
                    _image = new BitmapImage();
                    _image.BeginInit();
                    _image.DownloadCompleted += new EventHandler( _image_DownloadCompleted );
                    _image.DownloadFailed += new EventHandler<ExceptionEventArgs>( _image_DownloadFailed );
                    _image.DecodeFailed += new EventHandler<ExceptionEventArgs>( _image_DecodeFailed );
                    _image.UriSource = imageUrl;
                    _image.CacheOption = BitmapCacheOption.OnLoad;
                    _image.EndInit();
                }
            }

            public string Key
            {
                get
                {
                    return this._key;
                }
            }

            public string ImageUrl
            {
                get
                {
                    return _imageUrl;
                }
            }

            public BitmapImage Image
            {
                get
                {
                    return _image;
                }
            }

            /// <summary>
            /// True once the download has completed or failed. It stays false while loading and
            /// when no URL was given.
            /// </summary>
            public bool ImageLoadComplete
            {
                get
                {
                    return _imageLoadComplete;
                }
            }

            /// <summary>
            /// Drops the failed bitmap. A key matching one of the listed values gets a packaged
            /// image from the application's resources instead, for example "tabheadernew" after
            /// trimming and lowercasing. The exception argument is not used.
            /// </summary>
            private void ImageFailed( Exception ex )
            {
                lock ( _lockObj )
                {
                    _image = null;

                    string key = _key.Trim().ToLowerInvariant();
                    Uri imgUri = null;
                    if ( key == "tabheadernew" )
                        imgUri = new Uri( "pack://application:,,,/images/text_new_png24bit.png" );
                    else if ( key == "" )
                        imgUri = new Uri( "pack://application:,,,/images/share_email.gif" );
                    else if ( key == "" )
                        imgUri = new Uri( "pack://application:,,,/images/share_twitter.gif" );
                    else if ( key == "" )
                        imgUri = new Uri( "pack://application:,,,/images/share_facebook.gif" );

                    if ( imgUri != null )
                        _image = new BitmapImage( imgUri );
                    
                    Unwire();
                    // The flag is also set here because Unwire sets it only when an image remains.
                    _imageLoadComplete = true;
                }
            }

            /// <summary>
            /// Removing a newly created delegate works because delegates for the same method and
            /// target compare equal.
            /// </summary>
            private void Unwire()
            {
                lock ( _lockObj )
                {
                    if ( _image != null )
                    {
                        _image.DownloadCompleted -= new EventHandler( _image_DownloadCompleted );
                        _image.DownloadFailed -= new EventHandler<ExceptionEventArgs>( _image_DownloadFailed );
                        _image.DecodeFailed -= new EventHandler<ExceptionEventArgs>( _image_DecodeFailed );

                        _imageLoadComplete = true;
                    }

                }
            }

            private void _image_DecodeFailed( object sender, ExceptionEventArgs e )
            {
                ImageFailed( e.ErrorException );
            }

            private void _image_DownloadFailed( object sender, ExceptionEventArgs e )
            {
                ImageFailed( e.ErrorException );
            }

            /// <summary>
            /// A successful download only unhooks the handlers and marks loading complete.
            /// </summary>
            private void _image_DownloadCompleted( object sender, EventArgs e )
            {
                Unwire();
            }

        }

        /// <summary>
        /// A share entry built from a manifest shareItem element. The type attribute becomes its
        /// key, and child url and image elements become the target and the picture. Any other child
        /// element is kept as a named text property. Each PerformAction call counts one use.
        /// </summary>
        public class ShareAction : ActionWithImage
        {
            private int _count = 0;
            private string _url = string.Empty;

            /// <summary>
            /// Keys are child element names as written, trimmed. A repeated name keeps the last
            /// value, and lookups are case-sensitive.
            /// </summary>
            private Dictionary<string, string> _properties = new Dictionary<string, string>();

            public ShareAction( XmlElement ele, string hash )
            {
                lock ( _lockObj )
                {
                    if ( ele != null )
                    {
                        if ( ele.HasAttribute( "type" ) == true )
                        {
                            _key = ele.GetAttribute( "type" ).Trim();
                        }

                        if ( ele.HasChildNodes == true )
                        {
                            foreach ( XmlNode node in ele.ChildNodes )
                            {
                                XmlElement child = node as XmlElement;
                                if ( child == null )
                                    continue;

                                if ( child.Name.ToLowerInvariant() == "url" )
                                {
                                    _url = child.InnerText.Trim();
                                    // Every "userhash=" in the URL is completed with the hash, so
                                    // "x?userhash=&y=1" becomes "x?userhash=<hash>&y=1".
                                    _url = _url.Replace( "userhash=", "userhash=" + hash );
                                    continue;
                                }

                                if ( child.Name.ToLowerInvariant() == "image" )
                                {
                                    this._imageUrl = child.InnerText.Trim();
                                    this._imageUrl = this._imageUrl.Replace( "userhash=", "userhash=" + hash );
                                    continue;
                                }

                                // The names "url" and "image" are matched in any letter case
                                // above; every other child element is stored here under its
                                // trimmed name.
                                _properties[ child.Name.Trim() ] = child.InnerText.Trim();

                            }
                        }
                    }

                    // BuildImage runs even for an entry that will fail IsValid, so a picture
                    // download may start for an element that LoadManifestData then discards.
                    BuildImage();
                }

            }

            /// <summary>
            /// An entry keyed exactly "email" needs subject and message properties and no URL. Any
            /// other key needs a non-blank URL.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    if ( _key == "email" )
                    {
                        return ( _key != null && _key.Trim().Length > 0 && _properties.ContainsKey( "subject" ) && _properties.ContainsKey( "message" ) );
                    }

                    return ( _key != null && _url != null && _key.Trim().Length > 0 && _url.Trim().Length > 0 );
                }
            }

            public int Count
            {
                get
                {
                    return _count;
                }
            }

            public string Url
            {
                get
                {
                    return _url;
                }
            }

            /// <summary>
            /// Query fragment for SendShareCounts: the key, then "count=", then the number. A key
            /// "mail" with 3 uses gives "mailcount=3".
            /// </summary>
            public string CountString
            {
                get
                {
                    return ( _key + "count=" + _count.ToString() );
                }
            }

            public void ResetCount()
            {
                lock ( _lockObj )
                {
                    _count = 0;
                }
            }

            /// <summary>
            /// Returns an empty string, never null, for a missing property.
            /// </summary>
            public string GetProperty( string propertyId )
            {
                lock ( _lockObj )
                {
                    if ( _properties.ContainsKey( propertyId ) == true )
                    {
                        return _properties[ propertyId ];
                    }
                }
                return string.Empty;
            }

            /// <summary>
            /// The use is counted first, so it is recorded even if the launch is then rejected or
            /// fails.
            /// </summary>
            public void PerformAction()
            {
                lock ( _lockObj )
                {
                    string action = string.Empty;
                    ++_count;

                    if ( _key.ToLowerInvariant() == "email" )
                    {
                        string subject = string.Empty;
                        string message = string.Empty;

                        if ( _properties.ContainsKey( "subject" ) == true )
                        {
                            subject = _properties[ "subject" ];
                        }

                        if ( _properties.ContainsKey( "message" ) == true )
                        {
                            message = _properties[ "message" ];
                        }

                        // Ampersands between spaces become "and" before escaping. For example, the
                        // subject "A & B" becomes "A and B" and then "A%20and%20B" in the mailto
                        // link.
                        subject = subject.Replace( " & ", " and " );
                        message = message.Replace( " & ", " and " );

                        // EscapeDataString turns spaces, ampersands and other reserved characters
                        // into percent codes, so the text cannot split the subject and body
                        // parameters.
                        action = string.Format( "mailto:?subject={0}&body={1}", Uri.EscapeDataString( subject ), Uri.EscapeDataString( message ) );

                    }
                    else
                    {
                        // Other share types open their URL, which must still pass the http, https
                        // or mailto check in PerformSystemAction.
                        action = _url;
                    }

                    PerformSystemAction( action );

                }
            }
        }

        /// <summary>
        /// How a WebImage is placed relative to its text, read from the element's textrelation
        /// attribute.
        /// </summary>
        public enum TextRelation
        {
            ImageAboveText,
            ImageBelowText,
            ImageLeftOfText,
            ImageRightOfText,
            Overlay
        }

        /// <summary>
        /// An image entry from a manifest image element. The name attribute gives the key, url
        /// gives the picture, and valign, halign and textrelation give the layout. Missing or
        /// unrecognised layout values fall back to center, right and ImageRightOfText.
        /// </summary>
        public class WebImage : ActionWithImage
        {
            private VerticalAlignment _valign = VerticalAlignment.Center;
            private HorizontalAlignment _halign = HorizontalAlignment.Right;
            private TextRelation _textRelation = TextRelation.ImageRightOfText;

            public WebImage( XmlElement ele, string hash )
            {
                lock ( _lockObj )
                {
                    if ( ele != null )
                    {
                        if ( ele.HasAttributes == true )
                        {
                            string normVal;
                            foreach ( XmlAttribute attribute in ele.Attributes )
                            {
                                normVal = string.Empty;

                                // Attribute names, and the values of the layout attributes, are
                                // compared after trimming and lowercasing, so valign=" Top "
                                // selects Top.
                                if ( attribute.Name.Trim().ToLowerInvariant() == "name" )
                                {
                                    _key = attribute.Value.Trim();

                                }
                                else if ( attribute.Name.Trim().ToLowerInvariant() == "url" )
                                {
                                    _imageUrl = attribute.Value.Trim();
                                    _imageUrl = _imageUrl.Replace( "userhash=", "userhash=" + hash );

                                }
                                else if ( attribute.Name.Trim().ToLowerInvariant() == "valign" )
                                {
                                    normVal = attribute.Value.Trim().ToLowerInvariant();
                                    if ( normVal == "top" )
                                    {
                                        _valign = VerticalAlignment.Top;
                                    }
                                    else if ( normVal == "bottom" )
                                    {
                                        _valign = VerticalAlignment.Bottom;
                                    }
                                    else if ( normVal == "stretch" )
                                    {
                                        _valign = VerticalAlignment.Stretch;
                                    }
                                    else    // Defaults to center
                                    {
                                        _valign = VerticalAlignment.Center;
                                    }

                                }
                                else if ( attribute.Name.Trim().ToLowerInvariant() == "halign" )
                                {
                                    normVal = attribute.Value.Trim().ToLowerInvariant();
                                    if ( normVal == "left" )
                                    {
                                        _halign = HorizontalAlignment.Left;
                                    }
                                    else if ( normVal == "center" )
                                    {
                                        _halign = HorizontalAlignment.Center;
                                    }
                                    else if ( normVal == "stretch" )
                                    {
                                        _halign = HorizontalAlignment.Stretch;
                                    }
                                    else // Defaults to right
                                    {
                                        _halign = HorizontalAlignment.Right;
                                    }
                                }
                                else if ( attribute.Name.Trim().ToLowerInvariant() == "textrelation" )
                                {
                                    normVal = attribute.Value.Trim().ToLowerInvariant();
                                    if ( normVal == "imageabovetext" )
                                    {
                                        _textRelation = TextRelation.ImageAboveText;
                                    }
                                    else if ( normVal == "imagebelowtext" )
                                    {
                                        _textRelation = TextRelation.ImageBelowText;
                                    }
                                    else if ( normVal == "overlay" )
                                    {
                                        _textRelation = TextRelation.Overlay;
                                    }
                                    else if ( normVal == "imageleftoftext" )
                                    {
                                        _textRelation = TextRelation.ImageLeftOfText;
                                    }
                                    else // Defaults to imageRightOfText
                                    {
                                        _textRelation = TextRelation.ImageRightOfText;
                                    }
                                }
                            }
                        }
                    }

                    BuildImage();
                }
            }

            /// <summary>
            /// Needs both a name and an image URL. The layout values never make an entry invalid.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    return ( _key != null && _imageUrl != null && _key.Trim().Length > 0 && _imageUrl.Trim().Length > 0 );
                }
            }

            public VerticalAlignment VerticalAlignment
            {
                get
                {
                    return _valign;
                }
            }

            public HorizontalAlignment HorizontalAlignment
            {
                get
                {
                    return _halign;
                }
            }

            public TextRelation TextRelation
            {
                get
                {
                    return _textRelation;
                }
            }

        }

        /// <summary>
        /// An action from a manifest actionitem element, with id as the key, text as the title and
        /// url as the target. All three must be non-blank for the entry to be valid.
        /// </summary>
        public class WebAction
        {
            private object _lockObj = new object();
            private string _key = string.Empty;
            private string _title = string.Empty;
            private string _url = string.Empty;

            public WebAction( XmlElement ele, string hash )
            {
                lock ( _lockObj )
                {
                    if ( ele != null )
                    {
                        if ( ele.HasAttributes == true )
                        {
                            foreach ( XmlAttribute attribute in ele.Attributes )
                            {
                                if ( attribute.Name.Trim().ToLowerInvariant() == "id" )
                                {
                                    _key = attribute.Value.Trim();
                                }
                                else if ( attribute.Name.Trim().ToLowerInvariant() == "text" )
                                {
                                    _title = attribute.Value.Trim();
                                }
                                else if ( attribute.Name.Trim().ToLowerInvariant() == "url" )
                                {
                                    _url = attribute.Value.Trim();
                                    
                                }
                            }

                            // Runs after all attributes are read, so the hash substitution applies
                            // whatever the attribute order. It is skipped for an element with no
                            // attributes, and such an entry is invalid anyway.
                            _url = _url.Replace("userhash=", "userhash=" + hash);
                        }
                    }
                }
            }

            public bool IsValid
            {
                get
                {
                    return ( _key != null && _url != null && _title != null &&
                             _key.Trim().Length > 0 && _url.Trim().Length > 0 && _title.Trim().Length > 0 );
                }
            }

            public string Key
            {
                get
                {
                    return _key;
                }
            }

            public string Url
            {
                get
                {
                    return _url;
                }
            }

            public string Title
            {
                get
                {
                    return _title;
                }
            }

            /// <summary>
            /// Goes through PerformSystemAction, so only http, https and mailto URLs open and
            /// failures are swallowed. Unlike ShareAction, it keeps no count.
            /// </summary>
            public void PerformAction()
            {
                PerformSystemAction( _url );
            }

        }

        /// <summary>
        /// A tab entry from a manifest tab element. Its title attribute is the key and url is the
        /// page, with an optional lastupdate date. Only the title and url decide validity.
        /// </summary>
        public class TabInfo
        {
            private object _lockObj = new object();
            private string _key = string.Empty;
            private string _url = string.Empty;
            private DateTime _lastUpdated = DateTime.MinValue;

            public TabInfo( XmlElement ele, string hash )
            {
                lock ( _lockObj )
                {
                    if ( ele != null )
                    {
                        if ( ele.HasAttributes == true )
                        {
                            if ( ele.HasAttribute( "title" ) == true )
                            {
                                _key = ele.GetAttribute( "title" ).Trim();
                            }

                            if ( ele.HasAttribute( "url" ) == true )
                            {
                                _url = ele.GetAttribute( "url" ).Trim();
                                _url = _url.Replace( "userhash=", "userhash=" + hash );
                            }

                            if ( ele.HasAttribute( "lastupdate" ) == true )
                            {
                                string rawDate = string.Empty;
                                rawDate = ele.GetAttribute( "lastupdate" ).Trim();
                                // A missing or unparsable date leaves LastUpdated at
                                // DateTime.MinValue, because TryParse writes MinValue on failure.
                                // Parsing uses the current culture's date formats.
                                DateTime.TryParse( rawDate, out _lastUpdated );
                            }
                        }
                    }
                }
            }

            public bool IsValid
            {
                get
                {
                    return ( _key != null && _url != null && _key.Trim().Length > 0 && _url.Trim().Length > 0 );
                }
            }

            public string Key
            {
                get
                {
                    return _key;
                }
            }

            public string Url
            {
                get
                {
                    return _url;
                }
            }

            public DateTime LastUpdated
            {
                get
                {
                    return _lastUpdated;
                }
            }
        }

        #endregion

    }
}
