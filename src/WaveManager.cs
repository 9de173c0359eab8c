/*
 * Singleton wave field: the height at any x, z is the sum of two sines along x and z, shifted by
 * an offset that grows by speed each second.
 */
using UnityEngine;

public class WaveManager : MonoBehaviour

{

    public static WaveManager instance;

    public float amp;

    public float length;

    public float speed;

    public float offset;

    private void Awake()

    {

        if(instance == null)

        {

            instance = this;

            return;

        }

        if(instance != this)

        {

            // Destroy(this) removes only this component, leaving the duplicate's GameObject in
            // place.
            Destroy(this);

            return;

        }

    }

    private void Update()

    {

        offset += Time.deltaTime * speed;

    }

    public float GetWaveHeight(float x, float z)

    {

        float v = amp * Mathf.Sin(x / length + offset);

        float v2 = amp * Mathf.Sin(z / length + offset);

        return v + v2;

    }

}
