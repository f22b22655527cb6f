/*
 * Saves and loads one line of text per game title as a .sav file under Unity's persistent data
 * path. WriteCustom caches the data and writes the file at once. ReadCustom returns the cached
 * list while the title matches the last one used; otherwise it reads the file and waits up to
 * three seconds for the read flag. File errors are swallowed, so a failed read gives an empty
 * list.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;

using UnityEngine;

namespace TheBridge.Storage
{
	/// <summary>
	/// Uses local storage to write/read save data for a game save.
	/// </summary>
	internal class GameSaver
	{
		public static string persistentDataPath = Application.persistentDataPath;
		private string lastGameTitle;
		private string customFileName;
		private string customData;
		private bool hasFinishedCustomRead;
		private List<string> lastCustomRead;

		public GameSaver(string gameTitle)
		{
			lastCustomRead = new List<string>();

			lastGameTitle = string.Empty;
		}

		private void GetDevice(IAsyncResult result)
		{ }

		public void Reset()
		{
			try
			{
				if (TheBridge.GameElements.GameWorld.controller == null)
				{
					return;
				}
			}
			catch
			{ }
		}

		public void WriteCustom(string gameTitle, string data)
		{
			lastCustomRead.Clear();
			lastCustomRead.Add(data);
			lastGameTitle = gameTitle;

			try
			{
				customData = data;
				// Lower-casing happens before spaces are removed: "My Game" becomes "mygamesave",
				// stored as mygamesave.sav.
				customFileName = (gameTitle + "save").ToLower().Replace(" ", String.Empty);
				this.WriteCustomData(null);
			}
			catch
			{ }
		}

		public List<string> ReadCustom(string gameTitle)
		{
			// A different title drops the cache, so the next read goes to disk.
			if (!gameTitle.Equals(lastGameTitle))
			{
				lastCustomRead.Clear();
				lastGameTitle = gameTitle;
			}

			if (lastCustomRead.Count == 0)
			{
				try
				{
					hasFinishedCustomRead = false;
					customFileName = (gameTitle + "save").ToLower().Replace(" ", String.Empty);
					this.ReadCustomData(null);

                    // The deadline is three seconds ahead, polled every 10 ms; the flag is added
                    // to the list only if it was set in time.
                    long tStart = DateTime.UtcNow.Ticks + 3 * TimeSpan.TicksPerSecond;
                    while (DateTime.UtcNow.Ticks < tStart && !hasFinishedCustomRead)
                    {
						WorkQueue.Sleep(10);
					}

					if (hasFinishedCustomRead)
						lastCustomRead.Add(customData);
				}
				catch // This can throw an error if things are not exactly right.
				{ }
			}
			

			return lastCustomRead;
		}

		private void ReadCustomData(IAsyncResult result)
		{
			FileInfo theFile = new FileInfo(GameSaver.persistentDataPath + "/" + customFileName + ".sav");
			using (StreamReader sr = theFile.OpenText())
			{
				// Only the first line is read back, so data containing line breaks returns cut
				// off.
				customData = sr.ReadLine();
			}
			hasFinishedCustomRead = true;
		}

		private void WriteCustomData(IAsyncResult result)
		{
			string fileName = GameSaver.persistentDataPath + "/" + customFileName + ".sav";
			using (StreamWriter sw = File.CreateText(fileName))
			{
				sw.WriteLine(customData);
			}
		}

        public void Update()
        {

        }
	}
}
