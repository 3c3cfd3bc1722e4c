/*
 * Records whether any trigger contact has happened; Test returns that flag and clears it, so each
 * call reports only contacts since the previous call.
 */
using UnityEngine;

public class TestObstacle : MonoBehaviour
{
    private bool wasActive = false;
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        wasActive = true;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        wasActive = true;
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        wasActive = true;
    }

    public bool Test()
    {
        var res = wasActive;
        wasActive = false;
        return res;
    }
}
