internal partial class Module1
{
	/// <summary>
	/// Sorts the record pointers by year (insertion sort with RainCompare on the pointer slots).
	/// </summary>
	internal static unsafe void fhu(RainRecordPtrs* ptrs)
	{
		Longs* longs = (Longs*)ptrs;
		int* slots = longs->pLongs;
		for (int i = 1; i < longs->nLongs; i++)
		{
			int record = slots[i];
			int j = i;
			while (j > 0 && RainCompare(&slots[j - 1], &record) > 0)
			{
				slots[j] = slots[j - 1];
				j--;
			}
			slots[j] = record;
		}
	}

	/// <summary>
	/// Fills the statistics of each month (12 = the year total) over the years that have a value
	/// (≥ 0) for it: the average @176, the highest @228, the lowest @280; -1 where no year has one.
	/// </summary>
	internal static unsafe int fhx(RainDatabase* rdb)
	{
		for (int month = 0; month < 13; month++)
		{
			float sum = 0f;
			float highest = -1f;
			float lowest = -1f;
			int count = 0;
			for (int i = 0; i < rdb->cRainLongs.nLongs; i++)
			{
				float rain = ((RainRecord*)eef((Pointers*)rdb, i))->rain[month];
				if (rain < 0f)
				{
					continue;
				}
				if (count == 0 || rain > highest)
				{
					highest = rain;
				}
				if (count == 0 || rain < lowest)
				{
					lowest = rain;
				}
				sum += rain;
				count++;
			}
			rdb->average[month] = count == 0 ? -1f : sum / count;
			rdb->highest[month] = highest;
			rdb->lowest[month] = lowest;
		}
		return 0;
	}

	/// <summary>
	/// Frees every record; the pointer storage itself is left to edz.
	/// </summary>
	internal static unsafe void fik(RainDatabase* rdb)
	{
		for (int i = 0; i < rdb->cRainLongs.nLongs; i++)
		{
			free(eef((Pointers*)rdb, i));
		}
	}
}
