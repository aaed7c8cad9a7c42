/*
 * Holds the persisted settings of the search results component and saves or loads them as XML
 * through XmlSerializer. Failures in either direction are reported through MessengerInfoMessage
 * rather than thrown, and a failed read falls back to a default instance.
 */
namespace Component.SearchResults.Data
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Xml.Serialization;
    using Bible.Common.Actions;
    using Component.SearchResults.Properties;

	[Serializable]
	public class Configuration
	{
		public int PanelCount { get; set; }
		public bool ShowGroups { get; set; }

		/// <summary>
		/// These are the defaults used when no file can be read: one panel, with groups shown.
		/// </summary>
		public Configuration()
		{
			PanelCount = 1;
			ShowGroups = true;
		}

		#region Serialization of configuration
		/// <summary>
		/// Returns false after reporting the exception, and true once written. StreamWriter creates
		/// the file or overwrites an existing one.
		/// </summary>
		internal bool WriteConfiguration(string filename, object owner)
		{
			try
			{
				XmlSerializer serializer = new XmlSerializer(this.GetType());
				using (TextWriter writer = new StreamWriter(filename))
				{
					serializer.Serialize(writer, this);
					writer.Flush();
				}
			}
            catch (Exception ex)
            {
                MessengerInfoMessage.SendExceptionMessage(owner, Resources.FailedToSaveConfigurationMessage, ex);
                return false;
            }
            return true;
        }

		internal static Configuration ReadConfiguration(string filename, object owner)
		{
            Configuration config = null;
            try
            {
                using (FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
                    // With DTDs prohibited and no resolver, the reader neither processes DTDs nor
                    // fetches external resources.
                    XmlReaderSettings readerSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(fileStream, readerSettings))
                    {
                        config = (Configuration)serializer.Deserialize(reader);
                    }
                }
            }
            catch (Exception ex)
            {
				// A missing file also lands here, because FileMode.Open throws, so a message is
				// sent even then.
				config = new Configuration();
                MessengerInfoMessage.SendExceptionMessage(owner, Resources.FailedToReadConfigurationMessage, ex);
            }
            return config;
		}
		#endregion
	}
}
