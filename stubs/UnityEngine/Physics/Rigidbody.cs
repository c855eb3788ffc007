// Stands in for Unity's engine (UnityEngine.Rigidbody, ForceMode, RigidbodyConstraints): real: each fixed
// step a non-kinematic, awake body takes its forces, gravity and drag into its velocities and moves its
// transform by them; Physics pushes it out of what it hits. Bodies fall asleep when they stay still.
using System;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezeRotation = 112
	}

	public partial class Rigidbody : Component
	{
		public float mass = 1;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool detectCollisions = true;
		public RigidbodyConstraints constraints;

		Vector3 _velocity, _angularVelocity;
		Vector3 acceleration, angularAcceleration;	// from Force/Acceleration modes, for the next step
		Vector3 velocityChange, angularVelocityChange;	// from Impulse/VelocityChange modes
		bool _isKinematic, sleeping;
		int stillSteps;

		public Vector3 velocity
		{
			get { return _velocity; }
			set { _velocity = value; sleeping &= value.sqrMagnitude == 0; }
		}

		public Vector3 angularVelocity
		{
			get { return _angularVelocity; }
			set { _angularVelocity = value; sleeping &= value.sqrMagnitude == 0; }
		}

		public bool isKinematic
		{
			get { return _isKinematic; }
			set { _isKinematic = value; sleeping = false; }
		}

		public bool freezeRotation
		{
			get { return (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation; }
			set { constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation; }
		}

		public void MovePosition(Vector3 position)
		{
			transform.position = position;
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			Add(force, mode, ref acceleration, ref velocityChange);
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddForce(new Vector3(x, y, z), mode);
		}

		// Torque turns into angular velocity as if the body's inertia were its mass.
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			Add(torque, mode, ref angularAcceleration, ref angularVelocityChange);
		}

		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddTorque(new Vector3(x, y, z), mode);
		}

		void Add(Vector3 amount, ForceMode mode, ref Vector3 perSecond, ref Vector3 once)
		{
			if (_isKinematic)
			{
				return;
			}
			float scale = mode == ForceMode.Force || mode == ForceMode.Impulse ? 1 / mass : 1;
			if (mode == ForceMode.Force || mode == ForceMode.Acceleration)
			{
				perSecond += amount * scale;
			}
			else
			{
				once += amount * scale;
			}
			sleeping = false;
		}

		public void Sleep()
		{
			sleeping = true;
			_velocity = _angularVelocity = Vector3.zero;
		}

		public bool IsSleeping()
		{
			return sleeping;
		}

		// One fixed step of motion.
		internal void Integrate(float dt)
		{
			if (_isKinematic || sleeping)
			{
				acceleration = angularAcceleration = velocityChange = angularVelocityChange = Vector3.zero;
				return;
			}
			_velocity += (acceleration + (useGravity ? Physics.gravity : Vector3.zero)) * dt + velocityChange;
			_angularVelocity += angularAcceleration * dt + angularVelocityChange;
			acceleration = angularAcceleration = velocityChange = angularVelocityChange = Vector3.zero;
			_velocity = Freeze(_velocity * Mathf.Max(0, 1 - drag * dt), 0);
			_angularVelocity = Freeze(_angularVelocity * Mathf.Max(0, 1 - angularDrag * dt), 3);
			transform.position += _velocity * dt;
			float speed = _angularVelocity.magnitude;
			if (speed > 0)
			{
				transform.rotation = Quaternion.AngleAxis(speed * dt * Mathf.Rad2Deg, _angularVelocity / speed) * transform.rotation;
			}
		}

		// Zeroes the axes the constraints freeze: shift 0 for position, 3 for rotation.
		internal Vector3 Freeze(Vector3 v, int shift)
		{
			int c = (int)constraints >> shift;
			return new Vector3((c & 2) != 0 ? 0 : v.x, (c & 4) != 0 ? 0 : v.y, (c & 8) != 0 ? 0 : v.z);
		}

		// Moves the body out of a contact whose normal n points towards it, and stops its motion into it.
		internal void Separate(Vector3 n, float depth)
		{
			transform.position += Freeze(n * depth, 0);
			float into = Vector3.Dot(_velocity, n);
			if (into < 0)
			{
				_velocity -= n * into;
			}
		}

		// Puts the body to sleep after it stays still for a while; wakes it when nothing holds it.
		internal void CheckSleep(bool touching)
		{
			if (_isKinematic)
			{
				return;
			}
			if (sleeping)
			{
				sleeping = touching || !useGravity;
				return;
			}
			stillSteps = _velocity.sqrMagnitude < 0.01f && _angularVelocity.sqrMagnitude < 0.01f ? stillSteps + 1 : 0;
			if (stillSteps >= 10)
			{
				Sleep();
			}
		}
	}
}
