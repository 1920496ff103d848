using UnityEngine;

public class LookWhereGoing : MonoBehaviour {

    BoardController board;

	// Use this for initialization
	void Start () {
        board = FindObjectOfType<BoardController>();
	}
	
	// Update is called once per frame
	void Update () {
        // Skips when stationary, because a zero vector has no direction.
        if (board.velocity.normalized != Vector3.zero)
        {
            transform.forward = board.velocity.normalized;
        }
	}
}
