/*
 * A straight rail between two local points that projects positions onto itself and aligns velocity
 * and facing with its direction.
 */
using UnityEngine;

public class GrindRail : MonoBehaviour {

	public Vector3 start;
	public Vector3 end;
	public GrindRail previousRail;
	public GrindRail nextRail;
	public float minimumSpeed;
	public bool oneWay;          //Are you allowed to go in one direction only? Or both ways

	public Vector3 startPosition { get { return transform.TransformPoint (start); } }
	public Vector3 endPosition { get { return transform.TransformPoint (end); } }

	void OnDrawGizmos () {
		Gizmos.color = Color.magenta;
		Gizmos.DrawLine (startPosition, endPosition);
	}


	public GrindRail ConstrainPosition ( ref Vector3 position , bool clamp ) {
		Vector3 start = startPosition;
		Vector3 end = endPosition;

		Vector3 u = position - start;
		Vector3 v = end - start;
		
		// Fraction along the rail of the nearest point; e.g. start (0,0,0), end (10,0,0) and
		// position (4,2,0) give 0.4, so position becomes (4,0,0).
		float t = Vector3.Dot(u, v) / Vector3.Dot(v, v);

		if (clamp) t = Mathf.Clamp(t, 0.05f, 0.95f);
		position = start + t * v;
	
		// With clamp set, t stays within 0.05..0.95, so only an unclamped call can hand over to
		// the previous or next rail.
		if (t < 0) return previousRail;
		if (t > 1) return nextRail;
		return this;
	}

    public void ConstrainVelocityAndRotation(Vector3 boardVelocity, out Vector3 velocity, out Quaternion rotation)
    {
        Vector3 axis = (endPosition - startPosition).normalized;
        float dot = Vector3.Dot(axis, boardVelocity);
        
        // Keeps the full board speed but redirects it along the rail, reversed for travel against
        // start-to-end unless oneWay.
        velocity = axis * boardVelocity.magnitude * (oneWay ? 1 : Mathf.Sign(dot));

        if (velocity.magnitude < minimumSpeed)
            velocity = velocity.normalized * minimumSpeed;

        if (oneWay || dot > 0)
            rotation = Quaternion.LookRotation(axis, Vector3.up);
        else
            rotation = Quaternion.LookRotation(-axis, Vector3.up);
    }

}
