/*
 * Drives a physics boat from input. Message handlers store turn and thrust values, and FixedUpdate
 * turns them into force and spin on the Rigidbody. Update recharges a boost that OnBoost spends,
 * and Awake creates the controls that OnEnable and OnDisable switch on and off.
 */
using UnityEngine;

using UnityEngine.InputSystem;


public class PlayerControler : MonoBehaviour

{

    public Rigidbody rb;

    public float speed;

    public float turnSpeed;

    public float dirrection;

    public float forwardDirrection;

    private NewControls controls;

    public float chargeTime;





    private bool boostReady;





    float tick;

   public float BoostSpeed;

   private void Awake()

    {

        controls = new NewControls();

        // Integer Random.Range excludes its upper bound, so x lands in -30..59 and z in -90..44.
        transform.position = new Vector3(Random.Range(-30, 60), 5, Random.Range(-90, 45));

        transform.rotation = Quaternion.Euler(0, Random.Range(0, 360),0);

    }

    void OnMove(InputValue dir)

    {

        dirrection = dir.Get<float>();

    }

    void OnForward(InputValue dir)

    {

        forwardDirrection = dir.Get<float>();

    }

    void OnBoost()

    {



        if(boostReady)

        {

            // tick restarts at zero, so another boost needs chargeTime seconds of Update frames
            // first.
            tick = 0;

            boostReady = false;

            rb.AddForce(transform.right * Time.fixedDeltaTime * -BoostSpeed, ForceMode.Acceleration);

        }

    }

    private void Update()

    {



        tick += Time.deltaTime;

        if (tick > chargeTime)

        {

            boostReady = true;

            

        }

    }

    void OnTurnRight()

    {

        dirrection = 1;

    }

    void OnTurnLeft()

    {

        dirrection = -1;

    }

    void stopTurning()

    { dirrection = 0; }

    private void FixedUpdate()

    {

        // Thrust runs along the negative right axis; inside FixedUpdate, Time.deltaTime reads the
        // fixed timestep.
        rb.AddForce(transform.right * Time.deltaTime * -speed * forwardDirrection, ForceMode.Acceleration);

        // Angular velocity is overwritten each step rather than added to, so spin stops as soon as
        // dirrection is zero.
        rb.angularVelocity = Vector3.up * Time.deltaTime * turnSpeed * dirrection;

    }

    private void OnEnable()

    {

        controls.Main.Enable();

    }

    private void OnDisable()

    {

        controls.Main.Disable();

    }

}
