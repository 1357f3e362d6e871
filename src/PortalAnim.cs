using UnityEngine;

/// <summary>
/// Wraps the portal Animator triggers for opening and closing.
/// </summary>
public class PortalAnim : MonoBehaviour
{
    private Animator _portalAnim;
    // Start is called before the first frame update
    void Start()
    {
        _portalAnim = GetComponentInChildren<Animator>();
    }

    public void OpenPortal(){
        _portalAnim.SetTrigger("Scaling_Big");
    }

    public void ClosePortal(){
        _portalAnim.SetTrigger("Scaling_Small");
    }
}
