/*
 * Holds the end-of-level screen and the language picker. OnEndLevel must run before the
 * FinishScreen object starts, because Start reads the static ret and level that it stores. Start
 * shows the money and plays the crowd sound and the ticket animation for the level's train. After
 * ticketAnimationDuration it either returns to Menu when ret is true or swaps the ticket for the
 * replay popup. Lenguage fills its buttons from Main.Languages; a button press changes the user
 * language, raises OnLenguageChange and reloads either Lobby or Menu.
 */
using EvraTro;
using UnityEngine;
using UnityEngine.UI;

namespace Menu
{
    public class FinishScreen : MonoBehaviour
    {
        public GameObject subsceneParent;
        public GameObject replayTransform;
        public GameObject ticketTransform;
        public GameObject confetisParent;
        private Animator anim;

        [Header("Replay Popup")]
        public string replayInAnimationName;
        public string replayOutAnimationName;

        [Header("Animation")]
        public Text moneyText;
        public Animator ticketAnimator;
        public string ticketAnimationWilson;
        public string ticketAnimationKoko;
        public string ticketAnimationBrewster;
        public string ticketAnimationWilsonShort;
        public string ticketAnimationKokoShort;
        public string ticketAnimationBrewsterShort;
        public float ticketAnimationDuration = 2f;
        public float ticketAnimationDurationShort = 1.7f;
        /// <summary>
        /// Static, so OnEndLevel can set it before this screen exists. True sends the player
        /// straight back to the menu.
        /// </summary>
        public static bool ret;
        public static Level level;

        public static void OnEndLevel(bool ret, Level level)
        {
            FinishScreen.ret = ret;

            FinishScreen.level = level;
        }


        private void Awake()
        {
            anim = GetComponent<Animator>();
        }

        private void Start()
        {
            if (subsceneParent == null)
                subsceneParent = gameObject;

            // Starts one below the stored amount. AddOneToMoney later shows the stored value, so
            // the count appears to rise by one.
            moneyText.text = (ManagerUser.UserInfo.Money - 1) + "";
            replayTransform.SetActive(false);
            ticketTransform.SetActive(true);

            // Adds the camera's x and y to the confetti position, so its scene position acts as an
            // offset from the camera; z is zeroed so depth is unchanged.
            Vector3 p = Camera.main.transform.position;
            p.z = 0;
            confetisParent.transform.position += p;

            ManagerSound.PlayEffect(Singleton<Main>.Instance.crowd);

            float animTime = 0f;

            // Any train other than Wilson or Koko gets the Brewster animation.
            if (level.train == Level.Train.Wilson)
            {
                ticketAnimator.Play(ticketAnimationWilson);
            }
            else if (level.train == Level.Train.Koko)
            {
                ticketAnimator.Play(ticketAnimationKoko);
            }
            else
            {
                ticketAnimator.Play(ticketAnimationBrewster);
            }

            // The wait is always the long duration, whatever the train.
            animTime = ticketAnimationDuration;

            StartCoroutine(Utils.ActionRoutine(animTime, () =>
            {
                if (ret)
                {
                    Singleton<Transition>.Instance.GoToScene("Menu");
                }
                else
                {
                    ticketTransform.SetActive(false);
                    replayTransform.SetActive(true);
                    anim.Play(replayInAnimationName);
                }
            }));
        }

        /// <summary>
        /// Only the displayed text changes here; the stored money is left untouched.
        /// </summary>
        public void AddOneToMoney()
        {
            moneyText.text = ("" + ManagerUser.UserInfo.Money);
            ManagerSound.PlayEffect(Singleton<Main>.Instance.coins);
        }

        /// <summary>
        /// Restarts the level first, then plays the replay exit animation. Two seconds later it
        /// destroys subsceneParent, which is this object when none was assigned.
        /// </summary>
        public void RestartCallback()
        {
            level.Restart();

            anim.Play(replayOutAnimationName);

            StartCoroutine(Utils.ActionRoutine(2, () =>
            {
                replayTransform.SetActive(false);
                Destroy(subsceneParent);
                return;
            }));
        }

        /// <summary>
        /// The scene change is requested before the exit animation plays.
        /// </summary>
        public void ReturnCallback()
        {
            Singleton<Transition>.Instance.GoToScene("Menu");

            anim.Play(replayOutAnimationName);
            StartCoroutine(Utils.ActionRoutine(1, () =>
            {
                replayTransform.SetActive(false);
                return;
            }));
        }
    }

    /// <summary>
    /// Singleton picker: Awake keeps the first instance and destroys later ones, and Close clears
    /// instance so a new picker can register.
    /// </summary>
    public class Lenguage : MonoBehaviour
    {
        /// <summary>
        /// Static, so subscribers stay attached across pickers; the event carries the chosen
        /// language code.
        /// </summary>
        public delegate void LenguageEvent(string code);
        public static event LenguageEvent OnLenguageChange;

        public GameObject subsceneParent;
        public LenguageButton[] lenguageButtons;

        public static Lenguage instance;

        private void Awake()
        {
            if (instance == null)
                instance = this;
            else Destroy(gameObject);
        }

        void Start()
        {
            if (subsceneParent == null)
                subsceneParent = gameObject;

            string[] languages = Main.Languages;

            // Buttons pair with languages by index. With 3 languages and 5 buttons, buttons 0 to 2
            // are set and shown and buttons 3 and 4 are hidden. If there are more languages than
            // buttons, the extra languages are only logged.
            int i = 0;

            for (; i < languages.Length; i++)
            {
                if (i < lenguageButtons.Length)
                {
                    lenguageButtons[i].SetLenguage(languages[i], Dict.FromCode(languages[i]));
                    lenguageButtons[i].gameObject.SetActive(true);
                }
                else
                {
                    print("Error: there's not enough Lenguage Buttons assigned in scene");
                }
            }

            // i continues from the first loop, so only the buttons beyond the language count are
            // hidden.
            for (; i < lenguageButtons.Length; i++)
            {
                lenguageButtons[i].gameObject.SetActive(false);
            }
        }

        public void CallbackLenguageButton(LenguageButton button)
        {
            // Order: save the language, notify listeners, then reload the scene. Lobby reloads
            // Lobby, and any other scene goes to Menu.
            ManagerUser.ChangeLanguage(button.code);

            if (OnLenguageChange != null)
            {
                OnLenguageChange(button.code);
            }

            if (ManagerScenes.activeScene == "Lobby")
                ManagerScenes.LoadScene("Lobby");
            else ManagerScenes.LoadScene("Menu");
        }

        public void CallbackClose()
        {
            Close();
        }

        private void Close()
        {
            // Cleared before destroying, so the Awake of a later picker does not destroy that
            // picker.
            instance = null;
            Destroy(subsceneParent);
        }
    }

    public class LenguageButton : MonoBehaviour
    {
        public Text text;
        public string code;

        /// <summary>
        /// code is what the picker passes to ManagerUser.ChangeLanguage; label is only displayed.
        /// </summary>
        public void SetLenguage(string code, string label)
        {
            this.code = code;
            text.text = label;
        }
    }
}
