/*
 * Reads RARITY, ATTR, NAME and the QUID number array from one JSON object, truncating the numbers
 * to int.
 */
using System.Collections;
using System.Collections.Generic;

namespace Game.Story
{
	public class cai
	{
		public int				m_rarity;
		public int				m_attr;
		public string			m_name;
		public List<int>		m_quid;
		
		public cai( string json )
		{
			JSONObject j = new JSONObject( json );
			m_rarity = (int)j.GetField( "RARITY" ).n;
			m_attr = (int)j.GetField( "ATTR" ).n;
			m_name = j.GetField( "NAME" ).str;
			m_quid = new List<int>();
			ArrayList list = j.GetField( "QUID" ).list;
			foreach ( JSONObject obj in list ) {
				m_quid.Add( (int)obj.n );
			}
		}
	}
}
