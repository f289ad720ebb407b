/*
 * Serves as the base for the minigames. It holds lifes, score, the optional countdown and the
 * finished state, and raises static events for other scripts. Unity's Start and Update run here
 * and call the Start2 and Update2 hooks that subclasses override. End, Restart and Hit likewise
 * call End2 or Restart2 before raising their events.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Level : MonoBehaviour
{
    public enum Train { Wilson, Koko, Brewster }
    public Train train;

    [Header("Generic")]
    [Tooltip("Si esta marcado va con tiempo")]
    public bool gameTimeMode;
    public int lifes;

    [Header("Score")]
    public int score = 0;
    public int currentGap;
    public bool congrats = true;
    public float gameTime = 60f;
    public int congratsGap = 40;

    public AudioClip backgroundSound;
    public AudioClip instructionSound;

    [HideInInspector]
    public bool gameFinished = false;
    [HideInInspector]
    public int currentLevel;

    /// <summary>
    /// Points to the latest level to start; Start destroys the game object of any earlier one.
    /// </summary>
    public static Level instance;

    //Eventos de juego;
    public delegate void LevelEvent(Level level);
    /// <summary>
    /// The events are static, so subscribers receive them from whichever level instance raises
    /// them.
    /// </summary>
    public static event LevelEvent OnStart, OnEnd, OnRestart, OnScore, OnCongrats, OnHit, OnAnswerGood, OnAnswerWrong;

    protected virtual void Start2()
    {
    }

    protected virtual void Update2()
    {
    }

    protected virtual void End2()
    {
    }

    protected virtual void Restart2()
    {
    }

    private void Start()
    {
        if (instance != null)
        {
            Destroy(instance.gameObject);
        }
        instance = this;

        currentLevel = 0;
        score = 0;
        currentGap = 0;

        Start2();

        if (OnStart != null)
        {
            OnStart(this);
        }
    }

    private void Update()
    {
        if(gameFinished)
        {
            return;
        }

        // Escape hands control to Desplegable and skips this frame's countdown and Update2.
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            Singleton<Desplegable>.Instance.CallbackReturn();
            return;
        }

        if (gameTimeMode)
        {
            // The countdown runs before Update2, and the game ends on the first frame the time
            // drops below zero, with gameTime clamped to 0.
            gameTime -= Time.deltaTime;
            Update2();
            if(gameTime < 0)
            {
                gameTime = 0;
                End();
            }
        }
        else
        {
            Update2();
        }
    }

    protected void Hit()
    {
        lifes--;
        if(OnHit != null)
        {
            OnHit(this);
        }
        // Only the step to exactly zero ends the game; a level starting with 0 lifes would go
        // negative instead.
        if(lifes == 0)
        {
            End();
        }
    }

    public void AddScore(int value)
    {
        score += value;
        if (OnScore != null)
        {
            // OnScore fires before the clamp below, so listeners can see a negative score.
            OnScore(this);
        }
        currentGap += value;
        if (score < 0)
        {
            score = 0;
        }

        // The excess is dropped: with congratsGap 40, a gap of 30 plus 15 fires OnCongrats and
        // restarts at 0, not 5.
        if (currentGap >= congratsGap)
        {
            currentGap = 0;
            if (OnCongrats != null)
            {
                OnCongrats(this);
            }
        }
    }
    
    protected void End()
    {
        // Set first so Update stops counting down and reading input before the end hooks run.
        gameFinished = true;
        End2();
        if(OnEnd != null)
        {
            OnEnd(this);
        }
    }

    public void Restart()
    {
        currentLevel = 0;
        score = 0;
        currentGap = 0;
        gameFinished = false;
        Restart2();

        if(OnRestart != null)
        {
            OnRestart(this);
        }
    }

    protected void Answer(bool good)
    {
        if(good)
        {
            if(OnAnswerGood != null)
            {
                OnAnswerGood(this);
            }
        }
        else if (OnAnswerWrong != null)
        {
            OnAnswerWrong(this);
        }
    }
}
