/*
 * Runs Module1's container helpers on raw memory laid out as the 32-bit standard library objects
 * of the std namespace. Vectors are three pointers, lists are a head node and a size, and strings
 * are a 16-byte buffer or a pointer with size and capacity. Fill and AddTwoNodes build contents by
 * hand, so the tests check what the helpers read and write without calling any insert. Further
 * tests cover range moves, sized allocation with its count limit, substring search, the power
 * overloads, and the floor and time wrappers.
 */
using System.Runtime.InteropServices;
using Xunit;
using static Module1;

public unsafe class ContainerTests
{
	/// <summary>Gives the vector at v (begin, end, end of storage) four heap slots 10, 20, 30, 40 with end after the third.</summary>
	static void Fill(int* v)
	{
		int* b = (int*)@new(16);
		for (int i = 0; i < 4; i++) b[i] = 10 * (i + 1);
		v[0] = (int)b;
		v[1] = (int)(b + 3);
		v[2] = (int)(b + 4);
	}

	static string Fields(int* v) => $"{v[0]} {v[1]} {v[2]}";

	/// <summary>A list at l (head @0, size @4) whose head is followed by two value nodes holding 5 and 6.</summary>
	static int AddTwoNodes(int* l)
	{
		int* head = (int*)l[0];
		// A freshly constructed list has a head linked to itself both ways and size 0.
		Assert.True(head[0] == (int)head && head[1] == (int)head && l[1] == 0, "empty list head links to itself");
		int* n1 = (int*)@new(12), n2 = (int*)@new(12);
		// n1 and n2 go between the head's next and prev, so a walk from head[0] meets 5, then 6,
		// then the head again, which is the end iterator.
		n1[0] = (int)n2; n1[1] = (int)head; n1[2] = 5;
		n2[0] = (int)head; n2[1] = (int)n1; n2[2] = 6;
		head[0] = (int)n1; head[1] = (int)n2;
		l[1] = 2;
		return (int)n1;
	}

	// Job 18: vectors count, index, shrink and free their storage.
	[Fact]
	public void VectorsCountIndexPopAndFree()
	{
		int* v = stackalloc int[3];
		// 7 in all three slots makes the zeroing by Construct visible.
		v[0] = v[1] = v[2] = 7;
		SummaryLabelVector_Construct((std.ed*)v);
		Assert.Equal("0 0 0", Fields(v));
		Fill(v);
		// Size is (end - begin) / 4, which gives three slots, and PopBack moves end back one to
		// leave 2.
		Assert.Equal(3u, SummaryLabelVector_Size((std.ed*)v));
		Assert.Equal(20, (int)*SummaryLabelVector_At((std.ed*)v, 1));
		SummaryLabelVector_PopBack((std.ed*)v);
		Assert.Equal(2u, SummaryLabelVector_Size((std.ed*)v));
		SummaryLabelVector_Destruct((std.ed*)v);
		Assert.Equal("0 0 0", Fields(v));
		// With begin null, Destruct frees nothing and leaves end as it stood.
		v[1] = 9;
		SummaryLabelVector_Destruct((std.ed*)v);
		Assert.Equal("0 9 0", Fields(v));

		IntVector_Construct((std.ee*)v);
		Fill(v);
		Assert.Equal(3u, IntVector_Size((std.ee*)v));
		Assert.Equal(30, *IntVector_At((std.ee*)v, 2));
		IntVector_Destruct((std.ee*)v);
		Assert.Equal("0 0 0", Fields(v));

		BulletinPanelVector_Construct((std.ef*)v);
		Fill(v);
		BulletinPanelVector_PopBack((std.ef*)v);
		Assert.Equal(2u, BulletinPanelVector_Size((std.ef*)v));
		Assert.Equal(10, (int)*BulletinPanelVector_At((std.ef*)v, 0));
		BulletinPanelVector_Destruct((std.ef*)v);
		Assert.Equal("0 0 0", Fields(v));

		BarVector_Construct((std.ex*)v);
		Fill(v);
		BarVector_PopBack((std.ex*)v);
		Assert.Equal(2u, BarVector_Size((std.ex*)v));
		Assert.Equal(20, (int)*BarVector_At((std.ex*)v, 1));
		BarVector_Destruct((std.ex*)v);
		Assert.Equal("0 0 0", Fields(v));

		// Module1.2's vectors: 36-byte ExpModInfo elements and 4-byte command pointers.
		int* storage = stackalloc int[27];
		v[0] = (int)storage;
		v[1] = (int)storage + 72;
		v[2] = (int)storage + 108;
		Assert.Equal(2u, GetExpModInfoCount((std.go*)v));
		Assert.True(GetExpModInfoAt((std.go*)v, 1) == (byte*)storage + 36);
		// Clearing moves end back to begin but keeps end of storage.
		ClearExpModInfoVector((std.go*)v);
		Assert.Equal($"{(int)storage} {(int)storage} {(int)storage + 108}", Fields(v));
		// As 4-byte command pointers, 12 bytes hold 3, and element 2 is at +8.
		v[1] = (int)storage + 12;
		Assert.Equal(3u, GetCommandPtrsCount((std.gp*)v));
		Assert.True(GetCommandPtrsAt((std.gp*)v, 2) == (byte*)storage + 8);
		ClearCommandPtrsVector((std.gp*)v);
		Assert.Equal(0u, GetCommandPtrsCount((std.gp*)v));
	}

	[Fact]
	public void MoveRangesCopyOverlappingSlotsAndReturnTheirEnd()
	{
		int* a = stackalloc int[6];
		void Reset() { for (int i = 0; i < 6; i++) a[i] = i + 1; }
		string All() => $"{a[0]}{a[1]}{a[2]}{a[3]}{a[4]}{a[5]}";
		Reset();
		// Copies 1, 2, 3 into slots 2 to 4 and returns the end of the copy, a + 5. The result
		// 121236 rather than 121216 shows the source is read as it was before the copy, as memmove
		// does.
		Assert.True(Int_MoveRange(a, a + 3, a + 2, null, null, default) == a + 5);
		Assert.Equal("121236", All());
		Reset();
		// Moving 3, 4, 5 down to slot 0 gives 345456 and returns a + 3.
		Assert.True(SummaryLabel_MoveRange((SummaryLabel**)a + 2, (SummaryLabel**)a + 5, (SummaryLabel**)a, null, null, default) == (SummaryLabel**)a + 3);
		Assert.Equal("345456", All());
		Reset();
		Assert.True(BulletinPanel_MoveRange((AbstractBulletinPanel**)a, (AbstractBulletinPanel**)a + 2, (AbstractBulletinPanel**)a + 4, null, null, default) == (AbstractBulletinPanel**)a + 6);
		Assert.Equal("123412", All());
		Reset();
		// An empty range copies nothing and returns the destination.
		Assert.True(Bar_MoveRange((AbstractBar**)a + 1, (AbstractBar**)a + 1, (AbstractBar**)a, null, null, default) == (AbstractBar**)a);
		// Copies 1, 2 into slots 1 and 2, giving 112456 and returning a + 3.
		Assert.True(eyf((float**)a, (float**)a + 2, (float**)a + 1, null) == (float**)a + 3);
		Assert.Equal("112456", All());
		// Zeroes 2 slots from a + 3, while a count of 0 writes nothing.
		eyg((float**)a + 3, 2, null);
		eyg((float**)a, 0, null);
		Assert.Equal("112006", All());
	}

	[Fact]
	public void ListsStartWithASelfLinkedHeadAndIteratorsWalkToIt()
	{
		int* l = stackalloc int[2];
		int* it = stackalloc int[1];
		int* end = stackalloc int[1];
		// -1 in both words shows that Construct sets the head pointer and a size of 0.
		l[0] = l[1] = -1;
		RealTimeWindowList_Construct((std.eb*)l);
		int first = AddTwoNodes(l);
		RealTimeWindowList_End((std.eb*)l, (std.ec*)end);
		// The end iterator is the head node itself.
		Assert.Equal(l[0], *end);
		*it = first;
		Assert.True(ListIterator_NotEqual((std.ea*)it, (std.ea*)end));
		Assert.Equal(5, *(int*)RealTimeWindowIterator_Value((std.ec*)it));
		*it = *end;
		Assert.False(ListIterator_NotEqual((std.ea*)it, (std.ea*)end));
		RealTimeWindowListValue_FreeHead((std.ej*)l);

		l[0] = l[1] = -1;
		ConstructEventList((std.fz*)l);
		first = AddTwoNodes(l);
		Assert.Equal(2u, GetEventListSize((std.fz*)l));
		*end = l[0];
		int sum = 0;
		ConstructEventListIterator((std.ga*)it);
		Assert.Equal(0, *it);
		// The walk adds 5 + 6 = 11, and the const walk below adds 10 times that, 110.
		for (*it = first; EventListIteratorsDiffer((std.fy*)it, (std.fy*)end); AdvanceEventListIterator((std.ga*)it)) sum += *(int*)GetEventListIteratorValue((std.ga*)it);
		*it = -1;
		ConstructEventListConstIterator((std.fw*)it);
		Assert.Equal(0, *it);
		for (*it = first; *it != *end; AdvanceEventListConstIterator((std.fw*)it)) sum += 10 * *(int*)GetEventListConstIteratorValue((std.fv*)it);
		Assert.Equal(11 + 110, sum);
		FreeEventListHead((std.gh*)l);

		l[0] = l[1] = -1;
		ConstructIteratorList((std.gb*)l);
		first = AddTwoNodes(l);
		GetIteratorListEnd((std.gb*)l, (std.gc*)end);
		Assert.Equal(l[0], *end);
		Assert.Equal(2u, GetIteratorListSize((std.gb*)l));
		*it = -1;
		ConstructIteratorListIterator((std.gc*)it);
		Assert.Equal(0, *it);
		*it = first;
		Assert.Equal(5, *(int*)GetIteratorListIteratorValue((std.gc*)it));
		FreeIteratorListHead((std.gk*)l);

		l[0] = l[1] = -1;
		ConstructModuleInfoList((std.gn*)l);
		first = AddTwoNodes(l);
		GetModuleInfoListEnd((std.gn*)l, (std.gq*)end);
		Assert.Equal(2u, GetModuleInfoListSize((std.gn*)l));
		*it = -1;
		ConstructModuleInfoListIterator((std.gq*)it);
		Assert.Equal(0, *it);
		sum = 0;
		for (*it = first; ModuleInfoListIteratorsDiffer((std.gm*)it, (std.gm*)end); AdvanceModuleInfoListIterator((std.gq*)it)) sum += *(int*)GetModuleInfoListIteratorValue((std.gq*)it);
		Assert.Equal(11, sum);
		delete((void*)l[0]);
	}

	[Fact]
	public void AllocatorsRefuseOversizedCountsAndStoreValues()
	{
		// A count of 0 returns null.
		Assert.True(exo(null, 0) == null);
		Assert.True(exu(null, 0) == null);
		float* f = exo(null, 3);
		float** p = exu(null, 3);
		Assert.True(f != null && p != null);
		float one = 1.5f;
		// A null target stores nothing, while the first call puts 1.5 in slot 2.
		eyc(null, f + 2, &one);
		eyc(null, null, &one);
		Assert.Equal(1.5f, f[2]);
		exq(null, f, 3);
		exr(null, p, 3);
		// 1073741823 is 2^30 - 1, and at 4 bytes each that is 0xFFFFFFFC bytes. 1073741824 * 4 =
		// 2^32 no longer fits in 32 bits, and that count and 0xFFFFFFFF both throw.
		Assert.Equal(1073741823u, exv(null));
		Assert.Throws<System.OutOfMemoryException>(() => { exo(null, 1073741824u); });
		Assert.Throws<System.OutOfMemoryException>(() => { exu(null, 0xFFFFFFFFu); });
	}

	[Fact]
	public void StringFindWorksOnInlineAndHeapText()
	{
		byte* s = stackalloc byte[24];
		sbyte* Find(string pattern) => (sbyte*)Marshal.StringToHGlobalAnsi(pattern);
		// Set always writes size at 16 and capacity at 20 of s, wherever the characters go.
		void Set(byte* chars, string text, uint capacity)
		{
			for (int i = 0; i < text.Length; i++) chars[i] = (byte)text[i];
			*(uint*)(s + 16) = (uint)text.Length;
			*(uint*)(s + 20) = capacity;
		}
		// Capacity 15 keeps the text in the inline buffer. Capacity 40 later makes the search read
		// the first 4 bytes of s as the text pointer, which is why 'world', still in the inline
		// bytes, is not found.
		Set(s, "hello world", 15);
		Assert.Equal(6u, eyn((std.bf*)s, Find("world"), 0));
		Assert.Equal(2u, eyn((std.bf*)s, Find("l"), 0));
		// 'l' searched from 4 skips the pair at 2 and 3 and finds the one in 'world' at 9. 'world'
		// from 7 and the longer 'worlds' both miss, giving 0xFFFFFFFF.
		Assert.Equal(9u, eyn((std.bf*)s, Find("l"), 4));
		Assert.Equal(0xFFFFFFFFu, eyn((std.bf*)s, Find("world"), 7));
		Assert.Equal(0xFFFFFFFFu, eyn((std.bf*)s, Find("worlds"), 0));
		// An empty pattern matches at the start position while that is at most the size, 11, and
		// misses at 12.
		Assert.Equal(4u, eyn((std.bf*)s, Find(""), 4));
		Assert.Equal(11u, eyn((std.bf*)s, Find(""), 11));
		Assert.Equal(0xFFFFFFFFu, eyn((std.bf*)s, Find(""), 12));
		byte* heap = stackalloc byte[40];
		Set(heap, "a station name longer than sixteen", 40);
		*(byte**)s = heap;
		// 'longer' starts at 15 in the heap text.
		Assert.Equal(15u, eyn((std.bf*)s, Find("longer"), 3));
		Assert.Equal(0xFFFFFFFFu, eyn((std.bf*)s, Find("world"), 0));
	}

	[Fact]
	public void PowersByExponentKind()
	{
		Assert.Equal(1.4142135f, pow(2f, 0.5f));
		Assert.Equal(243f, pow(3f, 5));
		Assert.Equal(0.25f, pow(2f, -2));
		Assert.Equal(1f, pow(7f, 0));
		// exw takes an int exponent: 0 to the -1 gives infinity, and with int.MinValue, 1 stays 1
		// while 2 goes to 0.
		Assert.Equal(float.PositiveInfinity, exw(0f, -1));
		Assert.Equal(1f, exw(1f, int.MinValue));
		Assert.Equal(0f, exw(2f, int.MinValue));
		// exx raises an int base to a double power, and 2 to the 0.5 matches the square root to 12
		// places.
		Assert.Equal(1000.0, exx(10, 3.0));
		Assert.Equal(System.Math.Sqrt(2), exx(2, 0.5), 12);
	}

	// Job 20: the C runtime wrappers.
	[Fact]
	public void FloorAndTimeWrappers()
	{
		Assert.Equal(2f, floor(2.7f));
		// floor rounds toward negative infinity, so -1.5 gives -2.
		Assert.Equal(-2f, floor(-1.5f));
		long stored = 0;
		long now = time(&stored);
		long expected = (long)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
		// time stores into its argument the value it returns, the seconds since 1970 UTC, which is
		// checked against the clock within 5 seconds.
		Assert.Equal(now, stored);
		Assert.InRange(now, expected - 5, expected + 5);
	}
}
