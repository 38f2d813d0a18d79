/*
 * Holds process-wide settings as public static fields that other code reads and writes directly:
 * tree behaviour flags, supported file types, size and time-window limits, list view layout, file
 * paths and display strings. Time spans are stored as DateTime ticks. Per-user settings sit in the
 * nested Options class, of which two shared instances are kept and copied between with assign.
 */
using System;
using lanvatec.player.mp3;
using lanvatec.threading;
using personal.media;
using lanvatec.windows.forms.treelistview;
using lanvatec.windows.forms.playercontrol;
using lanvatec.collections.tree;
using lanvatec.util;
using personal.collections.tree;
using System.Windows.Forms;
using System.Reflection;
using System.Collections;

namespace lanvatec
{
	public class Common
	{
		public static bool ON_MOVE_REMOVE_FROM_CHILDS = true;
		public static bool ON_REMOVE_REMOVE_FROM_CHILDS = true;
		public static bool PARENT_ACTIVE_STATE_AFFECTS_CHILDREN = false;
		/// <summary>
		/// Always the inverse of PARENT_ACTIVE_STATE_AFFECTS_CHILDREN, so with the false default it
		/// is true; it has no setter of its own.
		/// </summary>
		public static bool CHECK_UNCHECK_INTERNAL_ONLY
		{
			get { return !PARENT_ACTIVE_STATE_AFFECTS_CHILDREN; }
		}

		/// <summary>
		/// Both extension arrays list the same four types in the same order; the next string uses
		/// the file dialog filter form, a description, then a bar, then semicolon-separated
		/// patterns.
		/// </summary>
		public static string[] SUPPORTED_FILE_TYPES_EXTENSIONS = new string[]{".mid", ".mp3", ".wav", ".wma"};
		public static string[] SUPPORTED_FILE_TYPES_EXTENSIONS_WITH_ASTERIX = new string[]{"*.mid", "*.mp3", "*.wav", "*.wma"};
		public static string SUPPORTED_FILE_TYPES_EXTENSION_WITH_DESCRIPTION = "Music files (*.MID; *.MP3; *.WAV; *.WMA)|*.mid; *.mp3; *.wav; *.wma";

		public static int SIZE_OF_HISTORY = 50;
		public static int MINIMUM_SIZE_OF_HISTORY = 0;
		public static int MAXIMUM_SIZE_OF_HISTORY = 100;

		public static int SIZE_OF_MOST_PLAYED_PLAYLIST = 25;
		public static int MINIMUM_SIZE_OF_MOST_PLAYED_PLAYLIST = 5;
		public static int MAXIMUM_SIZE_OF_MOST_PLAYED_PLAYLIST = 100;

        /// <summary>
        /// A tick is 100 nanoseconds, so a second is 10,000,000 ticks, an hour 36,000,000,000 and a
        /// day 864,000,000,000; the 12-hour default below is 432,000,000,000.
        /// </summary>
        public static long TICKS_PER_SECOND = 10*1000*1000;
        public static long TICKS_PER_MINUTE = 60*TICKS_PER_SECOND;
        public static long TICKS_PER_HOUR = 60*TICKS_PER_MINUTE;
        public static long TICKS_PER_DAY = 24*TICKS_PER_HOUR;

        public static long RECENTLY_PLAYED_NUMBER_OF_TICKS = 12*TICKS_PER_HOUR;
        public static long RECENTLY_PLAYED_MAXIMUM_NUMBER_OF_TICKS = 7*TICKS_PER_DAY;
        public static long RECENTLY_PLAYED_MINIMUM_NUMBER_OF_TICKS = 30*TICKS_PER_MINUTE;

        public static long RECENTLY_ADDED_NUMBER_OF_TICKS = 3*TICKS_PER_DAY;
        public static long RECENTLY_ADDED_MAXIMUM_NUMBER_OF_TICKS = 31*TICKS_PER_DAY;
        public static long RECENTLY_ADDED_MINIMUM_NUMBER_OF_TICKS = 3*TICKS_PER_HOUR;

		public class Options
		{
			public bool PLAY_SONG_AT_STARTUP = false;

			public bool SHOW_LANVATEC_SONG_IN_MESSENGER = true;
			public bool SHOW_NUMBER_OF_SONGS_IN_PLAYLIST = true;

			public bool OBTAIN_ALBUM_IMAGE_FROM_WEB = true;

			public const int SOFTWARE_WINDOW_STATE_MAXIMIZED = 0;
			public const int SOFTWARE_WINDOW_STATE_NORMAL = 1;

			public int TREEVIEW_WIDTH = 160;

			public int SOFTWARE_WIDTH = 600;
			public int SOFTWARE_HEIGHT = 400;
			public int SOFTWARE_LEFT = 100;
			public int SOFTWARE_TOP = 100;
			public int SOFTWARE_WINDOW_STATE = SOFTWARE_WINDOW_STATE_NORMAL;


			/// <summary>
			/// Copies every public instance field declared on Options from opt by reflection, so
			/// added fields are included without edits here; the const window-state values are
			/// static and skipped. All current fields are bool or int, so nothing is shared with
			/// opt afterwards.
			/// </summary>
			public void assign(Options opt)
			{
				FieldInfo[] fields = (typeof(Options)).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				for(int i = 0; i < fields.Length; i++)
				{
					fields[i].SetValue(this, fields[i].GetValue(opt));
				}
			}
		}

		public static int numberOfSongsPlayed = 0;
		public static double totalLanvaTecTime = 0;

		public static DateTime timeLanvaTecOpened = DateTime.Now;

        public static bool SORT_LIST_UPON_EACH_CHANGE = true;
        public static int[] LISTVIEW_SHOWN_COLUMNS = new int[] { 16, 0, 1, 2, 14, 13, 15, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 };
        public static string[] LISTVIEW_CUSTOM_COLUMNS_MAPPING = new string[] { "Playcount", "Length", "Queue", "Name" };
        public static bool AUTOMATIC_RESIZE_COLUMN_HEADERS = false;
        public static int AUTOMATIC_RESIZE_MAX_COLUMN_WIDTH = 0;
        public static Hashtable LISTVIEW_COLUMNS_WIDTH;

        public static int[] LAST_USED_NODE = null;

        public static string DEFAULT_LIBRARY_PATH = Application.StartupPath + "\\Library.mlb";
        /// <summary>
        /// Static initializers run in declaration order, so this starts equal to
        /// DEFAULT_LIBRARY_PATH; placed above that field, it would read null.
        /// </summary>
        public static string LAST_LIBRARY_PATH = Common.DEFAULT_LIBRARY_PATH;
        public static string DEFAULT_PLAYER_SETTINGS = Application.StartupPath + "\\Player.plc";
        public static string DEFAULT_OPTIONS = Application.StartupPath + "\\Options.opt";

		public static string VERSION_SHORT_NAME = "LANVATEC 2.1";
		public static string VERSION_NAME = "LANVATEC 2.1";
        public static string VERSION_NUMBER = "2.0.19";
        public static string VERSION_DATE = "June 14, 2006";
        public static string WEB_SITE_ADDRESS = "www.musicplayer.example";

		public static  Options OPTIONS_LOADED = new Options();
		public static Options OPTIONS_CURRENT = new Options();
	}
}
