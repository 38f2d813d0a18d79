/*
 * Picks MP3 items at random while holding back recent repeats. Each accepted pick stamps the
 * item's lastPlayed with a running counter. An item is accepted only if it was never played or
 * enough picks have passed since it was. Going back is not supported: hasPrevious is false and
 * previous returns null.
 */
using System;
using System.Collections;
using lanvatec.collections.tree;

namespace lanvatec.util.picker
{
	class PickerRandom : IPicker
	{
		private Random randomizer;
		private ArrayList listOfMP3s;

		private double randomRestriction = 0.90d;
		/// <summary>
		/// Starts at 1 so that a lastPlayed of 0 can mean never picked.
		/// </summary>
		private int currentIndex = 1;

		public PickerRandom()
		{
			randomizer = new Random();
			listOfMP3s = new ArrayList();
		}

		public bool hasNext()
		{
			return listOfMP3s.Count != 0;
		}

		public bool hasPrevious()
		{
			return false;
		}

		public MP3Item next()
		{
			MP3Item mp3 = null;
			if (hasNext())
			{
				bool isValidIndex = false;
				
				int qteOfMP3s = listOfMP3s.Count;
				// Draws again until validMP3 accepts an item; only an accepted item is stamped and
				// advances the counter.
				while (!isValidIndex)
				{
					int randomNumber = randomizer.Next(qteOfMP3s);
					mp3 = (MP3Item)listOfMP3s[randomNumber];
					if (validMP3(mp3, qteOfMP3s))
					{
						isValidIndex = true;
						mp3.lastPlayed = currentIndex;
						++currentIndex;
					}
				}
			}
			return mp3;
		}

		private bool validMP3(MP3Item mp3, int qteOfMP3s)
		{
			bool result =false;
			// With 10 items the gap needed is (int)(10*0.9)=9, so an item stamped 3 is allowed
			// again once currentIndex reaches 12. With 1 item the gap is 0, so it can be picked
			// every time.
			if (mp3.lastPlayed == 0 ||
				((currentIndex - mp3.lastPlayed) >=(int)(qteOfMP3s * randomRestriction)))
			{
				result = true;
			}
			return result;
		}

		public MP3Item previous()
		{
			return null;
		}

		public void addItem(MP3Item mp3)
		{
			if (!listOfMP3s.Contains(mp3))
			{
				listOfMP3s.Add(mp3);
			}
		}

		public void removeItem(MP3Item mp3)
		{
			if (listOfMP3s.Contains(mp3))
			{
				listOfMP3s.Remove(mp3);
			}
		}

		public void clear()
		{
			// The counter starts again at 1, so the songs' marks from the old count go too.
			foreach (MP3Item mp3 in listOfMP3s)
			{
				mp3.lastPlayed = 0;
			}
			listOfMP3s.Clear();
			currentIndex = 1;
		}
	}
}
