/// <summary>
/// ログインクイズ回答データ
/// </summary>
public class LoginQuizResultData : AbstractData
{
    public enum State
    {
        None,
        Before,
        After,
        Max
    }

    public State state;
    public int m_correctAnswerTotal;

    public LoginQuizResultData()
    {
    }

    /// <summary>
    /// state is read from the top level of src, but correctAnswerTotal comes from the nested
    /// loginQuizResult object. A missing state becomes 0, which is State.None.
    /// </summary>
    public LoginQuizResultData( JSONObject src )
    {
        JSONObject json = src.GetField( "loginQuizResult" );
        this.state = (LoginQuizResultData.State)src.GetInt( "state", 0 );
        this.m_correctAnswerTotal = getJsonIntField( json, "correctAnswerTotal" );
    }



    public override bool validateData()
    {
        return true;
    }
}
