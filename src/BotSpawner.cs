/*
 * Spawns a bot at this object's position with a random yaw each time a timer passes a random
 * interval. It spawns only while the stored avrgTime is not -1, the value the menu writes to turn
 * bots off.
 */
using UnityEngine;

public class BotSpawner : MonoBehaviour
{
    public float variance = 5f;

    private float amount = 10;

    private float timer;
    private float avrgTime;

    public GameObject bot;
    // Update is called once per frame
    void Update()
    {
        timer += Time.deltaTime;
        if(timer > amount)
        {
            if(PlayerPrefs.GetFloat("avrgTime", -1) != -1)
            {
                avrgTime = PlayerPrefs.GetFloat("avrgTime", 10);
                // The next interval is avrgTime ± variance; 10 and 5 give 5 to 15 seconds.
                amount = Random.Range(avrgTime - variance, avrgTime + variance);
                timer = 0;
                Instantiate(bot, transform.position, Quaternion.Euler(0, Random.Range(0, 360), 0));
            }
            
        }
    }

   
}
