/*
 * Keeps a fixed table of ten high scores ordered from highest to lowest. New entries are added by
 * insertion, and the table is read and written as a binary stream in a fixed record order.
 */
using System.IO;

public class Leaderboard
{
	public struct Record
	{
		public string description;

		public ulong score;
	}

	public const int MAX_RECORDS = 10;

	public Record[] records;

	public Leaderboard()
	{
		records = new Record[MAX_RECORDS];
		for (int i = 0; i < MAX_RECORDS; i++)
		{
			records[i] = default(Record);
			records[i].description = "AAA";
			// The default table scores run 10000 down to 1000.
			records[i].score = (ulong)((MAX_RECORDS - i) * 1000);
		}
	}

	/// <summary>
	/// Inserts at the first slot holding a strictly lower score, so a tie goes after the entries
	/// already there. The rest move down a slot and the tenth is dropped. A score no higher than
	/// every entry is discarded.
	/// </summary>
	public void Add(string _desc, ulong _score)
	{
		for (int i = 0; i < MAX_RECORDS; i++)
		{
			if (records[i].score >= _score)
			{
				continue;
			}
			for (int j = MAX_RECORDS - 1; j >= i + 1; j--)
			{
				records[j].score = records[j - 1].score;
				records[j].description = records[j - 1].description;
			}
			records[i].score = _score;
			records[i].description = _desc;
			break;
		}
	}

	public void Save(BinaryWriter writer)
	{
		for (int i = 0; i < MAX_RECORDS; i++)
		{
			writer.Write(records[i].description);
			writer.Write(records[i].score);
		}
	}

	/// <summary>
	/// Reads in the same order Save writes, a string and then a ulong for each of ten records.
	/// saveVer is not used.
	/// </summary>
	public void Load(BinaryReader reader, int saveVer)
	{
		for (int i = 0; i < MAX_RECORDS; i++)
		{
			records[i].description = reader.ReadString();
			records[i].score = reader.ReadUInt64();
		}
	}
}
