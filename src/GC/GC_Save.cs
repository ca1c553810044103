using Newtonsoft.Json;
using UnityEngine;

namespace GC
{
	/// <summary>
	/// The single-player game in progress, kept as Progress JSON in PlayerPrefs "Save" so that
	/// Continue on the title screen resumes it after a restart.
	/// </summary>
	[System.Serializable]
	public class GC_Save : _Abs
	{
		const string s_key = "Save";

		public Progress progress;

		public bool b_hasSave { get { return progress != null; } }

		public void Load()
		{
			string _s = PlayerPrefs.GetString(s_key, string.Empty);
			progress = string.IsNullOrEmpty(_s) ? null : JsonConvert.DeserializeObject<Progress>(_s);
		}

		public void Save(Progress _progress)
		{
			string _s = JsonConvert.SerializeObject(_progress);
			progress = JsonConvert.DeserializeObject<Progress>(_s);
			PlayerPrefs.SetString(s_key, _s);
			PlayerPrefs.Save();
		}

		public void ResetProgress()
		{
			progress = null;
			PlayerPrefs.DeleteKey(s_key);
			PlayerPrefs.Save();
		}
	}
}
