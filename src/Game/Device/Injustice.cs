/*
 * Environment check that, as written, always returns Error.Code.NONE.
 */
using UnityEngine;

namespace Game.Device{
/// <summary>
/// チート対策：不正な環境に対するチェック
/// </summary>
public class Injustice {

		public static Error.Code Check ()
		{

				return Error.Code.NONE;
				}
		}
	}
