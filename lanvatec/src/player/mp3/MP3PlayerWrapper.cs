using System;
using personal.media;
using lanvatec.collections.tree;
using System.Windows.Forms;

namespace lanvatec.player.mp3
{
	/// <summary>
	/// MP3Player
	/// This wrapper will be used as an interface to another mp3 library
	/// 
	/// </summary>
	public class MP3PlayerWrapper
	{
		// We increase the Volume multiplier to 600
		// because it reaches the high range too quickly at 1000
		private const int VOLUME_MULTIPLIER = 600;
		private const int BALANCE_MULTIPLIER = 700;

		private personal.media.MP3Player _player;
		private MP3Item _currentMP3;

		private static MP3PlayerWrapper _instance;
		
		private MP3PlayerWrapper()
		{	
			_player = new personal.media.MP3Player();
			_player.Initialize();
		}

		/// <summary>
		/// Lazily created without locking; the constructor initializes the underlying player once
		/// for the whole application.
		/// </summary>
		public static MP3PlayerWrapper getInstance()
		{
			if( _instance == null )
			{
				_instance = new MP3PlayerWrapper();
			}

			return _instance;
		}

		public void registerPlayerListener( IMP3PlayerListener listener )
		{
			// Each registration adds new handlers, so registering the same listener twice makes it
			// receive every event twice.
			this._player.ended += new onEnded( listener.onEnded );
			this._player.timeChanged += new onTimeChanged( listener.onTimeChanged );
			this._player.loaded += new onLoaded( listener.onLoaded );
			this._player.error += new onError( listener.onError );
		}

		public void unregisterPlayerListener( IMP3PlayerListener listener )
		{
			this._player.ended -= new onEnded( listener.onEnded );
			this._player.timeChanged -= new onTimeChanged( listener.onTimeChanged );
			this._player.loaded -= new onLoaded( listener.onLoaded );
			this._player.error -= new onError( listener.onError );
		}

		/// Settings
		// Volume
		// 1000 is higher volume
		// 200 is lower volume

		// Balance
		// 1000 is only right
		// 0 is only left
		// 500 is center
		public int Volume
		{
			get
			{
				return (int)( 1000 * Math.Pow( 2, (double)this._player.Volume/ VOLUME_MULTIPLIER ) );
			}
			// Maps 1000 to 0 and halves the level for every 600 units, so 500 gives -600. A value
			// of 0 sets -10000 instead of taking the log of zero.
			set
			{
				int vol = -10000;
				if( value != 0 )
					vol = (int)( -VOLUME_MULTIPLIER * ( (Math.Log( 1000 ) - Math.Log( value ) ) / Math.Log( 2 ) ) );
				
				this._player.Volume = vol;
			}
		}

		public double Seek
		{
			get
			{
				getInstance();
				return this._player.getSeekPosition();
			}
			set
			{
				this._player.setSeekPosition( value );
			}
		}

		// Get the duration only if the MP3 file has already been loaded
		public double Duration
		{
			get
			{
				getInstance();

				return this._player.getDuration();
			}
		}

		public int Balance
		{
			get
			{
				getInstance();

				int balance = this._player.Balance;

				// Inverts the setter: a positive raw balance maps to 500..1000 and a negative one
				// to 0..500.
				if( balance > 0 )
					return (int)( -500 * ( Math.Pow( 2, (double)balance / -BALANCE_MULTIPLIER ) ) ) + 1000;
				else
					return (int)( 500 * ( Math.Pow( 2, (double)balance / BALANCE_MULTIPLIER ) ) );
			}
			set
			{
				int bal;
				
				// We increase the precision so that we can have 0 and 1000( full on the left, and full on the right)
				// instead of 10 and 990
				if( value == 1000 )
					bal = 10000;
				else if( value == 0 )
					bal = -10000;
				else if( value > 500 )
					bal = (int)( BALANCE_MULTIPLIER * ( ( Math.Log( 500 ) - Math.Log( 1000 - value ) ) / Math.Log( 2 ) ) );
				else
					bal = (int)( -BALANCE_MULTIPLIER * ( ( Math.Log( 500 ) - Math.Log( value ) ) / Math.Log( 2 ) ) );

				this._player.Balance = bal;
			}
		}

		public MP3Item Current
		{
			get { return this._currentMP3; }
		}

		public double getDuration( string filePath )
		{
			return this._player.getDuration( filePath );
		}

		public void Load( MP3Item mp3 )
		{
			bool success = false;

			if( mp3 != null )
			{
				this._currentMP3 = mp3;
				// The previous file is released before the new one is loaded, and play starts only
				// if the load succeeded.
				this._player.Dispose(); // De-load the actual mp3
				success = this._player.Load( mp3.filePath );

				// If succesfully loaded, then play the mp3
				if( success )
				{
					this._player.Play();
				}
			}
		}


		public void UnloadPlayer()
		{
			this._player.Stop();
			this._player.Dispose();
			this._player.SuspendTimeThread();
		}

		public void Play()
		{
				this._player.Play();
		}

		public void Pause()
		{
				this._player.Pause();
		}

		public void Stop()
		{
				this._player.Stop();
		}
	}

}
