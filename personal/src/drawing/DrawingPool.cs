/*
 * Keeps one process-wide map from string keys to any objects. getInstance builds the map on its
 * first call.
 */
using System;

namespace personal.drawing
{
	/// <summary>
	/// Summary description for DrawingPool.
	/// </summary>
	public class DrawingPool
	{
		private static DrawingPool _instance;
		private System.Collections.Hashtable _objects;

		private DrawingPool()
		{
			_objects = new System.Collections.Hashtable();
		}

		public static DrawingPool getInstance()
		{
			if (_instance == null)
			{
				_instance = new DrawingPool();
			}

			return _instance;
		}

		public Object getObject(string key)
		{
			// A missing key returns null, the same result as a key stored with a null value.
			Object res = null;
			if (_objects.Contains(key))
			{
				res = _objects[key];
			}

			return res;
		}

		/// <summary>
		/// An existing key gets its value replaced here, because Hashtable.Add would throw on a
		/// duplicate key.
		/// </summary>
		public void setObject(string key, Object obj)
		{
			if (_objects.Contains(key))
			{
				_objects[key] = obj;
			}
			else
			{
				_objects.Add(key, obj);
			}
		}

		public bool hasObject(string key)
		{
			return _objects.Contains(key);
		}
	}
}
