using UnityEngine;

// Where an NPC is headed: a followed transform or a fixed position, plus an offset (the spot around the target
// the NPC wants to stand on), scaled by the callers' offset multiplier.
public class AITarget
{
	Transform owner;
	Transform targetTransform;

	public Vector3 _targetPosition;
	public Vector3 _direction;

	public AITarget(Transform _owner)
	{
		owner = _owner;
		_targetPosition = owner.position;
		_direction = Vector3.zero;
	}

	public void setTarget(Transform target)
	{
		targetTransform = target;
		if (target != null)
			_targetPosition = target.position;
	}

	public void setTarget(GameUnit gameUnit)
	{
		setTarget(gameUnit != null && gameUnit.connector != null ? gameUnit.connector.transform : null);
	}

	public void setTarget(Vector3 position, bool clearTargetTransform)
	{
		_targetPosition = position;
		if (clearTargetTransform)
			targetTransform = null;
	}

	public void setTargetOffset(Vector3 offset)
	{
		_direction = offset;
	}

	public bool hasTargetTransform()
	{
		return targetTransform != null;
	}

	public Vector3 getTarget(float offsetMul = 0f)
	{
		if (targetTransform != null)
			_targetPosition = targetTransform.position;
		return _targetPosition + _direction * offsetMul;
	}

	// From the owner to the target; inlineZ: on the ground plane and of unit length
	public Vector3 getDirection(float offsetMul, bool inlineZ = false)
	{
		Vector3 dir = getTarget(offsetMul) - owner.position;
		if (inlineZ)
		{
			dir.y = 0f;
			dir = dir.normalized;
		}
		return dir;
	}
}
