/*
 * Imports a legacy dictionary from a .dct data file and the .idx index file with the same base
 * name. The first 1024 characters of the data file hold the title, code and language, which are
 * saved first. Each index pair then names an entry and gives where its description sits in the
 * data file. All entries are added in one call at the end. Failures are reported through
 * ImportFinished when it has a subscriber and rethrown otherwise.
 */
namespace Component.DictionaryTools.Import
{
	using System;
	using System.IO;
	using System.Collections.ObjectModel;
	using System.Text.RegularExpressions;
	using Source.DictionaryData;
	using System.Collections.Generic;

	public class LegacyImportProcessor : IImportProcessor
	{
		/// <summary>
		/// Occurs when the import process finishes with success or error.
		/// </summary>
		public event ImportFinishedEventHandler ImportFinished;

		/// <summary>
		/// Occurs when an import steps are processed for a specific file.
		/// </summary>
		public event ImportStepEventHandler ImportStep;

		Regex paragraphNumberRegEx = new Regex(@"\[[0-9]*\]");

		/// <summary>
		/// Processes a file and inserts its entries to Dictionary database.
		/// </summary>
		/// <param name="filePath">A full path to .dct file.</param>
		public void ProcessFile(string filePath)
		{
			try
			{
				string fileDict = filePath.Trim();
				// Same path with the extension swapped; for example, "foo.dct" gives "foo.idx".
				string fileIndex = Path.ChangeExtension(fileDict, "idx");
				string folderName = Path.GetFileNameWithoutExtension(fileIndex);

				var indexFileContent = File.ReadAllText(fileIndex);
				var dictFileContent = File.ReadAllText(fileDict);
				// A data file shorter than 1024 characters throws here and is reported as a failed
				// import.
				var dictFileInfo = dictFileContent.Substring(0, 1024);

				// Header pieces 3, 5 and 7 after splitting on CR and '§' are title, code and
				// language; fewer than 8 pieces throws.
				var dictFileInfoItems = dictFileInfo.Split(new char[] { '\r', '§' });
				var title = dictFileInfoItems[3].Trim();
				var code = dictFileInfoItems[5].Trim();
				var language = dictFileInfoItems[7].Trim();

				DictionaryInfo dictInfo = new DictionaryInfo();
				dictInfo.Title = title;
				dictInfo.Code = code;
				dictInfo.Language = language;
				dictInfo.SaveDictionaryInfo();

				// ImportStep is raised only when it has a subscriber.
				if (ImportStep != null)
				{
					ImportStep(this, new ImportStepEventArgs(string.Format("{0}\r\n{1}\r\n{2}\r\n", title, code, language), 0, false));
				}

				// Pieces alternate between entry name and position field.
				string[] indexFileItems = indexFileContent.Split(new char[] { ';', '§' });
				Collection<DictionaryItem> entries = new Collection<DictionaryItem>();

				var indexLength = indexFileItems.Length;
				// Each pair needs one piece after it. With [n0, p0, n1, p1, ""] both pairs are
				// read, while with [n0, p0, n1, p1] the loop stops after the first pair.
				for (int i = 0; i + 2 < indexLength; i = i + 2)
				{
					var entryName = indexFileItems[i];
					// The first nine characters give a 1-based start and the characters from index
					// 10 give the length. For example, "000000101,000000020" takes 20 characters
					// starting at 0-based index 100.
					int startPosition = int.Parse(indexFileItems[i + 1].Substring(0, 9));
					int definitionLength = int.Parse(indexFileItems[i + 1].Substring(10));
					string description = dictFileContent.Substring(startPosition - 1, definitionLength);

					entries.Add(new DictionaryItem() { Entry = entryName, Description = description });

					// Because i steps by 2, this fires for every fifth entry; i = 10 with 200
					// pieces reports 5 percent.
					if (i % 10 == 0)
					{
						if (ImportStep != null)
						{
							ImportStep(this, new ImportStepEventArgs(null, (((double)i) / indexLength) * 100, false));
						}
					}
				}

				// Entries are added only after every one has parsed, so a parse failure adds none
				// of them.
				dictInfo.AddDictionaryEntries(entries);

				if (ImportFinished != null)
				{
					ImportFinished(this, new ImportFinishedEventArgs(string.Format(Properties.Resources.ImportSummaryMessageText, filePath, 100), false));
				}
			}
			catch (Exception ex)
			{
				// Without a subscriber the exception is rethrown to the caller.
				if (ImportFinished != null)
				{
					ImportFinished(this, new ImportFinishedEventArgs("Import failed, " + ex.Message, true));
				}
				else
				{
					throw;
				}
			}
		}
	}
}
