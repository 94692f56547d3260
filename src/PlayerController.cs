using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// One instance per character. Movement uses Transform.Translate in FixedUpdate, not velocity; the
/// rigidbody handles gravity, jumps and collisions. Ray masks and ignored layers are chosen from
/// character in Awake.
/// </summary>
public class PlayerController : MonoBehaviour
{
	[System.Serializable]
	public struct CollisionDetection
	{
		public float distance;
		public Transform point;
	}
	//Control player horizontal
	private float horizontal;

	//The offset of the objects to be crushed
	private Vector3 crushOffset;

	//Player over a box
	private Vector3 onBoxOffset;

	//Status for the animator
	private State currentState;

	//A reference to player body
	private Rigidbody2D rigidBody2D;

	//A reference to a box where player goes over
	private Transform boxObjectTransform;

	private Transform carryObjectTranform;

	//Player check
	private bool onBox;
	private bool isAlive;
	private bool onFloor;
	private bool onCarry;

	//Player picking heart?
	private bool heartPick;

	//Disable player control when the character is not active
	private bool controller;

	//Check which side player is facing
	private bool facingRight;

	//Layermask detection
	private int pushMask;
	private int wallMask;
	private int floorMask;
	private int carryMask;

	//Select a player
	public Character character;

	//Detection outputs
	public CollisionDetection[] pushCheck;
	public CollisionDetection[] wallCheck;
	public CollisionDetection[] floorCheck;
	public CollisionDetection[] carryCheck;

	//Player movement
	public float jumpForce;
	public float movementSpeed;

	//Audio on jump
	public AudioClip jumpSFX;

	//Animator component for side effect
	public Animator animator;

	//Mesh render for changing player color
	public MeshRenderer meshRenderer;

	private void Awake()
	{
		//Retrieve and store Rigidbody of player
		rigidBody2D = GetComponent<Rigidbody2D>();

		//Left or right ignore layer
		wallMask = character == Character.WaterGirl ? 1 << LayerMask.NameToLayer("FireFloor")
			| 1 << LayerMask.NameToLayer("BothFloor") : 1 << LayerMask.NameToLayer("WaterFloor")
			| 1 << LayerMask.NameToLayer("BothFloor");


		//The boundr box can pass trough the opposite panel but not the box
		pushMask = character == Character.WaterGirl ? 1 << LayerMask.NameToLayer("WaterGirl")
			| 1 << LayerMask.NameToLayer("Pushable") : 1 << LayerMask.NameToLayer("FireBoy")
			| 1 << LayerMask.NameToLayer("Pushable");

		// Floor rays include Pushable, so standing on a box counts as floor and allows jumping.
		floorMask = character == Character.WaterGirl ? 1 << LayerMask.NameToLayer("FireFloor") | 1 << LayerMask.NameToLayer("WaterGirl")
			| 1 << LayerMask.NameToLayer("BothFloor") | 1 << LayerMask.NameToLayer("Pushable") : 1 << LayerMask.NameToLayer("WaterFloor")
			| 1 << LayerMask.NameToLayer("FireBoy") | 1 << LayerMask.NameToLayer("BothFloor")
			| 1 << LayerMask.NameToLayer("Pushable");

		// Upward carry rays hit only the layer named after this character.
		carryMask = character == Character.WaterGirl ? 1 << LayerMask.NameToLayer("WaterGirl") : 1 << LayerMask.NameToLayer("FireBoy");

		//Ignore player collision
		Physics2D.IgnoreLayerCollision(gameObject.layer,
			LayerMask.NameToLayer(character == Character.WaterGirl ? "FireFloor" : "WaterFloor"));

		//Pass through others character but cannot pass through boxes
		Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Pushable"), false);
		
	}

	void Start()
	{
		//Set alive
		isAlive = true;

		//Not facing right by default
		facingRight = false;

		// IgnoreLayerCollision is global for a layer pair, so this call and the ones in Revival
		// and Dead affect every body on this layer, not only this one.
		Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Pushable"), false);

		//Find the other character
		GameObject mirror = character == Character.WaterGirl	? 
			GameObject.FindGameObjectWithTag("FireBoy") : GameObject.FindGameObjectWithTag("WaterGirl");

		//Face towards it
		if(mirror.transform.position.x > transform.position.x) Flip();
	}

	private void OnDisable() 
	{
		// Clears the velocity so a re-enabled character does not resume its last motion.
		rigidBody2D.velocity = Vector2.zero;
	}

	private void Update()
	{
		//Stop check for ground if dead
		if (!isAlive) return;

		//Ground detection
		onFloor = ObjectDetection(CollisionObject.Floor);
		// A hit above means the character is carrying something; Jump is refused while this is
		// true.
		onCarry = ObjectDetection(CollisionObject.Crush);

		//provent player from offset making on box, only a single direction can detect the box
		onBox = Raycast(floorCheck, Vector2.down, LayerMask.GetMask("Pushable"));

		// The save waits until the character is grounded, so a heart touched mid-jump saves on
		// landing. Until then heartPick blocks further heart triggers.
		if (onFloor && heartPick)
		{
			heartPick = false;

			GameManagement.instance.SavePoint(character);
		}

		//First landing snapping
		if (onBox && !controller && onBoxOffset == Vector3.zero) SnapBox();

		//Update follow
		if (onBox && !controller && onBoxOffset != Vector3.zero) transform.position = boxObjectTransform.position + onBoxOffset;

		//Reset box to null
		if (!onBox && boxObjectTransform != null)
		{
			// Leaving the box clears the offset, so the next landing takes a fresh one.
			boxObjectTransform = null;
			onBoxOffset = Vector3.zero;
		}

		//Find & snap object to player while crushing it
		if (onCarry && onFloor && carryObjectTranform == null) SnapCarryObject();

		//Move with player coordinate
		if (onCarry && onFloor && controller && crushOffset == Vector3.zero & carryObjectTranform != null) crushOffset = carryObjectTranform.position - transform.position;

		//Reset the object to null
		if (!onCarry && carryObjectTranform != null)
		{
			// Detach the carried object once nothing is detected above, so it stops following this
			// transform.
			carryObjectTranform.parent = null;

			carryObjectTranform = null;
			crushOffset = Vector3.zero;
		}

		//Animation
		if (controller && !onFloor && currentState != State.Jump)	CurrentState = State.Jump;

		// These checks run in order, and a later match overrides an earlier one in the same frame.
		// For example, an inactive character that is carrying something ends in SupportStand, not
		// Idle.
		if (!controller && !onCarry && currentState != State.Idle)	CurrentState = State.Idle;

		if (onCarry && onFloor && horizontal != 0f && currentState != State.SupportMove) CurrentState = State.SupportMove;

		if (onCarry && onFloor && horizontal == 0f && currentState != State.SupportStand) CurrentState = State.SupportStand;

		if (controller && onFloor && !onCarry && horizontal == 0f && currentState != State.Stand) CurrentState = State.Stand;

		// Push and Walk exclude each other, since both depend on the push rays in the input
		// direction.
		if (controller && onFloor && horizontal != 0f && !onCarry && ObjectDetection(CollisionObject.Push) && currentState != State.Push) CurrentState = State.Push;

		if (controller && onFloor && !ObjectDetection(CollisionObject.Push) && horizontal != 0f && !onCarry && currentState != State.Walk) CurrentState = State.Walk;

	}

	private void FixedUpdate()
	{
		//Player in the air push nothing
		if (!onFloor && ObjectDetection(CollisionObject.Push)) return;

		// Inside FixedUpdate, Time.deltaTime is the fixed step. With movementSpeed 5, full input
		// and a 0.02 s step, the character moves 0.1 units per step.
		if (isAlive && !ObjectDetection(CollisionObject.Wall) && horizontal != 0f) Move();
	}

	#region Action

	//Character's jump
	public void Jump()
	{
		// A jump is refused while carrying and while Jump is still the current state. Zeroing
		// vertical velocity first gives every jump the same height, even when falling.
		if (onFloor && !onCarry && currentState != State.Jump)
		{
			//Play effect sound
			AudioManagement.instance.PlayOneShot(jumpSFX);

			//Character is reset of vertical velocity
			rigidBody2D.velocity = new Vector2(rigidBody2D.velocity.x, 0f);

			//Add force to make character go upward
			rigidBody2D.AddForce(Vector2.up * jumpForce);
		}
	}

	//Character movement
	private void Move()
	{
		//Prepare to move
		transform.Translate(horizontal * movementSpeed * Vector3.right * Time.deltaTime);

		//Move with an object when control again 
		if (onCarry && carryObjectTranform != null) carryObjectTranform.position = transform.position + crushOffset;

		//Face the moving direction
		if (horizontal > 0f && !facingRight || horizontal < 0f && facingRight) Flip();
	}

	//Turn the character around
	public void Flip()
	{
		//Change boolean to facing right
		facingRight = !facingRight;

		//Mirror character horizontally
		Vector3 scale = animator.transform.localScale;
		// Only the animator's transform is mirrored; facingRight records the direction.
		scale.x *= -1f;
		animator.transform.localScale = scale;
	}

	#endregion

	//Detection
	private bool Raycast(CollisionDetection[] collisionDetection, Vector2 direction, int layerMask)
	{
		//Detection
		foreach (CollisionDetection detection in collisionDetection)
		{
			//Raycast surface detection
			RaycastHit2D rayCast = Physics2D.Raycast(detection.point.position, direction, detection.distance, layerMask);

			//Compare returning results
			if (rayCast.collider != null) return true;
		}

		// Returns true on the first ray that hits; an empty array gives false.
		return false;
	}

	//Unified detection
	private bool ObjectDetection(CollisionObject collisionObject)
	{
		switch (collisionObject)
		{
			//Carry Detection
			case CollisionObject.Crush:
				return Raycast(carryCheck, Vector2.up, carryMask);

			//Floor Detection
			case CollisionObject.Floor:
				return Raycast(floorCheck, Vector2.down, floorMask);

			//Wall Detection
			case CollisionObject.Wall:
				// The cast direction follows the sign of the input, so wall and push rays look
				// toward the movement.
				return Raycast(wallCheck, Vector2.right * horizontal, wallMask);

			//Push Detection
			case CollisionObject.Push:
				return Raycast(pushCheck, Vector2.right * horizontal, pushMask);

			default: return false;
		}
	}

	//Match object to the character's status
	private void SnapCarryObject()
	{
		//Detection
		foreach (CollisionDetection detection in carryCheck)
		{
			//Raycast surface detection
			RaycastHit2D rayCast = Physics2D.Raycast(detection.point.position, Vector2.up, detection.distance, pushMask);

			//Checking detection return
			if (rayCast.collider == null) continue;

			// Detection used carryMask, but the object taken here must be on pushMask. With no
			// such hit, nothing is attached and the next Update tries again.
			//Object to lift transform
			carryObjectTranform = rayCast.collider.transform;

			//Set object as pareant
			carryObjectTranform.parent = gameObject.transform;

			//only the first one detected is chosed
			break;
		}
	}
	
	//Player set on box
	private void SnapBox()
	{
		//Detection
		foreach (CollisionDetection detection in floorCheck)
		{
			//Raycast surface detection
			RaycastHit2D rayCast = Physics2D.Raycast(detection.point.position, Vector2.down, detection.distance, pushMask);

			//Checking detection return
			if (rayCast.collider == null) continue;

			//Box to push
			onBoxOffset = transform.position - rayCast.collider.transform.position;
			// There is no break here, so when several rays hit, the last ray's box and offset are
			// kept.
			boxObjectTransform = rayCast.collider.transform;
		}
	}

	#region Battle State

	//Revive player
	public void Revival()
	{
		//Back to alive
		isAlive = true;

		//Stop movement
		horizontal = 0f;

		//Remove ignore layers
		Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Pushable"), false);

		//Standing state
		CurrentState = State.Stand;
	}


	//Player on translated or off by UI Portrait
	public void SwitchController(bool active)
	{
		// Clearing the box offset on activation makes the next deactivation take a fresh offset
		// from the current position.
		controller = active;

		//Prepare to snap box
		if (active) onBoxOffset = Vector3.zero;
		// Input is zeroed on deactivation so the character stops.
		if (!controller)horizontal = 0f;

		//New object instance
		MaterialPropertyBlock transition = new MaterialPropertyBlock();
		int fillPhase = Shader.PropertyToID("_FillPhase");
		// The inactive character gets a _FillPhase of 0.3 through a property block, which leaves
		// the shared material unchanged.
		transition.SetFloat(fillPhase, active ? 0f : 0.3f);
		meshRenderer.SetPropertyBlock(transition);

		//Adjust sort layer
		meshRenderer.sortingLayerName = active ? "Outside" : "Inside";
	}

	//Player being dead
	private void Dead()
	{
		// Guards against several hazards in one frame calling GameOver more than once. Boxes stop
		// colliding with this layer until Revival.
		if (!isAlive) return;

		//Death state
		isAlive = false;

		//Stop movement
		horizontal = 0f;

		//Ignore layers
		Physics2D.IgnoreLayerCollision(gameObject.layer, LayerMask.NameToLayer("Pushable"), true);

		CurrentState = State.Dead;

		GameManagement.instance.GameOver(character);
	}

	#endregion

	//Horizontal Axis
	public float Horizontal
	{
		set
		{
			horizontal = value;

			// Because Move uses Translate, releasing input also clears any horizontal velocity
			// left by physics, so the character does not slide.
			if (horizontal == 0f)
			{
				rigidBody2D.velocity = new Vector2(0f, rigidBody2D.velocity.y);
			}
		}
	}

	//Animation state
	private State CurrentState
	{
		set
		{
			// Update assigns a state every frame its conditions hold; this early return keeps the
			// clip from restarting.
			if (currentState == value) return;

			currentState = value;

			switch (currentState)
			{
				//Play animation cry
				case State.Cry: animator.Play("Cry"); break;

				//Idle status
				case State.Idle: animator.Play("Idle"); break;

				//Character jump
				case State.Jump: animator.Play("Jump"); break;

				//Character walk
				case State.Walk: animator.Play("Walk"); break;

				//Character push walk
				case State.Push: animator.Play("Push"); break;

				//Character death
				case State.Dead: animator.Play("Dead"); break;

				//Character dance
				case State.Dance: animator.Play("Dance"); break;

				//Support move
				case State.SupportMove: animator.Play("Support Move"); break;

				//Support stand
				case State.SupportStand: animator.Play("Support Stand"); break;

				//Stand status
				default: animator.Play("Stand"); break;
			}
        }
	}

	#region Collision

	//2d Collision checking
	private void OnCollisionEnter2D(Collision2D collider)
	{
		//Check if character collide with death zone
		if (collider.gameObject.tag == "DeadZone")
		{
			Dead();
		}
	}
	/// <summary>
	/// BothObstacle kills either character. A heart of the matching character only sets a flag; the
	/// save happens on landing.
	/// </summary>
	private void OnTriggerEnter2D(Collider2D collider)
	{
		//Die on a harmful obstacle
		if (collider.tag == "FireObstacle" && character == Character.WaterGirl
			|| collider.tag == "WaterObstacle" && character == Character.FireBoy || collider.tag == "BothObstacle")
			Dead();

		//Update Heart
		if (collider.tag == "Heart" && !heartPick)
		{
            Heart heart = collider.GetComponent<Heart>();

            if (heart != null && heart.character == character)
            {
                heartPick = true;
            }
        }			
	}

	#endregion


}
