/*
 * A QuestData subclass with no changes, used as the type of PvnData's nested quest.
 */
using UnityEngine;

public class QuestDataForPvn : QuestData 
{
	public QuestDataForPvn()
	{
	}
}
