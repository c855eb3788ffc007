/*
 * Each LateUpdate, which runs after the frame's Update and animation, this object's world rotation
 * is snapped to whichever of 0, 180, -90 or 90 degrees about z lies closest to its parent's
 * rotation.
 */
using UnityEngine;

public class AnimatedColliderSnapper : MonoBehaviour
{
	void LateUpdate() 
	{
		float rotationIssueUp = Quaternion.Angle(this.transform.parent.transform.rotation, Quaternion.Euler(0,0,0));
		float rotationIssueSide = Quaternion.Angle(this.transform.parent.transform.rotation, Quaternion.Euler(0,0,-90));
		// Quaternion.Angle returns 0 to 180, so 180 minus the angle to 0° gives the angle to 180°,
		// and the same holds for -90° and 90°. For a parent at z=-100: up=100, side=10, upInv=80,
		// sideInv=170, so the object snaps to -90.
		float rotationIssueUpInverted = 180 - rotationIssueUp;
		float rotationIssueSideInverted = 180 - rotationIssueSide;
		
		// The comparisons are strict. On an exact tie, such as z=45 where up and side are both 45,
		// no branch runs and the rotation is left unchanged for that frame.
		if(rotationIssueUp < rotationIssueSide && rotationIssueUp < rotationIssueSideInverted && rotationIssueUp < rotationIssueUpInverted)
		{
			this.transform.rotation = Quaternion.Euler(0,0,0);
			return;
		}
		if(rotationIssueUpInverted < rotationIssueSide && rotationIssueUpInverted < rotationIssueSideInverted && rotationIssueUpInverted < rotationIssueUp)
		{
			this.transform.rotation = Quaternion.Euler(0,0,180);
			return;
		}
		if(rotationIssueSide < rotationIssueUp && rotationIssueSide < rotationIssueSideInverted && rotationIssueSide < rotationIssueUpInverted)
		{
			this.transform.rotation = Quaternion.Euler(0,0,-90);
			return;
		}
		if(rotationIssueSideInverted < rotationIssueSide && rotationIssueSideInverted < rotationIssueUp && rotationIssueSideInverted < rotationIssueUpInverted)
		{
			this.transform.rotation = Quaternion.Euler(0,0,90);
			return;
		}
	}
}
