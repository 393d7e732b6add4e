/// <summary>
/// Queries the user's registered age state as soon as it is constructed and keeps the outcome in
/// read-only properties instead of calling a receiver. Result holds the code, and Community and
/// Charge are filled only when the user is already registered; otherwise they stay false.
/// </summary>
public class CheckUserAgeAction : AbstractNetworkAction
{
    public const int RESULT_YET = 1;        // まだ登録されてない
    public const int RESULT_ALREADY = 3;    // 登録済み
    
    // Properties
    public int Result { get { return m_Result; }}
    public bool Community { get { return m_Community; } }
    public bool Charge { get { return m_Charge; } }

    // Fields
    private bool m_Community = false;
    private bool m_Charge = false;
    private int m_Result = -50000;

    /// <summary>
    /// Constructing the object sets the URL and opens the connection at once; there is no separate
    /// request method.
    /// </summary>
    public CheckUserAgeAction()
    {
        url = HOST + "/user/checkuserage";
        openConnection();
    }

    protected override void doAction(string rawDecryptedData)
    {
        JSONObject jsonObject = decrypt2JSON(rawDecryptedData);

        // The result starts from RESULTDATA, with RESULT_DATAERROR when that is absent, and a
        // present secondary code then overrides it. For example, result 1 with secondary 3 ends as
        // 3.
        m_Result = jsonObject.GetInt(RESULTDATA, RESULT_DATAERROR);
        m_Result = jsonObject.GetInt(SECONDARY_RESULTDATA, m_Result);

        // AgeLimit is read only for RESULT_ALREADY and is expected to exist in that case.
        if (m_Result == RESULT_ALREADY)
        {
            JSONObject data = jsonObject.GetField("AgeLimit");
            m_Community = data.GetBool("community");
            m_Charge = data.GetBool("charge");
        }
    }
}
