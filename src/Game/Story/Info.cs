/*
 * Builds one story entry from a JSON object, reading Kind, TutorialID and FileName first, then
 * only the fields that this kind uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Story
{
	public class Info
	{
		public enum Kind
		{
			INVALID		= -1,
			AREA		=  0,
			BOSS_BEFORE	=  1,
			BOSS_AFTER	=  2,
			QUEST_START	=  3
		};

		public Kind					m_Kind;
		public Consts.TUTORIAL_ID	m_TutorialID;
		public string				m_FileName;
		public List<int>			m_StageID;			//  AREA
		public Consts.PROGRESS		m_StageState;
		public int					m_QuestID;			//  BOSS or QUEST_START

		public Info( string json )
		{
			try {
				JSONObject j = new JSONObject( json );
				m_Kind = (Kind)(int)j.GetField( "Kind" ).n;
				m_TutorialID = (Consts.TUTORIAL_ID)(int)j.GetField( "TutorialID" ).n;
				m_FileName = j.GetField( "FileName" ).str;
				// AREA reads the StageID array and StageState; the boss and quest-start kinds read
				// only QuestID, and any other value reads nothing more.
				switch ( m_Kind ) {
				case Kind.AREA:
					m_StageID = new List<int>();
					ArrayList list = j.GetField( "StageID" ).list;
					foreach ( JSONObject obj in list ) {
						m_StageID.Add( (int)obj.n );
					}
					m_StageState = (Consts.PROGRESS)(int)j.GetField( "StageState" ).n;
					break;
				case Kind.BOSS_BEFORE:
				case Kind.BOSS_AFTER:
				case Kind.QUEST_START:
					m_QuestID = (int)j.GetField( "QuestID" ).n;
					break;
				}
			} catch ( System.Exception e ) {
				Debug.LogError(e);
				// When any exception is thrown during parsing, it is logged and the entry is
				// marked INVALID; fields read before the error keep their values.
				m_Kind = Kind.INVALID;
			}
		}
	}
}
