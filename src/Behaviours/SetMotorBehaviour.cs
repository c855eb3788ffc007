/*
 * Swaps the PlayerController's motor for a kart-style one at Start. KartMotor builds speed from
 * forward and back input, turns a heading while moving, and drives the controller by passing
 * heading times speed to move. Holding a turn above speed 1 makes the visible model drift away
 * from the heading and spawns a prefab at four child points every 0.07 seconds. A collision starts
 * a half-second bounce that reverses the heading and bleeds off speed. LateUpdate mirrors the
 * model root to match the controller's sign of x scale.
 */
using System;
using UnityEngine;

#pragma warning disable
public class SetMotorBehaviour : MonoBehaviour
{
	private PlayerController pc;
	
	private PlayerController.CharacterMotor motor;
	
	private void Start()
	{
		this.pc		=	base.GetComponent<PlayerController>();
		// The constructor parents its model under the controller's transform, so pc must already
		// be fetched. Assigning characterMotor is what routes control input to this motor.
		this.motor	=	new SetMotorBehaviour.KartMotor(this.pc);
		this.pc.characterMotor = this.motor;
		
	}
	
	private void LateUpdate()
	{
		// This runs in LateUpdate, so the mirroring below sees the x scale set by this frame's
		// Update calls.
		this.motor.update();
	}
	
	public class KartMotor : PlayerController.CharacterMotor
	{
		private Vector3 direction = -Vector3.right;

		private Vector3 modelDirection;

		private float accelleration = 2f;

		private float brake = 4f;

		private float speed;

		private float maxSpeed = 10f;

		private float turnSpeed = 150f;

		private float turnTime;

		private float turnSign;

		private Vector3 bounceDirection;

		private float bounceTime;

		private float lastDrop;

		private Transform root;

		private Transform model;

		private GameObject dropPrefab;

		private Transform[] dropPoints = new Transform[4];

		public KartMotor(PlayerController pc)
		{
			pc.setLookDirection(this.direction.x);
			this.dropPrefab = (GameObject)Resources.Load("Sgumme");
			this.playerController = pc;
			this.root = new GameObject("motorRoot").transform;
			this.root.parent = this.playerController.transform;
			this.root.localPosition = Vector3.up * 0.25f;
			this.root.localRotation = Quaternion.identity;
			GameObject motorModel = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Motor"));
			motorModel.transform.parent = this.root;
			motorModel.transform.localPosition = Vector3.zero;
			this.model = motorModel.transform;
			for (int i = 0; i < 4; i++)
			{
				// Expects children named "0" to "3" on the loaded model. A missing one leaves a
				// null entry that the drop loop would dereference.
				this.dropPoints[i] = this.model.FindChild(i.ToString());
			}
		}

		public override void handleControls(Vector3 input)
		{
			this.playerController.stopTime = 0f;
			// Negative z accelerates at 2 per second and positive z brakes at 4 per second. For
			// example, z = -1 held for 0.5 s adds 1 to speed.
			if (-input.z > 0f)
			{
				this.speed += -input.z * this.accelleration * EvilTimer.timers[0].deltaTime;
			}
			else
			{
				this.speed += -input.z * this.brake * EvilTimer.timers[0].deltaTime;
			}
			// Speed stays in 0..10, so braking never turns into reversing.
			this.speed = Mathf.Clamp(this.speed, 0f, this.maxSpeed);
			if (this.speed > 0f)
			{
				// The heading only rotates while moving. At x = 1 it turns -150 degrees per second
				// about Y.
				this.direction = Quaternion.Euler(0f, -input.x * this.turnSpeed * EvilTimer.timers[0].deltaTime, 0f) * this.direction;
			}
			// turnTime grows only while the same steering sign is held above 0.2 at speed over 1.
			// Flipping the sign falls to the reset branch, and the next frame starts counting
			// again from zero.
			if (this.speed > 1f && Mathf.Abs(input.x) > 0.2f && (this.turnSign == 0f || this.turnSign == Mathf.Sign(-input.x)))
			{
				this.turnTime += EvilTimer.timers[0].deltaTime;
				this.turnSign = Mathf.Sign(-input.x);
			}
			else
			{
				this.turnTime = 0f;
				this.turnSign = 0f;
			}
			if (this.turnTime < 0.35f)
			{
				// Before 0.35 s of held turn, the model eases toward the heading at 4 units of
				// vector change per second.
				this.modelDirection = Vector3.MoveTowards(this.modelDirection, this.direction, EvilTimer.timers[0].deltaTime * 4f);
			}
			else
			{
				// The angle is 0 until turnTime reaches 0.5, then ramps up to 60·sin(-x) degrees
				// at 1.5 s. For example, at turnTime 1.25 with x = -1 it is 0.75/0.75·45·sin(1) ≈
				// 38 degrees. Between 0.35 and 0.5 s the model snaps onto the heading.
				float driftAngle = Mathf.Clamp01(this.turnTime - 0.5f) / 0.75f * 45f * Mathf.Sin(-input.x);
				this.modelDirection = Quaternion.Euler(0f, driftAngle, 0f) * this.direction;
				if (EvilTimer.timers[0].time - this.lastDrop > 0.07f)
				{
					this.lastDrop = EvilTimer.timers[0].time;
					Transform[] array = this.dropPoints;
					for (int i = 0; i < array.Length; i++)
					{
						Transform transform = array[i];
						SceneManager.Self.AddGamePrefab(this.dropPrefab, transform.position, transform.rotation * Quaternion.Euler(0f, -90f, 90f), false);
					}
				}
			}
			// During a bounce the kart travels along bounceDirection while the model faces the
			// reverse of it, which is the pre-collision heading. Speed drops by 8 per second. When
			// the timer runs out, the heading takes the model's direction again.
			if (this.bounceTime > 0f)
			{
				this.turnTime = 0f;
				this.bounceTime -= EvilTimer.timers[0].deltaTime;
				this.direction = this.bounceDirection;
				this.speed -= EvilTimer.timers[0].deltaTime * 4f * 2f;
				this.modelDirection = -this.bounceDirection;
				if (this.bounceTime <= 0f)
				{
					this.direction = this.modelDirection;
				}
			}
			Vector3 velocity = this.direction * this.speed;
			// Only the heading's x and z become velocity; any y component is dropped.
			this.playerController.move(velocity.x, velocity.z, false, true);
			this.model.forward = this.modelDirection;
		}

		public override void update()
		{
			if (this.playerController.transform.localScale.x < 0f)
			{
				this.root.localScale = new Vector3(-1f, 1f, 1f);
			}
			else
			{
				this.root.localScale = Vector3.one;
			}
		}

		public override void onCollision()
		{
			// Every hit resets speed to 4, but a new bounce starts only when none is running. This
			// keeps repeated hits from flipping the heading back mid-bounce.
			this.speed = 4f;
			if (this.bounceTime > 0f)
			{
				return;
			}
			this.bounceDirection = -this.direction;
			this.bounceTime = 0.5f;
		}
	}
}
