/*
 * Runs a falling-note piano game. Start2 sets the static controller fields of Key and Note,
 * colours keys, lines and zones by index, and outside free mode loads songs from the partitures
 * JSON resource, picks one at random and starts PlayGame. PlayGame spawns a note per song entry
 * timed by rithm, waits for the last one to reach the keys, then either plays the song back or
 * shows the lose screen, which restarts with a new random song. Key presses are judged against the
 * oldest note in activeNotes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;

namespace Piano{
    public class Controller : Level
    {
        [Header("References")]
        public Color[] noteColors;
        public AudioClip[] noteSounds;
        public Transform startPosition;
        /// <summary>
        /// keys, lines, noteZones and noteColors are indexed together, so each needs at least
        /// keys.Length entries.
        /// </summary>
        public Key[] keys;
        public UnityEngine.UI.Image[] lines;
        public UnityEngine.UI.Image[] noteZones;
        public GameObject notePrefab;
        public ProgressBar progressBar;
        public GameObject loseScreen;
        public AudioClip sadTrumpet;

        [Header("Values")]
        public bool freeMode;
        public float noteSpeed;
        public float playSongNegraDuration;
        public float goodDistance;
        public float soonDistance;
        public int correctNoteStars;
        public int correctNoteScore;

        private SongsHolder songsHolder;

        [HideInInspector]
        public List<Note> activeNotes = new List<Note>();

        [HideInInspector]
        public Vector3[] keyPositions;

        //Parameters
        private int songIndex;
        private float _score;
        private float scorePerNote;

        private bool startSong;
        /// <summary>
        /// Seconds per rithm unit while notes spawn; playSongNegraDuration plays the same role
        /// during playback.
        /// </summary>
        public float gameNegraDuration = 1;

        protected override void Start2()
        {
            Key.controller = this;
            Note.controller = this;

            loseScreen.SetActive(false);

            keyPositions = new Vector3[keys.Length];

            for (int i = 0; i < keys.Length; i++)
            {
                keys[i].Initialize(i, noteColors[i]);

                lines[i].color = noteColors[i];
                noteZones[i].color = noteColors[i];
            }

            if (freeMode)
                return;

            TextAsset tempJson = Resources.Load("partitures") as TextAsset;
            string archivo = tempJson.ToString();

            LockPiano(false);

            songsHolder = JsonUtility.FromJson<SongsHolder>(archivo);
            songIndex = Random.Range(0, songsHolder.songs.Count);

            // Full credit on every note adds up to 5, while winning needs a score of 1. With 10
            // notes each well-timed note gives 0.5, so two are enough.
            scorePerNote = 5f / songsHolder.songs[songIndex].notes.Count;
            print("scorePerNote is: " + scorePerNote);

            StartCoroutine(PlayGame());
        }

        protected override void Restart2()
        {
            Debug.Log("Restarting game...");
            loseScreen.SetActive(false);
            songIndex = Random.Range(0, songsHolder.songs.Count);
            scorePerNote = 5f / songsHolder.songs[songIndex].notes.Count;
            _score = 0;
            progressBar.SetAmount(0);
            LockPiano(false);
            StartCoroutine(PlayGame());
        }

        public void KeyPressed(int id)
        {
            Debug.Log("Key pressed in controller: " + id);

            // Free mode plays the key's note without judging it.
            if (freeMode)
            {
                ManagerSound.PlayEffect(noteSounds[id]);
                return;
            }

            // Only the oldest active note can be hit; any other key, or any key while no note is
            // falling, counts as wrong.
            if (activeNotes.Count > 0 && activeNotes[0].id == id)
            {
                float distance = Mathf.Abs(activeNotes[0].transform.position.y - keyPositions[0].y);
                ManagerSound.PlayEffect(noteSounds[id]);
                CorrectKey(id, distance);
            }
            else
                WrongKey(id);
        }

        //--------------------------------------------------------------------------------------------------------

        private void WrongKey(int id)
        {
            Debug.Log("WRONG!");
            Answer(false);
        }

        //--------------------------------------------------------------------------------------------------------

        private void CorrectKey(int id, float distance)
        {
            // Graded by the gap: above soonDistance is a miss and the note stays, above
            // goodDistance earns half credit, otherwise full. With goodDistance 0.5 and
            // soonDistance 1.5, a gap of 1 earns half.
            if (distance > soonDistance)
            {
                Debug.Log("Too soon!");
                Answer(false);
                return;
            }

            if (distance > goodDistance)
            {
                Debug.Log("Not bad!");
                _score += scorePerNote / 2;
                progressBar.SetAmount(_score);
            }
            else
            {
                Debug.Log("Well done!");
                _score += scorePerNote;
                progressBar.SetAmount(_score);
            }

            Vector3 pos = EvraTro.Utils.UI2world(keys[id].GetComponent<RectTransform>());

            Wallet.instance.StarsExplosion(correctNoteStars, pos);
            Wallet.instance.StarsExplosion(correctNoteStars, activeNotes[0].transform.position);

            // Play destroys the note but leaves the list alone, so the entry is removed here.
            activeNotes[0].Play();

            activeNotes.RemoveAt(0);
        }

        //--------------------------------------------------------------------------------------------------------


        IEnumerator PlayGame()
        {
            // Two frames let each Key.Start, which waits for the end of its first frame, fill
            // keyPositions before notes use them.
            yield return null;
            yield return null;

            Song song = songsHolder.songs[songIndex];
            Debug.Log("Playing song: " + song.name);

            // Waits for StartSong; the flag is never cleared, so restarts begin without waiting.
            while(!startSong)
            {
                yield return null;
            }

            for (int i = 0; i < song.notes.Count; i++)
            {
                // Song notes are numbered from 1 and keys from 0.
                CreateNote(song.notes[i] - 1);

                yield return new WaitForSeconds(song.rithm[i] * gameNegraDuration);
            }

            // Time for the last note to fall from startPosition to the key line: 8 units at
            // noteSpeed 2 is 4 seconds.
            yield return new WaitForSeconds((startPosition.position.y - keyPositions[0].y) / noteSpeed);

            if(_score >= 1)
            {
                Answer(true);
                StartCoroutine(PlaySong());
            }
            else
            {
                StartCoroutine(LoseScreen());
            }
        }

        IEnumerator PlaySong()
        {
            // Keys ignore presses while the song plays back.
            LockPiano(true);

            Song song = songsHolder.songs[songIndex];
            Debug.Log("Playing song: " + song.name);

            yield return new WaitForSeconds(0.2f);

            for (int i = 0; i < song.notes.Count; i++)
            {
                ManagerSound.PlayEffect(noteSounds[song.notes[i] - 1]);
                keys[song.notes[i] - 1].KeyPlayback();

                yield return new WaitForSeconds(song.rithm[i] * playSongNegraDuration);
            }

            End();
        }



        /// <summary>
        /// Notes are appended in spawn order, so the front of activeNotes is the oldest note.
        /// </summary>
        void CreateNote(int id)
        {
            print("Creating note with id:  " + id);

            GameObject newNote = Instantiate(notePrefab);

            Vector3 pos = startPosition.position;
            pos.x = keyPositions[id].x;

            newNote.transform.position = pos;
            newNote.GetComponent<SpriteRenderer>().color = noteColors[id];

            newNote.GetComponent<Note>().SetId(id);

            activeNotes.Add(newNote.GetComponent<Note>());
        }

        private void LockPiano(bool b)
        {
            foreach (var key in keys)
            {
                key.locked = b;
            }
        }

        IEnumerator LoseScreen()
        {
            ManagerSound.PlayEffect(sadTrumpet);

            loseScreen.SetActive(true);

            // Restart2 then picks a new song, resets the score and unlocks the keys.
            yield return new WaitForSeconds(3);
            Restart2();
        }

        /// <summary>
        /// Begins the first song, stopping background sound first.
        /// </summary>
        public void StartSong()
        {
            ManagerSound.StopType(ManagerSound.SoundType.BACKGROUND);
            startSong = true;
        }
    }
}
