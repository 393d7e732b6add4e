/// <summary>
/// Groups a friend's status, a UserDeckData leader card and an expireTime value.
/// </summary>
public class HelperData
{
    public FriendData status;
    public UserDeckData leaderCard;
    public int expireTime;

    public HelperData()
    {
    }
}
