/*
 * Builds and frees native memory chains and handles load and unload steps for a C++ module. The
 * ExtendPoolBySize methods split an element count into malloc blocks and push each block onto a
 * head pointer, using the block's first 8 bytes as the link to the old head. The Release*ListChain
 * methods follow that kind of link from a list object's first field, free every node, and delete
 * the 32-byte list object when flags bit 0 is set. A window procedure answers one message and
 * passes the rest to DefWindowProcW. The other members throw load exceptions, record startup
 * failure text, report whether native startup is pending, and reset progress and counter fields.
 * On uninitialize they run the app exit callback once per latch, and run final cleanup only for
 * the last active domain.
 */
using System;
using System.Threading;
using CrtImplementationDetails;

internal partial class Module1
{
	/// <summary>
	/// Frees a singly linked chain whose head address is the first 8 bytes of list and whose nodes
	/// each keep the next node's address in their own first 8 bytes. When bit 0 of flags is set,
	/// list itself is then deleted as a 32-byte object; otherwise only the nodes go and list stays
	/// allocated. The address passed in is returned either way, even after it has been deleted.
	/// </summary>
	internal static unsafe void* ReleaseBlockListChain(PackedRecordNimbus* list, uint flags)
	{
		PackedWordMango* node;
		PackedWordMango* next;
		// The head is read as a raw 64-bit value, so whatever type list points to must keep the
		// chain head as its first field.
		ulong head = (ulong)(*(long*)list);
		// A zero head means an empty chain: the walk is skipped and only the flags check runs.
		if (head != 0)
		{
			node = (PackedWordMango*)head;
			do
			{
				// The link is read before the node is freed, because the node's memory can no
				// longer be read once it is released.
				next = (PackedWordMango*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		// Only bit 0 of flags is tested; any other bits have no effect.
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Same walk and free for PackedWordMaple nodes, the element type whose blocks
	/// ExtendPoolBySize296 pushes with the same leading 8-byte link; bit 0 of flags also deletes
	/// the 32-byte list object.
	/// </summary>
	internal static unsafe void* ReleaseTrackedListChain(PackedRecordJunction* list, uint flags)
	{
		PackedWordMaple* node;
		PackedWordMaple* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (PackedWordMaple*)head;
			do
			{
				next = (PackedWordMaple*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Frees each ChainLink31 node reachable from list's first field, then deletes list as 32 bytes
	/// when flags bit 0 is set, and returns list.
	/// </summary>
	internal static unsafe void* ReleaseQueuedListChain(PackedRecordIngot* list, uint flags)
	{
		ChainLink31* node;
		ChainLink31* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (ChainLink31*)head;
			do
			{
				next = (ChainLink31*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Walks and frees a ChainLink09 chain through each node's leading 8-byte link; an empty head
	/// frees nothing, and flags bit 0 decides whether list goes too.
	/// </summary>
	internal static unsafe void* ReleaseLinkedListChain(PackedRecordKeep* list, uint flags)
	{
		ChainLink09* node;
		ChainLink09* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (ChainLink09*)head;
			do
			{
				next = (ChainLink09*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// ChainLink29 version of the chain release: nodes are freed with free, but the list object
	/// with the sized delete of 32 bytes.
	/// </summary>
	internal static unsafe void* ReleaseSlotListChain(PackedRecordEstuary* list, uint flags)
	{
		ChainLink29* node;
		ChainLink29* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (ChainLink29*)head;
			do
			{
				next = (ChainLink29*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Frees PackedWordMango nodes, the same node type ReleaseBlockListChain walks, here starting
	/// from a PoolListHead whose first 8 bytes hold the head.
	/// </summary>
	internal static unsafe void* ReleasePoolListChain(PoolListHead* list, uint flags)
	{
		PackedWordMango* node;
		PackedWordMango* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (PackedWordMango*)head;
			do
			{
				next = (PackedWordMango*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Frees a PackedWordLantern chain, the element type ExtendPoolBySize288 pushes, so the blocks
	/// that method allocates with malloc are returned with free here.
	/// </summary>
	internal static unsafe void* ReleaseBufferListChain(PackedRecordOrchard* list, uint flags)
	{
		PackedWordLantern* node;
		PackedWordLantern* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (PackedWordLantern*)head;
			do
			{
				next = (PackedWordLantern*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Hands the admin item straight to DestroyToolAidItemInfo by reinterpreting the pointer, so
	/// the admin info must begin with the SiSToolAidItemInfo layout.
	/// </summary>
	internal static unsafe void ForwardAdminItemInfo(SiSToolAidAdminItemInfo* info)
	{
		DestroyToolAidItemInfo((SiSToolAidItemInfo*)info);
		return;
	}
	/// <summary>
	/// Pushes enough malloc blocks onto *rpHead to hold uiElementCount elements of 288 bytes. Each
	/// block starts with an 8-byte link to the previous head, so the newest block becomes the head.
	/// Counts above 14,913,080 are split into full blocks of 14,913,080 elements, the most whose
	/// block (14,913,080 × 288 + 8 = 4,294,967,048 bytes) stays under 2^32 bytes; what is left goes
	/// into one tail block. A count of 0 allocates nothing and leaves *rpHead unchanged.
	/// </summary>
	internal static unsafe void ExtendPoolBySize288(PackedWordLantern** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordLantern* block;
		uint remaining;
		uint step;
		if (uiElementCount > 14913080)
		{
			// chunkCount is the number of full blocks that leaves a remainder between 1 and
			// 14,913,080. For 30,000,000: (30,000,000 − 14,913,081) / 14,913,080 + 1 = 2 full
			// blocks, leaving 173,840 for the tail; for exactly 29,826,160 it gives 1, leaving a
			// full-sized tail.
			chunkCount = (uiElementCount - 14913081) / 14913080u + 1u;
			do
			{
				// The new block stores the old head in its first 8 bytes and then becomes the
				// head, so the blocks are chained newest first, the layout the Release*ListChain
				// walkers follow.
				block = (PackedWordLantern*)malloc(4294967048uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4280054216u;
				// Adding 4,280,054,216 (2^32 − 14,913,080) with wraparound subtracts one full
				// block from the count; adding uint.MaxValue on the next line likewise decrements
				// chunkCount by one.
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		// After the loop the remainder is never 0, so split counts always end with a tail block;
		// this test only skips allocation when the original count was 0.
		if (uiElementCount != 0)
		{
			// Tail size is remainder × 288 + 8; for the 173,840 elements left above that is
			// 50,065,928 bytes.
			block = (PackedWordLantern*)malloc(unchecked((ulong)uiElementCount * 288uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// Same split as ExtendPoolBySize288 for 296-byte PackedWordMaple elements: a full block holds
	/// 14,510,024 (14,510,024 × 296 + 8 = 4,294,967,112 bytes), and the step 4,280,457,272 is 2^32
	/// − 14,510,024.
	/// </summary>
	internal static unsafe void ExtendPoolBySize296(PackedWordMaple** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordMaple* block;
		uint remaining;
		uint step;
		if (uiElementCount > 14510024)
		{
			chunkCount = (uiElementCount - 14510025) / 14510024u + 1u;
			do
			{
				block = (PackedWordMaple*)malloc(4294967112uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4280457272u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordMaple*)malloc(unchecked((ulong)uiElementCount * 296uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// For 320-byte elements a full block holds 13,421,772 (× 320 + 8 = 4,294,967,048 bytes);
	/// 4,281,545,524 is 2^32 − 13,421,772, so each pass removes one block's worth from the count.
	/// </summary>
	internal static unsafe void ExtendPoolBySize320(PackedWordPine** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordPine* block;
		uint remaining;
		uint step;
		if (uiElementCount > 13421772)
		{
			chunkCount = (uiElementCount - 13421773) / 13421772u + 1u;
			do
			{
				block = (PackedWordPine*)malloc(4294967048uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4281545524u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordPine*)malloc(unchecked((ulong)uiElementCount * 320uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 216-byte elements: full blocks of 19,884,107 take 19,884,107 × 216 + 8 = 4,294,967,120
	/// bytes, and adding 4,275,083,189 wraps to subtract 19,884,107.
	/// </summary>
	internal static unsafe void ExtendPoolBySize216(PackedWordDune** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordDune* block;
		uint remaining;
		uint step;
		if (uiElementCount > 19884107)
		{
			chunkCount = (uiElementCount - 19884108) / 19884107u + 1u;
			do
			{
				block = (PackedWordDune*)malloc(4294967120uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4275083189u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordDune*)malloc(unchecked((ulong)uiElementCount * 216uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 168-byte ChainLink27 elements: 25,565,281 per full block (4,294,967,216 bytes); a count of
	/// 25,565,282 yields one full block plus a one-element tail of 176 bytes.
	/// </summary>
	internal static unsafe void ExtendPoolBySize168(ChainLink27** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		ChainLink27* block;
		uint remaining;
		uint step;
		if (uiElementCount > 25565281)
		{
			chunkCount = (uiElementCount - 25565282) / 25565281u + 1u;
			do
			{
				block = (ChainLink27*)malloc(4294967216uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4269402015u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (ChainLink27*)malloc(unchecked((ulong)uiElementCount * 168uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 392-byte elements: full blocks hold 10,956,549 and take 4,294,967,216 bytes; the step
	/// 4,284,010,747 equals 2^32 − 10,956,549.
	/// </summary>
	internal static unsafe void ExtendPoolBySize392(PackedWordViolet** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordViolet* block;
		uint remaining;
		uint step;
		if (uiElementCount > 10956549)
		{
			chunkCount = (uiElementCount - 10956550) / 10956549u + 1u;
			do
			{
				block = (PackedWordViolet*)malloc(4294967216uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4284010747u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordViolet*)malloc(unchecked((ulong)uiElementCount * 392uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 304-byte elements: full blocks hold 14,128,181 (14,128,181 × 304 + 8 = 4,294,967,032 bytes);
	/// counts up to that go into a single block.
	/// </summary>
	internal static unsafe void ExtendPoolBySize304(PackedWordNectar** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordNectar* block;
		uint remaining;
		uint step;
		if (uiElementCount > 14128181)
		{
			chunkCount = (uiElementCount - 14128182) / 14128181u + 1u;
			do
			{
				block = (PackedWordNectar*)malloc(4294967032uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4280839115u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordNectar*)malloc(unchecked((ulong)uiElementCount * 304uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 256-byte elements: a full block holds 16,777,215, that is 2^24 − 1, giving 16,777,215 × 256
	/// + 8 = 4,294,967,048 bytes; 2^24 elements would need 2^32 + 8.
	/// </summary>
	internal static unsafe void ExtendPoolBySize256(PackedWordIris** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordIris* block;
		uint remaining;
		uint step;
		if (uiElementCount > 16777215)
		{
			chunkCount = (uiElementCount - 16777216) / 16777215u + 1u;
			do
			{
				block = (PackedWordIris*)malloc(4294967048uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4278190081u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordIris*)malloc(unchecked((ulong)uiElementCount * 256uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 208-byte elements: full blocks of 20,648,881 take 4,294,967,256 bytes; the step
	/// 4,274,318,415 is 2^32 − 20,648,881.
	/// </summary>
	internal static unsafe void ExtendPoolBySize208(PackedWordCedar** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordCedar* block;
		uint remaining;
		uint step;
		if (uiElementCount > 20648881)
		{
			chunkCount = (uiElementCount - 20648882) / 20648881u + 1u;
			do
			{
				block = (PackedWordCedar*)malloc(4294967256uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4274318415u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordCedar*)malloc(unchecked((ulong)uiElementCount * 208uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 368-byte elements: full blocks hold 11,671,106 (4,294,967,016 bytes). For 23,342,213 the
	/// chunk count is (23,342,213 − 11,671,107) / 11,671,106 + 1 = 1, leaving a full-sized tail of
	/// 11,671,107? No: the tail is 11,671,107, one more than a full block, because the count equals
	/// two full blocks plus one.
	/// </summary>
	internal static unsafe void ExtendPoolBySize368(PackedWordTulip** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordTulip* block;
		uint remaining;
		uint step;
		if (uiElementCount > 11671106)
		{
			chunkCount = (uiElementCount - 11671107) / 11671106u + 1u;
			do
			{
				block = (PackedWordTulip*)malloc(4294967016uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4283296190u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordTulip*)malloc(unchecked((ulong)uiElementCount * 368uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 352-byte elements: a full block holds 12,201,611 and takes 12,201,611 × 352 + 8 =
	/// 4,294,967,080 bytes.
	/// </summary>
	internal static unsafe void ExtendPoolBySize352(PackedWordRaven** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordRaven* block;
		uint remaining;
		uint step;
		if (uiElementCount > 12201611)
		{
			chunkCount = (uiElementCount - 12201612) / 12201611u + 1u;
			do
			{
				block = (PackedWordRaven*)malloc(4294967080uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4282765685u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordRaven*)malloc(unchecked((ulong)uiElementCount * 352uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 280-byte elements: full blocks hold 15,339,168 (4,294,967,048 bytes); the step 4,279,628,128
	/// wraps the count down by that many.
	/// </summary>
	internal static unsafe void ExtendPoolBySize280(PackedWordKestrel** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordKestrel* block;
		uint remaining;
		uint step;
		if (uiElementCount > 15339168)
		{
			chunkCount = (uiElementCount - 15339169) / 15339168u + 1u;
			do
			{
				block = (PackedWordKestrel*)malloc(4294967048uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4279628128u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordKestrel*)malloc(unchecked((ulong)uiElementCount * 280uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 184-byte ChainLink14 elements: full blocks of 23,342,213 take 4,294,967,200 bytes; 2^32 −
	/// 23,342,213 gives the step 4,271,625,083.
	/// </summary>
	internal static unsafe void ExtendPoolBySize184(ChainLink14** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		ChainLink14* block;
		uint remaining;
		uint step;
		if (uiElementCount > 23342213)
		{
			chunkCount = (uiElementCount - 23342214) / 23342213u + 1u;
			do
			{
				block = (ChainLink14*)malloc(4294967200uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4271625083u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (ChainLink14*)malloc(unchecked((ulong)uiElementCount * 184uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 560-byte elements: full blocks hold 7,669,584 (7,669,584 × 560 + 8 = 4,294,967,048 bytes).
	/// </summary>
	internal static unsafe void ExtendPoolBySize560(PackedWordDahlia** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordDahlia* block;
		uint remaining;
		uint step;
		if (uiElementCount > 7669584)
		{
			chunkCount = (uiElementCount - 7669585) / 7669584u + 1u;
			do
			{
				block = (PackedWordDahlia*)malloc(4294967048uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4287297712u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordDahlia*)malloc(unchecked((ulong)uiElementCount * 560uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 384-byte elements: full blocks hold 11,184,810 and take 4,294,967,048 bytes; the step
	/// 4,283,782,486 is 2^32 − 11,184,810.
	/// </summary>
	internal static unsafe void ExtendPoolBySize384(PackedWordUmber** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordUmber* block;
		uint remaining;
		uint step;
		if (uiElementCount > 11184810)
		{
			chunkCount = (uiElementCount - 11184811) / 11184810u + 1u;
			do
			{
				block = (PackedWordUmber*)malloc(4294967048uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4283782486u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordUmber*)malloc(unchecked((ulong)uiElementCount * 384uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 224-byte elements: full blocks of 19,173,961 take 19,173,961 × 224 + 8 = 4,294,967,272
	/// bytes.
	/// </summary>
	internal static unsafe void ExtendPoolBySize224(PackedWordEmber** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordEmber* block;
		uint remaining;
		uint step;
		if (uiElementCount > 19173961)
		{
			chunkCount = (uiElementCount - 19173962) / 19173961u + 1u;
			do
			{
				block = (PackedWordEmber*)malloc(4294967272uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4275793335u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordEmber*)malloc(unchecked((ulong)uiElementCount * 224uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 400-byte elements: full blocks hold 10,737,418 (4,294,967,208 bytes); a count of 10,737,418
	/// or less is a single block.
	/// </summary>
	internal static unsafe void ExtendPoolBySize400(PackedWordXenon** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordXenon* block;
		uint remaining;
		uint step;
		if (uiElementCount > 10737418)
		{
			chunkCount = (uiElementCount - 10737419) / 10737418u + 1u;
			do
			{
				block = (PackedWordXenon*)malloc(4294967208uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4284229878u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordXenon*)malloc(unchecked((ulong)uiElementCount * 400uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 608-byte elements: full blocks hold 7,064,090 and take 4,294,966,728 bytes; one more element
	/// would pass 2^32.
	/// </summary>
	internal static unsafe void ExtendPoolBySize608(PackedWordFennel** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordFennel* block;
		uint remaining;
		uint step;
		if (uiElementCount > 7064090)
		{
			chunkCount = (uiElementCount - 7064091) / 7064090u + 1u;
			do
			{
				block = (PackedWordFennel*)malloc(4294966728uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4287903206u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordFennel*)malloc(unchecked((ulong)uiElementCount * 608uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 952-byte elements: full blocks hold 4,511,520 (4,511,520 × 952 + 8 = 4,294,967,048 bytes),
	/// and the step 4,290,455,776 is 2^32 − 4,511,520.
	/// </summary>
	internal static unsafe void ExtendPoolBySize952(PackedWordLilac** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordLilac* block;
		uint remaining;
		uint step;
		if (uiElementCount > 4511520)
		{
			chunkCount = (uiElementCount - 4511521) / 4511520u + 1u;
			do
			{
				block = (PackedWordLilac*)malloc(4294967048uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4290455776u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordLilac*)malloc(unchecked((ulong)uiElementCount * 952uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 232-byte elements: full blocks of 18,512,790 take 4,294,967,288 bytes, 8 short of 2^32.
	/// </summary>
	internal static unsafe void ExtendPoolBySize232(PackedWordFern** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordFern* block;
		uint remaining;
		uint step;
		if (uiElementCount > 18512790)
		{
			chunkCount = (uiElementCount - 18512791) / 18512790u + 1u;
			do
			{
				block = (PackedWordFern*)malloc(4294967288uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4276454506u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordFern*)malloc(unchecked((ulong)uiElementCount * 232uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 344-byte elements: full blocks of 12,485,370 take 12,485,370 × 344 + 8 = 4,294,967,288
	/// bytes.
	/// </summary>
	internal static unsafe void ExtendPoolBySize344(PackedWordQuartz** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordQuartz* block;
		uint remaining;
		uint step;
		if (uiElementCount > 12485370)
		{
			chunkCount = (uiElementCount - 12485371) / 12485370u + 1u;
			do
			{
				block = (PackedWordQuartz*)malloc(4294967288uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4282481926u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordQuartz*)malloc(unchecked((ulong)uiElementCount * 344uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 160-byte PoolItem160 elements: full blocks hold 26,843,545 (4,294,967,208 bytes); the step
	/// 4,268,123,751 is 2^32 − 26,843,545.
	/// </summary>
	internal static unsafe void ExtendPoolBySize160(PoolItem160** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PoolItem160* block;
		uint remaining;
		uint step;
		if (uiElementCount > 26843545)
		{
			chunkCount = (uiElementCount - 26843546) / 26843545u + 1u;
			do
			{
				block = (PoolItem160*)malloc(4294967208uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4268123751u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PoolItem160*)malloc(unchecked((ulong)uiElementCount * 160uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 360-byte elements: full blocks hold 11,930,464 and take 4,294,967,048 bytes.
	/// </summary>
	internal static unsafe void ExtendPoolBySize360(PackedWordSable** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordSable* block;
		uint remaining;
		uint step;
		if (uiElementCount > 11930464)
		{
			chunkCount = (uiElementCount - 11930465) / 11930464u + 1u;
			do
			{
				block = (PackedWordSable*)malloc(4294967048uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4283036832u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordSable*)malloc(unchecked((ulong)uiElementCount * 360uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 472-byte elements: full blocks of 9,099,506 take 9,099,506 × 472 + 8 = 4,294,966,840 bytes.
	/// </summary>
	internal static unsafe void ExtendPoolBySize472(PackedWordZephyr** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordZephyr* block;
		uint remaining;
		uint step;
		if (uiElementCount > 9099506)
		{
			chunkCount = (uiElementCount - 9099507) / 9099506u + 1u;
			do
			{
				block = (PackedWordZephyr*)malloc(4294966840uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4285867790u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordZephyr*)malloc(unchecked((ulong)uiElementCount * 472uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 1,648-byte PoolItem1648 elements: full blocks hold only 2,606,169 (4,294,966,520 bytes), so
	/// a count of 6,000,000 gives 2 full blocks and a 787,662-element tail.
	/// </summary>
	internal static unsafe void ExtendPoolBySize1648(PoolItem1648** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PoolItem1648* block;
		uint remaining;
		uint step;
		if (uiElementCount > 2606169)
		{
			chunkCount = (uiElementCount - 2606170) / 2606169u + 1u;
			do
			{
				block = (PoolItem1648*)malloc(4294966520uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4292361127u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PoolItem1648*)malloc(unchecked((ulong)uiElementCount * 1648uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 272-byte elements: full blocks hold 15,790,320 (15,790,320 × 272 + 8 = 4,294,967,048 bytes);
	/// the step 4,279,176,976 wraps the count down by that many.
	/// </summary>
	internal static unsafe void ExtendPoolBySize272(PackedWordJuniper** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordJuniper* block;
		uint remaining;
		uint step;
		if (uiElementCount > 15790320)
		{
			chunkCount = (uiElementCount - 15790321) / 15790320u + 1u;
			do
			{
				block = (PackedWordJuniper*)malloc(4294967048uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4279176976u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordJuniper*)malloc(unchecked((ulong)uiElementCount * 272uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 784-byte elements: full blocks of 5,478,274 take 4,294,966,824 bytes; 2^32 − 5,478,274 gives
	/// the step 4,289,489,022.
	/// </summary>
	internal static unsafe void ExtendPoolBySize784(PackedWordGinger** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordGinger* block;
		uint remaining;
		uint step;
		if (uiElementCount > 5478274)
		{
			chunkCount = (uiElementCount - 5478275) / 5478274u + 1u;
			do
			{
				block = (PackedWordGinger*)malloc(4294966824uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4289489022u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordGinger*)malloc(unchecked((ulong)uiElementCount * 784uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 600-byte elements: full blocks hold 7,158,278 (7,158,278 × 600 + 8 = 4,294,966,808 bytes).
	/// </summary>
	internal static unsafe void ExtendPoolBySize600(PackedWordElm** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordElm* block;
		uint remaining;
		uint step;
		if (uiElementCount > 7158278)
		{
			chunkCount = (uiElementCount - 7158279) / 7158278u + 1u;
			do
			{
				block = (PackedWordElm*)malloc(4294966808uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4287809018u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordElm*)malloc(unchecked((ulong)uiElementCount * 600uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 832-byte elements: full blocks hold 5,162,220 and take 4,294,967,048 bytes.
	/// </summary>
	internal static unsafe void ExtendPoolBySize832(PackedWordIndigo** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordIndigo* block;
		uint remaining;
		uint step;
		if (uiElementCount > 5162220)
		{
			chunkCount = (uiElementCount - 5162221) / 5162220u + 1u;
			do
			{
				block = (PackedWordIndigo*)malloc(4294967048uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4289805076u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordIndigo*)malloc(unchecked((ulong)uiElementCount * 832uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// 912-byte elements: full blocks of 4,709,393 take 4,709,393 × 912 + 8 = 4,294,966,424 bytes;
	/// the step 4,290,257,903 is 2^32 − 4,709,393.
	/// </summary>
	internal static unsafe void ExtendPoolBySize912(PackedWordKelp** rpHead, uint uiElementCount)
	{
		uint chunkCount = 0u;
		PackedWordKelp* block;
		uint remaining;
		uint step;
		if (uiElementCount > 4709393)
		{
			chunkCount = (uiElementCount - 4709394) / 4709393u + 1u;
			do
			{
				block = (PackedWordKelp*)malloc(4294966424uL);
				*(long*)block = *(long*)rpHead;
				*(long*)rpHead = (long)block;
				remaining = uiElementCount;
				step = 4290257903u;
				uiElementCount = unchecked(remaining + step);
				chunkCount = unchecked(chunkCount + uint.MaxValue);
			}
			while (chunkCount > 0);
		}
		if (uiElementCount != 0)
		{
			block = (PackedWordKelp*)malloc(unchecked((ulong)uiElementCount * 912uL + 8uL));
			*(long*)block = *(long*)rpHead;
			*(long*)rpHead = (long)block;
		}
	}
	/// <summary>
	/// Passes RunManagedExitHandlers to _atexit_m as an unmanaged function pointer, so the handler
	/// runs later through that exit list rather than being called here.
	/// </summary>
	internal static unsafe void RegisterExitHandler()
	{
		_atexit_m((delegate*<void>)(&RunManagedExitHandlers));
		return;
	}
	/// <summary>
	/// Window procedure that answers WM_NCHITTEST (132) with 0, HTNOWHERE, instead of the default
	/// hit-test result; every other message goes to DefWindowProcW with its arguments unchanged.
	/// </summary>
	internal static unsafe long MsgSiCAPID3DImageSceneWindow(HWND__* hWnd, uint msg, ulong wParam, long lParam)
	{
		if (msg == 132)
		{
			return 0;
		}
		return DefWindowProcW(hWnd, msg, wParam, lParam);
	}
	/// <summary>
	/// Frees a PackedWordGarnet chain headed by a WindowListHead; the same node type is freed by
	/// ReleaseRecordListChain and ReleaseReportListChain.
	/// </summary>
	internal static unsafe void* ReleaseWindowListChain(WindowListHead* list, uint flags)
	{
		PackedWordGarnet* node;
		PackedWordGarnet* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (PackedWordGarnet*)head;
			do
			{
				next = (PackedWordGarnet*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Walks and frees PackedWordOpal nodes from a PackedRecordCanyon head, deleting the 32-byte
	/// head object as well when flags bit 0 is set.
	/// </summary>
	internal static unsafe void* ReleaseContextListChain(PackedRecordCanyon* list, uint flags)
	{
		PackedWordOpal* node;
		PackedWordOpal* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (PackedWordOpal*)head;
			do
			{
				next = (PackedWordOpal*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Releases p with the unsized delete, unlike the list releasers, which pass a size of 32.
	/// </summary>
	internal static unsafe void FreeRawMemory(void* p)
	{
		delete(p);
		return;
	}
	/// <summary>
	/// Reinterprets the thumbnail response as a NativeBlock and hands it to ReleaseNativeBlock, so
	/// the response must begin with the layout that function expects.
	/// </summary>
	internal static unsafe void ForwardThumbnailResponse(SiSThumbnailResponseInfo* info)
	{
		ReleaseNativeBlock((NativeBlock*)info);
		return;
	}
	/// <summary>
	/// PackedWordOpal chain release for a PackedRecordDelta head, the same node type
	/// ReleaseContextListChain frees.
	/// </summary>
	internal static unsafe void* ReleaseStreamListChain(PackedRecordDelta* list, uint flags)
	{
		PackedWordOpal* node;
		PackedWordOpal* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (PackedWordOpal*)head;
			do
			{
				next = (PackedWordOpal*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Garnet-node release for a PackedRecordEagle head: nodes go through free, and the head
	/// through the 32-byte delete when flags bit 0 is set.
	/// </summary>
	internal static unsafe void* ReleaseRecordListChain(PackedRecordEagle* list, uint flags)
	{
		PackedWordGarnet* node;
		PackedWordGarnet* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (PackedWordGarnet*)head;
			do
			{
				next = (PackedWordGarnet*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Frees the PackedWordGarnet chain headed at a PackedRecordBeacon's first field; with flags 0
	/// the beacon itself stays allocated.
	/// </summary>
	internal static unsafe void* ReleaseReportListChain(PackedRecordBeacon* list, uint flags)
	{
		PackedWordGarnet* node;
		PackedWordGarnet* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (PackedWordGarnet*)head;
			do
			{
				next = (PackedWordGarnet*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Frees a PackedWordHazel chain starting at the ObjectListHead's first 8 bytes, then deletes
	/// the head when flags bit 0 is set.
	/// </summary>
	internal static unsafe void* ReleaseObjectListChain(ObjectListHead* list, uint flags)
	{
		PackedWordHazel* node;
		PackedWordHazel* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (PackedWordHazel*)head;
			do
			{
				next = (PackedWordHazel*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Sends the restoration update to ReleaseNativeBlock through the same pointer reinterpretation
	/// that ForwardThumbnailResponse uses.
	/// </summary>
	internal static unsafe void ForwardRestorationUpdate(SiSRestorationCreatedUpdateInfo* info)
	{
		ReleaseNativeBlock((NativeBlock*)info);
		return;
	}
	/// <summary>
	/// Frees a PackedWordWillow chain from an EntryListHead; the returned pointer equals the
	/// argument whether or not the head was deleted.
	/// </summary>
	internal static unsafe void* ReleaseEntryListChain(EntryListHead* list, uint flags)
	{
		PackedWordWillow* node;
		PackedWordWillow* next;
		ulong head = (ulong)(*(long*)list);
		if (head != 0)
		{
			node = (PackedWordWillow*)head;
			do
			{
				next = (PackedWordWillow*)(*(long*)node);
				free((void*)node);
				node = next;
			}
			while (next != null);
		}
		if ((flags & 1u) != 0)
		{
			delete((void*)list, 32uL);
		}
		return (void*)list;
	}
	/// <summary>
	/// Always throws; both the primary and the nested exception are passed to
	/// ModuleLoadExceptionHandlerException, so neither is lost.
	/// </summary>
	internal static void ThrowNestedLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}
	/// <summary>
	/// Always throws ModuleLoadException with the given text; the overload below also keeps
	/// innerException as the cause.
	/// </summary>
	internal static void ThrowLoadFailure(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}
	internal static void ThrowLoadFailure(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}
	/// <summary>
	/// Adds handler to the shared ModuleUninitializer instance; RegisterUnloadEvents uses this to
	/// hook OnUninitialize.
	/// </summary>
	internal static void RegisterUninitializeHandler(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}
	/// <summary>
	/// Returns true only when __scrt_native_dllmain_reason is above 1; stored values 0 and 1 both
	/// give false.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		int result;
		if (__scrt_native_dllmain_reason > 1u)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return (byte)result != 0;
	}
	/// <summary>
	/// Ignores cookie and always returns 0; the KeepAlive call only keeps a freshly boxed int
	/// alive.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	internal unsafe static int KeepAliveCookie(void* cookie)
	{
		GC.KeepAlive((object)int.MaxValue);
		return 0;
	}
	[System.Security.SecuritySafeCritical]
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool IsNativeStartupPending()
	{
		// && binds tighter than ||, so the uninitialized native-state check only gates the
		// secondary clause: a required, unfinished primary startup reports pending whatever the
		// native state is.
		int result;
		if (IsPrimaryStartupRequired() && !primaryStartupDone || IsSecondaryStartupRequired() && !secondaryStartupDone && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return (byte)result != 0;
	}
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool GetInitializedFlag()
	{
		return initializedFlag;
	}
	/// <summary>
	/// With pendingCount at 0, OnUninitialize returns at once without touching the latch.
	/// </summary>
	internal static void ResetPendingCount()
	{
		pendingCount = 0;
	}
	/// <summary>
	/// Putting exitLatch back to 0 lets the next OnUninitialize call pass its Interlocked.Exchange
	/// gate again.
	/// </summary>
	internal static void ResetExitLatch()
	{
		exitLatch = 0;
	}
	internal static void ClearCompletedFlag()
	{
		completedFlag = false;
	}
	/// <summary>
	/// Each of the four progress resetters puts one field back to Progress.NotStarted and changes
	/// no other state.
	/// </summary>
	internal static void ResetPrimaryProgress()
	{
		primaryProgress = Progress.NotStarted;
	}
	internal static void ResetSecondaryProgress()
	{
		secondaryProgress = Progress.NotStarted;
	}
	internal static void ResetTertiaryProgress()
	{
		tertiaryProgress = Progress.NotStarted;
	}
	internal static void ResetFinalProgress()
	{
		finalProgress = Progress.NotStarted;
	}
	/// <summary>
	/// Stores the default-appdomain failure text through the language support object before calling
	/// InitializeDefaultAppDomain, so the text is in place while that call runs.
	/// </summary>
	[System.Security.SecuritySafeCritical]
	internal static unsafe void OnDefaultAppDomainFailed(LanguageSupport* languageSupport)
	{
		SetInitializationMessage((NativeLanguageSupport*)languageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultAppDomain();
	}
	/// <summary>
	/// Sets the unload-registration failure text first, then registers OnUninitialize through
	/// RegisterUninitializeHandler.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Diagnostics.DebuggerStepThrough]
	internal static unsafe void RegisterUnloadEvents(LanguageSupport* languageSupport)
	{
		SetInitializationMessage((NativeLanguageSupport*)languageSupport, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUninitializeHandler(OnUninitialize);
	}
	
	/// <summary>
	/// Invokes _app_exit_callback; OnUninitialize calls this at most once per latch, before any
	/// final cleanup.
	/// </summary>
	[System.Security.SecurityCritical]
	internal static void InvokeAppExitCallback()
	{
		_app_exit_callback();
	}
	
	/// <summary>
	/// Runs _exit_callback, then clears both startup-done flags, so IsNativeStartupPending can
	/// report required stages as pending again. _cexit runs only when cexitPending is set. That
	/// branch also resets the native startup state to uninitialized, which the secondary clause of
	/// IsNativeStartupPending needs, and clears cexitPending so a second call skips _cexit. The
	/// cookie is ignored and 0 is returned.
	/// </summary>
	[System.Security.SecurityCritical]
	internal unsafe static int RunExitCleanup(void* cookie)
	{
		_exit_callback();
		primaryStartupDone = false;
		if (cexitPending)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
			cexitPending = false;
		}
		secondaryStartupDone = false;
		return 0;
	}
	
	/// <summary>
	/// Acts only when pendingCount is nonzero and this call is the first to swap exitLatch from 0
	/// to 1, so repeated or concurrent unload events run the exit callback once until
	/// ResetExitLatch. Final cleanup follows the callback and runs only for the call that brought
	/// activeDomainCount to 0.
	/// </summary>
	[System.Security.SecurityCritical]
	[System.Runtime.ConstrainedExecution.PrePrepareMethod]
	[System.Runtime.ConstrainedExecution.ReliabilityContract(System.Runtime.ConstrainedExecution.Consistency.WillNotCorruptState, System.Runtime.ConstrainedExecution.Cer.Success)]
	internal static void OnUninitialize(object sender, EventArgs e)
	{
		if (pendingCount != 0 && Interlocked.Exchange(ref exitLatch, 1) == 0)
		{
			// The decrement result is saved before the callback runs, so the callback cannot
			// change whether this call does the final cleanup.
			bool num = Interlocked.Decrement(ref activeDomainCount) == 0;
			InvokeAppExitCallback();
			if (num)
			{
				RunFinalExitCleanup();
			}
		}
	}
}
