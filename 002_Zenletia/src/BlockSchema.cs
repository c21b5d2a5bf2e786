/*
 * Defines the value types the board logic uses: a table that maps numeric block IDs to a BlockType
 * through inclusive ranges, a grid coordinate clamped to the board bounds, an unordered pair of
 * coordinates ranked by distance, and a record linking a new block to an old one. BlockPosition
 * and BlockPairPosition compare by value, so separate instances for the same cells count as equal
 * in lookups and hashed collections. The pair's equality and hash ignore the order of its two
 * positions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BlockTypeSkill
{
	public BlockType type;
	public BlockSkillType skillType;
	public float skillValue;
}

/// <summary>
/// Inclusive range [start, end] of block numbers that share one BlockType; the two-argument
/// constructor makes a range of a single number.
/// </summary>
public class BlockRange 
{
	int start;
	int end;
	BlockType blockType;

	public BlockRange(int start, int end, BlockType type)
	{
		this.start = start;
		this.end = end;
		blockType = type;
	}
	public BlockRange(int start, BlockType type)
	{
		this.start = start;
		this.end = start;
		blockType = type;
	}

	/// <summary>
	/// The lookups below search this list in order. No two ranges overlap, so each number matches
	/// at most one entry.
	/// </summary>
	static List<BlockRange> blockTypeTable = new List<BlockRange>() 
	{
		new BlockRange(0, BlockType.None),
		new BlockRange(1, 100, BlockType.Normal),
		new BlockRange(1001, BlockType.Question),
		new BlockRange(2001, BlockType.Blink),
		new BlockRange(4901, 4903, BlockType.Octopus),
		new BlockRange(5001, 5005, BlockType.Key),
		new BlockRange(5101, 5105, BlockType.Lock),
		new BlockRange(5301, 5310, BlockType.Number),
		new BlockRange(5401, 5402, BlockType.Destiny),
		new BlockRange(6101, 6103, BlockType.Mission),
		new BlockRange(6201, 6206, BlockType.Monster),
		new BlockRange(9001, BlockType.Obstacle),
		new BlockRange(9002, BlockType.Invisible),
	};

	public bool Contains(int blockNo)
	{
		return blockNo >= start && blockNo <= end;
	}

	public BlockType BlockType
	{
		get
		{
			return blockType;
		}
	}

	/// <summary>
	/// Returns the first number of the type's range, e.g. Lock gives 5101; a type not in the table
	/// gives 0, the same result as None.
	/// </summary>
	public static int GetBlockStartNo(BlockType type)
	{
		var found = blockTypeTable.Find(b => b.BlockType == type);
		if(found != null)
		{
			return found.start;
		}
		return 0;
	}

	/// <summary>
	/// Numbers in no range, such as 500 or any negative number, fall back to None; e.g. 5303 lies
	/// in 5301–5310 and gives Number.
	/// </summary>
	public static BlockType GetBlockTypeByNo(int no)
	{
		var found = blockTypeTable.Find(b => b.Contains(no));
		if(found == null)
		{
			return BlockType.None;
		}
		return found.blockType;
	}
}

/// <summary>
/// Unordered pair of two different positions; distanceScore caches their straight-line distance,
/// e.g. (0,0) and (3,4) give 5.
/// </summary>
public class BlockPairPosition :  IEquatable<BlockPairPosition>, IComparable<BlockPairPosition>
{
	public readonly BlockPosition b1;
	public readonly BlockPosition b2;
	
	public readonly float distanceScore;
	
	public BlockPairPosition(BlockPosition a, BlockPosition b)
	{
		// Uses BlockPosition's value equality, so two separate objects for the same cell are
		// rejected as well.
		if(a == b)
		{
			throw new ArgumentException("a와 b가 같음" );
		}
		
		b1 = a;
		b2 = b;
		
		distanceScore = Vector2.Distance(new Vector2(a.x, a.y), new Vector2(b.x, b.y));
	}
	
	public override string ToString ()
	{
		return string.Format ("PosPair({0}, {1})", b1, b2);
	}
	
	public override bool Equals (object obj)
	{
		BlockPairPosition fake = obj as BlockPairPosition;
		
		if((System.Object)fake == null)
		{
			return false;
		}
		
		// Order-independent: the pair (A,B) equals the pair (B,A).
		return (this.b1 == fake.b1 && this.b2 == fake.b2)
			|| (this.b2 == fake.b1 && this.b1 == fake.b2);
	}

	public bool Any(BlockPosition p)
	{
		return this.b1 == p || this.b2 == p;
	}
	
	#region IEquatable implementation
	public bool Equals (BlockPairPosition other)
	{
		return ((other != (BlockPairPosition)null) && (this.b1 == other.b1 && this.b2 == other.b2))
			|| ((other != (BlockPairPosition)null) && (this.b2 == other.b1 && this.b1 == other.b2));
	}
	#endregion

	public override int GetHashCode ()
	{
		// The sum of the two hashes is the same for either order, which keeps the hash consistent
		// with the order-independent equality.
		return b1.GetHashCode () + b2.GetHashCode ();
	}
	
	//거리가 가까울 수록 - 많아짐
	#region IComparable implementation
	public int CompareTo (BlockPairPosition obj)
	{
		if(obj == (BlockPairPosition)null)
		{
			return -1;
		}
		// The result is negated, so List.Sort puts the pair with the larger distance first; a null
		// argument sorts after this pair.
		return -distanceScore.CompareTo( obj.distanceScore );
	}
	#endregion
	
	public static bool operator== (BlockPairPosition a, BlockPairPosition b)
	{
		
		if (System.Object.ReferenceEquals (a, b)) {
			return true;
		}
		
		if (((object)a == null) || ((object)b == null)) {
			return false;
		}
		
		return (a.b1 == b.b1 && a.b2 == b.b2)
			|| (a.b1 == b.b2 && a.b2 == b.b1);
	}

	public static bool operator!= (BlockPairPosition a, BlockPairPosition b)
	{
		return !(a == b);
	}

	/// <summary>
	/// These operators compare distance only, unlike ==, which compares positions; both arguments
	/// must be non-null.
	/// </summary>
	public static bool operator >(BlockPairPosition a, BlockPairPosition b)
	{
		return a.distanceScore > b.distanceScore;
	}

	public static bool operator <(BlockPairPosition a, BlockPairPosition b)
	{
		return a.distanceScore < b.distanceScore;
	}
}
public class BlockPosition :  IEquatable<BlockPosition>
{
	public readonly int x;
	public readonly int y;
	
	public BlockPosition(int x, int y)
	{
		// Out-of-range coordinates are clamped, not rejected, so (-3, 20) becomes (0, 12); every
		// position lies within 12 columns and 13 rows.
		x = Mathf.Clamp(x, 0, 11);
		y = Mathf.Clamp(y, 0, 12);
		
		this.x = x;
		this.y = y;
	}
	
	public override string ToString ()
	{
		return string.Format ("Pos({0}x{1})", x, y);
	}
	
	public override bool Equals (object obj)
	{
		BlockPosition p = obj as BlockPosition;
		
		if ((System.Object)p == null)
		{
			return false;
		}
		return (x == p.x && y == p.y);	
	}
	
	#region IEquatable implementation
	public bool Equals (BlockPosition other)
	{
		return (other != (BlockPosition)null) && (x == other.x && y == other.y);
	}
	#endregion
	
	public override int GetHashCode ()
	{
		// Gives a distinct value for every clamped cell because y never reaches 31, e.g. (2,3)
		// gives 65.
		return x * 31 + y;
	}
	
	public static bool operator== (BlockPosition a, BlockPosition b)
	{
		
		// The reference check covers both-null and same-instance cases; the object casts below
		// avoid recursing into this operator.
		if (System.Object.ReferenceEquals (a, b)) {
			return true;
		}
		
		if (((object)a == null) || ((object)b == null)) {
			return false;
		}
		
		return a.x == b.x && a.y == b.y;
	}
	
	public static bool operator!= (BlockPosition a, BlockPosition b)
	{
		return !(a == b);
	}
}
public class BlockCombi
{
	public IBlock newBlock;
	public IBlock oldBlock;

	public BlockCombi(IBlock newBlock, IBlock oldBlock)
	{
		this.newBlock = newBlock;
		this.oldBlock = oldBlock;
	}
}
