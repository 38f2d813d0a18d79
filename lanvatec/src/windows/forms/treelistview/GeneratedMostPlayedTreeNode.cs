using System;
using System.Collections;

using lanvatec.collections.tree;
using lanvatec.player.mp3;

using personal.collections.tree;

namespace lanvatec.windows.forms.treelistview
{
	/// <summary>
	/// Summary description for MostPlayedTreeNode.
	/// </summary>
	internal class GeneratedMostPlayedTreeNode : AGeneratedTreeNode, IMP3PlayerListener
	{
		private SortedList mostPlayed;

		public GeneratedMostPlayedTreeNode( int imageIndex ) : base( "Top " + Common.SIZE_OF_MOST_PLAYED_PLAYLIST, imageIndex )
		{
			this.mostPlayed = new SortedList();

			this.hook();
			this.generateFirstListOfItems();
		}

		/// <summary>
		/// Keys are play counts, so index 0 is always the least played entry and is the one dropped
		/// when the list exceeds its size.
		/// </summary>
		public void generateFirstListOfItems()
		{
			IEnumerator leaves = MediaLibrary.Tree.getLeaves();

			Leaf leaf;
			MP3Item mp3;
			while( leaves.MoveNext() )
			{
				leaf = (Leaf)leaves.Current;
				mp3 = (MP3Item)leaf.Content;
				if( mp3.playCount > 0 )
				{
					double playCount = mp3.playCount;
					// SortedList rejects duplicate keys, so ties are split by adding 1e-6 until
					// the key is unused. Example: two songs played 3 times become 3 and 3.000001.
					while( this.mostPlayed.ContainsKey( playCount ) )
						playCount += 1e-6;
					
					this.mostPlayed.Add( playCount, leaf );
				}

				// Keep only the most played items
				if( this.mostPlayed.Count > Common.SIZE_OF_MOST_PLAYED_PLAYLIST )
				{
					this.mostPlayed.RemoveAt( 0 );
				}

			}

			// Cleanup since we dont know how many instance of the IEnumerator have been used
			GC.Collect();
		}


		public override System.Collections.IEnumerator getItems()
		{
			return this.mostPlayed.Values.GetEnumerator();
		}

		#region IMP3PlayerListener implementation
		public void onTimeChanged( string fileName, double position, double duration ){}
		

		public void onEnded( string fileName )
		{
			Leaf leaf = MediaLibrary.Tree.getLeaf( fileName );

			if( leaf == null )
				return;

			int index = -1;

			// Reads the count already stored on the item; the leaf is removed and re-added so it
			// keeps only one entry.
			double key = ((MP3Item)leaf.Content).playCount;

			// if the current leaf is in the list, remove it and get the index of it to optimized insertion
			if( this.mostPlayed.ContainsValue( leaf ) )
			{
				index = this.mostPlayed.IndexOfValue( leaf );
				this.mostPlayed.RemoveAt( index );
			}

			// Make the key unique
			while( this.mostPlayed.ContainsKey( key ) )
				key+= 1e-6;
				
			this.mostPlayed.Add( key, leaf );

			// Keep only the most played items
			if( this.mostPlayed.Count > Common.SIZE_OF_MOST_PLAYED_PLAYLIST )
			{
				this.mostPlayed.RemoveAt( 0 );
			}

			this.sendUpdateEvent();
		}

		public void onLoaded( string fileName )
		{
		}

		public void onError( string fileName, string error )
		{

		}
		#endregion

		public override void hook()
		{
			// Add the player listener 
			MP3PlayerWrapper.getInstance().registerPlayerListener( this );
		}

		public override void unhook()
		{
			// Remove the player listener 
			MP3PlayerWrapper.getInstance().unregisterPlayerListener( this );
		}

	}
}
