/*
 * Charges and launches a bot's projectile across two Shoot calls. The first call starts a
 * coroutine that raises charge every 0.1 s and updates the charge strip. The second call fires
 * with force proportional to charge. Crossing a charge of 10 swaps in the long projectile, and
 * each shot reverts to the short one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotShoot : MonoBehaviour
{
    private GameObject projectile;

    public GameObject longProjectile;
    public GameObject shortProjectile;


    public Transform firepoint;
    public float force;
    public float upforce;

    private bool hold;
    private float charge;
    private int maxCharge = 20;
    public Renderer chargeStrip;

    public GameObject smoke;

    public PlayerControler move;

    private void Start()
    {
        projectile = shortProjectile;
    }

    public void Shoot()
    {
        if(hold == true)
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

    void fire()
    {

        //Instantiate muzzle flash effect
        GameObject flash = Instantiate(smoke, firepoint.position, firepoint.rotation);

        //Spawn The projectile
        var instance = Instantiate(projectile, firepoint.position, firepoint.rotation);
        var rb = instance.GetComponent<Rigidbody>();
        // Both forces scale with charge: forward along negative right, plus lift along up.
        rb.AddForce(transform.right * -force * charge * Time.fixedDeltaTime);
        rb.AddForce(transform.up * upforce * charge * Time.fixedDeltaTime);

        // Charge restarts at 1, not 0, for the next shot.
        charge = 1;

        Destroy(flash, 3f);
        projectile = shortProjectile;
    }

    IEnumerator Charge()
    {
        // Allows at most maxCharge increments of 1, one every 0.1 s.
        for(int i = 0; i < maxCharge; i++)
        {
            chargeStrip.material.SetFloat("Vector1_D973603E", charge / maxCharge);
            // The hold flag is checked before each wait, so a release from the second Shoot call
            // ends charging.
            if (hold == false)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
            charge += 1;

            if(charge > 10)
            {
                projectile = longProjectile;
            }
        }
    }



}
