using UnityEngine;
using System.Collections.Generic;

//===============================================
// レイドバトル　行動データ管理
//===============================================
public class RaidBattleQueue : MonoBehaviour
{
	/// <summary>
	/// コマンドの種類
	/// </summary>
	public enum CommandType
	{
		/** パーティ攻撃 */
		PartyAttack,
		/** エネミー攻撃 */
		EnemyAttack,
		/** 叫び */
		Shout,
		/** 奥義 */
		CoopQuiz,
		/// <summary>
		/// The enum values are ordinal. CommandData.type holds them as int, so inserting or
		/// reordering entries changes the meaning of stored types.
		/// </summary>
		CoopAttack,
		/** 死亡 */
		Died,
		/** コンティニュー */
		Continue,
		/** ログアウト */
		Logout,
		/** ログイン */
		Login,
		/** 奥義側のスタート準備完了 */
		CoopMemberStart,
		/** 奥義側の終了準備完了 */
		CoopMemberComplete,
		/** 最大数 */
		Max,
	}
	// CommandData.type values under the names QuizManager uses; the member quiz notices come after Max.
	public static class Command
	{
		public const int Attack = (int)CommandType.PartyAttack, EnemyAttack = (int)CommandType.EnemyAttack, Shout = (int)CommandType.Shout,
			CoopAttack = (int)CommandType.CoopAttack, PartyDie = (int)CommandType.Died, Continue = (int)CommandType.Continue,
			Logout = (int)CommandType.Logout, Login = (int)CommandType.Login, MemberAnswer = (int)CommandType.Max, MemberCutIn = (int)CommandType.Max + 1;
	}
	/// <summary>
	/// データ保管クラス
	/// </summary>
	public class CommandData
	{
		/** タイプ */
		public int type;
		/** メンバーの固有ID */
		public long memberID;
	}
	/// <summary>
	/// 攻撃時の情報
	/// </summary>
	public class CommandDataAttack : CommandData
	{
		/** 判定 */
	    public bool isCollect;
		/** ダメージ量 */
		public List<RaidDamageInfo> damage;
	}
	/// <summary>
	/// エモーション再生パラメータ
	/// </summary>
	public class CommandDataShout : CommandData
	{
		//エモーションタイプ
		public int emoType;
	}
	/// <summary>
	/// ブール型情報
	/// </summary>
	public class CommandDataBool : CommandData
	{
		//成功　失敗
		public bool isTrue;
	}
	/// <summary>
	/// キャラ属性を持つユーザー情報
	/// </summary>
	public class CommandDataUser : CommandData
	{
		/// <summary>
		/// キャラ属性
		/// </summary>
		public int attr;
	}
	/// <summary>
	/// 奥義攻撃のデータ
	/// </summary>
	public class CommandDataCoopAttack : CommandData
	{
		//ダメージ
		public int damage;
		//モード
		public int mode;
	}
	/// <summary>
	/// ログイン情報
	/// </summary>
	public class CommandDataLogin : CommandData
	{
		public long loginTime;
	}

	/// <summary>非同期で実行しないといけないリスト</summary>
	private Queue<CommandData> m_asyncQue = new Queue<CommandData>();
	/// <summary>パーティ攻撃リスト</summary>
	private Queue<CommandData> m_partyAttackQue = new Queue<CommandData>();
	/// <summary>エネミー攻撃リスト</summary>
	private Queue<CommandData> m_enemyAttackQue = new Queue<CommandData>();
	/// <summary>パーティの死亡リスト</summary>
	private Queue<CommandData> m_partyDieQue = new Queue<CommandData>();
	/// <summary> 叫びエモーションリスト</summary>
	private Queue<CommandData> m_shoutQue = new Queue<CommandData>();
	/// <summary>奥義開始リスト</summary>
	private Queue<CommandData> m_coopStartQue = new Queue<CommandData>();
	/// <summary>奥義攻撃リスト</summary>
	private Queue<CommandData> m_coopAttackQue = new Queue<CommandData>();

	/// <summary>
	/// パーティアタック用のキューデータをリストで取得
	/// </summary>
	/// <returns></returns>
	public CommandData[] GetPartyAttackList()
	{
		// Returns a snapshot, so changes to the array do not affect the queue.
		return m_partyAttackQue.ToArray();
	}

	/// <summary>
	/// 味方攻撃QUEを削除
	/// </summary>
	public void ClearPartyAttackQue()
	{
		m_partyAttackQue.Clear();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Initialize()
	{
		ResetAllQue();
	}

	/// <summary>
	/// 全キューの初期化
	/// </summary>
	public void ResetAllQue()
	{
		m_asyncQue.Clear();
		m_partyAttackQue.Clear();
		m_enemyAttackQue.Clear();
		m_partyDieQue.Clear();
		m_shoutQue.Clear();
		m_coopStartQue.Clear();
		m_coopAttackQue.Clear();
	}


	/// <summary>
	/// 敵攻撃QUEを削除
	/// </summary>
	public void ClearEnemyAttackData()
	{
		m_enemyAttackQue.Clear();
	}

	/// <summary>
	/// 味方攻撃処理をマージ
	/// </summary>
	public void MergePartyAttackQue()
	{
		// Folds repeated correct attacks by the same member into the first entry, keeping that
		// entry's place in the queue.
		List<CommandDataAttack> mergeQueue = new List<CommandDataAttack>();
		
		while( m_partyAttackQue.Count > 0 )
		{
			bool isNoList = true ;
			// The cast assumes only CommandDataAttack was enqueued; EnquePartyAttack enforces
			// this.
			CommandDataAttack data = (CommandDataAttack)m_partyAttackQue.Dequeue();
			mergeQueue.ForEach((CommandDataAttack tempData) => {
				// Only correct answers merge. Incorrect ones, and correct ones with no earlier
				// match, keep their own entry.
				if( tempData.memberID==data.memberID && tempData.isCollect==data.isCollect && tempData.isCollect )
				{
					isNoList = false ;
					//ダメージ側の要素の足りない部分を０で埋める
					int addCount = data.damage.Count-tempData.damage.Count ;
					for( int j=0; j<addCount; j++ )
					{
						RaidDamageInfo ridi = new RaidDamageInfo();
						ridi.type = 0 ;
						ridi.attr = -1 ;
						ridi.damage = 0 ;
						tempData.damage.Add(ridi);
					}
					//新しいダメージで上書き
					for( int j=0; j<data.damage.Count; j++ )
					{
						// Newer values overwrite the matching indices. Extra trailing entries in
						// the earlier list are kept, so the merged list is as long as the longer
						// of the two.
						tempData.damage[j] = data.damage[j] ;
					}
				}
			});
			// isNoList is captured by the lambda, so the result is read after ForEach finishes.
			if( isNoList )
			{
				mergeQueue.Add(data);
			}
		}

		// The queue is already empty after the loop; Clear only confirms it before refilling.
		m_partyAttackQue.Clear();

		mergeQueue.ForEach((CommandDataAttack tempData) => {
			m_partyAttackQue.Enqueue(tempData);
		});
	}

	/// <summary>
	/// 敵攻撃コマンドを積んでるか
	/// </summary>
	/// <returns>常にfalse</returns>
	public bool HasEnemyAttackCommand()
	{
		//同時にランダム敵のＴＡが来るとデータが混ざってしまうので並列しない
		return false ;
	}

	/// <summary>
	/// 奥義開始リストにコマンドを積んでるか
	/// </summary>
	/// <returns></returns>
	public bool HasCoopQuizStartCommnad()
	{
		return (m_coopStartQue.Count>0);
	}

	/// <summary>
	/// 奥義攻撃リストにコマンドを積んでるか
	/// </summary>
	/// <returns></returns>
	public bool HasCoopQuizAttackCommnad()
	{
		return (m_coopAttackQue.Count>0);
	}

	/// <summary>
	/// パーティ攻撃リストから取り出し
	/// </summary>
	/// <returns></returns>
	public CommandData DequePartyAttackData()
	{
		if( m_partyAttackQue.Count>0 )
			return m_partyAttackQue.Dequeue();
		// Every Deque method returns null on an empty queue instead of throwing, so callers must
		// check for null.
		return null;
	}

	/// <summary>
	/// エネミー攻撃リストから取り出し
	/// </summary>
	/// <returns></returns>
	public CommandData DequeEnemyAttackData()
	{
		if( m_enemyAttackQue.Count>0 )
			return m_enemyAttackQue.Dequeue();
		return null;
	}

	/// <summary>
	/// パーティ死亡リストから取り出し
	/// </summary>
	/// <returns></returns>
	public CommandData DequePartyDieData()
	{
		if( m_partyDieQue.Count>0 )
			return m_partyDieQue.Dequeue();
		return null;
	}

	/// <summary>
	/// 叫びエモーションリストから取り出し
	/// </summary>
	/// <returns></returns>
	public CommandData DequeShoutData()
	{
		if( m_shoutQue.Count>0 )
			return m_shoutQue.Dequeue();
		return null;
	}

	/// <summary>
	/// 非同期リストから取り出し
	/// </summary>
	/// <returns></returns>
	public CommandData DequeAsyncData()
	{
		if( m_asyncQue.Count>0 )
			return m_asyncQue.Dequeue();
		return null;
	}

	/// <summary>
	/// 奥義開始リストから取り出し
	/// </summary>
	/// <returns></returns>
	public CommandData DequeCoopStartData()
	{
		if( m_coopStartQue.Count>0 )
			return m_coopStartQue.Dequeue();
		return null;
	}

	/// <summary>
	/// 奥義攻撃リストから取り出し
	/// </summary>
	/// <returns></returns>
	public CommandData DequeCoopAttackData()
	{
		if( m_coopAttackQue.Count>0 )
			return m_coopAttackQue.Dequeue();
		return null;
	}

	/// <summary>
	/// パーティ攻撃リストに追加
	/// </summary>
	/// <param name="data"></param>
	public void EnquePartyAttack(CommandDataAttack data)
	{
		m_partyAttackQue.Enqueue(data);
	}

	/// <summary>
	/// エネミー攻撃リストに追加
	/// </summary>
	/// <param name="data"></param>
	public void EnqueEnemyAttack(CommandData data)
	{
		m_enemyAttackQue.Enqueue(data);
	}

	/// <summary>
	/// パーティ死亡リストに追加
	/// </summary>
	/// <param name="data"></param>
	public void EnquePartyDie(CommandData data)
	{
		m_partyDieQue.Enqueue(data);
	}

	/// <summary>
	/// 叫びエモーションリストに追加
	/// </summary>
	/// <param name="data"></param>
	public void EnqueShout(CommandDataShout data)
	{
		m_shoutQue.Enqueue(data);
	}

	/// <summary>
	/// 非同期リストに追加
	/// </summary>
	/// <param name="data"></param>
	public void EnqueAsync(CommandData data)
	{
		m_asyncQue.Enqueue(data);
	}

	/// <summary>
	/// 奥義開始リストに追加
	/// </summary>
	/// <param name="data"></param>
	public void EnqueCoopStartData(CommandData data)
	{
		m_coopStartQue.Enqueue(data);
	}

	/// <summary>
	/// 奥義攻撃リストに追加
	/// </summary>
	/// <param name="data"></param>
	public void EnqueCoopAttackData(CommandDataCoopAttack data)
	{
		m_coopAttackQue.Enqueue(data);
	}
}
