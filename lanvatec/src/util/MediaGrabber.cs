using System;
using System.Collections;
using System.Net;
using System.IO;
using System.Drawing;
using System.Text.RegularExpressions;

namespace lanvatec.util
{
	/// <summary>
	/// Summary description for MediaGrabber.
	/// </summary>
	public class MediaGrabber
	{
		/// <summary>
		/// Created lazily on first access to Instance, with no locking, so first access is expected
		/// from a single thread.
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
				{
					instance = new MediaGrabber();
				}
		
				return instance;
			}
		}

		private string getStringFromGoogleQuery( string query )
		{
			string uri = "http://images.google.ca/images?q=" + Uri.EscapeDataString( query ) + "&hl=en";
			return getStringFromUri( uri );
		}

		/// <summary>
		/// Reads the whole response as ASCII text in 32-byte chunks until Read returns 0; returns
		/// null when no response could be obtained.
		/// </summary>
		private string getStringFromUri( string uri )
		{
			Stream stream = this.getStreamFromUri( uri );
			if( stream != null )
			{
				int total = 0;
				string html = "";
				Byte[] byteArray = new Byte[32];

				do
				{
					total = stream.Read( byteArray, 0, byteArray.Length );
					html += System.Text.Encoding.ASCII.GetString( byteArray, 0, total );
				}
				while( total > 0 );

				return html;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns null instead of throwing when the request fails with a WebException, so callers
		/// must check for null. The body is returned as a copy in memory and the response is
		/// closed, so no connection stays held.
		/// </summary>
		private Stream getStreamFromUri( string uri )
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create( uri );
			HttpWebResponse response = null;
			try
			{
				response = (HttpWebResponse)request.GetResponse();
			}
			catch( WebException ex )
			{
				response = null;
			}
			if( response != null )
			{
				MemoryStream body = new MemoryStream();
				using( response )
					response.GetResponseStream().CopyTo( body );
				body.Position = 0;
				return body;
			}
			else
				return null;
		}

		/// <summary>
		/// Returns null when the page is null or has fewer than 5 img tags; otherwise returns every
		/// thumbnail found, possibly an empty array.
		/// </summary>
		private ImageWrapper[] getImagesFromHTML( string html, bool getOriginalImage )
		{
			if( html != null )
			{
				// Set up the default regular expression options.
				RegexOptions options = RegexOptions.None;

				// UseWildcard the Regular Expression
				Regex regex = new Regex( "</?(img+)(?:[^\">]|\"[^\"]*\")*>", options );

				// Get a collection of all the matches
				MatchCollection matches = regex.Matches( html );
				ArrayList imagesFromHtml = new ArrayList();

				// We want at least 5 images to be returned. We want 5 to make sure it doesnt only contain additional links
				if( matches.Count > 4 )
				{
					for( int i = 0; i < matches.Count; i++ )
					{
						// search /images?q result
						string searchStringStart = "src=/images?q=";
						string fullURI = "http://images.google.com/images?q=";

						// Only img tags whose src starts with the search result prefix are used;
						// other images on the page are skipped.
						int link = matches[i].ToString().IndexOf( searchStringStart, 0, matches[i].Length );

						// If we have found the search tag
						if( link != -1 )
						{
							// Change the starting position of link to look for template
							link += searchStringStart.Length;
							string templatePage = matches[i].ToString();

							// The src value ends at the first space, or at the closing bracket
							// when it is the last attribute.
							int endPosition = templatePage.IndexOf( " ", link, templatePage.Length - link );

							if( endPosition == -1 )
							{
								endPosition = templatePage.IndexOf( ">", link, templatePage.Length - link );
							}

							// We found the typical google image image tag
							if( endPosition != -1 )
							{
								fullURI += templatePage.Substring( link, endPosition - link );
								Stream imageStream = getStreamFromUri( fullURI );
								if( imageStream == null )
									continue;
								Image image = new Bitmap( imageStream );
								Stream originalImageStream = null;
								Image orginalImage = null;
								ImageWrapper imageWrapper = null;
								if( getOriginalImage )
								{
									// Get the original image
									originalImageStream = this.getStreamFromUri( "http://" + fullURI.Split( ':' ).GetValue( 3 ) );

									orginalImage = null;
									// An original that is not an image leaves orginalImage null.
									if( originalImageStream != null )
									{
										try
										{
											orginalImage = new Bitmap( originalImageStream );
										}
										catch( ArgumentException ex )
										{
										}
									}

									imageWrapper = new ImageWrapper( image, orginalImage );
								}
								else
								{
									imageWrapper = new ImageWrapper( image, "http://" + fullURI.Split( ':' ).GetValue( 3 ) );
								}

								imagesFromHtml.Add( imageWrapper );
									
							}
						}
					}
				}
				else
				{
					imagesFromHtml = null;
				}


				// If some have been found
				if( imagesFromHtml != null )
					return (ImageWrapper[])imagesFromHtml.ToArray( typeof( ImageWrapper ) );
				else
					return null;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Same parsing as getImagesFromHTML but stops after 2 wrappers and checks that the
		/// thumbnail stream is not null.
		/// </summary>
		private ImageWrapper[] getImageFromHTML( string html, bool getOriginalImage )
		{
			if( html != null )
			{
				// Set up the default regular expression options.
				RegexOptions options = RegexOptions.None;

				// UseWildcard the Regular Expression
				Regex regex = new Regex( "</?(img+)(?:[^\">]|\"[^\"]*\")*>", options );

				// Get a collection of all the matches
				MatchCollection matches = regex.Matches( html );
				ArrayList imagesFromHtml = new ArrayList();

				// We want at least 5 images to be returned. We want 5 to make sure it doesnt only contain additional links
				if( matches.Count > 4 )
				{
					for( int i = 0; i < matches.Count && imagesFromHtml.Count < 2; i++ )
					{
						// search /images?q result
						string searchStringStart = "src=/images?q=";
						string fullURI = "http://images.google.com/images?q=";

						int link = matches[i].ToString().IndexOf( searchStringStart, 0, matches[i].Length );

						// If we have found the search tag
						if( link != -1 )
						{
							// Change the starting position of link to look for template
							link += searchStringStart.Length;
							string templatePage = matches[i].ToString();

							int endPosition = templatePage.IndexOf( " ", link, templatePage.Length - link );

							if( endPosition == -1 )
							{
								endPosition = templatePage.IndexOf( ">", link, templatePage.Length - link );
							}

							// We found the typical google image image tag
							if( endPosition != -1 )
							{
								fullURI += templatePage.Substring( link, endPosition - link );
								Stream imageStream = getStreamFromUri( fullURI );

								// Make sure that there was an image
								if( imageStream != null )
								{
									Image image = new Bitmap( imageStream );
									Stream originalImageStream = null;
									Image orginalImage = null;
									ImageWrapper imageWrapper = null;

									try
									{
										if( getOriginalImage )
										{
											// Get the original image
											originalImageStream = this.getStreamFromUri( "http://" + fullURI.Split( ':' ).GetValue( 3 ) );

											orginalImage = null;
											if( originalImageStream != null )
												orginalImage = new Bitmap( originalImageStream );

											imageWrapper = new ImageWrapper( image, orginalImage );
										}
										else
										{
											imageWrapper = new ImageWrapper( image, "http://" + fullURI.Split( ':' ).GetValue( 3 ) );
										}
									}
									catch( Exception ex )
									{

									}

									// If building the wrapper throws, a null entry is still added
									// and counts toward the limit of 2.
									imagesFromHtml.Add( imageWrapper );
								}
							}
						}
					}
				}
				else
				{
					imagesFromHtml = null;
				}


				// If some have been found
				if( imagesFromHtml != null )
					return (ImageWrapper[])imagesFromHtml.ToArray( typeof( ImageWrapper ) );
				else
					return null;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Retries with one fewer trailing word each time a search finds nothing. Example: "a b c"
		/// is tried as "a b c", then "a b", then "a"; returns null or empty if every try fails.
		/// </summary>
		public ImageWrapper[] getImagesFromQuery( string query, bool getOriginalImage )
		{
			// Split it into different words and try to get a result letting off one word everytime
			string[] split = query.Split( ' ' );
			
			ImageWrapper[] images = null;
			for( int numberOfQuery = 1; numberOfQuery <= split.Length; )
			{
				// Get the images
				images = this.getImagesFromHTML( getStringFromGoogleQuery( query ), getOriginalImage );
				
				// If no images were found, then change the query
				if( images == null || images.Length <= 0 )
				{
					numberOfQuery ++;
					// On the last pass the upper bound is -1, which gives an empty query; the loop
					// then ends without using it.
					query = this.getSequentialValueOfArray( split, 0, split.Length - numberOfQuery );
				}
				else
					// Exit the loop since we found images
					break;
			}

			return images;
		}

		public ImageWrapper[] getImageFromQuery( string query, bool getOriginalImage )
		{
			// Split it into different words and try to get a result letting off one word everytime
			string[] split = query.Split( ' ' );
			
			ImageWrapper[] images = null;
			for( int numberOfQuery = 1; numberOfQuery <= split.Length; )
			{
				// Get the images
				images = this.getImageFromHTML( getStringFromGoogleQuery( query ), getOriginalImage );
				
				// If no images were found, then change the query
				if( images == null || images.Length <= 0 )
				{
					numberOfQuery ++;
					query = this.getSequentialValueOfArray( split, 0, split.Length - numberOfQuery );
				}
				else
					// Exit the loop since we found images
					break;
			}

			return images;
		}

		public Image getImageFromURI( string uri )
		{
			Stream stream = this.getStreamFromUri( uri );

			// Make sure that there was an image
			if( stream != null )
			{
				try
				{
					return new Bitmap( stream );
				}
				catch( ArgumentException ex )
				{
					return null;
				}
				
			}
			else
				return null;
		}

		/*
		 * This function returns a string splitted from each elements of the array between from and to
		 * */
		private string getSequentialValueOfArray( string[] array, int from, int to )
		{
			//To split the artist name from the album name
			string artistName = "";
			for( int i=from; i<=to; i++ )
			{
				artistName += ( array[ i ] + " " );
			}
			return artistName.TrimEnd(' ');
		}
	}
}
