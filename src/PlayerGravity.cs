/*
 * Adds extra gravity to the rigidbody while it moves downward, so falls are faster than rises.
 */
using UnityEngine;

public class PlayerGravity : MonoBehaviour
{
    Rigidbody board;
    public float fallMultiplier = 2.5f;

    void Start()
    {
        board = GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if (board.velocity.y < 0)
        {
            // With fallMultiplier 2.5, an extra 1.5 times gravity acts while falling.
            board.velocity += Vector3.up * Physics.gravity.y * (fallMultiplier - 1) * Time.fixedDeltaTime;
        }
    }
}
