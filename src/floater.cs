/*
 * Buoyancy point for a Rigidbody. Each point applies its share of gravity and, when below the wave
 * surface, pushes up and damps motion in proportion to depth. Ram triggers reduce its lift.
 */
using UnityEngine;

public class floater : MonoBehaviour

{

    public Rigidbody rb;

    public float depthBeforeSubmerged;

    public float displacement;

    public float numberOFloaters;

    public float waterDrag;

    public float waterAngleDrag;

    public bool barrel;

    private void FixedUpdate()

    {

        rb.AddForceAtPosition(Physics.gravity / numberOFloaters, transform.position, ForceMode.Acceleration);



        float waveHeight = WaveManager.instance.GetWaveHeight(transform.position.x, transform.position.z);



        if(transform.position.y < waveHeight)

        {

            // Example: depth 1, displacement 3 and 0.5 under water give 0.5 * 3 = 1.5, so the
            // upward acceleration is about 1.5 g at this point.
            float displacementMulti = Mathf.Clamp01((waveHeight - transform.position.y) / depthBeforeSubmerged) * displacement;



            rb.AddForceAtPosition(new Vector3(0, Mathf.Abs (Physics.gravity.y) * displacementMulti, 0), transform.position, ForceMode.Acceleration);

            rb.AddForce(displacementMulti * -rb.velocity * waterDrag * Time.deltaTime, ForceMode.VelocityChange);

            rb.AddTorque(displacementMulti * -rb.angularVelocity * waterAngleDrag * Time.deltaTime, ForceMode.VelocityChange);

        }

    }

    private void OnTriggerEnter(Collider other)

    {

        if (other.gameObject.tag == "Ram")

        {

            displacement -= 0.5f;

            if (barrel)

            {

                // A barrel hit at 5.2 drops to 4.7 and then to 0, so it stops floating.
                if(displacement < 5)

                {

                    displacement = 0;

                }

            }
        }

    }

}
