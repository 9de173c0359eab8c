/*
 * Steers a bot that wanders, turns toward a player its sight triggers report, and fires in
 * two-shot bursts. BotVision calls sightBox, which sets the target and three flags. Each Update,
 * checkFront picks one action by priority and writes the steering values dirrection and
 * forwardDirrection. FixedUpdate then turns those values into force and angular velocity. A
 * separate timer fires a boost at random intervals.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotControler : MonoBehaviour
{
    public Rigidbody rb;
    public BotShoot botShoot;
    public float speed;
    public float turnSpeed;

    /// <summary>
    /// Turn input: its sign picks the side and its size scales the angular velocity applied in
    /// FixedUpdate. Wander sets -1, 0 or 1, and aiming sets a distance-scaled value.
    /// </summary>
    public float dirrection;


    private bool boostReady;
    /// <summary>
    /// Seconds between boosts. It starts at 5 and is redrawn after each boost.
    /// </summary>
    private float boostCount = 5f;
    private float tick;
    public float chargeTime;
    public float BoostSpeed;

    /// <summary>
    /// Forward drive: 1 while wandering, 0 after stop.
    /// </summary>
    private float forwardDirrection;


    //Sight Box
    GameObject target;

    //Wander Info
    float wanderDir;
    float wanderTime;
    public float wanderTmax;
    public float wanderTmin;

    //Aim Speed
    public float aimSpeed;

    //Sight Booleans
    bool targetFound;
    bool targetRight;
    bool targetLeft;

    bool shooting;

    /// <summary>
    /// Spread in seconds around the scaled distance, used to pick the delay between the two Shoot
    /// calls of a burst.
    /// </summary>
    public float accuracy;
    public float disScale;
    public float timeBetweenshots;


    void Start()
    {
        // Both Range calls take integers, so x falls in -30..59 and z in -90..44, while the height
        // is fixed at 5.
        transform.position = new Vector3(UnityEngine.Random.Range(-30, 60), 5, UnityEngine.Random.Range(-90, 45));
    }

    // Update is called once per frame
    void Update()
    {
        tick += Time.deltaTime;
        wanderTime -= Time.deltaTime;

        if (tick > boostCount)
        {
            boost();
        }

        // A destroyed target compares equal to null in Unity, so the front flag is dropped and the
        // bot stops trying to shoot at it.
        if(target == null)
        {
            targetFound = false;
        }

        checkFront();

    }

    void boost()
    {
        tick = 0;
        // The float overload draws inclusively between 5 and chargeTime.
        boostCount = UnityEngine.Random.Range(5, chargeTime);


        // Negative transform.right is the bot's forward direction, the same axis that movement
        // drives along.
        rb.AddForce(transform.right * Time.fixedDeltaTime * -BoostSpeed, ForceMode.Acceleration);
    }

    private void FixedUpdate()
    {
        void movement()
        {
            // Time.deltaTime inside FixedUpdate equals the fixed step.
            rb.AddForce(transform.right * Time.deltaTime * -speed * forwardDirrection, ForceMode.Acceleration);
            // Angular velocity is overwritten each step rather than added to, so turning stops as
            // soon as dirrection is 0.
            rb.angularVelocity = (Vector3.up * Time.deltaTime * turnSpeed * dirrection);
        }

        movement();
    }

   void checkFront()
    {
        

        // Priority order: a front sighting wins over a side sighting, and wandering runs only when
        // no flag is set.
        if (targetFound == true)
        {
            shoot();

        }else if(targetRight == true)
        {
            aimRight();
        }else if(targetLeft == true)
        {
            aimLeft();
        }
        else
        {
            wander();
        }
    }

    void wander()
    {
        if (wanderTime <= 0)
        {
           wanderTime = Random.Range(wanderTmin, wanderTmax);
           // The integer Range excludes its upper bound, so wanderDir is -1, 0 or 1: left,
           // straight or right.
           wanderDir = Random.Range(-1, 2);
        }

       dirrection = wanderDir;
       forwardDirrection = 1;
           
    }

    void stop()
    {
        dirrection = 0;
        forwardDirrection = 0;
    }

    void shoot()
    {
        // The shooting flag limits the bot to one burst coroutine at a time while the target stays
        // in front.
        if(shooting == false)
        {
            StartCoroutine(shootTime());
        }
        
    }

    IEnumerator shootTime()
    {
        shooting = true;

        // The first Shoot call starts BotShoot charging and the second releases the shot, so the
        // wait between them sets the charge. For example, distance 20 with disScale 0.05 gives 1;
        // accuracy 0.3 draws 0.7 to 1.3, and the clamp caps it at 1 s, about ten charge steps.
        botShoot.Shoot();
        float distanceToTarget = Vector3.Distance(transform.position, target.transform.position);
        distanceToTarget *= disScale;

        yield return new WaitForSeconds(Mathf.Clamp(UnityEngine.Random.Range(distanceToTarget - accuracy, distanceToTarget + accuracy), 0.1f, 1));

        botShoot.Shoot();
        
        // Cooldown before the next burst can start.
        yield return new WaitForSeconds(timeBetweenshots);

        shooting = false;
    }

    void aimRight()
    {
        // Stopping drops forward drive so the bot turns in place. The turn rate is aimSpeed
        // divided by distance: aimSpeed 10 gives 2 at 5 units and 0.5 at 20, so distant targets
        // are tracked more slowly.
        stop();
        if(target != null)
        {
            float distanceToTarget = Vector3.Distance(transform.position, target.transform.position);
            distanceToTarget = 1 / distanceToTarget;
            dirrection = aimSpeed * distanceToTarget;
        }
        
    }

    void aimLeft()
    {
        stop();
        if (target != null)
        {
            float distanceToTarget = Vector3.Distance(transform.position, target.transform.position);
            distanceToTarget = 1 / distanceToTarget;
            // Same as aimRight with the sign flipped.
            dirrection = -aimSpeed * distanceToTarget;
        }

    }

    /// <summary>
    /// The id protocol is 1 for front, 2 for right and 3 for left on entry, and the negated id on
    /// exit. Exits only clear the flag and keep the target reference.
    /// </summary>
    public void sightBox(int id, GameObject objFound)
    {
        if (id == 1)
        {
            target = objFound;
            targetFound = true;
        }else if (id == -1){
            targetFound = false;
        }

        if (id == 2)
        {
            target = objFound;
            targetRight = true;
        }else if(id == 3)
        {
            target = objFound;
            targetLeft = true;
        }

        if(id == -3)
        {
            targetLeft = false;
        }else if(id == -2)
        {
            targetRight = false;
        }



    }

}
