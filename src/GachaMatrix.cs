using UnityEngine;


/*
ガチャ演出用
トーテムの色変更パターンを定義するクラス
*/
public class GachaMatrix
{
	/// <summary>
	/// Each setup call fully overwrites every field below, so one instance can be reused across
	/// draws.
	/// </summary>
	private GachaMatrix.StartType	m_startType	;	// 最初のトーテムの色（カードのレアリティ）
	private GachaMatrix.TempleType	m_templeType;	// 寺院色
	private GachaMatrix.BoardType	m_boardType;	// ボードの色
	private int						m_lightType;	// キラ演出判定
	private bool					m_isBreak;		// 破片演出判定
	/// <summary>
	/// Index 0 is the first color change and index 1 the second; getColorChange accepts only 0 or
	/// 1.
	/// </summary>
	private int[]					m_colorChange = new int[2];	// 1回目と2回目の色パターン

	public enum StartType
	{
		NORMAL	= 0,// 通常
		RARE,		// レア
	}

	public enum BoardType
	{
		GREEN	= 0,
		SILVER,
		GOLD,
		MAX		,
	}

	public enum TempleType
	{
		GREEN	= 0,
		PURPLE,
		YELLOW,

		/// <summary>
		/// These reuse values 0 to 2, so ATTR_FIRE equals GREEN, ATTR_WATER equals PURPLE and
		/// ATTR_THUNDER equals YELLOW, and a switch cannot tell the two sets apart.
		/// </summary>
		ATTR_FIRE		= 0,
		ATTR_WATER		,
		ATTR_THUNDER	,
	}

	// 演算用
	private enum Type
	{
		B	= 0,	// 緑、緑
		BP		,	// 緑、金、ボード銀（上下）
		A		,	// 銀、銀、金キラ
		AP		,	// 金、金、シルバーキラ
		S		,	// 金、虹、（金キラ）
		MAX		,
	}

	/// <summary>
	/// These are bit flags combined with OR, so a card can show several effects at once.
	/// </summary>
	private enum GachaLightType
	{
		KIRA		= 1<<0,	// 文様キラ
		LIGHT_A		= 1<<1,	// 緑Aレアランプ
		LIGHT_B		= 1<<2,	// 黄Bレアランプ
	}

	private struct RareMatrix
	{
		public int	lightType;		// キラ演出判定

		public RareMatrix( int _light )
		{
			this.lightType = _light;
		}
	}

	// 表示演出パターン配列
	private static readonly RareMatrix[]	m_matrix =
	{
		new RareMatrix( (int)GachaLightType.KIRA					),	// B
		new RareMatrix( (int)GachaLightType.KIRA					),	// B+
		new RareMatrix( (int)GachaLightType.LIGHT_A | (int)GachaLightType.KIRA 	),	// A
		new RareMatrix( (int)GachaLightType.LIGHT_A | (int)GachaLightType.KIRA 	),	// A+
		new RareMatrix( (int)GachaLightType.LIGHT_A | (int)GachaLightType.LIGHT_B | (int)GachaLightType.KIRA	),	// S
	};
    /// <summary>
    /// Gets the type of the start.
    /// </summary>
    /// <returns>The start type.</returns>
    public GachaMatrix.StartType getStartType()
	{
		return this.m_startType;
	}

    /// <summary>
    /// Gets the type of the temple.
    /// </summary>
    /// <returns>The temple type.</returns>
    public GachaMatrix.TempleType getTempleType()
	{
		return this.m_templeType;
	}

    /// <summary>
    /// Gets the type of the board.
    /// </summary>
    /// <returns>The board type.</returns>
    public GachaMatrix.BoardType getBoardType()
	{
		return this.m_boardType;
	}

    /// <summary>
    /// チェック演出パターン：キラ演出
    /// </summary>
    /// <returns><c>true</c>, キラ演出可能, <c>false</c> otherwise.</returns>
    public bool checkLightKira()
	{
		return ( (m_lightType & (int)GachaLightType.KIRA) != 0 );
	}

    /// <summary>
    /// チェック演出パターン：緑レアランプ演出
    /// </summary>
    /// <returns><c>true</c>, 緑レアランプ演出可能, <c>false</c> otherwise.</returns>
    public bool checkLightA()
	{
		return ( (m_lightType & (int)GachaLightType.LIGHT_A) != 0 );
	}

    /// <summary>
    /// チェック演出パターン：黄レアランプ演出
    /// </summary>
    /// <returns><c>true</c>, 黄レアランプ演出可能, <c>false</c> otherwise.</returns>
    public bool checkLightB()
	{
		return ( (m_lightType & (int)GachaLightType.LIGHT_B) != 0 );
	}

    /// <summary>
    /// チェック演出パターン：破片演出
    /// </summary>
    /// <returns><c>true</c>, 破片演出可能, <c>false</c> otherwise.</returns>
    public bool checkBreak()
	{
		return ( this.m_isBreak );
	}

    /// <summary>
    /// 色切替パターン取得
    /// </summary>
    /// <returns>The color change.</returns>
    /// <param name="idx">Index.</param>
    public int getColorChange( int idx )
	{
		return ( this.m_colorChange[idx] );
	}

	//--<演出用パターン設定>--
    /// <summary>
    /// setup the specified rare and attr.
    /// </summary>
    /// <param name="rare">Rare.</param>
    /// <param name="attr">Attr.</param>
    public void setup( Consts.RARITY rare, int attr )
	{
		Type matrixType = this.getMatrixType( rare );

		//--<最初のトーテム色設定>--
		this.m_startType = StartType.NORMAL;
		// The V opening depends on the raw rarity value 5 or above, while the S pattern needs 7 or
		// above, so the two thresholds cover different sets of rarities.
		if( (int)rare >= 5 )
		{	// S（虹、「V」）は20%で「V」オープニング
			// Random.Range with int arguments excludes the upper bound, so values 0 to 19 out of
			// 100 give the 20% chance.
			if( Random.Range(0,100) < 20 )
			{	// 「V」起動
				this.m_startType = StartType.RARE;
			}
		}
		//--<寺院色設定>--
		if( attr == 0 )
		{
			this.m_templeType = TempleType.GREEN;
		}
		else if( attr == 1 )
		{
			this.m_templeType = TempleType.PURPLE;
		}
		else
		{
			this.m_templeType = TempleType.YELLOW;
		}
		//--<演出抽選>--
		this.m_lightType = GachaMatrix.m_matrix[(int)matrixType].lightType;
		// 破片演出可能判定
		this.m_isBreak = this.checkBoardBreak( rare );

		//--<ボード色設定準備>--
		// ボードの色をどうするか…
		this.m_boardType = BoardType.GREEN;

		// 色パターン初期化
		this.m_colorChange[0] = this.m_colorChange[1] = 0;

		//--<パターン抽選>--
		if( matrixType == Type.BP )
		{
			// The result is 0 or 1, so the two slots always get opposite patterns: either 0 then
			// 1, or 1 then 0.
			int ret = Random.Range(0,2);

			this.m_colorChange[0] = ( ret == 0 )? 0: 1;
			this.m_colorChange[1] = ( ret == 1 )? 0: 1;
		}
		else if( matrixType >= Type.A )
		{
			// Only S can reach pattern 2, with a 50% chance; otherwise S behaves like A and AP.
			if( matrixType >= Type.S && Random.Range(0,100) < 50 )
			{
				this.m_colorChange[0] = 0;
				this.m_colorChange[1] = 2;	// 金色（昇降走査）へ
			}
			else
			{
				this.m_colorChange[0] =
				this.m_colorChange[1] = 1;	// 銀色（昇降走査）へ
			}
		}

		Debug.Log("Gacha Routine: start:"+ this.m_startType + " Temple:" + this.m_templeType + " Board:" + this.m_boardType + " Break;" + this.m_isBreak );
	}

    /// <summary>
    /// パターン変換
    /// </summary>
    /// <returns>The matrix type.</returns>
    /// <param name="rare">Rare.</param>
    private Type getMatrixType( Consts.RARITY rare )
	{
		// Any rarity that matches no branch, including values from 5 to 6 that are not named
		// above, maps to the B pattern.
		Type type = Type.B;

		if( rare == Consts.RARITY.B )
		{
			type = Type.B;
		}
		else if( rare == Consts.RARITY.B_PLUS )
		{
			type = Type.BP;
		}
		else if( rare == Consts.RARITY.A )
		{
			type = Type.A;
		}
		else if( rare == Consts.RARITY.A_PLUS)
		{
			type = Type.AP;
		}
		else if( (int)rare >= 7 )
		{
			type = Type.S;
		}
		return type;
	}

    /// <summary>
    /// 破片演出判定
    /// </summary>
    /// <returns><c>true</c>, if board break was checked, <c>false</c> otherwise.</returns>
    /// <param name="rare">Rare.</param>
    private bool checkBoardBreak( Consts.RARITY rare )
	{
		bool ret = false;
		// Rarities with a raw value of 4 or above get the shard effect, whatever Type they map to.
		if( (int)rare >= 4 )
		{
			ret = true;
		}
		return ( ret );
	}
}
