/*
 * Samples the process's managed memory on a background thread and writes one line per sample to a
 * file. Each line holds the seconds since the object was created and the byte count, separated by
 * a tab. applicationClosing, hooked to a closing event, adds an element to the shared list. The
 * worker checks that list after each write, closes the file and exits. If the file could not be
 * created, the worker returns at once.
 */
using System;
using System.IO;
using System.Collections;
using System.Threading;
using System.ComponentModel;

namespace personal.gc
{
	public class RessourcesUsage
	{
		#region variables
	
		private DateTime startTime = DateTime.Now;
		private ArrayList mutex = new ArrayList();
		private BufferedStream bs;

		public RessourcesUsage(string fileName)
		{
			try
			{
				bs = new BufferedStream(new FileStream(fileName, FileMode.Create));
			}
			catch (Exception) {}
		}

		#endregion

		#region actions
		
		public void start()
		{
			var ts = new ThreadStart(getRessourcesUsage);
			var worker = new Thread(ts);
			worker.Start();
		}

		public void applicationClosing(object sender, CancelEventArgs e) 
		{
			// sortie du thread
			lock(mutex)
			{
				mutex.Add("1");
			}
		}


		private void getRessourcesUsage()
		{
			if (bs == null)
			{
				return;
			}
			while (true)
			{
				// Passing true forces a collection before the count is read, so each sample costs
				// a full collection.
				var memory = GC.GetTotalMemory(true);

				// Ticks are 100 ns units, so dividing by 10,000,000 gives seconds; 25,000,000
				// ticks gives 2.5.
				string res = "" + ((DateTime.Now.Ticks - startTime.Ticks) / 10000000.0) + "\t" + memory + "\n";

				var b = new byte[res.Length];
				for (var i = 0; i < res.Length; i++)
				{
					b[i] = (byte) res[i];
				}
				bs.Write(b, 0, b.Length);

				// exit thread
				lock(mutex)
				{
					if (mutex.Count != 0)
					{
						bs.Close();
						break;
					}
				}

				// With this pause, samples come roughly every tenth of a second plus the time each
				// collection takes.
				Thread.Sleep(100);
			}
		}
		
		#endregion
	}
}
