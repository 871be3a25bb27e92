/*
 * Counts fracture hits after the push: Dummy attaches one of these to each body part, and each
 * collision while the dummy is in FALL raises the score.
 */
using UnityEngine;

public class AddScore : MonoBehaviour
{
    public Dummy dummy;

	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}

    private void OnCollisionEnter(Collision collision)
    {
        if (dummy.state == Dummy.STATE.FALL)
        {
            dummy.gui.shotScore++;

            // rd is 0 to 99, so 51 to 74 plays the fracture clip, 76 to 99 plays the ouch clip,
            // and any other value plays nothing.
            int rd = Random.Range(0,100);
            if (rd > 50 && rd < 75) { dummy.audioSource.pitch = Random.Range(0.75f, 1.25f); dummy.audioSource.PlayOneShot(dummy.sndFractura); }
            if (rd > 75) { dummy.audioSource.pitch = Random.Range(0.75f, 1.25f); dummy.audioSource.PlayOneShot(dummy.sndOutch); }
        }
    }
}
