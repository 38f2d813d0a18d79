/*
 * Holds one song file's data as a sortable tree item whose ID is the lowercase file path: its
 * name, extension, duration, play count, ID3 tags, dates, rating and state. The path constructor
 * fills these in for a file that exists on disk. The serialization constructor and GetObjectData
 * rebuild and store the persisted fields as one 13-slot array under the key "values", after the
 * base class handles its own part. The queue position and the int lastPlayed are kept only in
 * memory. The two sendContentWasChanged overloads pass changes on to the base class's change
 * event.
 */
namespace lanvatec.collections.tree
{
	using System;
	using System.IO;

	using personal.io.fileinfo.mp3;
	using personal.collections.tree;
	
	/// <summary>
	/// Summary description for MP3Item.
	/// </summary>
	[Serializable()]
	public class MP3Item : personal.collections.tree.ASortable
	{
		/// <summary>
		/// STATES numbers NOT_QUEUED_NOT_PLAYED 0, QUEUED 1 and NOT_QUEUED_PLAYED 2, the same ints
		/// as these three constants.
		/// </summary>
		public const int							STATE_VALID					= 0;
		public const int							STATE_MISSING				= 1;
		public const int							STATE_CORRUPTED				= 2;

		public const int							CHANGED_COUNT_EVENT			= 1;

		/// <summary>
		/// How a song stands for play; only NOT_QUEUED_NOT_PLAYED (a valid song) is picked at random.
		/// </summary>
		public enum STATES { NOT_QUEUED_NOT_PLAYED = STATE_VALID, QUEUED, NOT_QUEUED_PLAYED }

		private string								_fileExtension				= null;
		private string								_fileName					= null;
		private string								_filePath					= null;
		private string								_name;
		private double								_duration;
		private int									_playCount					= 0;
		private ID3TAG								_id3						= new ID3TAG(null, null);
		private ID3v1TAG							_id3v1; 
		private ID3v2TAG							_id3v2;
		private int									_state						= STATE_VALID;
		private DateTime							_lastPlayedDate;
		private DateTime							_dateAddedDate;
		private DateTime							_dateModifiedDate;
		private double								_rating						= 0.0;


		// Not serialized infos
		[NonSerialized]
		private int									_lastPlayed;
		[NonSerialized]
		private int									_queue;


		/// <summary>
		/// The base ID is filePath lowercased before the body runs, so a null path throws there.
		/// For a path with no file, the body returns at once and leaves the path, file name,
		/// extension and name null.
		/// </summary>
		public MP3Item(string filePath) : base(filePath.ToLower())
		{
			if(!File.Exists(filePath))
				return;

			_dateAddedDate = DateTime.Now;
			_state = STATE_VALID;
			playCount = 0;
			setFilePath(filePath);
			_name = _fileName;
		}

		// Deserialization constructor
		public MP3Item(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext ctxt) : base(info, ctxt)
		{

			// Serializable information
			object[] temp = (object[])info.GetValue("values", typeof(object[]));

			// Indices must match GetObjectData's 13 slots exactly. _name is not stored, so it is
			// taken from the file name again. _queue and _lastPlayed come back as 0.
			_fileExtension			= (string)temp[0];				
			_filePath				= (string)temp[1];				
			_fileName				= (string)temp[2];				
			_duration				= (double)temp[3];				
			_playCount				= (int)temp[4];				
			_id3					= (ID3TAG)temp[5];				
			_id3v1					= (ID3v1TAG)temp[6];				
			_id3v2					= (ID3v2TAG)temp[7];								
			_lastPlayedDate			= (DateTime)temp[8];
			_dateAddedDate			= (DateTime)temp[9];
			_dateModifiedDate		= (DateTime)temp[10];
			_rating					= (double)temp[11];
			_state					= (int)temp[12];
			_name					= _fileName;
		}

		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext ctxt)
		{
			// The base class writes its own data first; the array below holds only this class's
			// fields.
			base.GetObjectData(info, ctxt);
			
			// Serializable information
			object[] temp = new object[13];

			temp[0] = _fileExtension;				
			temp[1] = _filePath;				
			temp[2] = _fileName;				
			temp[3] = _duration;				
			temp[4] = _playCount;				
			temp[5] = _id3;				
			temp[6] = _id3v1;				
			temp[7] = _id3v2;								
			temp[8] = _lastPlayedDate;
			temp[9] = _dateAddedDate;
			temp[10] = _dateModifiedDate;
			temp[11] = _rating;
			temp[12] = _state;

			// A name set through the name property is not written, so after a reload the name
			// falls back to the file name.
			info.AddValue("values", temp);
		}


		/// <summary>
		/// For "C:\Music\Song.MP3" this gives the extension ".MP3", with its case kept, and the
		/// file name "Song".
		/// </summary>
		private void setFilePath(string filePath)
		{
			_filePath = filePath;
			_fileExtension = System.IO.Path.GetExtension(this._filePath);
			_fileName = System.IO.Path.GetFileNameWithoutExtension(this._filePath);
		}

		public void sendContentWasChanged()
		{
			base.sendChangedEvent();
		}

		/// <summary>
		/// Passes changeType on unchanged, for example CHANGED_COUNT_EVENT (1) or
		/// ChangeTypes.IDChange (2).
		/// </summary>
		public void sendContentWasChanged(int changeType)
		{
			base.sendChangedEvent(changeType);
		}

		public ID3TAG id3
		{
			get { return _id3; }
			set { _id3 = value; }
		}
		public ID3v1TAG id3v1
		{
			get { return _id3v1; }
			set { _id3v1 = value; }
		}
		public ID3v2TAG id3v2
		{
			get { return _id3v2; }
			set { _id3v2 = value; }
		}

		public string filePath
		{
			get { return _filePath; }
			set 
			{
				if(value != null)
				{
					setFilePath(value);
					// The ID is set to the lowercased path again, as in the constructor, so paths
					// differing only in case share one ID. The name is not changed.
					base.setID(_filePath.ToLower());
				}
			}
		}
		public string name
		{
			get { return _name; }
			set
			{
				// A null value is ignored and the old name is kept.
				if(value != null)
				{
					_name = value;
				}
			}
		}
		public string fileName
		{
			get 
			{
				return _fileName;		
			}
		}
		public string fileExtension
		{
			get { return _fileExtension; }
		}
		public int playCount
		{
			get { return _playCount; }
			set { _playCount = value; }
		}
		public int queue
		{
			get { return _queue; }
			set { _queue = value; }
		}
		public double duration
		{
			get { return _duration; }
			set { _duration = value; }
		}
		/// <summary>
		/// No check is made that the value is one of the STATE_ constants.
		/// </summary>
		public int state
		{
			get { return _state; }
			set 
			{
				_state = value; 
			}
		}
		public int lastPlayed
		{
			get { return _lastPlayed; }
			set { _lastPlayed = value; }
		}
		public DateTime lastPlayedDate
		{
			get { return _lastPlayedDate; }
			set {
				_lastPlayedDate = value;
			}
		}
		public DateTime dateAddedDate
		{
			get { return _dateAddedDate; }
			set {
				_dateAddedDate = value;
			}
		}
	}

	/// <summary>
	/// Change types a content change event carries besides 0 (a plain change) and
	/// MP3Item.CHANGED_COUNT_EVENT.
	/// </summary>
	public enum ChangeTypes { IDChange = 2 }
}
