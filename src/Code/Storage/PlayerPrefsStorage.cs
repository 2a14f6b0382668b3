/*
 * Stores and reads values in Unity PlayerPrefs through the IStorage interface. Each generic Save
 * or Load goes to a per-type helper picked by GetClass. Int, float and string values map straight
 * onto the matching PlayerPrefs calls. Any other serializable type is turned into a string by Util
 * and kept as a PlayerPrefs string. Key checks, key removal and wiping everything act on
 * PlayerPrefs directly.
 */
using UnityEngine;

namespace Code.Storage
{
	internal class PlayerPrefsStorage : IStorage
	{
		public void DeleteStorage()
		{
			PlayerPrefs.DeleteAll();
		}

		public bool IsSuchKey(string key)
		{
			return PlayerPrefs.HasKey(key);
		}

		public void Load<T>(string key, out T data)
		{
			GetClass<T>().Load(key, out data);
		}

		public void RemoveKey(string key)
		{
			PlayerPrefs.DeleteKey(key);
		}

		public void Save<T>(string key, T data)
		{
			GetClass<T>().Save(key, data);
		}

		/// <summary>
		/// Types are tested in order: int, then float, then string, then any serializable type. For
		/// example, T = double matches none of the first three but is serializable, so it goes to
		/// the binary helper. Any other type throws. Each cast holds because T equals the helper's
		/// type argument.
		/// </summary>
		private IStorageHelper<T> GetClass<T>()
		{
			if (typeof(T) == typeof(int))
				return (IStorageHelper<T>)IntPlayerPrefsStorage.instace;
			if (typeof(T) == typeof(float))
				return (IStorageHelper<T>)FloatPlayerPrefsStorage.instace;
			if (typeof(T) == typeof(string))
				return (IStorageHelper<T>)StringPrefsStorage.instace;
			if (typeof(T).IsSerializable)
				return BinaryPrefsStorage<T>.instace;
			throw new System.Exception("type not supported " + typeof(T).Name);
		}
	}

	internal class IntPlayerPrefsStorage : IStorageHelper<int>
	{
		public static IntPlayerPrefsStorage instace = new IntPlayerPrefsStorage();

		private IntPlayerPrefsStorage()
		{ }

		public void Load(string key, out int data)
		{
			// PlayerPrefs.GetInt yields 0 when the key is absent, so a missing int loads as 0.
			data = PlayerPrefs.GetInt(key);
		}

		public void Save(string key, int data)
		{
			PlayerPrefs.SetInt(key, data);
		}
	}
	internal class FloatPlayerPrefsStorage : IStorageHelper<float>
	{
		public static FloatPlayerPrefsStorage instace = new FloatPlayerPrefsStorage();

		private FloatPlayerPrefsStorage()
		{ }
		public void Load(string key, out float data)
		{
			data = PlayerPrefs.GetFloat(key);
		}

		public void Save(string key, float data)
		{
			PlayerPrefs.SetFloat(key, data);
		}
	}

	internal class StringPrefsStorage : IStorageHelper<string>
	{
		public static StringPrefsStorage instace = new StringPrefsStorage();

		private StringPrefsStorage()
		{ }

		public void Load(string key, out string data)
		{
			data = PlayerPrefs.GetString(key);
		}

		public void Save(string key, string data)
		{
			PlayerPrefs.SetString(key, data);
		}
	}

	internal class BinaryPrefsStorage<T> : IStorageHelper<T>
	{
		/// <summary>
		/// Static fields are per constructed generic type, so each T gets its own instance.
		/// </summary>
		public static BinaryPrefsStorage<T> instace = new BinaryPrefsStorage<T>();

		private BinaryPrefsStorage()
		{ }

		public void Load(string key, out T data)
		{
			// Reads back the string that Save wrote for this key and rebuilds a T from it with
			// Util.
			var binaryData = PlayerPrefs.GetString(key);
			data = Assets.Code.Auxiliary.Util.DeserializeFromString<T>(binaryData);
        }

		public void Save(string key, T data)
		{
			var dataSerialized = Assets.Code.Auxiliary.Util.SerializeToString(data);
			PlayerPrefs.SetString(key, dataSerialized);
        }
	}
}
