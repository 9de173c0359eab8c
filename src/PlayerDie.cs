/*
 * Handles player death and round restart. Each non-bot takes the next free of four colours on
 * Awake and raises a shared living count, and falling below y -3 or a direct die() call takes it
 * out. A dead non-bot stays frozen and hidden while the count drops, and one second later, if the
 * count is zero, the colour slots are cleared and scene 0 reloads. Bots are simply destroyed.
 */
using System.Collections;

using UnityEngine;

using UnityEngine.SceneManagement;

public class PlayerDie : MonoBehaviour

{

    public GameObject loot;

    /// <summary>
    /// Shared across instances: the number of non-bot players still alive.
    /// </summary>
    public static int players;

    private static bool used1 = false;

    private static bool used2 = false;

    private static bool used3 = false;

    private static bool used4 = false;

    public SkinnedMeshRenderer renderer;

    public Material player1;

    public Material player2;

    public Material player3;

    public Material player4;

    public Material winner;

    public bool bot;

    private bool dead;

    public GameObject canvas;

    private void Awake()

    {

        if(!bot)

        { 

        // Slots fill in Awake order; a fifth non-bot gets no material but is still counted.
        if (used1 == false)

        {

            renderer.material = player1;

            used1 = true;

        }

        else if(used2 == false)

            {

                renderer.material = player2;

                used2 = true;

            }

         else if(used3 == false)

            {

                renderer.material = player3;

                used3 = true;

            }

            else if(used4 == false)

            {

                renderer.material = player4;

                used4 = true;

            }

            players++;

        }

    }

    // Update is called once per frame

    void Update()

    {

        if(transform.position.y < -3 && dead == false)

        {

            die();

        }

    }

    public void die()

    {

        if (!bot)

        {

            // dead only gates the fall check in Update; die() runs its body whenever it is called.
            dead = true;

            Instantiate(loot, new Vector3(Random.Range(-30, 60), 10, Random.Range(-90, 45)), transform.rotation);

            gameObject.GetComponent<Rigidbody>().isKinematic = true;

            gameObject.GetComponent<PlayerControler>().enabled = false;

            gameObject.GetComponent<Shoot>().dead = true;

            foreach(MeshRenderer item in gameObject.GetComponentsInChildren<MeshRenderer>())

            {

                item.enabled = false;

            }

            canvas.SetActive(true);

            gameObject.GetComponentInChildren<Cloth>().enabled = false;

            players--;

            Debug.Log(players);

            StartCoroutine(deathDelay());

            return;

            

        }

        Destroy(gameObject);

    }

    IEnumerator deathDelay()

    {

        yield return new WaitForSeconds(1);



        if (players <= 0)

        {

            // The slot flags are static and outlive the scene load, so they are cleared here so
            // the next round's players can take colours again.
            used1 = used2 = used3 = used4 = false;

            SceneManager.LoadScene(0);



        }

    }

}
