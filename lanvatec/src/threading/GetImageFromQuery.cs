/*
 * Runs a web image search for a query on a worker thread and reports one image, or null, through
 * the imageFound event together with the query text.
 */
using System;
using lanvatec.util;
using System.Drawing;

namespace lanvatec.threading
{
	/// <summary>
	/// Summary description for GetImageFromQuery.
	/// </summary>
	public class GetImageFromQuery : AThread
	{
		public event onImageFound imageFound;		
		private string query;		
		public GetImageFromQuery(string query, string threadName) : base(threadName,true) 	{
			this.query = query;
		}		
		protected override void performThreadAction() {
			ImageWrapper[] imgs = null;
			// Any failure of the search is treated as no result.
			try {
				imgs = MediaGrabber.Instance.getImageFromQuery(query,true);
			} catch(Exception) {				
				imgs = null;
			}
			Image img = null;
			if(imgs != null) {
				if(imgs.Length == 1 && imgs[0] != null) {
					img = imgs[0].original;
				}
				// With two results the second is preferred and the first is the fallback; a single
				// non-null result is used as is, and any other length gives null.
				if(imgs.Length == 2) {
					if(imgs[1] != null) {
						img = imgs[1].original;
					} else if(imgs[0] != null) {
						img = imgs[0].original;
					} 
				}				
			}
			imageFound(this,img,query);
		}
	}
}
