using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    /// <summary>
    /// The Menu scene: opens the ads' menu, gives the card the last level earned and launches the
    /// games.
    /// </summary>
    public class Controller : MonoBehaviour
    {
        public static Controller instance;

        /// <summary>
        /// Set at a level's end: a card of score.level is given when the Menu starts.
        /// </summary>
        public static bool hasToGiveCard;
        public static Score score;
        public static Level lastLevel;
        public static bool hasToUnlockAllGames;

        /// <summary>
        /// Indexed by card id.
        /// </summary>
        public Card[] rewardCards;

        [Header("Card")]
        public GameObject cardPanel;
        public Image cardImage;
        public Animator animator;
        public string giveCardAnimation = "GiveCard";
        public string unlockAllAnimation = "UnlockAll";

        void Awake()
        {
            instance = this;
        }

        void Start()
        {
            ManagerAds.OpenMenu();

            if (hasToGiveCard)
            {
                hasToGiveCard = false;
                GiveCard();
            }

            if (hasToUnlockAllGames)
            {
                hasToUnlockAllGames = false;
                UnlockAllGamesAnimation();
            }
        }

        /// <summary>
        /// Gives the first card of the level that the user lacks; AddItem refuses owned ones.
        /// </summary>
        void GiveCard()
        {
            foreach (Card card in rewardCards)
            {
                if (card.level == score.level && ManagerUser.AddItem(card.id))
                {
                    cardPanel.SetActive(true);
                    cardImage.sprite = card.image;
                    animator.Play(giveCardAnimation);
                    ManagerSound.PlayEffect(card.sound);
                    return;
                }
            }
        }

        public void UnlockAllGamesAnimation()
        {
            animator.Play(unlockAllAnimation);
        }

        /// <summary>
        /// Handler of the menu's game buttons.
        /// </summary>
        public void PlayGame(string scene)
        {
            ManagerAds.LoadGame(scene);
        }
    }
}
