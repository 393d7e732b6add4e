using UnityEngine;

public class GachaResultTestHit : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private System.Action<Vector3> m_hitDelegate;
    public void setHitDelegate(System.Action<Vector3> _delegate)
    {
        m_hitDelegate = _delegate;
    }

    /// <summary>
    /// Converts the world position to screen space with the UI camera before passing it on.
    /// </summary>
    private void OnPressed(Vector3 pos)
    {
        // Throws if setHitDelegate has not been called first.
        m_hitDelegate(GameManager.GetInstance().UICamera.WorldToScreenPoint(pos));
    }
}
