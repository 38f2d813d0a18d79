
/*
 * One shared manager that asks a Picker for the next or previous MP3Item and loads the result into
 * the player wrapper. Queue and unqueue calls pass straight through to the picker. The instance is
 * created on the first getInstance call, and its constructor registers it as a player listener.
 * All four listener callbacks are empty.
 */
using lanvatec.collections.tree;
using lanvatec.player.mp3;

namespace lanvatec.util.picker
{
	/// <summary>
	/// Summary description for PickerManager.
	/// </summary>
	public class PickerManager : IMP3PlayerListener
	{

		#region MEMBERS
		private static PickerManager _instance = null;
		private Picker _picker   = null;
		#endregion MEMBERS

		#region CONSTRUCTOR
		/// <summary>
		/// Singleton Constructor
		/// </summary>
		private PickerManager()
		{
			_picker = new Picker();

			// This runs once, because the constructor is only reached from the first getInstance
			// call.
			MP3PlayerWrapper.getInstance().registerPlayerListener(this);			
		}

		public static PickerManager getInstance()
		{
			if (_instance == null)
			{
				_instance = new PickerManager();
			}
			return _instance;
		}
		#endregion CONSTRUCTOR

		#region PROPERTIES
		public Picker picker
		{
			get
			{
				return _picker; 
			}
		}
		#endregion PROPERTIES
		

		#region METHODS
		public void next()
		{
			next(false);
		}
		/// <summary>
		/// The flag goes to the picker unchanged. The parameterless overload passes false.
		/// </summary>
		public void next(bool forceNextOnReverseIfPossible)
		{
			MP3Item nextItem = _picker.next(forceNextOnReverseIfPossible);
			// A null from the picker means nothing to play, so whatever is loaded stays loaded.
			if (nextItem != null)
			{
				MP3PlayerWrapper.getInstance().Load(nextItem);				
			}
		}
		public void next(MP3Item mp3)
		{
			if (mp3 == null)
			{
				return;
			}

			// The picker is told about the chosen item before it is loaded. A null item is ignored
			// entirely.
			_picker.next(mp3);
			MP3PlayerWrapper.getInstance().Load(mp3);
		}
		public void previous()
		{
			MP3Item previousItem = _picker.previous();
			if (previousItem != null)
			{
				MP3PlayerWrapper.getInstance().Load(previousItem);
			}
		}
		public void queue(MP3Item mp3)
		{
			_picker.queue(mp3);
		}
		public void unqueue(MP3Item mp3)
		{
			_picker.unqueue(mp3);			
		}

		#region implementation of IMP3PlayerListener
		public void onTimeChanged(string fileName, double position, double duration)
		{
		}
		public void onEnded(string fileName)
		{			
		}
		public void onLoaded(string fileName)
		{						
		}
		public void onError(string fileName , string error)
		{
		}
		#endregion implementation of IMP3PlayerListener
		#endregion METHODS
	}
}
