/*
 * Train card menu. OpenMenu loads the Setup whose id matches, shows the menu and hides the
 * Desplegable panel; CloseMenu reverses the last two steps. LoadSetup plays the setup narration
 * and enables only the train object for the id. It also plays a one-time intro narration whose
 * flag is saved in ManagerUser.UserInfo. Each card is then shown as owned or locked by checking
 * UserInfo.Items, and the main card is revealed only when every card id of the setup is owned.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class CardMenu : MonoBehaviour
    {
        [Header("Variable")]
        public AudioClip firstTimeAudioWilson;
        public AudioClip firstTimeAudioKoko;
        public AudioClip firstTimeAudioBrester;
        

        public enum Train
        {
            Willson,
            Koko,
            Brewster
        }

        [Header("References")]
        public Animator animator;
        public GameObject show;

        public GameObject wilson;
        public GameObject koko;
        public GameObject brewster;

        public Image starTrain;
        public Image background;

        public CardButton mainCard;
        public CardButton[] cards;
        public Image[] symbols;

        /// <summary>
        /// Searched by Setup.id in OpenMenu, not by array index.
        /// </summary>
        public Setup[] setups = new Setup[3];

        public string animationInName = "In";

        /// <summary>
        /// If several setups share the id, each is loaded in turn and the last one wins. If none
        /// matches, the menu still opens showing whatever was loaded before.
        /// </summary>
        public void OpenMenu(int i)
        {
            foreach (var setup in setups)
            {
                if (setup.id == i)
                    LoadSetup(setup);
            }

            show.SetActive(true);
            animator.Play(animationInName);

            Singleton<Desplegable>.Instance.Hide();
        }

        public void CloseMenu()
        {
            Singleton<Desplegable>.Instance.Show();
            show.SetActive(false);
        }

        private void LoadSetup(Setup s)
        {
            ManagerSound.PlayNarration(s.voiceAudio);

            starTrain.sprite = s.starTrain;
            background.sprite = s.background;

            // Set the trains
            switch (s.id)
            {
                case 0:
                    wilson.SetActive(true);
                    koko.SetActive(false);
                    brewster.SetActive(false);

                    if (ManagerUser.UserInfo.FirstTimeWilson == true)
                    {
                        ManagerSound.PlayNarration(firstTimeAudioWilson);
                        // The flag is cleared and saved immediately, so this intro plays only on
                        // the first opening for that train.
                        ManagerUser.UserInfo.FirstTimeWilson = false;
                        ManagerUser.DataSave();
                    }
                    break;
                case 1:
                    wilson.SetActive(false);
                    koko.SetActive(true);
                    brewster.SetActive(false);
                    if (ManagerUser.UserInfo.FirstTimeKoko == true)
                    {
                        ManagerSound.PlayNarration(firstTimeAudioKoko);
                        ManagerUser.UserInfo.FirstTimeKoko = false;
                        ManagerUser.DataSave();
                    }
                    break;
                case 2:
                    wilson.SetActive(false);
                    koko.SetActive(false);
                    brewster.SetActive(true);
                    if (ManagerUser.UserInfo.FirstTimeBrewster == true)
                    {
                        ManagerSound.PlayNarration(firstTimeAudioBrester);
                        ManagerUser.UserInfo.FirstTimeBrewster = false;
                        ManagerUser.DataSave();
                    }
                    break;
            }

            // Counts owned cards. With 8 ids of which 6 are owned, w ends at 6 and the main card
            // stays locked.
            int w = 0;
            // cards is indexed in step with cardIds, so it needs at least as many entries as
            // cardIds (eight by default).
            for (int i = 0; i < s.cardIds.Length; i++)
            {
                if (ManagerUser.UserInfo.Items.Contains(s.cardIds[i]))
                {
                    // Owned ids are used directly as the index into
                    // Controller.instance.rewardCards.
                    Card c = Controller.instance.rewardCards[s.cardIds[i]];

                    cards[i].Set(true, c.image, c.sound);
                    w++;
                }
                else
                {
                    cards[i].Set(false, s.cardBack, null);
                    cards[i].SetCenter(s.centerCard);
                }
            }

            // Loops over the scene's symbol images, so s.symbols must hold at least that many
            // sprites (four by default).
            for (int i = 0; i < symbols.Length; i++)
            {
                symbols[i].sprite = s.symbols[i];
            }

            if (w == s.cardIds.Length)
            {
                mainCard.Set(true, s.mainCard.image, s.mainCard.sound);
                starTrain.gameObject.SetActive(false);
            }
            else
            {
                // The locked main card still receives its sound, but CardButton plays a sound only
                // when the card is activated.
                mainCard.Set(false, s.cardBack, s.mainCard.sound);
                mainCard.SetCenter(s.centerCard);
                starTrain.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Per-train inspector configuration. id selects it in OpenMenu and chooses the train branch in
    /// LoadSetup.
    /// </summary>
    [System.Serializable]
    public class Setup
    {
        public CardMenu.Train train;
        public AudioClip voiceAudio;
        public int id;
        public Card mainCard;
        public Sprite starTrain;
        public Sprite cardBack;
        public Sprite background;
        public Sprite centerCard;
        public Sprite[] symbols = new Sprite[4];
        public int[] cardIds = new int[8];
    }
}
