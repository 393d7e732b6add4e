/*
 * Each construction advances a shared linear congruential key, which wraps on overflow, so equal
 * values usually get different masks; reading XORs the key back out.
 */
using System;

//メモリ上では毎回変わる鍵でマスクして持つint (メモリ改ざん対策)。既定値は0
public struct XorInt
{
	private static int nextKey = Environment.TickCount;

	private int key;
	private int masked;

	public XorInt(int value)
	{
		nextKey = nextKey * 1103515245 + 12345;
		key = nextKey;
		masked = value ^ key;
	}

	public static implicit operator XorInt(int value)
	{
		return new XorInt(value);
	}

	public static implicit operator int(XorInt value)
	{
		return value.masked ^ value.key;
	}

	public override string ToString()
	{
		return ((int)this).ToString();
	}
}
