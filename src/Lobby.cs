/*
 * Lobby scene controller. On start it plays background music and narration and shows the
 * Desplegable panel. PlayCallback bursts 42 stars at the pointer, plays the score sound and moves
 * to the Menu scene through Transition.
 */
using UnityEngine;

public class Lobby : MonoBehaviour
{
    public AudioClip BackgroundClip;
    public AudioClip LocutionClip;

    // Use this for initialization
    void Start()
    {
        ManagerSound.PlayBackground(BackgroundClip);
        ManagerSound.PlayNarration(LocutionClip);

        Singleton<Desplegable>.Instance.Show();
    }

    public void PlayCallback()
    {
        Wallet.instance.StarsExplosion(42, Camera.main.ScreenToWorldPoint(Input.mousePosition));
        ManagerSound.PlayEffect(Singleton<Main>.Instance.scorePointsSound);
        Debug.Log("Lobby: Go to menu");

        Singleton<Transition>.Instance.GoToScene("Menu");
    }
}
