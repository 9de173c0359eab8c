/*
 * At load, picks one of three weather presets, setting sun intensity and the skybox atmosphere
 * thickness, then sets the WaveManager's wave parameters.
 */
using UnityEngine;

public class EnviromentRandomizer : MonoBehaviour
{
    private int weather;

    public Light sun;

    public Material skybox;

    public WaveManager waves;

    void Awake()
    {
        // The integer Range excludes 3, so each of the three branches can be chosen.
        weather = Random.Range(0, 3);

        if(weather == 0)
        {
            //Clear Sky
            sun.intensity = 2;
            skybox.SetFloat("_AtmosphereThickness", 0.5f);
            
        }else if(weather == 1)
        {
            //Rich Day
            sun.intensity = 1.75f;
            skybox.SetFloat("_AtmosphereThickness", 1f);
        }
        else if (weather == 2)
        {
            //Thick Mist
            sun.intensity = 0.5f;
            skybox.SetFloat("_AtmosphereThickness", 0.25f);
        }


        // Amplitude, length and speed of the waves are all random.
        waves.amp = Random.Range(0f, 1f);
        // The integer overload gives whole lengths from 3 to 14.
        waves.length = Random.Range(3, 15);
        waves.speed = Random.Range(.5f, 1f);
    }

    
}
