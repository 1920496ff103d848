/*
 * Keeps a board circling this point: TurnTowardsCircle returns a capped steering rotation toward
 * the circle's tangent, and PlaceOnCircle snaps the body onto the ring.
 */
using UnityEngine;

public class EndSceneCircle: MonoBehaviour {

	public float radius;
    public float maxTurnAngle;
    public float turnSpeed;
    public float distanceForMaxTurn;

    public Vector3 TurnTowardsCircle (BoardController board)
    {
        Vector3 circleCenterToBoard = board.position-transform.position ;
        // Radial offset scaled into -1..1; e.g. radius 10, distanceForMaxTurn 5 and the board 12.5
        // from the center give 0.5, so half of maxTurnAngle is applied, while 0 on the ring leaves
        // the pure tangent.
        float normalDistanceFromCircle = Mathf.Clamp( (circleCenterToBoard.magnitude-radius)/distanceForMaxTurn, -1 ,1);
        Vector3 boardDirection = Vector3.Cross(circleCenterToBoard.normalized, Vector3.up);
        // Of the two tangent directions, the one within 90 degrees of the board's heading is kept,
        // so the board goes on around the way it already faces.
        if(Vector3.Dot(boardDirection, board.forward) >= 0) {
            boardDirection = Quaternion.Euler( 0 , normalDistanceFromCircle*-maxTurnAngle, 0) * (boardDirection) ;
        } else { 
            boardDirection = Quaternion.Euler( 0 , normalDistanceFromCircle*maxTurnAngle, 0) * (-boardDirection) ;
        }

        float angle;
        Vector3 axis;
        Quaternion.FromToRotation(board.forward, boardDirection).ToAngleAxis(out angle, out axis);
        // Degrees from the board's forward to the target heading, capped at turnSpeed and returned
        // as axis times angle.
        angle = Mathf.Clamp(angle, -turnSpeed, turnSpeed);
        return axis * angle;
    }

    public void PlaceOnCircle (BoardController board) {
        Vector3 circleCenterToBoard = board.position-transform.position ;
        board.body.position = transform.position + (circleCenterToBoard.normalized * radius);
    }

    public void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;

        float angle = 337.5f * Mathf.Deg2Rad;

        Vector3 lastPoint = new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * radius;
        lastPoint = transform.TransformPoint(lastPoint);

        for (float theta = 0; theta < 2*Mathf.PI; theta += 0.125f * Mathf.PI)
        {
            Vector3 point = new Vector3(Mathf.Cos(theta), 0, Mathf.Sin(theta)) * radius;
            point = transform.TransformPoint(point);

            Gizmos.DrawLine(lastPoint, point);
            lastPoint = point;
        }
    }
}
