using UnityEngine;

namespace Quiz
{
	// 完成度
	public enum CorrectState
	{
		Unsettled,			/// 未確定
		Correct,			/// 正解
		Incorrect,			/// 不正解
		/// <summary>
		/// Max equals 3, the count of real states, and is not itself a state.
		/// </summary>
		Max					/// 状態最大数
	}

	// クイズの種類
	public enum Type
	{
		Answers4,			/// 選択肢
		MaruBatu,			/// ○×
		Multi,				/// 選択肢(複数選択)
		Sort,				/// 並び替え
		/// <summary>
		/// Max equals 4, the number of quiz types declared before it.
		/// </summary>
		Max					/// 状態最大数
	}
}
