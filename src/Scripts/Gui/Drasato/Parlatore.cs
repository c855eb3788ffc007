/*
 * Queues text and consumes it one character at a time, waiting a delay chosen by the kind of the
 * previous character before taking the next. Say appends to the shared queue string, and Update
 * advances it whenever the elapsed time reaches that delay. Setting the say flag in the inspector
 * enqueues phrase once. Initialize sets the audio manager's master volume to 1 and empties the
 * queue.
 */
using System;
using UnityEngine;

public class Parlatore : MonoBehaviour {
    public bool say;
    public string phrase;

    public float vocalsDelayMS;
    public float othersDelayMS;
    public float spaceDelayMS;

    public float randomPitch;
    public float questionPitch;

    /////////// DEBUG ///////////
    [Header("DEBUG")]
    public float letterElapsed = 0.0f;
    public string queue;
    public float nextDelayMS;
    

    void Start() {
        Initialize();
    }

    public void Initialize() {
        // sound variables
        EvilAudioManager.Self.masterAudioVolume = 1.0f;
        queue = "";
    }

    void Update() {
        if (say) {
            // The flag is cleared before Say so the phrase is enqueued only once per time the flag
            // is set.
            say = false;
            Say(phrase);
        }

        letterElapsed += Time.deltaTime;
        // nextDelayMS is in milliseconds and deltaTime in seconds, so a delay of 150 means waiting
        // 0.15 s.
        if (letterElapsed >= nextDelayMS/1000.0f) {
            if (queue.Length > 0) {
                SayNextLetter();
                // The timer is reset only when a character is consumed, so while the queue is
                // empty it keeps growing and the first character of the next Say is taken on the
                // following frame.
                letterElapsed = 0.0f;
            }
        }
    }

    private void SayNextLetter() {
        float randomPitch = 0.0f;
        
        if (queue.Length < 1)
            return;

        string letter = queue[0].ToString().ToLower();
        // Drops the character just read from the front of the queue.
        queue = queue.Substring(1, queue.Length - 1);


        if (IsVocal(letter)) {
            if (queue.Length > 0) {
                string nextLetter = queue[0].ToString().ToLower();
                if (nextLetter == "?") {
                    randomPitch = questionPitch;
                }
            }
            // A vowel sets the vowel delay for the wait before the next character.
            nextDelayMS = vocalsDelayMS;

        } else if (letter == " " || letter == "," || letter == ".") {
            // Spaces, commas and periods share the pause delay, and every other character uses
            // othersDelayMS.
            nextDelayMS = spaceDelayMS;

        } else {
            nextDelayMS = othersDelayMS;
        }
    }

    private bool IsVocal(string _letter) {
        // Matches only lowercase vowels, which is why SayNextLetter lowercases the character
        // first.
        if ( _letter == "a" || _letter == "e" || _letter == "i" || _letter == "o" || _letter == "u")
            return true;
        
        return false;
    }

    public void Say(string _string) {
        queue += _string;
    }
}
