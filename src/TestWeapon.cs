/*
 * Pushes a body to the right with an impulse each physics step. At x 20 it logs every obstacle
 * that had no trigger contact during the pass, then stops the body and moves it back to x -20.
 */
using UnityEngine;

public class TestWeapon : MonoBehaviour
{
    [SerializeField] private Rigidbody2D rigidbody2D;
    [SerializeField] private float speed = 1f;
    [SerializeField] private TestObstacle[] obstacles;

    private void FixedUpdate()
    {
        rigidbody2D.AddForce(new Vector2(1,0) * speed, ForceMode2D.Impulse);
        
        if (rigidbody2D.position.x >= 20)
        {
            TestAll();
        }
    }

    private void TestAll()
    {
        foreach (var testObstacle in obstacles)
        {
            if (!testObstacle.Test())
            {
                Debug.Log(testObstacle.name + " - wasn't active");
            }
        }
        
        rigidbody2D.velocity = Vector2.zero;
        rigidbody2D.position = new Vector2(-20, 0);
    }
}
