/*
 * Fetches web pages and images over HTTP, and searches an image search service for pictures that
 * match a text query. getImagesFromQuery sends the query through getStringFromGoogleQuery, scans
 * the returned HTML for img tags in getImagesFromHTML, and downloads each thumbnail into an
 * ImageWrapper, along with either the full image or just its address. Every download goes through
 * getStreamFromUri, which yields null on a web error, so each step on that path checks for null
 * before going on. If a query finds nothing, words are dropped from its end and the search is
 * repeated. The class is reached through the lazily created Instance singleton.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Dranoro
{
    /// <summary>
    /// Pairs a thumbnail with its full image. The first constructor keeps only the full image's
    /// address and leaves original null; the second keeps the loaded image and leaves originalPath
    /// null.
    /// </summary>
    [Serializable]
    public class ImageWrapper
    {
        private Image _cached;
        private string _originalPath;
        private Image _original;

        public ImageWrapper(Image cached, string originalPath)
        {
            _cached = cached;
            _original = null;
            _originalPath = originalPath;
        }

        public ImageWrapper(Image cached, Image original)
        {
            _cached = cached;
            _original = original;
        }

        public Image cached
        {
            get { return _cached; }
            set { _cached = value; }
        }

        public Image original
        {
            get { return _original; }
            set { _original = value; }
        }

        public string originalPath
        {
            get { return _originalPath; }
            set { _originalPath = value; }
        }
    }

    public class MediaGrabber
    {
        /// <summary>
        /// Created on the first read of Instance, and the same object is returned on every later
        /// read; the private constructor makes that property the only way to get one.
        /// </summary>
        private static MediaGrabber instance;
        private MediaGrabber()
        {
        }

        public static MediaGrabber Instance
        {
            get
            {
                if (instance == null)
                    instance = new MediaGrabber();
                return instance; 
            }
        }

        private string getStringFromGoogleQuery(string query)
        {
            // The query is escaped with EscapeDataString so spaces and symbols survive in the
            // address; the language parameter is fixed to hl=en.
            string targetAddress = "http://images.google.ca/images?q=" + Uri.EscapeDataString(query) +"&hl=en";
            return getStringFromUri(targetAddress);
        }

        public string getStringFromUri(string uri)
        {
            // A null result means the request failed, while an empty body gives an empty string.
            Stream responseStream = getStreamFromUri(uri);
            if (responseStream != null)
            {
                StreamReader sr = new StreamReader(responseStream);
                return sr.ReadToEnd();
            }
            return null;
        }

        //If you need to send some data...
        public string getStringFromUri(string uri, string method, string methodUsername, string username,string methodPassword,string password,string methodOther)
        {
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(uri);
            // The form body is methodOther, then the username and password pairs, joined with
            // ampersands, with values inserted as given. Example: methodOther "a=1", names "u" and
            // "p", values "x" and "y" give a=1&u=x&p=y.
            string data = methodOther + "&" + methodUsername + "=" + username + "&" + methodPassword + "=" + password;
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version10;
            if(method == "POST")
            {   
                // encode data
                ASCIIEncoding encoder1 = new ASCIIEncoding();
                byte[] form_data = encoder1.GetBytes(data);
                // create the HttpWebRequest
                request = (HttpWebRequest)HttpWebRequest.Create(uri);
                request.Method = method; // use POST, need to post information
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is taken from the encoded byte count and has to be set before
                // GetRequestStream is called, which is why it comes before the write.
                request.ContentLength = form_data.Length;
                // peel of the requests's data stream and write to it - this is how we post
                Stream requestDataStream = request.GetRequestStream();
                requestDataStream.Write(form_data, 0, form_data.Length);
                requestDataStream.Flush();
                requestDataStream.Close();
            }
            else if(method == "GET")
            {
                request.Method = method;
                data = methodUsername + "=" + username + "&" + methodPassword + "=" + password;
                request = (HttpWebRequest)HttpWebRequest.Create(uri+"?"+data);
            }
            
            // read the web response's stream; closing the reader closes the response
            using (StreamReader sr = new StreamReader(request.GetResponse().GetResponseStream()))
                return sr.ReadToEnd();
        }

        /// <summary>
        /// Swallows WebException and returns null, so every caller must check for null. new Uri
        /// throws UriFormatException on a malformed address, and that is not caught. The body is
        /// returned as a copy in memory and the response is closed, so no connection stays held.
        /// </summary>
        private Stream getStreamFromUri(string uri)
        {
		    HttpWebRequest wr = (HttpWebRequest)WebRequest.Create(new Uri(uri));
		    HttpWebResponse responce = null;

            try
            {
                responce = (HttpWebResponse)wr.GetResponse();
            }
            catch (WebException)
            {
                responce = null;
            }
            if (responce != null)
            {
                MemoryStream body = new MemoryStream();
                using (responce)
                    responce.GetResponseStream().CopyTo(body);
                // Rewinds the copy to its start; after CopyTo the position sits at the end, and a
                // reader would see nothing.
                body.Position = 0;
                return body;
            }
            return null;
        }

        /// <summary>
        /// Returns null when html is null or the page holds four or fewer img tags. Otherwise it
        /// returns an array, possibly empty, with one wrapper per tag whose src has the keyword
        /// form and whose thumbnail downloads.
        /// </summary>
        private ImageWrapper[] getImagesFromHTML(string html, bool getOriginalImage)
        {
            if (html != null)
            {
                RegexOptions options = RegexOptions.None;
                // Matches img tags, opening or closing, and treats a quoted attribute value as one
                // unit so that a '>' inside quotes does not end the match.
                Regex regex = new Regex(@"</?(img+)(?:[^\"">]|\""[^\""]*\"")*>", options);
                MatchCollection Mcollection = regex.Matches(html);
                ArrayList imageArray = new ArrayList();

                if (Mcollection.Count > 4)
                {
                    for (int i = 0; i < Mcollection.Count; i++)
                    {
                        string keyword = "src=/images?q=";
                        string tempThumbnailAddress = "http://images.google.com/images?q=";
                        int start = Mcollection[i].ToString().IndexOf(keyword, 0, Mcollection[i].Length);
                        if (start != -1)
                        {
                            start += keyword.Length;
                            int end = Mcollection[i].ToString().IndexOf(" ", start, Mcollection[i].Length - start);
                            if (end == -1)
                                end = Mcollection[i].ToString().IndexOf(">", start, Mcollection[i].Length  - start);

                            if (end != -1)
                            {
                                string thumbnailIP = tempThumbnailAddress + Mcollection[i].ToString().Substring(start, end - start);
                                Stream thumbnailStream = getStreamFromUri(thumbnailIP);
                                // A thumbnail that could not be fetched is skipped.
                                if (thumbnailStream == null)
                                    continue;
                                Image ui = new Bitmap(thumbnailStream);
                                Stream originaliStream = null;
                                Image oi = null;
                                ImageWrapper iw = null;

                                // With getOriginalImage set, each tag costs a second request for
                                // the full image; without it, only the address is stored.
                                if (getOriginalImage)
                                {
                                    originaliStream = getStreamFromUri("http://" + thumbnailIP.Split(':').GetValue(3));
                                    oi = null;
                                    if (originaliStream != null)
                                    {
                                        // An original that is not an image, such as an error
                                        // page, leaves oi null, as in getImageFromURI.
                                        try
                                        {
                                            oi = new Bitmap(originaliStream);
                                        }
                                        catch (ArgumentException)
                                        {
                                        }
                                    }
                                    iw = new ImageWrapper(ui, oi);
                                }
                                else
                                    iw = new ImageWrapper(ui, "http://" + thumbnailIP.Split(':').GetValue(3));
                                imageArray.Add(iw);
                            }
                        }
                    }
                }
                else
                    imageArray = null;

                if (imageArray != null )
                    return (ImageWrapper[])imageArray.ToArray(typeof(ImageWrapper));

                return null;
            }
            else
                return null;
        }

        /// <summary>
        /// Each pass searches for the current query, and on a null or empty result the last word is
        /// dropped and the search runs again. Example: "red fast car" is tried as is, then as "red
        /// fast", then as "red"; if all of them fail, the null or empty result of the last pass is
        /// returned.
        /// </summary>
        public ImageWrapper[] getImagesFromQuery(string query, bool getOriginalImage)
        {
            string[] queryWords = query.Split(' ');
            int i = 1;
            ImageWrapper[] imagesWrapper = null;
            while( i <= queryWords.Length)
            {
                imagesWrapper = getImagesFromHTML(getStringFromGoogleQuery(query), getOriginalImage);
                if (imagesWrapper != null && imagesWrapper.Length > 0)
                    break;
                i++;
                // When i reaches queryWords.Length + 1 the range is empty, and the loop ends
                // before that query is sent.
                query = getSequentialValueOfArray(queryWords, 0, queryWords.Length - i);
            }
            return imagesWrapper;
        }

        /// <summary>
        /// Returns null when the fetch fails or when the data cannot be read as a bitmap, which
        /// Bitmap reports with ArgumentException.
        /// </summary>
        public Image getImageFromURI(string uri)
        {
            Stream responseStream = getStreamFromUri(uri);
            if (responseStream != null)
            {
                try
                {
                    return new Bitmap(responseStream);
                }
                catch (ArgumentException)
                {
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Joins array[from] through array[to], both inclusive, with single spaces; when to is
        /// below from the result is empty. Example: {"a","b","c"}, 0, 1 gives "a b".
        /// </summary>
        private string getSequentialValueOfArray(string[] array, int from, int to)
        {
            string result = "";
            for (int i = from; i <= to; i++)
                result += array[i] + " ";
            return result.TrimEnd(' ');
        }
    }
}
