/*
 * Damages what a cannonball hits by lowering floater displacement. Each floater under the hit
 * object loses 0.5, and a long ball takes 0.5 more from randomly picked ones. A floater on the hit
 * object itself also loses 0.5 and is zeroed below 5. Long balls also explode, push the hit
 * Rigidbody and destroy themselves; other balls stay until they fall below y -10.
 */
using UnityEngine;

public class CannonBall : MonoBehaviour
{
    public bool longBall;
    public GameObject boom;
    public float boomForce;
    public float boomRad;
    public float upMod;

    void Update()
    {
        if(transform.position.y < -10)
        {
            Destroy(gameObject);
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        floater[] floats = collision.gameObject.GetComponentsInChildren<floater>();

        if (floats.Length != 0)
        {
            foreach (floater flo in floats)
            {
                flo.displacement -= 0.5f;
            }
            if(longBall == true)
            {
                // The integer Range picks index 1 or 2, so the hit object is expected to have at
                // least three floaters, and the same floater can be picked twice.
                floats[Random.Range(1, 3)].displacement -= 0.5f;
                floats[Random.Range(1, 3)].displacement -= 0.5f;
            }
        }
            

        floater floa = collision.gameObject.GetComponent<floater>();
        if (floa != null)
        {
            floa.displacement -= 0.5f;

            // A displacement below 5 is dropped straight to 0.
            if(floa.displacement < 5)
            {
                floa.displacement = 0;
            }
        }


        if (longBall == true)
        {
            var boomA = Instantiate(boom, transform.position, transform.rotation);
            Destroy(boomA, 2f);

            // Destroy is deferred to the end of the frame, so the explosion force below still
            // applies.
            Destroy(gameObject);

            Rigidbody rb = collision.gameObject.GetComponent<Rigidbody>();

            if (rb != null)
            {
                rb.AddExplosionForce(boomForce, transform.position, boomRad, upMod);
            }
        }
        
    }
}
