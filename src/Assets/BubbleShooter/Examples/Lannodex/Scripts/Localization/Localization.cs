using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using QuameVio.ServerService;
using UnityEngine;

namespace QuameVio.Frameworks.Localization
{
	/// <summary>
	/// The game's texts by id, in the device's language: read from Resources/Localization/&lt;Language&gt; (English when the
	/// language has no texts), and replaced by a newer copy downloaded from the content server.
	/// </summary>
	public static class Localization
	{
		private const string RESOURCE_FOLDER = "Localization/";
		private const SystemLanguage DEFAULT_LANGUAGE = SystemLanguage.English;

		private static Dictionary<string, string> s_texts;
		private static SystemLanguage s_language;

		private static Dictionary<string, string> texts
		{
			get
			{
				if (s_texts == null)
				{
					s_language = Application.systemLanguage;
					TextAsset data = Resources.Load<TextAsset>(RESOURCE_FOLDER + s_language);
					if (data == null)
					{
						s_language = DEFAULT_LANGUAGE;
						data = Resources.Load<TextAsset>(RESOURCE_FOLDER + s_language);
					}
					s_texts = data != null ? Parse(data.text) : new Dictionary<string, string>();
				}
				return s_texts;
			}
		}

		private static Dictionary<string, string> Parse(string json)
		{
			return JsonConvert.DeserializeObject<Dictionary<string, string>>(json) ?? new Dictionary<string, string>();
		}

		public static SystemLanguage GetLanguageEnum()
		{
			Dictionary<string, string> loaded = texts;
			return s_language;
		}

		public static bool HasTextId(string id)
		{
			return !string.IsNullOrEmpty(id) && texts.ContainsKey(id);
		}

		/// <summary>The text of the id, or the id itself when there is none.</summary>
		public static string GetText(string id)
		{
			string text;
			if (id != null && texts.TryGetValue(id, out text))
			{
				return text;
			}
			LogIt.Warn("Localization", "No text for id " + id);
			return id;
		}

		/// <summary>A number written with the language's digit grouping (1,000).</summary>
		public static string ConvertInt(int value)
		{
			return value.ToString("N0", CultureInfo.GetCultureInfo("en-US"));
		}

		/// <summary>Asks the content server for the language's texts; once downloaded they replace the built-in ones.</summary>
		public static void DownloadFromCDN()
		{
			if (BaseDownloadManager.Instance == null)
			{
				LogIt.Warn("Localization", "No download manager: keeping the built-in texts");
				return;
			}

			string fileName = "Localization_" + GetLanguageEnum() + ".json";
			BaseDownloadManager.Instance.QueueHighPriorityDownload(fileName, (success, path) =>
			{
				IFileInfo info = BaseDownloadManager.Instance.GetFileInfo(fileName);
				if (success && File.Exists(info.LocalPath))
				{
					s_texts = Parse(File.ReadAllText(info.LocalPath));
				}
			}, false);
		}
	}
}
