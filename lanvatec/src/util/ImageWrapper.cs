/*
 * Pairs a cached image with its original, given either as an image or as a path. The path
 * constructor leaves the original null; the image constructor leaves the path null.
 */
using System;
using System.Drawing;

namespace lanvatec.util
{
	/// <summary>
	/// Summary description for ImageWrapper.
	/// </summary>
	[Serializable()]
	public class ImageWrapper
	{
		private Image						_cached;
		private string						_originalPath;
		private Image						_original;

		public ImageWrapper(Image cached, string originalPath)
		{
			_cached				= cached;
			_original			= null;
			_originalPath		= originalPath;
		}

		public ImageWrapper(Image cached, Image original)
		{
			_cached				= cached;
			_original			= original;
		}

		public Image cached
		{
			get{return _cached;}
			set{_cached = value;}
		}

		public Image original
		{
			get{return _original;}
			set{_original = value;}
		}

		public string originalPath
		{
			get {return _originalPath;}
			set {_originalPath = value;}
		}
	}
}
