/*
 * Holds named settings, numeric or string, keeping the constructed value so set_init can restore
 * it; every instance adds itself to one static list on construction, which getList returns.
 */
using System;
using System.Collections.Generic;

namespace QuaroLor
{
	public class Settings
	{
		public enum TYPE {
			STRING,
			INT,
			BOOL,
			WORD
		}

		/// <summary>
		/// The kind Config gives a numeric setting; it becomes the setting's TYPE, so a GUI value is
		/// an INT.
		/// </summary>
		public enum LIMIT {
			GUI = TYPE.INT,
			BOOL = TYPE.BOOL,
			WORD = TYPE.WORD
		}

		/// <summary>
		/// Created by the first constructed instance; getList returns null until then.
		/// </summary>
		private static List<Settings> list;

		/// <summary>
		/// init keeps the constructed value for set_init; limit is stored as given and defaults to
		/// 0.
		/// </summary>
		public int data, init, limit;
		public TYPE type;

		public string name, desc;
		public string str_data, str_init;

		public bool saveable;

		public Settings(string _name,string _desc,int  _data,LIMIT _type,int _limit=0)
		{
			name = _name;
			desc = _desc;
			data = _data;
			init = _data;
			type = (TYPE)_type;
			limit = _limit;
			saveable = true;

			listSetting();
		}

		public Settings(string _name,string _desc,string _data)
		{
			name = _name;
			desc = _desc;
			str_data = _data;
			str_init = _data;
			type = TYPE.STRING;

			saveable = true;
			listSetting();
		}

		/// <summary>
		/// This constructor makes a non-saveable value. type is left at 0, which equals TYPE.STRING.
		/// </summary>
		public Settings(string _name,int _data)
		{
			name = _name;
			data = _data;
			init = _data;
			saveable = false;

			listSetting();
		}

		public static List<Settings> getList()
		{
			return list;
		}

		private void listSetting()
		{
			if (list==null)
				list = new List<Settings>();

			list.Add(this);
		}

		public static bool operator == (Settings setting, string data)
		{
			if (setting.str_data==data)
				return true;
			return false;
		}
		
		public static bool operator == (Settings setting, int data)
		{
			if (setting.data==data)
				return true;
			return false;
		}

		public static bool operator != (Settings setting, string data)
		{
			if (setting.str_data!=data)
				return true;
			return false;
		}

		public static bool operator != (Settings setting, int data)
		{
			if (setting.data!=data)
				return true;
			return false;
		}

		/// <summary>
		/// No == overload takes two Settings, so this compares references; GetHashCode returning 0
		/// keeps equal objects' hashes equal but puts every instance in one hash bucket.
		/// </summary>
		public override bool Equals(object obj)
		{
			return	(	obj is Settings
					&& this == (Settings)obj	);
		}

		public override int GetHashCode()
		{
			return 0;
		}

		/// <summary>
		/// Flips the lowest bit: 0 becomes 1, 1 becomes 0, and 2 would become 3.
		/// </summary>
		public void toggle()
		{
			data ^= 1;
		}

		public int set_init()
		{
			data = init;
			return init;
		}
	}
}
