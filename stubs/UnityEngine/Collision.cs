// Stand-in for UnityEngine.Collision: the argument of OnCollisionEnter (never sent: there is no physics).
namespace UnityEngine
{
    public class Collision
    {
    }
}
