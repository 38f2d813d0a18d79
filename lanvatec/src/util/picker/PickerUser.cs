/*
 * A user-built play queue: addItem appends, next hands out the front item, and each item's queue
 * field holds its 1-based position, 0 once removed. Each change notifies the item and raises
 * queueChanged with the list; going back is never possible.
 */
using System;
using System.Collections;
using lanvatec.collections.tree;
using lanvatec.player.mp3;
using personal.collections.tree;

namespace lanvatec.util.picker
{
	class PickerUser : IPicker
	{
		public event onQueueChanged queueChanged;

		private ArrayList listOfLeaves;

		public PickerUser()
		{
			listOfLeaves = new ArrayList();
		}

		public bool hasNext()
		{
			return listOfLeaves.Count != 0;
		}

		public bool hasPrevious()
		{
			return false;
		}

		public MP3Item next()
		{
			MP3Item item = null;

			if(hasNext())
			{
				item = (MP3Item)listOfLeaves[0];
				rearrangeQueueNumbersOnRemove(item);
			}

			return item;
		}

		public MP3Item previous()
		{
			return null;
		}

		/// <summary>
		/// Duplicates are ignored; the third item added gets queue 3.
		/// </summary>
		public void addItem(MP3Item mp3)
		{
			if(!listOfLeaves.Contains(mp3))
			{
				listOfLeaves.Add(mp3);
                mp3.queue = listOfLeaves.Count;
                mp3.sendContentWasChanged();
                if (queueChanged != null)
                {
                    queueChanged(listOfLeaves);
                }
			}
		}

		public void removeItem(MP3Item mp3)
		{
			this.rearrangeQueueNumbersOnRemove(mp3);
		}

        public void clear()
        {
            listOfLeaves.Clear();
            if (queueChanged != null)
            {
                queueChanged(listOfLeaves);
            }
        }

		/// <summary>
		/// Example: with A=1, B=2, C=3, removing B gives index 1 and upto 2, so only C is shifted,
		/// to 2; upto is read before RemoveAt.
		/// </summary>
		private void rearrangeQueueNumbersOnRemove(MP3Item mp3remove)
		{
			if(!listOfLeaves.Contains(mp3remove))return;

			int index = listOfLeaves.IndexOf(mp3remove);
			int upto = listOfLeaves.Count - 1;

			mp3remove.queue = 0;
            mp3remove.sendContentWasChanged();
			listOfLeaves.RemoveAt(index);

			for(int i = index; i < upto; i++)
			{
				MP3Item mp3 = (MP3Item)listOfLeaves[i];
				mp3.queue = mp3.queue - 1;
                mp3.sendContentWasChanged();
			}

			if(queueChanged != null)
			{
				queueChanged(listOfLeaves);
			}
		}
	}
}
