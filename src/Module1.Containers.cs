internal partial class Module1
{
	/// <summary>
	/// std::list's _Buynode for the head: a node with next @0, prev @4 and the value @8. A null link
	/// points back at the node itself.
	/// </summary>
	internal static unsafe std.ei* dlz(std.ej* list, std.ei* _Next, std.ei* _Prev)
	{
		std.ei** node = (std.ei**)@new(12u);
		if (node == null)
		{
			flz();
		}
		node[0] = _Next != null ? _Next : (std.ei*)node;
		node[1] = _Prev != null ? _Prev : (std.ei*)node;
		return (std.ei*)node;
	}

	internal static unsafe std.gg* dup(std.gh* list, int _Next, int _Prev)
	{
		return (std.gg*)dlz((std.ej*)list, (std.ei*)_Next, (std.ei*)_Prev);
	}

	internal static unsafe std.gj* duq(std.gk* list, int _Next, int _Prev)
	{
		return (std.gj*)dlz((std.ej*)list, (std.ei*)_Next, (std.ei*)_Prev);
	}

	internal static unsafe std.gv* dww(std.gw* list, int _Next, int _Prev)
	{
		return (std.gv*)dlz((std.ej*)list, (std.ei*)_Next, (std.ei*)_Prev);
	}

	/// <summary>
	/// std::string::find: the first position at or after _Off where the _Count bytes at _Ptr occur,
	/// or 0xFFFFFFFF. The text is inline while the capacity @20 is below 16, else pointed to from @0.
	/// </summary>
	internal static unsafe uint eyn(std.bf* text, sbyte* _Ptr, uint _Off, uint _Count)
	{
		uint size = *(uint*)((byte*)text + 16);
		sbyte* chars = *(uint*)((byte*)text + 20) < 16u ? (sbyte*)text : *(sbyte**)text;
		if (_Off > size || _Count > size - _Off)
		{
			return _Count == 0 && _Off <= size ? _Off : 0xFFFFFFFFu;
		}
		for (uint position = _Off; position <= size - _Count; position++)
		{
			uint matched = 0;
			while (matched < _Count && chars[position + matched] == _Ptr[matched])
			{
				matched++;
			}
			if (matched == _Count)
			{
				return position;
			}
		}
		return 0xFFFFFFFFu;
	}

	/// <summary>
	/// Appends a pointer, doubling the storage when it is full; -1 when no storage can be had.
	/// </summary>
	internal static unsafe int eed(Pointers* pointers, void* value)
	{
		Longs* longs = (Longs*)pointers;
		if (longs->nLongs == longs->nAllocated)
		{
			int allocated = longs->nAllocated == 0 ? 16 : longs->nAllocated * 2;
			int* storage = (int*)fmn((uint)(allocated * 4));
			if (storage == null)
			{
				return -1;
			}
			if (longs->pLongs != null)
			{
				memmove(storage, longs->pLongs, (uint)(longs->nLongs * 4));
				flw(longs->pLongs);
			}
			longs->pLongs = storage;
			longs->nAllocated = allocated;
		}
		longs->pLongs[longs->nLongs] = (int)value;
		longs->nLongs++;
		return 0;
	}

	internal static unsafe int eee(Pointers* pointers, int index)
	{
		Longs* longs = (Longs*)pointers;
		if (index < 0 || index >= longs->nLongs)
		{
			return -1;
		}
		memmove(longs->pLongs + index, longs->pLongs + index + 1, (uint)((longs->nLongs - index - 1) * 4));
		longs->nLongs--;
		return 0;
	}

	internal static unsafe void* eef(Pointers* pointers, int index)
	{
		return (void*)((Longs*)pointers)->pLongs[index];
	}

	/// <summary>
	/// Frees a Longs' storage and empties it.
	/// </summary>
	internal static unsafe void edz(Longs* longs)
	{
		if (longs->pLongs != null)
		{
			flw(longs->pLongs);
		}
		longs->pLongs = null;
		longs->nAllocated = 0;
		longs->nLongs = 0;
	}
}
