/*
 * Pairs a rank with a count that is set only through the constructor rather than from JSON; the
 * record is always valid.
 */
using UnityEngine;

public class PvnRecordData : AbstractData
{
	public int	rank;	
	public int	num;

	public PvnRecordData( int rank, int num)
	{
		this.rank	= rank;
		this.num	= num;
	}

	public void	printData()
	{
		Debug.Log( "rank: " + rank + ", num: " + num );
	}

	//derived from interface IData----------------------------------------------
	public override bool validateData()
	{
		return true;
	}

}
