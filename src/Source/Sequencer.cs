/*
 * A component whose Update drives every registered SequenceManager that is not paused.
 * Unregistrations are queued and applied after the loop, so a sequence can unregister itself
 * during its own update without changing the list being iterated. Awake replaces both lists,
 * dropping any earlier registrations.
 */
using UnityEngine;
using System.Collections.Generic;

public class Sequencer : MonoBehaviour {

    public static List<SequenceManager> sequences;
    public static List<SequenceManager> toUnregister;

	public Sequencer() {

	}

    public void Awake()
    {
        sequences = new List<SequenceManager>();
        toUnregister = new List<SequenceManager>();
    }

    public static void register(SequenceManager seq)
    {
        if (sequences == null)
            sequences = new List<SequenceManager>();

        sequences.Add(seq);
    }
    public static void unregister(SequenceManager seq)
    {
        toUnregister.Add(seq);
    }

    public void Update()
    {
        if (sequences != null)
        {
            foreach (SequenceManager seq in sequences)
            {
                if (!seq.isPaused())
                    seq.update();
            }
        }

        if (toUnregister != null)
        {
            foreach (SequenceManager seq in toUnregister)
            {
                sequences.Remove(seq);
            }
            toUnregister.Clear();
        }
    }
}
