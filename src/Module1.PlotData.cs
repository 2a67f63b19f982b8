internal partial class Module1
{
	/// <summary>
	/// The block at position index of a chain whose first link is at first and whose blocks link
	/// to the next one at nextOffset; null past the end and for a negative index.
	/// </summary>
	private static unsafe byte* ChainAt(byte* first, int nextOffset, int index)
	{
		byte* block = first;
		for (int i = 0; block != null; i++)
		{
			if (i == index)
			{
				return block;
			}
			block = (byte*)*(int*)(block + nextOffset);
		}
		return null;
	}

	internal static unsafe DataSet* dpo(DataSets* dataSets, int index)
	{
		return (DataSet*)ChainAt((byte*)*(int*)((byte*)dataSets + 8), 24, index);
	}

	/// <summary>
	/// DataSets_GetVariable passes dpo's result unchecked, so a null set gives null.
	/// </summary>
	internal static unsafe DataVariable* dpi(DataSet* dataSet, int index)
	{
		if (dataSet == null)
		{
			return null;
		}
		return (DataVariable*)ChainAt((byte*)*(int*)((byte*)dataSet + 8), 64, index);
	}

	internal static unsafe DataListElement* dqd(DataList* list, int index)
	{
		return (DataListElement*)ChainAt((byte*)*(int*)((byte*)list + 8), 0, index);
	}

	/// <summary>
	/// The station keeps its DataLists under a DataSets pointer: the first list is @0 of that
	/// block and each list links to the next at +24. A station without lists gives null.
	/// </summary>
	internal static unsafe DataList* dqv(DataSets* lists, short index)
	{
		if (lists == null)
		{
			return null;
		}
		return (DataList*)ChainAt((byte*)*(int*)((DataLists*)lists), 24, index);
	}

	// The base PlotVariable's plot points: a float value array @40, the parallel minute array @44
	// and their count @48 (no other member reads these offsets).

	internal static unsafe void eyq(PlotVariable* a)
	{
		byte* fields = (byte*)a;
		free((void*)*(int*)(fields + 40));
		free((void*)*(int*)(fields + 44));
		*(int*)(fields + 40) = 0;
		*(int*)(fields + 44) = 0;
		*(int*)(fields + 48) = 0;
	}

	/// <summary>
	/// Gives point recNo: its value and its minute. -1 when recNo is out of range (nothing
	/// written) or the value is the -32768 marker.
	/// </summary>
	internal static unsafe int eyw(PlotVariable* a, float* val, int recNo, int* minDiff)
	{
		byte* fields = (byte*)a;
		if (recNo < 0 || recNo >= *(int*)(fields + 48))
		{
			return -1;
		}
		*val = ((float*)*(int*)(fields + 40))[recNo];
		*minDiff = ((int*)*(int*)(fields + 44))[recNo];
		return *val == -32768f ? -1 : 0;
	}
}
