/*
 * Menu handlers that keep the bot setting in the PlayerPrefs key avrgTime, which BotSpawner reads.
 * The key holds the slider's average spawn interval, or -1 for bots off. Awake syncs the UI from
 * the stored value.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuButtons : MonoBehaviour
{

    public Slider slider;
    public Toggle toggle;

    void Awake()
    {
       // When -1 is stored, the toggle is shown off; otherwise the slider shows the stored value,
       // or 10 if none is stored.
       if(PlayerPrefs.GetFloat("avrgTime", -1) == -1 && toggle != null)
        {
            toggle.isOn = false;
        }
        else
        {
            if(slider != null)
            {
                slider.value = PlayerPrefs.GetFloat("avrgTime", 10);
            }
           
        }
       
    }

    public void Play()
    {
        // Loads the scene at build index 1.
        SceneManager.LoadScene(1);
    }

    public void SetBots()
    {
        PlayerPrefs.SetFloat("avrgTime", slider.value);
    }

    public void BotsOn()
    {
        if(toggle.isOn == false)
        {
            PlayerPrefs.SetFloat("avrgTime", -1);
        }
        else
        {
            SetBots();
        }
    }
}
