/*
 * Collects file paths under a folder that match any of several search patterns, optionally
 * including subfolders. Each pattern gets its own recursive walk, and every walk appends to one
 * shared list, so a file matching two patterns is listed twice.
 */
using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;

namespace lanvatec.io.filelister
{
	/// <summary>
	/// Summary description for FileLister.
	/// </summary>
	public class FileLister
	{
		public static ArrayList getFolderfiles( string path, string[] searchPattern, 
			bool includeSubDirectories )
		{
			ArrayList listOfFiles = new ArrayList();

			// For each searchpattern
			foreach( string search in searchPattern )
			{
				getFolderFiles( path, search, includeSubDirectories, listOfFiles );
			}

			return listOfFiles;
		}

		private static void getFolderFiles( string path, string searchPattern, 
			bool includeSubDirectories, ArrayList listOfFiles )
		{
			try
			{
				string[] filesInDirectory = Directory.GetFiles( path, searchPattern );
				listOfFiles.AddRange( filesInDirectory );
			
				if( includeSubDirectories )
				{
					// Get the sub-folder
					string[] folders = Directory.GetDirectories( path );
					foreach( string folder in folders )
					{
						getFolderFiles( folder, searchPattern, includeSubDirectories, listOfFiles );
					}
				}
			}
			catch( Exception ex )
			{
				listOfFiles = new ArrayList();
				string message = "LanvaTec was not able to access the following (" + ex.Message + "), " + path + "." + 
					Environment.NewLine + "No media will be extracted from that folder.\n\n" +
					"LanvaTec will now continue.";
				// The error is shown rather than thrown, so the caller still gets the paths found
				// in other folders, but this folder's subfolders are skipped.
				System.Windows.Forms.MessageBox.Show( null, message, "LanvaTec",
					System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information );
			}
		}
	}
}
