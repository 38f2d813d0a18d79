/*
 Program   : MP3Player
 Purpose   : Wrapper around MP3 specific library.  
 */
using System;
using System.IO;
using System.Threading;

namespace personal.media {

    /// <summary>
    /// Raised from the polling thread, so handlers run off the thread that loaded or played the
    /// file.
    /// </summary>
    public delegate void onTimeChanged(string fileName, double position, double duration);
    public delegate void onEnded(string fileName);
    public delegate void onLoaded(string fileName);
    public delegate void onError(string fileName, string error);

    [Serializable]
    public class MP3Player {
        public const int VALID_FILE       = 0;
        public const int MISSING_FILE     = 1;
        public const int CORRUPTED_FILE   = 2;

        /// <summary>
        /// Starts at -10000, the lowest DirectX audio volume, so a file loaded before Volume is set
        /// plays silently.
        /// </summary>
        private int volume = -10000;
        private bool _isMute;
        private bool _isRandom = true;

        public event onTimeChanged timeChanged;
        public event onEnded ended;
        public event onLoaded loaded;
        public event onError error;
        /// <summary>
        /// Cached so it can be set before any file is loaded; Load applies it to each new audio
        /// object.
        /// </summary>
        private int balance;
        /// <summary>
        /// Once true, the polling loop exits after its current pass; nothing in this class sets it
        /// back to false.
        /// </summary>
        [NonSerialized]
        private bool suspended;
        /// <summary>
        /// Replaced on each Load; Dispose releases the current one but leaves the reference, so
        /// members test Disposed as well as null.
        /// </summary>
        [NonSerialized]
        private Microsoft.DirectX.AudioVideoPlayback.Audio oAudio;
        [NonSerialized]
        private String _loadedFileName;
        /// <summary>
        /// Set by the Ending handler and consumed by the polling loop, which turns it into a single
        /// ended event.
        /// </summary>
        [NonSerialized]
        private bool isMediaEnded;
        [NonSerialized]
        private bool isPlaying;
        [NonSerialized]
        private double dCurrentPosition;
        [NonSerialized]
        private Thread  timeThread;

        
        /// <summary>
        /// Must run before any timeChanged or ended event can fire. Each call resets the playback
        /// flags and starts a further lowest-priority polling thread.
        /// </summary>
        public void Initialize() {
            this.isMediaEnded = false;
            this.isPlaying    = false;
            this.dCurrentPosition   = 0;

            ThreadStart tStart = new ThreadStart(this.runTimeThread);
            timeThread = new Thread(tStart);
            timeThread.Name = "Initialize MP3Player";
            timeThread.Priority = ThreadPriority.Lowest;
            timeThread.Start();
        }

        /// <summary>
        /// Only records the end; the polling loop raises ended on its next tick.
        /// </summary>
        void oAudio_Ending(object sender, EventArgs e) {
            this.isPlaying      = false;
            this.isMediaEnded   = true;
        }
        /// <summary>
        /// Polls every 100 ms. After playback finishes it raises ended once; otherwise it raises
        /// timeChanged while playing. It raises nothing when no undisposed audio is loaded.
        /// </summary>
        public void runTimeThread() {
            while (!suspended) {
                if ( (this.oAudio !=null) && (!this.oAudio.Disposed) ) {
                  // ended is raised once: the flag is cleared first, or each 100 ms tick until a
                  // listener has loaded the next song would end that song too.
                  if (this.isMediaEnded) {
                    this.isMediaEnded = false;
                    if (ended!=null) {
                        ended(_loadedFileName);
                    }
                  }
                  else if (this.isPlaying) {
                    if (timeChanged!=null) {
                        timeChanged(_loadedFileName,this.getSeekPosition(), this.getDuration());
                    }
                  }
                }
                // At this rate a 3-minute song produces about 180 × 10 = 1800 timeChanged calls.
                Thread.Sleep(100);
            }
        }
        /// <summary>
        /// The loop sees the flag after its current sleep and then returns, so the thread ends on
        /// its own.
        /// </summary>
        public void SuspendTimeThread() {
            suspended = true;               
        }
        /// <summary>
        /// Ends the polling thread at once instead of waiting for the suspended flag.
        /// </summary>
        public void Kill() {
            try {
                timeThread.Abort();
            }
            catch (ThreadAbortException) {
            }
        }
        /// <summary>
        /// Unhooks Ending before disposing so a released object cannot mark an end. The flags are
        /// then cleared so the polling loop reports nothing stale.
        /// </summary>
        public void Dispose() {
            if (this.oAudio!=null) {
                if ( !this.oAudio.Disposed ) {
                    this.oAudio.Ending -= new EventHandler(oAudio_Ending);
                    this.oAudio.Dispose();
                    this.isPlaying = false;
                    this.isMediaEnded = false;
                }
                GC.Collect();   // forced to do garbage collection function
            }
        }

        /// <summary>
        /// Records the name before any check, so the error and loaded handlers receive it even on
        /// failure. A missing file gives false with "Missing"; a file DirectX cannot open gives
        /// false with "Corrupted". Load does not start playback; Play must follow.
        /// </summary>
        public bool Load(string fileName) {
            bool isOK = true;
            this._loadedFileName = fileName;
            if (File.Exists(fileName)) {
                try {
                    this.oAudio = Microsoft.DirectX.AudioVideoPlayback.Audio.FromFile(fileName);
                    // The cached balance and volume carry over from settings made before loading
                    // or on a previous file.
                    this.oAudio.Balance = this.balance;
                    this.oAudio.Volume  = this.volume;
                    this.oAudio.Ending += new EventHandler(this.oAudio_Ending);
                    if (loaded!=null) {
                        loaded(this._loadedFileName);
                    }
                }
                catch (System.Exception) {
                    isOK = false;
                    if (error!=null) {
                        error(this._loadedFileName, "Corrupted");
                    }
                }
            }
            else {
                isOK = false;
                if (error!=null) {
                    error(this._loadedFileName, "Missing");
                }
            }
            GC.Collect();
            return isOK;
        }
        
        #region Properties
        /// <summary>
        /// Only a stored flag: setting it leaves the audio volume unchanged, and setting Volume on
        /// loaded audio clears it.
        /// </summary>
        public bool isMute {
            get {
                return this._isMute;
            }
            set {
                this._isMute = value;
            }
        }
        /// <summary>
        /// Stored only; it defaults to true and no member of this class reads it.
        /// </summary>
        public bool isRandom {
            get {
                return this._isRandom;
            }
            set {
                this._isRandom = value;
            }
        }
        #endregion
        
        /// <summary>
        /// Ignored while already playing. It clears any pending end flag so a stale end is not
        /// reported after a restart.
        /// </summary>
        public void Play() {
            if ( (this.oAudio !=null) && (!this.oAudio.Disposed) && (!this.isPlaying) ) {
                this.isPlaying    = true;
                this.isMediaEnded = false;
                this.oAudio.Play();
            }
        }
        /// <summary>
        /// Saves the position at the moment of pausing; Play resumes from the audio object's own
        /// position.
        /// </summary>
        public void Pause() {
            if ( (this.oAudio !=null) && (!this.oAudio.Disposed) ) {
                this.dCurrentPosition = this.oAudio.CurrentPosition;
                this.oAudio.Pause();
                this.isPlaying    = false;
            }
        }
        /// <summary>
        /// Rewinds to zero and drops any pending end, so ended does not fire for a stopped song.
        /// </summary>
        public void Stop() {
            if ( (this.oAudio !=null) && (!this.oAudio.Disposed) ) {
                this.oAudio.Stop();
                this.dCurrentPosition = 0;
                this.isPlaying    = false;
                this.isMediaEnded = false;
            }
        }

        public double getSeekPosition() {
            if ( (this.oAudio !=null) && (!this.oAudio.Disposed) ) {
                return this.oAudio.CurrentPosition;
            }
            else {
                return 0;
            }
        }
        public void setSeekPosition(double dPosition) {
            if ( (this.oAudio !=null) && (!this.oAudio.Disposed) ) {
                this.oAudio.CurrentPosition = dPosition;
            }
        }

        public int Volume {
            get {
                return volume;
            }
            // With live audio the value goes to the audio object first, then into the cache, and
            // mute is cleared. When the audio has been disposed, the value is dropped entirely.
            // With no audio loaded, it is only cached for the next Load.
            set {
                if (this.oAudio!=null) {
                    if ( !this.oAudio.Disposed ) {
                        this._isMute    = false;
                        this.volume     = this.oAudio.Volume = value;
                    }
                }
                else {
                    this.volume     = value;
                }
            }
        }
        public int Balance {
            get {
                return this.balance;
            }
            // Follows the same rules as Volume, except that mute is left alone.
            set {
                if (this.oAudio!=null) {
                    if ( !this.oAudio.Disposed ) {
                        this.balance = this.oAudio.Balance = value;
                    }
                }
                else {
                    this.balance = value;
                }
            }
        }
        /// <summary>
        /// Returns 0 when nothing usable is loaded, the same as getSeekPosition.
        /// </summary>
        public double getDuration() {
            if ( (this.oAudio !=null) && (!this.oAudio.Disposed) ) {
                return this.oAudio.Duration;
            }
            else {
                return 0;
            }
        }
        /// <summary>
        /// Opens a separate audio object only to read a file's duration, then disposes it. Any
        /// failure, including a missing file, returns 0.
        /// </summary>
        public double getDuration(string filePath) {
            try {
                Microsoft.DirectX.AudioVideoPlayback.Audio oAudio = Microsoft.DirectX.AudioVideoPlayback.Audio.FromFile(filePath);
                double durationMediaFile = oAudio.Duration;
                oAudio.Dispose();
                return durationMediaFile;
            }
            catch {
                return 0;
            }
        }
        /// <summary>
        /// Returns the most recently requested name, even when that Load failed.
        /// </summary>
        public string CurrentlyPlaying() {
            return this._loadedFileName;
        }
    }
}
