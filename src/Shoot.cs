/*
 * Fires charged shots. The first shoot press starts a coroutine that raises charge every 0.1 s and
 * fills a strip, and the second press launches a projectile scaled by that charge. Charging halves
 * the linked controller's turnSpeed and firing doubles it back.
 */
using UnityEngine;

using UnityEngine.InputSystem;

using System.Collections;

public class Shoot : MonoBehaviour

{

    void Start()

    {

        projectile = shortProjectile;

    }

    private GameObject projectile;

    public GameObject longProjectile;

    public GameObject shortProjectile;

    public Transform firepoint;

    public float force;

    public float upforce;

    bool hold;

    /// <summary>
    /// Starts at 0 for the first shot and is reset to 1 after each shot, then grows by one per
    /// tick.
    /// </summary>
    float charge;

    int maxCharge = 20;

    public Renderer chargeStrip;

    public GameObject smoke;

    public PlayerControler move;

    public bool dead;



    void OnShoot()

    {

        if (!dead)

        {

            if (hold)

            {

                hold = false;

                fire();

            }

            else

            {



                hold = true;

                StartCoroutine(Charge());

            }

        }

    }

    void fire()

    {

        GameObject smokeInstance = Instantiate(smoke, firepoint.position, firepoint.rotation);

        GameObject instance = Instantiate(projectile, firepoint.position, firepoint.rotation);

        Rigidbody prb = instance.GetComponent<Rigidbody>();

        prb.AddForce(transform.right * -force * charge * Time.fixedDeltaTime);

        prb.AddForce(transform.up * upforce * charge * Time.fixedDeltaTime);

        // If the coroutine is mid-wait, it still adds one after this reset before it sees hold is
        // false and stops.
        charge = 1;

        Destroy(smokeInstance, 3);

        move.turnSpeed = move.turnSpeed *2;

        projectile = shortProjectile;

    }

    IEnumerator Charge()

    {

        move.turnSpeed = move.turnSpeed / 2;

        for (int i = 0; i < maxCharge; i++)

        {



            chargeStrip.material.SetFloat("Vector1_D973603E", (charge / maxCharge));



            if (!hold)

            {



                break;

            }

            yield return new WaitForSeconds(0.1f);

            charge += 1;

            // Above 10, about 1.1 s of holding from zero, the long projectile is used until fire
            // switches back.
            if (charge > 10)

            { projectile = longProjectile; }

        }

    }

}
